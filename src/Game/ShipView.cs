/*
 * Animated ship that travels once between two world positions and then destroys itself.
 * AnimateShipBetweenPositions instantiates the ship prefab from Resources, records the owner's id
 * and color, and calls MakeAnimationBetweenPosition. That method stores the endpoints and runs a
 * coroutine that queues iTween scale, fade and move tweens. When the move finishes, iTween calls
 * OnAnimationCompleted, which raises OnShipAnimationEnded with the ship and then destroys its
 * GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShipView : MonoBehaviour {
	#region constants
	public delegate void OnShipAnimationEndedHandler (ShipView shipView);

	/// <summary>
	/// Public so callers can time their own steps to a ship's arrival; it is also the default
	/// travel time.
	/// </summary>
	public const float ShipAnimationDuration = 1.2f;
	private const float shipFadeAnimaitonDuration = 0.4f;

	private const string shipPrefabPath = "Troops/Ship";
	#endregion

	#region member variables
	protected PlayerColor ownerColor;

	private List<SpriteRenderer> sprites = new List<SpriteRenderer> ();

	/// <summary>
	/// Stays -1 unless a ship is set up through AnimateShipBetweenPositions.
	/// </summary>
	protected int ownerPlayerId = -1;

	public event OnShipAnimationEndedHandler OnShipAnimationEnded;
	#endregion

	#region properties

	public PlayerColor PlayerColor {
		get {
			return this.ownerColor;
		}
	}

	public int PlayerId {
		get {
			return this.ownerPlayerId;
		}

		protected set {
			this.ownerPlayerId = value;
		}
	}

	public Vector3 StartPosition {
		get;
		protected set;
	}

	public Vector3 TargetPosition {
		get;
		protected set;
	}
	#endregion

	/// <summary>
	/// Returns null when the loaded prefab has no ShipView component; the handler is then never
	/// attached.
	/// </summary>
	public static ShipView AnimateShipBetweenPositions(PlayerColor ownerColor, int playerId, Vector3 startPosition, Vector3 endPosition, OnShipAnimationEndedHandler onShipAnimationEndedHandler = null) {
		GameObject shipObject = GameObject.Instantiate (Resources.Load (ShipView.shipPrefabPath)) as GameObject;
		ShipView shipView = shipObject.GetComponent<ShipView> ();

		if (shipView != null) {
			if (onShipAnimationEndedHandler != null) {
				shipView.OnShipAnimationEnded += onShipAnimationEndedHandler;
			}

			shipView.PlayerId = playerId;
			shipView.setOwnerColor (ownerColor);
			shipView.MakeAnimationBetweenPosition (startPosition, endPosition, ShipView.ShipAnimationDuration);
		}

		return shipView;
	}

	void Start() {

	}

	protected void setOwnerColor(PlayerColor playerColor) {
		this.ownerColor = playerColor;
	}

	public void MakeAnimationBetweenPosition(Vector3 startPosition, Vector3 endPosition, float animationDuration = ShipView.ShipAnimationDuration) {
		this.StartPosition = startPosition;
		this.TargetPosition = endPosition;

		this.StartCoroutine (this.animationBetweenPositions (startPosition, endPosition, animationDuration));
	}

	/// <summary>
	/// iTween.Stop clears any tweens already on this object, so calling this again on a moving ship
	/// replaces its animation instead of stacking a second one. A frame then passes before the new
	/// tweens start.
	/// </summary>
	protected IEnumerator animationBetweenPositions(Vector3 startPosition, Vector3 endPosition, float animationDuration) {
		iTween.Stop(this.gameObject);

		yield return new WaitForEndOfFrame ();

		float deltaX = endPosition.x - startPosition.x;

		Vector3 maxScale = Vector3.one;
		// Vector3.forward is (0,0,1), so minScale is the collapsed size the ship shrinks to before
		// it arrives.
		Vector3 minScale = Vector3.forward;

		// A leftward trip mirrors the sprite by targeting an x scale of -1.
		if (deltaX < 0) {
			maxScale.x = -maxScale.x;
		}

		this.transform.position = startPosition;

		// Unless the ship is already collapsed, its current x scale is multiplied by the sign of
		// the target, so on a leftward trip it is negated before the grow tween starts.
		if(this.transform.localScale != minScale) {
			Vector3 scale = this.transform.localScale;
			scale.x *= Mathf.Sign(maxScale.x);
			this.transform.localScale  = scale;
		}

		iTween.ScaleTo(this.gameObject, maxScale, shipFadeAnimaitonDuration);

		Hashtable iTweenHash = iTween.Hash("alpha", 1, "time", shipFadeAnimaitonDuration, "easetype", iTween.EaseType.easeInExpo);
		iTween.FadeTo (this.gameObject, iTweenHash);

		// The shrink and fade-out are delayed so they end exactly when the move does. With the
		// default 1.2 s trip they start at 0.8 s and last 0.4 s.
		iTweenHash = iTween.Hash("scale", minScale, "time", shipFadeAnimaitonDuration, "delay", animationDuration - shipFadeAnimaitonDuration, "easetype", iTween.EaseType.easeInExpo);
		iTween.ScaleTo(this.gameObject, iTweenHash);

		iTweenHash = iTween.Hash("alpha", 0, "time", shipFadeAnimaitonDuration, "delay", animationDuration - shipFadeAnimaitonDuration, "easetype", iTween.EaseType.easeInExpo);
		iTween.FadeTo (this.gameObject, iTweenHash);

		// oncomplete names OnAnimationCompleted as a string that iTween sends to this GameObject,
		// so renaming that method silently stops the end event and the self-destruction.
		iTweenHash = iTween.Hash("position", endPosition, "time", animationDuration, "oncomplete", "OnAnimationCompleted", "oncompletetarget",
			this.gameObject, "easetype", iTween.EaseType.easeInExpo);
		iTween.MoveTo(this.gameObject, iTweenHash);
	}

	/// <summary>
	/// Handlers run before the GameObject is destroyed, so they can still read the ship's
	/// positions, id and color.
	/// </summary>
	private void OnAnimationCompleted() {
		if (this.OnShipAnimationEnded != null) {
			this.OnShipAnimationEnded (this);
		}

		GameObject.Destroy (this.gameObject);
	}
}
