/*
 * Panel showing up to six exposed cards taken from the shared GameState. Start builds six cost
 * icons and six card backgrounds. Card views sit in LayoutElement slots that addNewCardSlot and
 * addNewCardToSlot create on demand, and smallCards and smallCardsSlots are kept index-aligned
 * with the exposed card list. Refresh re-reads cards, costs, affordability and ship anchors and
 * trims surplus views. ShowNewCardAnimation collapses the slot of a hidden card, slides new cards
 * in from below and then refreshes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class SmallCardsPanel : EdgePinedPanel {
	#region delegates
	public delegate void OnSmallCardSelectedHandler(int selectedCardIndex);
	#endregion

	#region member variables
	[SerializeField]
	private GameObject smallCardViewPrefab;

	[SerializeField]
	private GameObject smallCardBackgroundPrefab;

	[SerializeField]
	private GameObject cardCostSlotPrefab;

	[SerializeField]
	private LayoutGroup costIconsContainer;

	[SerializeField]
	private LayoutGroup cardsContainer;

	[SerializeField]
	private LayoutGroup cardBackgroundsContainer;

	[SerializeField]
	private Animator backgroundGlowAnimatior;

	private List<SmallCardView> smallCards = new List<SmallCardView> ();

	/// <summary>
	/// Set while proceedNewCardAnimation runs; Refresh does nothing during that time, so it cannot
	/// add or remove views in the middle of the animation.
	/// </summary>
	private bool newCardAnimationProceeding = false;

	public event OnSmallCardSelectedHandler OnSmallCardSelected;
	#endregion

	private List<LayoutElement> smallCardsSlots = new List<LayoutElement> ();

	private List<CardCostIcon> costIcons = new List<CardCostIcon> ();
	#region properties

	/// <summary>
	/// Kept so that card views created later start with the same selectable state as the existing
	/// ones.
	/// </summary>
	public bool Selectable {
		get;
		private set;
	}

	public bool IsNewCardAnimationProceeding {
		get {
			return this.newCardAnimationProceeding;
		}
	}
	#endregion

	#region monobehaviour methods
	protected void Start () {
		base.Start ();

		GameState gameState = GameState.GameStateInstance;

		//Create cost icons and cards background
		for(int i = 0; i < 6; ++i) {
			//create cost icon
			GameObject costSlot = GameObject.Instantiate(this.cardCostSlotPrefab);
			costSlot.transform.SetParent(this.costIconsContainer.transform, false);
			this.costIcons.Add(costSlot.GetComponentInChildren<CardCostIcon>());

			if(gameState != null) {
				this.costIcons[i].Setup(gameState.GetExposedCardCost(i));
			}

			//create background
			GameObject cardBackground = GameObject.Instantiate(this.smallCardBackgroundPrefab);
			cardBackground.transform.SetParent(this.cardBackgroundsContainer.transform, false);
		}
	}
	#endregion

	/// <summary>
	/// An index outside the current slots gives Vector3.zero instead of an error.
	/// </summary>
	public Vector3 GetWolrdPositionOfSmallCardSlot(int cardSlotIndex) {
		Vector3 position = Vector3.zero;

		if (cardSlotIndex >= 0 && cardSlotIndex < this.smallCardsSlots.Count) {
			position = smallCardsSlots [cardSlotIndex].transform.position;
		}

		return position;
	}

	public void SetSelectableCardsState(bool selectable) {
		this.Selectable = selectable;

		for (int i = 0; i < this.smallCards.Count; ++i) {
			this.smallCards [i].Selectable = selectable;
		}
	}

	public void Refresh() {
		GameState gameState = GameState.GameStateInstance;
		if (gameState != null && !this.newCardAnimationProceeding) {
			List<Card> exposedCards = gameState.GetExposedCardsList ();

			for (int i = 0; i < exposedCards.Count; ++i) {
				// A card is unaffordable only during the action phase of an unfinished game when
				// the current player cannot select it. It is shaded as unavailable when it is
				// unaffordable, when the game has ended, or outside the action phase.
				bool isUnaffordable = gameState.GamePhase == GamePhase.Action &&
				!gameState.CanCurrentPlayerSelectCard (i) && gameState.IsCurrentGameEnded == false;
				bool isUnavailable = (gameState.IsCurrentGameEnded || isUnaffordable || gameState.GamePhase != GamePhase.Action);

				// When the loop reaches the first index with no view, a slot and a view are
				// created so that smallCards[i] exists for the lines below.
				if (i == this.smallCards.Count) {
					this.addNewCardToSlot(this.addNewCardSlot());
				}

				int cardCost = gameState.GetExposedCardCost (i);
				// A null entry keeps its view and slot but hides the view; proceedNewCardAnimation
				// later looks for such a hidden view and removes its slot.
				if (exposedCards [i] != null) {
					this.smallCards [i].gameObject.SetActive(true);

					this.smallCards [i].Setup (exposedCards [i], cardCost, isUnaffordable);
					this.smallCards [i].SetupShade (isUnavailable);

					// The anchor is shown when the current player has at least one ship action on
					// this card; the out cost is not used here.
					if (gameState.SeaMapRulesApplied) {
						List<ActionInfo> shipActions;
						int shipCost;
						gameState.CanCurrentPlayerAddShipToExposedCard (i, out shipActions, out shipCost);
						this.smallCards [i].SetupAnchor (shipActions.Count > 0);
					} else {
						this.smallCards [i].SetupAnchor (false);
					}
				} else {
					this.smallCards [i].gameObject.SetActive (false);
				}

				this.costIcons [i].Setup (cardCost, isUnaffordable);
			}

			// Surplus views and their slots are removed from the end backwards, so RemoveAt never
			// shifts an index still to be visited. Both the view and its slot object are
			// destroyed.
			if (this.smallCards.Count > exposedCards.Count) {
				for (int i = this.smallCards.Count - 1; i >= exposedCards.Count; --i) {
					GameObject cardObject = this.smallCards [i].gameObject;
					GameObject cardSlotObject = this.smallCardsSlots [i].gameObject;

					this.smallCards.RemoveAt (i);
					this.smallCardsSlots.RemoveAt (i);

					GameObject.Destroy (cardObject);
					GameObject.Destroy(cardSlotObject);
				}
			}

			// Cost icons past the last exposed card are set to their cost without the unaffordable
			// flag.
			for (int i = this.costIcons.Count - 1; i >= exposedCards.Count; --i) {
				int cardCost = gameState.GetExposedCardCost (i);

				this.costIcons [i].Setup(cardCost);
			}
		}
	}

	public void SetGlowAnimation(bool visible) {
		// Name of a bool parameter that must exist on the glow animator's controller.
		string animationCondition = "Glow On";

		this.backgroundGlowAnimatior.SetBool (animationCondition, visible);
	}

	public void ShowNewCardAnimation() {
		this.StartCoroutine (proceedNewCardAnimation ());
	}

	/// <summary>
	/// Only the first hidden view is removed, so at most one empty slot collapses per call. Its
	/// slot shrinks to zero preferred size over 0.35 s before it is destroyed, so the layout closes
	/// the gap gradually.
	/// </summary>
	private IEnumerator proceedNewCardAnimation() {
		GameState gameState = GameState.GameStateInstance;
		if(gameState != null && this.smallCards.Count > 0) {
			this.newCardAnimationProceeding = true;

			LayoutElement smallCardSlotToRemove = null;
			List<Card> cardsToShow = gameState.GetExposedCardsList ();

			for (int i = 0; i < this.smallCards.Count; ++i) {
				if(!this.smallCards[i].gameObject.activeSelf) {
					this.smallCards.RemoveAt(i);
					smallCardSlotToRemove = this.smallCardsSlots [i];
					this.smallCardsSlots.RemoveAt(i);
					break;
				}
			}

			if(smallCardSlotToRemove != null) {
				yield return this.StartCoroutine (iTweenUI.ChangeLayoutElementPreferredSizeToSize (smallCardSlotToRemove, Vector2.zero, 0.35f, iTween.EaseType.easeInSine));
			}

			if(smallCardSlotToRemove != null) {
				GameObject.Destroy(smallCardSlotToRemove.gameObject);
			}

			// Each missing card gets a new slot and a view placed one panel height below. The
			// coroutine waits for each slide to finish before adding the next card, so new cards
			// arrive one after another.
			for (int i = this.smallCards.Count; i < cardsToShow.Count; ++i) {
				SmallCardView newCard = this.addNewCardToSlot (this.addNewCardSlot ());

				RectTransform newCardRectTransform = newCard.GetComponent<RectTransform> ();
				RectTransform smallCardsPanelRectTransform = this.transform as RectTransform;

				newCardRectTransform.anchoredPosition = new Vector2 (0.0f, -smallCardsPanelRectTransform.rect.height);

				// New cards are first set up as affordable; the Refresh at the end applies the
				// real affordability, shading and anchors.
				newCard.Setup (cardsToShow [i], gameState.GetExposedCardCost (i), false);

				yield return this.StartCoroutine (iTweenUI.MoveRectTransformToAnchoredPosition (newCardRectTransform, Vector2.zero, 0.35f, this, iTween.EaseType.easeInSine));
			}

			// Cleared before the final Refresh so that this Refresh is not skipped.
			this.newCardAnimationProceeding = false;
		} else {
			yield return new WaitForEndOfFrame ();
		}

		this.Refresh ();
	}

	public void OnSmallCardsPanelVisbleSwitchClicked() {
		this.startPanelVisibleAnimation (!this.IsVisbile);
	}

	/// <summary>
	/// Reports the view's position in smallCards, which is the exposed card index while the lists
	/// stay aligned; a view not in the list gives -1.
	/// </summary>
	private void OnCardClicked(SmallCardView card) {
		int cardIndex = this.smallCards.IndexOf (card);

		if (this.OnSmallCardSelected != null) {
			this.OnSmallCardSelected (cardIndex);
		}
	}

	private LayoutElement addNewCardSlot() {
		LayoutElement smallCardSlot = null;

		// Allows at most six slots. Once that limit is reached this returns null, and
		// addNewCardToSlot then creates nothing.
		if (this.smallCardsSlots.Count < 6) {
			GameObject smallCardSlotObject = new GameObject ("Small Card Slot");
			smallCardSlot = smallCardSlotObject.AddComponent <LayoutElement>();

			RectTransform cardsContainerRectTransform = this.cardsContainer.GetComponent<RectTransform> ();

			// Each slot takes a sixth of the container's width and its full height; for example, a
			// container 600 units wide gives 100-unit slots.
			smallCardSlot.preferredWidth = cardsContainerRectTransform.rect.width / 6;
			smallCardSlot.preferredHeight = cardsContainerRectTransform.rect.height;

			smallCardSlotObject.transform.SetParent (this.cardsContainer.transform, false);
			this.smallCardsSlots.Add (smallCardSlot);
		}

		return smallCardSlot;
	}

	private SmallCardView addNewCardToSlot(LayoutElement cardSlot) {
		SmallCardView newSmallCardView = null;

		if (cardSlot != null) {
			GameObject newSmallCardViewObject = GameObject.Instantiate (this.smallCardViewPrefab);

			newSmallCardViewObject.transform.SetParent (cardSlot.transform, false);
			newSmallCardView = newSmallCardViewObject.GetComponent<SmallCardView> ();

			this.smallCards.Add (newSmallCardView);

			// Subscribing here and copying Selectable means every created view reports its clicks
			// to this panel and matches the panel's current selectable state.
			newSmallCardView.OnCardClicked += this.OnCardClicked;

			newSmallCardView.Selectable = this.Selectable;
		}

		return newSmallCardView;
	}
}
