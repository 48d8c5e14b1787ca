/*
 * Shows one enlarged card at a time over the game UI. Taps on the regular or expansion small-card
 * panels create a big card view from a prefab, fill it from GameState and animate it in from the
 * tapped slot. Tapping the same slot again closes it. The big view's own events either close it or
 * select it. Selecting makes the card fly toward the current player's area and then raises
 * OnCardSelected or OnExpansionCardSelected. Refresh supplies the selection-expected flag and the
 * players panel that both the glow and the fly target rely on.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardsPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject bigCardViewPrefab;

    [SerializeField]
    private GameObject bigBuildersCardPrefab;

    [SerializeField]
    private GameObject bigSettlersCardPrefab;

    [SerializeField]
    private SmallCardsPanel smallCardsPanel;

    [SerializeField]
    private SmallExpansionCardsPanel smallExpansionCardsPanel;

    [SerializeField]
    private BigBuildersCardView bigBuilldersCardView;

    [SerializeField]
    private BigSettlersCardView bigSettlersCardView;

    private BigCardView presentedCardView;

    /// <summary>
    /// Index of the exposed card shown enlarged, or nonCardIndex (-1) when none is; it stays -1
    /// while an expansion card is shown.
    /// </summary>
    private int selectedCardIndex = nonCardIndex;

    /// <summary>
    /// Cached from the last Refresh call and used only to decide the small cards' glow.
    /// </summary>
    private bool isCardSelectionOperationExpected;

    public delegate void OnCardSelectedHandler(int cardId, int actionSetID, bool addShip);

    public event OnCardSelectedHandler OnCardSelected;

    public delegate void OnExpansionCardSelectedHandler(ExpansionCardType expansionCardType);

    public event OnExpansionCardSelectedHandler OnExpansionCardSelected;

    public delegate void OnCardPresentedHandler(int cardId);

    public event OnCardPresentedHandler OnCardPresented;

    public delegate void OnExpansionCardPresentedHandler(ExpansionCardType expansionCardType);

    public event OnExpansionCardPresentedHandler OnExpansionCardPresented;

    public delegate void OnCardHideHandler(int cardId);

    public event OnCardHideHandler OnCardHide;

    private const int nonCardIndex = -1;

    /// <summary>
    /// Counterpart of selectedCardIndex for expansion cards, where Unknown means none is shown.
    /// </summary>
    private ExpansionCardType selectedExpansionCardType = ExpansionCardType.Unknown;

    /// <summary>
    /// Becomes false as soon as HidePresentedCard drops the reference, even while the dismiss or
    /// fly animation may still be playing.
    /// </summary>
    public bool IsAnyCardPresented
    {
        get
        {
            return bigCard != null;
        }
    }

    public bool IsNewCardAnimationProceeding
    {
        get
        {
            return smallCardsPanel.IsNewCardAnimationProceeding;
        }
    }

    /// <summary>
    /// The single presented view, regular or expansion. Every show path and HidePresentedCard go
    /// through this one reference.
    /// </summary>
    private BigCardView bigCard;

    /// <summary>
    /// Set by Refresh and used only as the fly target when a card is selected; while it is null,
    /// selected cards fly to this panel's local origin.
    /// </summary>
    PlayersPanel playersPanel;

    /// <summary>
    /// Reads activeInHierarchy, so it is false when an inactive parent hides the panel even if the
    /// panel itself is active. With no panel assigned, it reads false and setting it does nothing.
    /// </summary>
    public bool ExpansionCardsPanelVisible
    {
        get
        {
            bool toReturn = false;

            if (smallExpansionCardsPanel != null)
            {
                toReturn = smallExpansionCardsPanel.gameObject.activeInHierarchy;
            }

            return toReturn;
        }
        set
        {
            if (smallExpansionCardsPanel != null)
            {
                smallExpansionCardsPanel.gameObject.SetActive(value);
            }
        }
    }

    void Start()
    {
        smallCardsPanel.OnSmallCardSelected += OnSmallCardSelected;
        smallExpansionCardsPanel.OnSmallExpansionCardSelected += OnSmallExpansionCardSelected;
    }

    /// <summary>
    /// Must be called before selection for the glow and the fly target to be right. The expansion
    /// panel is refreshed only while it is visible.
    /// </summary>
    public void Refresh(bool isCardSelectionOperationExpected, PlayersPanel playersPanelToTargetGoodsAnimations)
    {
        this.isCardSelectionOperationExpected = isCardSelectionOperationExpected;
        this.playersPanel = playersPanelToTargetGoodsAnimations;

        if (smallCardsPanel != null)
        {
            smallCardsPanel.Refresh();
            refreshSmallCardsPanelGlowState();
        }

        if (ExpansionCardsPanelVisible)
        {
            smallExpansionCardsPanel.Refresh();
        }
    }

    /// <summary>
    /// The regular flag goes to the small cards and any open big card. The expansion flag goes to
    /// the expansion panel and to the builders and settlers views, which ShowExpansionCard replaces
    /// with each newly created instance.
    /// </summary>
    public void SetSelectableCardsState(bool selectable, bool expansionCardsSelectable)
    {
        smallCardsPanel.SetSelectableCardsState(selectable);

        if (bigCard != null)
        {
            bigCard.Selectable = selectable;
        }

        if (ExpansionCardsPanelVisible)
        {
            smallExpansionCardsPanel.SetSelectableCardsState(expansionCardsSelectable);
        }

        if (bigBuilldersCardView != null)
        {
            bigBuilldersCardView.Selectable = expansionCardsSelectable;
        }
        if (bigSettlersCardView != null)
        {
            bigSettlersCardView.Selectable = expansionCardsSelectable;
        }
    }

    public void ShowNewCardAnimation()
    {
        smallCardsPanel.ShowNewCardAnimation();
    }

    private void refreshSmallCardsPanelGlowState()
    {
        // Small cards glow only while a selection is expected and nothing is enlarged; for
        // example, expected true with a card open gives false.
        smallCardsPanel.SetGlowAnimation(isCardSelectionOperationExpected && !IsAnyCardPresented);
    }

    /// <summary>
    /// Negative indexes are ignored. A different index closes whatever is shown, including an
    /// expansion card, since both share bigCard, and then opens the new one. The same index just
    /// closes it.
    /// </summary>
    private void OnSmallCardSelected(int newSelectedCardIndex)
    {
        if (newSelectedCardIndex >= 0)
        {
            if (newSelectedCardIndex != selectedCardIndex)
            {
                HidePresentedCard();
                ShowBigCard(newSelectedCardIndex);
            }
            else // Ten sam card pod filtrem. Traktujemy jako zamkniecie karty.
            {
                HidePresentedCard();
            }
        }
    }

    /// <summary>
    /// Same toggle logic as for regular cards, with Unknown playing the role of the ignored
    /// negative index.
    /// </summary>
    private void OnSmallExpansionCardSelected(ExpansionCardType expansionCardType)
    {
        if (expansionCardType != ExpansionCardType.Unknown)
        {
            if (expansionCardType != selectedExpansionCardType)
            {
                HidePresentedCard(); // Poprzednio podswietlona
                ShowExpansionCard(expansionCardType);
            }
            else // Ten sam card pod filtrem. Traktujemy jako zamkniecie karty.
            {
                HidePresentedCard();
            }
        }      
    }

    /// <summary>
    /// Out-of-range indexes are ignored. This method does not close an already presented card
    /// itself; OnSmallCardSelected calls HidePresentedCard first.
    /// </summary>
    public void ShowBigCard(int cardIndex, bool fromReplay = false)
    {
        var gs = GameState.GameStateInstance;

        if (cardIndex >= 0 && cardIndex < gs.NumberOfExposedCards)
        {
            int cost = gs.GetExposedCardCost(cardIndex);
            bool cannotAfford = !gs.CanCurrentPlayerSelectCard(cardIndex);

            // In a replay only the unaffordable look is suppressed; Selectable below is still
            // computed from the live game state and the small panel.
            if(fromReplay)
            {
                cannotAfford = false;
            }

            bigCard = Instantiate(bigCardViewPrefab).GetComponent<BigCardView>();
            bigCard.Setup(gs.GetExposedCard(cardIndex), cost, cannotAfford);
            bigCard.Selectable = gs.IsCardSelectionOperationExpected && gs.CanCurrentPlayerSelectCard(cardIndex) && smallCardsPanel.Selectable;
            bigCard.OnActionsSetSelected += OnBigCardSelected;
            bigCard.OnCardCloseClicked += OnBigCardCloseClicked;

            // The extra ship action set is filled only under sea map rules when the game reports
            // actions for adding a ship. Otherwise it gets the same empty arguments as when those
            // rules are off.
            if(gs.SeaMapRulesApplied)
            {
                List<ActionInfo> actions;
                int neededShips;
                bool unaffordable = !gs.CanCurrentPlayerAddShipToExposedCard(cardIndex, out actions, out neededShips);
                if (actions.Count > 0)
                {
                    bigCard.SetupExtraActionSet(actions, 1, unaffordable, neededShips);
                }
                else
                {
                    bigCard.SetupExtraActionSet(null, 0, false, 2);
                }
            }
            else
            {
                bigCard.SetupExtraActionSet(null, 0, false, 2);
            }

            selectedCardIndex = cardIndex;

            // The slot's world position is converted into this panel's local space because
            // presentCardView parents the card here without keeping world position, so the
            // animation runs in local coordinates.
            Vector3 presentFromPosition = smallCardsPanel.GetWolrdPositionOfSmallCardSlot(cardIndex);
            presentFromPosition = this.transform.InverseTransformPoint(presentFromPosition);
            
            presentCardView(bigCard, presentFromPosition);

            if (OnCardPresented != null)
            {
                OnCardPresented(cardIndex);
            }
        }
    }

    /// <summary>
    /// Negative ids are ignored; otherwise a card must still be presented, since bigCard is used
    /// without a null check and HidePresentedCard clears it on selection.
    /// </summary>
    public void HighlightSelectedAction(int selectedActionSetId, bool shipUsed, float duration)
    {
        if (selectedActionSetId >= 0)
        {
            bigCard.HighlightSelectedAction(selectedActionSetId, shipUsed, duration);
        }
    }

    /// <summary>
    /// If GameState is missing or the type is not handled, nothing new is created, and the
    /// presentation block below is skipped when bigCard is null.
    /// </summary>
    public void ShowExpansionCard(ExpansionCardType expansionCardType)
    {
        var gs = GameState.GameStateInstance;

        if(gs != null)
        {
            switch (expansionCardType)
            {
                case ExpansionCardType.Builders:
                    bigCard = Instantiate(bigBuildersCardPrefab).GetComponent<BigCardView>();
                    bigBuilldersCardView = bigCard.GetComponent<BigBuildersCardView>();
                    // The serialized field is repointed to the new instance so that
                    // SetSelectableCardsState reaches the card actually on screen.
                    bigBuilldersCardView.OnBigExpansionCardSelected += OnBigExpansionCardSelected;

                    List<GoodInfo> goods = gs.CurrentPlayer.GetOwnedGoodsHardCopy();

                    bigBuilldersCardView.Setup(0, !gs.HasCurrentPlayerEnoughGoodsToClaimBuildersCard(), goods, gs.IsAnyActionExpected);
                    break;
                case ExpansionCardType.Settlers:
                    bigCard = Instantiate(bigSettlersCardPrefab).GetComponent<BigCardView>();
                    bigSettlersCardView = bigCard.GetComponent<BigSettlersCardView>();
                    bigSettlersCardView.OnBigExpansionCardSelected += OnBigExpansionCardSelected;

                    bigSettlersCardView.Setup(2, !gs.CanPlayerSelectSettlersCard(gs.CurrentPlayer.ID, false) && !gs.SettlersCardUsedInCurrentTurn, GameState.SettlersCardActionsSet, false);
                    break;
                default:
                    Debug.LogError("Nieznany typ karty");
                    break;
            }
        }

        if (bigCard != null)
        {
            Vector3 presentFromPosition = smallExpansionCardsPanel.GetWolrdPositionOfSmallExpansionCardSlot(expansionCardType);
            presentFromPosition = this.transform.InverseTransformPoint(presentFromPosition);
            // Recorded before presenting so that a second tap on the same expansion slot is
            // treated as closing it.
            selectedExpansionCardType = expansionCardType;
            presentCardView(bigCard, presentFromPosition);

            if(OnExpansionCardPresented != null)
            {
                OnExpansionCardPresented(expansionCardType);
            }
        }
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the prefab's local layout. The target is x 0
    /// and half the small panel's height; for example, a height of 300 gives (0, 150). The glow is
    /// refreshed afterwards, which turns it off now that a card is presented.
    /// </summary>
    private void presentCardView(BigCardView cardView, Vector3 presentFromPosition)
    {
        cardView.transform.SetParent(this.transform, false);
        
        Vector2 presentToPosition = new Vector2(0f, smallCardsPanel.GetComponent<RectTransform>().rect.height/2f);
        cardView.PresentCardAnimation(presentFromPosition, presentToPosition);
        refreshSmallCardsPanelGlowState();
    }

    /// <summary>
    /// The ReferenceEquals check ignores events from views that are no longer the current card. The
    /// index is copied first because HidePresentedCard resets it to -1 before the event is raised.
    /// </summary>
    private void OnBigCardSelected(CardView card, int actionSetId, bool addShip)
    {
        if (bigCard != null && object.ReferenceEquals(bigCard, card))
        {
            int cardIndex = selectedCardIndex; // Backup przed wyzerowaniem w HidePresentedCard()
            HidePresentedCard(true);

            if (OnCardSelected != null)
            {
                OnCardSelected(cardIndex, actionSetId, addShip);
            }
        }
    }

    /// <summary>
    /// Same guard as for regular cards; the expansion type comes from the event itself rather than
    /// from selectedExpansionCardType, which the hide resets.
    /// </summary>
    private void OnBigExpansionCardSelected(CardView cardView, ExpansionCardType cardType)
    {
        if (bigCard != null && object.ReferenceEquals(bigCard, cardView))
        {
            HidePresentedCard(true);

            if (OnExpansionCardSelected != null)
            {
                OnExpansionCardSelected(cardType);
            }
        }
    }

    private void OnBigCardCloseClicked(CardView card)
    {
        if (object.ReferenceEquals(bigCard, card))
        {
            HidePresentedCard();
        }
    }

    /// <summary>
    /// A selected card flies to the current player's goods target, converted to local space, or to
    /// Vector3.zero without a players panel; otherwise it plays the dismiss animation. The
    /// reference is dropped right after the animation starts. OnCardHide receives the previous
    /// index, which is -1 for expansion cards. The glow is refreshed even when nothing was shown.
    /// </summary>
    public void HidePresentedCard(bool cardSelected = false)
    {
        if (bigCard != null)
        {
            if (cardSelected)
            {
                Vector3 cardFlyTargetPosition = Vector3.zero;

                if (playersPanel != null)
                {
                    cardFlyTargetPosition = playersPanel.GetWorldPositionToTargetGoodsAnimationOfCurrentPlayer();
                    cardFlyTargetPosition = this.transform.InverseTransformPoint(cardFlyTargetPosition);
                }
                bigCard.SelectCardAnimation(cardFlyTargetPosition);
            }
            else
            {
                bigCard.DismisCardAnimation();
            }
             
            bigCard = null;
            int hiddenCardId = selectedCardIndex;

            selectedCardIndex = nonCardIndex;
            selectedExpansionCardType = ExpansionCardType.Unknown;

            if(OnCardHide != null)
            {
                OnCardHide(hiddenCardId);
            }
        }

        refreshSmallCardsPanelGlowState();
    }
}
