/*
 * Base view for the small expansion cards. Start picks up an optional Button on the same object
 * and routes its clicks to OnClicked, which raises OnCardClicked. Selectable and SetUsedStatus act
 * through that button and skip it when none is present. SetUsedStatus also plays a flip animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallExpansionCardView : MonoBehaviour {
	#region delegates
	public delegate void OnCardClickedHandler(SmallExpansionCardView cardView);
	#endregion

	#region member variables
	/// <summary>
	/// Not serialized: filled by GetComponent in Start, so it is null before Start runs and stays
	/// null when no Button is attached.
	/// </summary>
	protected Button cardButton;

	[SerializeField]
	protected Image reverseImage;

	[SerializeField]
	protected Image redGlowImage;

	[SerializeField]
	private Animator animator;

	public event OnCardClickedHandler OnCardClicked;

	private const string flipUpAnimationName = "Flip Up";
	private const string flipOverAnimationName = "Flip Over";
	#endregion

	#region properties

	public bool Selectable {
		get {
			bool selectable = false;

			if (this.cardButton != null) {
				selectable = this.cardButton.enabled;
			}

			return selectable;
		}

		set {
			if(this.cardButton != null) {
				this.cardButton.enabled = value;
			}
		}
	}
	#endregion

	protected virtual void Start () {
		this.cardButton = this.GetComponent<Button> ();

		if (this.cardButton != null) {
			this.cardButton.onClick.AddListener (() => {  	
				this.OnClicked ();
			});
		}
	}

	#region events handlers
	protected virtual void OnClicked() {
		if(this.OnCardClicked != null) {
			this.OnCardClicked (this);
		}
	}
	#endregion

	public virtual void SetUsedStatus(bool used) {
		string animationName = used == true ? SmallExpansionCardView.flipOverAnimationName : SmallExpansionCardView.flipUpAnimationName;

		// The animation plays only when layer 0 is not already in that state, so a repeated call
		// with the same flag does not restart the flip.
		if(!this.animator.GetCurrentAnimatorStateInfo(0).IsName(animationName)) {
			this.animator.Play (animationName);
		}

		if(this.cardButton != null) {
			this.cardButton.interactable = !used;
		}
	}
}
