#pragma warning disable 0168
#pragma warning disable 0219
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Klasa BidAndOrderPanel .
/// Panel tymczasowo przejmuje kilka zagadnie większych okien z gry takich jak:
/// * Ekran licytacji.
/// * Okno z wynikami licytacji.
/// * Okno służące do wybrania gracza, który rozpocznie kolejkę.
/// Patrz niżej na opis funkcji publicznych.
/// </summary>
public class BidAndOrderPanel : EdgePinedPanel
{
    #region delegates and events

    /// <summary>
    /// Delegate do evaent-a informującego, że gracz kliknął przycisk potwierdzający bid licytacji.
    /// </summary>
    public delegate void OnBidLevelConfirmedHandler(object sender, int playerID, int bidLevel);

    /// <summary>
    /// Event informujący, że gracz kliknął przycisk potwierdzający bid licytacji.
    /// </summary>
    public event OnBidLevelConfirmedHandler OnBidLevelConfirmed;

    /// <summary>
    /// Delegate do evaent-a informującego, że gracz potwierdził wyniki licytacji.
    /// </summary>
    public delegate void OnBidResultsConfirmedHandler(object sender, int suggestedFirstPlayerID);

    /// <summary>
    /// Event informujący, że gracz potwierdził wyniki licytacji.
    /// </summary>
    public event OnBidResultsConfirmedHandler OnBidResultsConfirmed;

    /// <summary>
    /// Delegate do evaent-a informującego, że gracz wybrał, gracza, który ma wejść zaczynać rozgrywkę.
    /// </summary>
    public delegate void OnSelectFirstPlayerConfirmedHandler(object sender, int selectedPlayerID);

    /// <summary>
    /// Event informujący, że gracz wybrał, gracza, który ma wejść zaczynać rozgrywkę.
    /// </summary>
    public event OnSelectFirstPlayerConfirmedHandler OnSelectFirstPlayerConfirmed;
    #endregion

    #region serializable fields

    /// <summary>
    /// <para>Tytuł</para>
    /// </summary>
    [SerializeField]
    private Localize windowTitleLabelLocalization;

    /// <summary>
    /// <para>Widok z colejnością graczy.</para>
    /// </summary>
    [SerializeField]
    private BidOrderView orderView;

    /// <summary>
    /// <para>Panel kontrolny z kontrolkami służącymi do określenia bid gracza.</para>
    /// </summary>
    [SerializeField]
    private BidControlPanel bidControlPanel;

    /// <summary>
    /// <para>Panel kontrolny z potwierdzeniem wyboru gracza.</para>
    /// </summary>
    [SerializeField]
    private BidResultControlsPanel bidResultControlPanel;

    /// <summary>
    /// <para>Panel kontrolny do wybory pierwszego gracza.</para>
    /// </summary>
    [SerializeField]
    private SelectFirstPlayerControlsPanel selectingFirstPlayerControlPanel;
	#endregion

	/// <summary>
	/// <para>Określa czy wynik licytacji jest czytany przez gracza.</para>
	/// </summary>
	public bool BidResultConfirmedAsReaded { get; protected set;}

    #region unity func

    /// <summary>
    /// Wires the child panels' events once; a Present call made before Start shows views whose
    /// clicks do not yet reach this panel's events.
    /// </summary>
    protected override void Start()
	{
        base.Start();

        bidControlPanel.OnConfirmClicked += OnConfirmButtonInBidControlPanelClicked;
        bidResultControlPanel.OnConfirmClicked += OnConfirmButtonInBidResultControlPanelClicked;
        selectingFirstPlayerControlPanel.OnConfirmClicked += OnConfirmButtonInSelectFirstPlayerControlPanelClicked;
        selectingFirstPlayerControlPanel.OnIncreaseClicked += OnIncreaseButtonInSelectFirstPlayerControlPanelClicked;
        selectingFirstPlayerControlPanel.OnDecreaseClicked += OnDecreaseButtonInSelectFirstPlayerControlPanelClicked;
        orderView.OnPlayerOrderViewClickedInBidResultState += OnPlayerOrderViewClickedInBidResultState;

        //start off screen
        setPanelPosition(false);
    }    
    #endregion

    #region board controll state control

    /// <summary>
    /// <para>Prezentuje panel z licytacją.</para>
    /// </summary>
    public void PresentBidControl(List<PlayerInfo> playersInBid, List<int> bidValues, PlayerInfo bidingPlayer, bool interactable, bool moreThanOneHumanLocalPlayer)
    {
        //to jest potrzebne
        windowTitleLabelLocalization.SetKey("BidTitle");

        // With a null or empty list only the title changes and the panel is shown; the order view
        // and the control panels keep their previous state.
        if (playersInBid != null && playersInBid.Count > 0)
        {
            //ustal początek licytacji na player o najniejszym ID
            //to mniej więcej odpowiada player w najmniejszym kolorze, można je pomylić, ale to mniej prawdopodobne.
            int firstPlayerID = playersInBid[0].ID;
            // The bid starts from the lowest ID in the list, not from list position 0; e.g. IDs 3,
            // 1, 2 give first player 1.
            for (int i = 1; i < playersInBid.Count; i++)
            {
                if (playersInBid[i].ID < firstPlayerID)
                {
                    firstPlayerID = playersInBid[i].ID;
                }
            }

            //setup orderview
            orderView.Setup(playersInBid, bidValues, firstPlayerID, BidOrderViewState.Bid, false);
            // Called without an ID, so the default -1 is compared with each player ID, which turns
            // every glow off unless a player has ID -1.
            orderView.HighlightPlayer();

            //setup control panels
            bidControlPanel.gameObject.SetActive(true);
            bidResultControlPanel.gameObject.SetActive(false);
            selectingFirstPlayerControlPanel.gameObject.SetActive(false);

            //setup bid controll panel
            bidControlPanel.SetupWithPlayer(bidingPlayer, interactable);
            bidControlPanel.DisableBidSounds(moreThanOneHumanLocalPlayer);
        }

        // Show only animates when hidden, so repeated Present calls just refresh the content in
        // place.
        Show();
    }

    /// <summary>
    /// <para>Prezentuje panel z podsumowaniem licytacji.</para>
    /// </summary>
    public void PresentBidResults(List<PlayerInfo> playersInBid, List<int> bidValues, PlayerInfo bidWinner, bool onlyHumanPlayerWonBid)
    {
        // bidWinner must not be null: its ID is read unguarded below. The winner is both
        // highlighted and put into the first slot.
        windowTitleLabelLocalization.SetKey("BidResultTitle");

        // Reset here and set again by either confirm path below, so callers can poll it to see
        // that the result was acknowledged.
        BidResultConfirmedAsReaded = false;

        //setup orderView
        orderView.Setup(playersInBid, bidValues, bidWinner.ID, BidOrderViewState.BidResult, true);
        orderView.RefreshBidValues(bidValues);
        orderView.HighlightPlayer(bidWinner.ID);
        orderView.SetPlayerAsFirst(bidWinner.ID, true);

        //setup control panels
        bidControlPanel.ResetBidLevel();
        bidControlPanel.gameObject.SetActive(false);
        bidResultControlPanel.gameObject.SetActive(true);
        selectingFirstPlayerControlPanel.gameObject.SetActive(false);

        //setup bid result control panel
        bidResultControlPanel.OnlyHumanPlayerWonBid = onlyHumanPlayerWonBid;
        // OnlyHumanPlayerWonBid is assigned first so that the refresh done by SetupWithPlayer can
        // already see it.
        bidResultControlPanel.SetupWithPlayer(bidWinner, true);

        Show();
    }

    /// <summary>
    /// <para>Prezentuje panel wyboru pierwszego gracza.</para>
    /// </summary>
    public void PresentSelectFirstPlayer(List<PlayerInfo> playersInBid, PlayerInfo bidWinner, int suggestedFirstPlayerID, bool interactable)
    {
        windowTitleLabelLocalization.SetKey("SelectingFirstPlayer");

        //setup orderView
        orderView.Setup(playersInBid, null, bidWinner.ID, BidOrderViewState.SelectingFirstPlayer, interactable);
        orderView.HighlightPlayer(bidWinner.ID);
        // -1 means no suggestion, so the winner is proposed as first. The null bid values are
        // padded with -1 by Setup, so no player shows a bid.
        if (suggestedFirstPlayerID == -1)
        {
            orderView.SetPlayerAsFirst(bidWinner.ID, true);
        }
        else
        {
            orderView.SetPlayerAsFirst(suggestedFirstPlayerID, true);
        }

        //setup control panels
        bidControlPanel.gameObject.SetActive(false);
        bidResultControlPanel.gameObject.SetActive(false);
        selectingFirstPlayerControlPanel.gameObject.SetActive(true);

        //setup selecting first player control panel
        selectingFirstPlayerControlPanel.SetupWithPlayer(bidWinner, interactable);

        Show();
    }

    /// <summary>
    /// <para>Wybiera gracza, który będzie zaczynał rozgrywkę (pierwszy w kolejności).</para>
    /// </summary>
    public void SelectPlayerAsFirstWithAnimation(int playerID)
    {
        // Animated along the shorter way round the ellipse; see SetPlayerAsFirst.
        orderView.SetPlayerAsFirst(playerID, true);
    }
    #endregion

    #region Show and close

    /// <summary>
    /// <para>Pokazuje panel.</para>
    /// </summary>
    public void Show()
    {
        // IsVisbile keeps a panel that is already shown from restarting its slide animation.
        if (!IsVisbile)
        {
            startPanelVisibleAnimation(true);
        }
    }

    /// <summary>
    /// Hide this instance.
    /// </summary>
    public void Hide()
    {
        if (IsVisbile)
        {
            startPanelVisibleAnimation(false);
        }
    }
    #endregion

    #region panels events callbacks

    private void OnConfirmButtonInBidControlPanelClicked(object sender)
    {
        if (OnBidLevelConfirmed != null)
        {
            OnBidLevelConfirmed.Invoke(this, bidControlPanel.CurrentPlayerID, bidControlPanel.CurrentBidLevel);
        }
    }

    private void OnConfirmButtonInBidResultControlPanelClicked(object sender)
    {
        BidResultConfirmedAsReaded = true;

        if (OnBidResultsConfirmed != null)
        {
            // -1 marks "no suggestion"; passed back to PresentSelectFirstPlayer, it makes the
            // winner the proposed first player.
            OnBidResultsConfirmed.Invoke(this, -1);
        }
    }

    /// <summary>
    /// Clicking a player in the result view both confirms the result and suggests that player as
    /// first.
    /// </summary>
    private void OnPlayerOrderViewClickedInBidResultState(object sender, int playerID)
    {
        BidResultConfirmedAsReaded = true;

        if (OnBidResultsConfirmed != null)
        {
            OnBidResultsConfirmed.Invoke(this, playerID);
        }
    }

    private void OnConfirmButtonInSelectFirstPlayerControlPanelClicked(object sender)
    {
        if (OnSelectFirstPlayerConfirmed != null)
        {
            // Reports the player currently rotated into slot 1, not the one highlighted as the
            // winner.
            OnSelectFirstPlayerConfirmed.Invoke(this, orderView.StartPlayerID);
        }
    }

    private void OnIncreaseButtonInSelectFirstPlayerControlPanelClicked(object sender)
    {
        // Increase rotates right (start index -1) and decrease rotates left; see RotateBidOrder.
        orderView.RotateBidOrder(true);
    }

    private void OnDecreaseButtonInSelectFirstPlayerControlPanelClicked(object sender)
    {
        orderView.RotateBidOrder(false);
    }
    #endregion
}
