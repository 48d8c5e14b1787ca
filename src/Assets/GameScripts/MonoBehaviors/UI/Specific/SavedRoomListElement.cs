/*
 * Room row for a game already saved. It adds a turn message, a round counter, the time since the
 * last move and an abandon button. After the base content, setupRightContent decides from the
 * game's state what the select button says, whether abandon shows, and how the turn message is
 * worded and styled. Clicking abandon raises OnSelectAbandonOptionOnListElement with this row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SavedRoomListElement : RoomListElement
{
    [SerializeField]
    protected ButtonWithGraphicsContent abandonButton = null;

    [SerializeField]
    protected Text turnNotificationLabel = null;

    [SerializeField]
    protected Text roundsCounterLabel = null;

    [SerializeField]
    protected Text lastMoveTimeLabel = null;

    [SerializeField]
    protected Text roundsCounterDescriptionLabel = null;

    [SerializeField]
    protected Text lastMoveDescriptionLabel = null;

    /// <summary>
    /// Base size of the turn label. On the local player's turn it grows by fontSizeDelta, from 22
    /// to 29.
    /// </summary>
    private int turnNotificationLabelRegularFontSize = 22;

    private const int fontSizeDelta = 7;

    protected const string seeResultsLocalizationKey = "SeeResultsKey";
    protected const string continueLocalizationKey = "ContinueTxt";

    /// <summary>
    /// setupRightContent also sets the abandon button's visibility, so a value set here lasts only
    /// until the next Setup or Refresh.
    /// </summary>
    public bool AbandonEnabled
    {
        get
        {
            return abandonButton.gameObject.activeSelf;
        }

        set
        {
            abandonButton.gameObject.SetActive(value);
        }
    }

    public delegate void OnSelectAbandonOptionOnListElementHandler(RoomListElement sender);
    public event OnSelectAbandonOptionOnListElementHandler OnSelectAbandonOptionOnListElement;

    protected void Awake()
    {
        // Unity calls this hiding Awake, so the base call is what adds the select-button listener.
        base.Awake();

        if (abandonButton != null)
        {
            abandonButton.onClick.AddListener(() => { OnAbandonButtonClicked(); });
        }
    }

    public override void Setup(RoomGameInfo roomGameInfo)
    {
        base.Setup(roomGameInfo);
    }

    protected override void setupRightContent()
    {
        base.setupRightContent();

        // Default message names the player whose turn it is. It is kept when the game has started
        // and the turn belongs to someone else.
        string turnMessage = Localization.Get("Turn1Txt") + " " + RoomGameInfo.CurrentPlayerNick;
        int turnNotificationLabelFontSize = turnNotificationLabelRegularFontSize;
        bool roundTimeRowsNeededHight = true;
        FontStyle turnNotificationLabelFontStyle = FontStyle.Normal;

        Debug.Log("Game is ended: " + RoomGameInfo.GameIsEnded);
        Debug.Log("Actor requested for restart: " + RoomGameInfo.ActorRequestedRestart);

        bool actorRequestedForRestart = RoomGameInfo.ActorRequestedRestart;

        // An ended game still counts as active if a restart was requested. It then shows
        // "continue" and the abandon button instead of results.
        if (RoomGameInfo.GameIsEnded && !actorRequestedForRestart)
        {
            turnMessage = Localization.Get("GameEndedKey");
            selectButtonLocalization.SetKey(seeResultsLocalizationKey);
            abandonButton.gameObject.SetActive(false);
        }
        else
        {
            selectButtonLocalization.SetKey(continueLocalizationKey);
            abandonButton.gameObject.SetActive(true);
            // A game not yet created, or one with no current player (-1), counts as not started,
            // and the round and last-move rows are hidden.
            if (RoomGameInfo.GamePhase == GamePhase.GameNotCreated || RoomGameInfo.CurrentPlayerId == -1)
            {
                turnMessage = Localization.Get("NotStartedGameKey");
                roundTimeRowsNeededHight = false;
            }
            else
            {
                // On the local player's turn, the message switches to the player-turn text in bold
                // at 29 points.
                if (RoomGameInfo.MyPlayerId == RoomGameInfo.CurrentPlayerId)
                {
                    turnMessage = Localization.Get("PlayerTurnTxt");
                    turnNotificationLabelFontSize += fontSizeDelta;
                    turnNotificationLabelFontStyle = FontStyle.Bold;
                }
            }
        }

        turnNotificationLabel.text = turnMessage;
        turnNotificationLabel.fontStyle = turnNotificationLabelFontStyle;
        turnNotificationLabel.fontSize = turnNotificationLabelFontSize;

        roundsCounterLabel.gameObject.SetActive(roundTimeRowsNeededHight);
        roundsCounterDescriptionLabel.gameObject.SetActive(roundTimeRowsNeededHight);
        lastMoveTimeLabel.gameObject.SetActive(roundTimeRowsNeededHight);
        lastMoveDescriptionLabel.gameObject.SetActive(roundTimeRowsNeededHight);

        if (roundTimeRowsNeededHight)
        {
            // Shows the round as current/total, for example " 3/10". The leading space separates
            // it from the description label.
            roundsCounterLabel.text = " " + RoomGameInfo.CurrentRoundNumber.ToString() + "/" + RoomGameInfo.AmountOfRounds.ToString();
            lastMoveTimeLabel.text = " " + GlobalConsts.GetTimeLeftString(RoomGameInfo.LastMoveTimestamp);
        }
    }

    public void OnAbandonButtonClicked()
    {
        if (OnSelectAbandonOptionOnListElement != null)
        {
            OnSelectAbandonOptionOnListElement(this);
        }
    }
}
