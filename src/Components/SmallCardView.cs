/*
 * Small view of one exposed card. The select button's enabled flag backs Selectable, and a click
 * raises OnCardClicked with the view itself. Setup chooses between the main action set and the
 * alternative layout. SetupShade fades a shading overlay, and SetupAnchor toggles an optional
 * anchor icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SmallCardView : CardView {
	#region delegates
	public delegate void OnCardClickedHandler(SmallCardView cardView);
	#endregion

	#region member variables
	[SerializeField]
	private Image alternativeImage;

	[SerializeField]
	private Button selectButton;

	[SerializeField]
	private Image shadingImage;

	[SerializeField]
	private ActionsSetView mainActionSetView;

	[SerializeField]
	private Image anchorImage;

	public event OnCardClickedHandler OnCardClicked;
	#endregion

	#region properties
	/// <summary>
	/// Declared with new, so it hides the base Selectable only when accessed through a
	/// SmallCardView reference; through a CardView reference the base member is used.
	/// </summary>
	public new bool Selectable {
		get {
			return this.selectButton.enabled;
		}

		set {
			this.selectButton.enabled = value;
		}
	}
	#endregion

	#region monobehaviour methods
	protected new void Start () {
		base.Start ();
	}

	#endregion

	#region UI Actions handlers

	public void OnClicked() {
		if(this.OnCardClicked != null) {
			this.OnCardClicked (this);
		}
	}
	#endregion

	/// <summary>
	/// The shade object is activated in both branches so the fade-out has an active image to run
	/// on. It fades to the unaffordable alpha, or out, over 0.4 seconds.
	/// </summary>
	public void SetupShade(bool shadeOn) {
		this.shadingImage.gameObject.SetActive (true);
		if(shadeOn) {
			this.StartCoroutine (iTweenUI.FadeImageToAlpha (this.shadingImage, AnimationsConsts.UnaffordableCardShadeImageAlphaValue, 0.4f, iTween.EaseType.easeInExpo));
		} else {
			this.StartCoroutine (iTweenUI.FadeOutImage (this.shadingImage, 0.4f, iTween.EaseType.easeInExpo));
		}
	}

	public void SetupAnchor(bool anchorVisible) {
		// The anchor image is optional in the prefab, so a missing reference is simply skipped.
		if (this.anchorImage != null) {
			this.anchorImage.gameObject.SetActive (anchorVisible);
		}
	}

	/// <summary>
	/// Cards with an alternative show actionsSet1 and the alternative image and hide the main
	/// action set; other cards do the reverse. A null card leaves all three as base.Setup left
	/// them.
	/// </summary>
	public override void Setup(Card card, int cost, bool unaffordable) {
		base.Setup (card, cost, unaffordable);

		if (card != null) {
			this.mainActionSetView.gameObject.SetActive (!card.HasAlternative);

			this.actionsSet1.gameObject.SetActive (card.HasAlternative);

			this.alternativeImage.gameObject.SetActive (card.HasAlternative);

			this.mainActionSetView.Setup (card.ActionsInfo, unaffordable);
		}
	}
}
