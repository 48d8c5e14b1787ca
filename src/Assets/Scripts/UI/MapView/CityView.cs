using System.Collections;
using UnityEngine;

/// <summary>
/// A player's cities in a region (or the start city): the city sprite with the number of cities and their power,
/// and the mountain icon when the player owns the region's mountain city.
/// </summary>
public class CityView : PlayerElementOnBoardView
{
	[SerializeField]
	private TextMesh cityPowerText;
	[SerializeField]
	private SpriteRenderer mountainCityIcon;

	private Vector3 visibleScale = Vector3.one;
	private IEnumerator buildCityAnimation;

	public bool MountainCityIconIsVisible
	{
		set { mountainCityIcon.enabled = value; }
	}

	/// <summary>
	/// Hides the base Awake with new, so base.Awake is called explicitly. The scale set on the
	/// prefab is recorded as the full size that growCity and SetAsVisible restore.
	/// </summary>
	protected new void Awake()
	{
		base.Awake();
		visibleScale = transform.localScale;
	}

	public void SetAmount(int cityCount, int cityPower)
	{
		SetAmount(cityCount);
		cityPowerText.text = cityPower.ToString();
	}

	/// <summary>
	/// The city grows out of the board (not with iTween: changing the amount stops the object's tweens).
	/// </summary>
	public void ShowBuildCityAnimation()
	{
		SetAsVisible();
		buildCityAnimation = growCity();
		StartCoroutine(buildCityAnimation);
	}

	public void SetAsVisible()
	{
		// A growth still running would keep writing the scale on later frames, so it is stopped
		// before the full size is set.
		if (buildCityAnimation != null)
		{
			StopCoroutine(buildCityAnimation);
			buildCityAnimation = null;
		}
		transform.localScale = visibleScale;
	}

	private IEnumerator growCity()
	{
		float duration = AnimationsConsts.BuildCityAnimationDuration;
		float time = 0f;

		while (time < duration)
		{
			float progress = time / duration;
			// Ease-out cubic on the scale. At progress 0.5 the city is at 1 - 0.5^3 = 0.875 of
			// full size.
			transform.localScale = visibleScale * (1f - Mathf.Pow(1f - progress, 3f));
			yield return null;
			time += Time.deltaTime;
		}

		// The loop ends before progress reaches 1, so the last frame snaps to the exact full size.
		transform.localScale = visibleScale;
		buildCityAnimation = null;
	}
}
