using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One player on the bid and order view: name, colour, bid, the winner's glow; clickable when the state allows.
/// </summary>
public class PlayerOrderView : MonoBehaviour
{
    public delegate void OnPlayerOrderViewClickedHandler(PlayerOrderView sender);

    public event OnPlayerOrderViewClickedHandler OnPlayerOrderViewClicked;

    [SerializeField]
    private Button playerButton;
    [SerializeField]
    private Image playerColorImage;
    [SerializeField]
    private Text playerNameLabel;
    [SerializeField]
    private Text bidValueLabel;
    [SerializeField]
    private Image winnerGlowImage;

    private const float moveAnimationDuration = 0.7f;
    private const string hiddenBidText = "?";

    private int bidValue = -1;
    private BidOrderViewState state;

    public bool WinnerGlowOn
    {
        set { winnerGlowImage.enabled = value; }
    }

    private void Awake()
    {
        playerButton.onClick.AddListener(OnPlayerButtonClicked);
    }

    /// <summary>
    /// Shows the player with his bid (-1: he is not in the bid or has not bid yet).
    /// </summary>
    public void Setup(PlayerInfo player, int bidValue)
    {
        this.bidValue = bidValue;

        playerNameLabel.text = player.Name;
        playerColorImage.color = GlobalConsts.GetColorFromPlayerColor(player.PlayerColor);
        refreshBidValueLabel();
    }

    /// <summary>
    /// In the bid the bids stay secret until its end; a click chooses the first player or confirms the bid result.
    /// </summary>
    public void SetupState(BidOrderViewState state, bool interactable)
    {
        this.state = state;

        // Never clickable during the bid itself, whatever interactable says.
        playerButton.interactable = interactable && state != BidOrderViewState.Bid;
        refreshBidValueLabel();
    }

    /// <summary>
    /// Moves the view to its place, when animated along the path (the positions to pass, ending at the place).
    /// </summary>
    public void SetToLocalPosition(Vector3 localPos, bool animated, List<Vector3> path)
    {
        // Stops any running move first so that two moves do not compete, also when the view jumps
        // without animation.
        iTween.Stop(gameObject, "move");

        // Without a non-empty path the view jumps, even when animated is true.
        if (animated && path != null && path.Count > 0)
        {
            List<Vector3> fullPath = new List<Vector3>(path);
            // The current position becomes the first path point; with movetopath false iTween does
            // not first travel to the path start.
            fullPath.Insert(0, transform.localPosition);

            iTween.MoveTo(gameObject, iTween.Hash("path", fullPath.ToArray(),
                                                  "movetopath", false,
                                                  "islocal", true,
                                                  "time", moveAnimationDuration,
                                                  "easetype", iTween.EaseType.easeInOutCubic));
        }
        else
        {
            // localPos is used only here; an animated move ends at the last point of the path.
            transform.localPosition = localPos;
        }
    }

    private void refreshBidValueLabel()
    {
        // Any negative value means no bid, and the label is hidden.
        bool hasBid = bidValue >= 0;

        // Always hidden while the first player is being chosen, whatever the bid.
        bidValueLabel.gameObject.SetActive(hasBid && state != BidOrderViewState.SelectingFirstPlayer);
        // During the bid a placed bid shows as "?", so values stay hidden until the result.
        bidValueLabel.text = state == BidOrderViewState.Bid ? hiddenBidText : bidValue.ToString();
    }

    private void OnPlayerButtonClicked()
    {
        if (OnPlayerOrderViewClicked != null)
        {
            OnPlayerOrderViewClicked(this);
        }
    }
}
