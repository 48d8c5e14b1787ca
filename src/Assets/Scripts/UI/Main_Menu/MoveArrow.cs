/*
 * Animates arrow sprites that travel again and again along a slightly bowed three-point path from
 * a start to a target point at a given world speed. CreateMoveArrows spreads several arrows evenly
 * along one shared path. Each arrow's Update advances its fraction of the path and wraps it past
 * 1. It then redraws scale, alpha, rotation and a shadow that follows the straight chord.
 * StopAnimation fades an arrow out and then destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MoveArrow : MonoBehaviour
{
	#region Constants

	/// <summary>
	/// Start point, bent midpoint and target, as built by getPathFromPoints.
	/// </summary>
	private Vector3[] path = new Vector3[3];

	/// <summary>
	/// Fractions of the path where scale and alpha stop growing and start shrinking; recomputed per
	/// path in ShowMoveArrowAnimation from the defaults and max lengths below.
	/// </summary>
	private float endScalePercent = 0.75f;
	private float startScalePercent = 0.25f;
	private float endAlphaPercent = 0.75f;
	private float startAlphaPercent = 0.2f;

	#region setting constants

	/// <summary>
	/// Path length given to each arrow, which also sets how many arrows fit on a path.
	/// </summary>
	private const float startMinLength = 0.45f;
	private const float percentScale = 1.0f;

	private const float endScalePercentDefault = 0.75f;
	private const float startScalePercentDefault = 0.25f;
	
	private const float endScaleMaxLenght = 1.25f;
	private const float startScaleMaxLenght = 1.25f;
	
	private const float minScale = 0.25f;
	private const float maxScale = 1.0f;
	
	private const float endAlphaPercentDefault = 0.75f;
	private const float startAlphaPercentDefault = 0.2f;
	
	private const float endAlphaMaxLenght = 1.25f;
	private const float startAlphaMaxLenght = 1f;
	
	private const float minAlpha = 0f;
	private const float maxAlpha = 1.0f;

	private const float maxShadowAlpha = 0.15f;

	#endregion

	private const float fadeSpeed = 2f;

	#endregion

	#region Serialized properties

	[SerializeField]
	private SpriteRenderer arrowIcon;
	[SerializeField]
	private SpriteRenderer shadowIcon;

	#endregion
	
	#region Private properties
	
	private PlayerColor playerColor;
	private Vector3 startToTargetDeltaPosition;
	private float pathLenght;
	private bool animationRunning = false;
	private float percentPerSecond;

	/// <summary>
	/// Fade multiplier from 0 to 1 applied to both alphas; it rises while running and falls after
	/// StopAnimation.
	/// </summary>
	private float alphaScale = 0;

	#endregion

	#region Public properties

	public PlayerColor PlayerColor
	{
		get
		{
			return this.playerColor;
		}
		set
		{
			playerColor = value;
			arrowIcon.color = GlobalConsts.GetColorFromPlayerColor(playerColor);
		}
	}
	public float PercentOfMove { get; set; }

	#endregion
	#region Public methods

	public static List<MoveArrow> CreateMoveArrows(Vector3 startPosition, Vector3 targetPosition
		, float speed, PlayerColor playerColor)
	{
		List<MoveArrow> moveArrows = new List<MoveArrow>();

		Vector3[] path = getPathFromPoints(startPosition, targetPosition);

		// calculate suitable amount of arrows
		float pathLenght = iTween.PathLength(path);
		// One arrow per 0.45 units, with equal offsets: a path 2 units long gives floor(4.44) = 4
		// arrows starting at 0, 0.25, 0.5 and 0.75 of the path.
		int arrowsToSpawn = Mathf.FloorToInt(pathLenght / startMinLength);

		//preset the amount of calculated arrows
		float startPercent = pathLenght / arrowsToSpawn / pathLenght;

		for (int i = 0; i < arrowsToSpawn; i++)
		{
			GameObject moveArrowGameObject = Instantiate(Resources.Load("Troops/Move Arrow") as GameObject, startPosition, Quaternion.identity);
			MoveArrow moveArrow = moveArrowGameObject.GetComponent<MoveArrow>();
			moveArrow.PlayerColor = playerColor;

			//start movement
			moveArrow.ShowMoveArrowAnimation(path, speed, i * startPercent);

			moveArrows.Add(moveArrow);
		}

		return moveArrows;
	}
	
	public static void StopAnimations(List<MoveArrow> moveArrows)
	{
		for(int i = 0; i < moveArrows.Count; i++)
		{
			moveArrows[i].StopAnimation();
		}
	}

	#endregion
	#region Private helper static methods
	/// <summary>
	/// Pushes the midpoint sideways along the perpendicular (dy, -dx) by 5% of the 2D distance, but
	/// at least 0.27, and flips it when the target is not to the left. From (0,0) to (4,0) the
	/// midpoint becomes (2, 0.27) and to (-4,0) it is (-2, 0.27), so horizontal moves bow upward
	/// either way.
	/// </summary>
	private static Vector3[] getPathFromPoints(Vector3 startPosition, Vector3 targetPosition)
	{
		Vector3[] path = new Vector3[3];
		path[0] = startPosition;
		path[path.Length -1] = targetPosition;

		Vector3 middlePointCorrection
			= new Vector3(targetPosition.y - startPosition.y, -(targetPosition.x - startPosition.x), 0f);

		middlePointCorrection = middlePointCorrection.normalized
			* Mathf.Max(Vector2.Distance(startPosition, targetPosition) * 0.05f, 0.27f);
		
		if(targetPosition.x - startPosition.x >= 0)
		{
			middlePointCorrection *= -1;
		}
		path[path.Length -2] = (startPosition + targetPosition) / 2 + middlePointCorrection;

		return path;
	}

	#endregion
	#region Public methods
	
	public void ShowMoveArrowAnimation(Vector3 startPosition, Vector3 targetPosition
		, float speed, float startPercentOfMove = 0)
	{
		path = getPathFromPoints(startPosition, targetPosition);

		ShowMoveArrowAnimation(path, speed, startPercentOfMove);
	}

	/// <summary>
	/// The scale ramp ends at the larger of 1 - 1.25/length and 0.75 and starts at the smaller of
	/// 1.25/length and 0.25. So a 10-unit path keeps full size from 0.125 to 0.875, while a 2-unit
	/// path uses 0.25 to 0.75. percentPerSecond is speed / length, so the arrow moves at the given
	/// world speed whatever the path length. Starting alphaScale at 0 fades it in over half a
	/// second.
	/// </summary>
	public void ShowMoveArrowAnimation(Vector3[] path
		, float speed, float startPercentOfMove = 0)
	{
		PercentOfMove = startPercentOfMove;
		alphaScale = 0;

		this.path = path;
		pathLenght = iTween.PathLength(path);
		startToTargetDeltaPosition = path[path.Length - 1] - path[0];

		endScalePercent = Mathf.Max(1 - (endScaleMaxLenght/pathLenght), endScalePercentDefault);
		startScalePercent = Mathf.Min((startScaleMaxLenght/pathLenght), startScalePercentDefault);

		endAlphaPercent = Mathf.Max(1 - (endAlphaMaxLenght/pathLenght), endAlphaPercentDefault);
		startAlphaPercent = Mathf.Min((startAlphaMaxLenght/pathLenght), startAlphaPercentDefault);
		
		float remainingTime = pathLenght / speed;
		percentPerSecond = 1.0f / remainingTime;
		
		updateViewToCurrentPercentOfMove();

		animationRunning = true;
	}

	/// <summary>
	/// The arrow keeps moving while it fades out and is destroyed only once alphaScale reaches 0,
	/// about half a second after being fully visible.
	/// </summary>
	public void StopAnimation()
	{
		animationRunning = false;

		StartCoroutine(DestoryArrowWhenNotVisible());
	}

	private IEnumerator DestoryArrowWhenNotVisible()
	{
		yield return new WaitUntil(() => alphaScale <= 0);
		Destroy(gameObject);
	}
	
	#endregion
	#region Unity methods

	void Update()
	{
		// Subtracting 1 instead of resetting to 0 keeps the leftover progress, so evenly spaced
		// arrows stay evenly spaced as they loop.
		PercentOfMove += percentPerSecond * Time.deltaTime;
		if(PercentOfMove > 1.0f)
		{
			PercentOfMove--;
		}

		if(animationRunning)
		{
			alphaScale = Mathf.Min(alphaScale + fadeSpeed * Time.deltaTime, 1f);
		}
		else
		{
			alphaScale = Mathf.Max(alphaScale - fadeSpeed * Time.deltaTime, 0f);
		}

		updateViewToCurrentPercentOfMove();
	}

	#endregion
	#region Private methods

	private void updateViewToCurrentPercentOfMove()
	{
		float scale = getValueForPercent(PercentOfMove, startScalePercent, endScalePercent, minScale, maxScale);
		float alpha = getValueForPercent(PercentOfMove, startAlphaPercent, endAlphaPercent, minAlpha, maxAlpha) * alphaScale;
		float shadowAlpha = getValueForPercent(PercentOfMove, startAlphaPercent, endAlphaPercent, minAlpha, maxShadowAlpha) * alphaScale;

		transform.localScale = Vector3.one * scale;

		Color iconColor = arrowIcon.color;
		Color shadowColor = shadowIcon.color;
		iconColor.a = alpha;
		shadowColor.a = shadowAlpha;

		arrowIcon.color = iconColor;
		shadowIcon.color = shadowColor;

		//aktualizacja pozycji
		// wraz z PercentOfMove pozycja jest przesywana do ostatniego punktu w tablicy paths
		Vector3 position = iTween.PointOnPath(path, PercentOfMove);
		// Direction comes from the step between the current and the new position; Vector2.Angle is
		// unsigned, so downward steps get a negated angle.
		Vector2 deltaDisPosition = position - transform.position;

		Quaternion spriteQuaternion = transform.rotation;
		Vector3 eulerAnglesRotation = spriteQuaternion.eulerAngles;
		eulerAnglesRotation.z = Vector2.Angle(Vector2.right, deltaDisPosition);
		if(deltaDisPosition.y < 0)
		{
			eulerAnglesRotation.z = -eulerAnglesRotation.z;
		}

		spriteQuaternion.eulerAngles = eulerAnglesRotation;
		transform.rotation = spriteQuaternion;
		transform.position = position;
		
		// The shadow moves along the straight chord from start to target at the same fraction, so
		// it trails beneath the arrow's bowed path.
		Vector3 shadowPosition = path[0] + startToTargetDeltaPosition * PercentOfMove;

		shadowIcon.transform.position = shadowPosition;
	}

	/// <summary>
	/// Trapezoid profile: maxValue between startPercent and endPercent, with linear ramps up from
	/// minValue before and back down to minValue after. With end 0.75, min 0.25 and max 1, percent
	/// 0.9 gives 1 - 0.75 × 0.6 = 0.55.
	/// </summary>
	private static float getValueForPercent(float percentofMove
										, float startPercent
										, float endPercent
	                                    , float minValue
	                                    , float maxValue)
	{
		float returnValue = maxValue;
		if(percentofMove > endPercent)
		{
			returnValue = maxValue - ((maxValue - minValue) * ((percentofMove - endPercent) / (1- endPercent)));
		}
		else if(percentofMove < startPercent)
		{
			returnValue = minValue + ((maxValue - minValue) * (percentofMove / startPercent));
		}

		return returnValue;
	}
	#endregion
}
