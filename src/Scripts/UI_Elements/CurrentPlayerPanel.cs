using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel of the player whose turn (or bid) it is: icon, name, coins, troops and cities left.
/// A click on the icon asks for a hint. Switching to another player fades the old one out and the new one in;
/// switching to nobody (null) leaves the panel empty while others bid.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CurrentPlayerPanel : MonoBehaviour
{
    public delegate void OnPlayerIconClickedHandler(object sender);

    public event OnPlayerIconClickedHandler OnPlayerIconClicked;

    [SerializeField]
    private Button playerIconButton;
    [SerializeField]
    private Image playerIconImage;
    [SerializeField]
    private Text playerNameLabel;
    [SerializeField]
    private Text moneyLabel;
    [SerializeField]
    private Text troopsLabel;
    [SerializeField]
    private Text citiesLabel;

    private const int noPlayerId = -1;
    private const int currentPlayerOfGameId = -2;

    // Until the first switch the panel shows the game's current player.
    private int shownPlayerId = currentPlayerOfGameId;
    private int switchAnimationNumber = 0;
    private bool switchAnimationProceeding = false;
    private CanvasGroup playerCanvasGroup;

    private void Awake()
    {
        playerCanvasGroup = GetComponent<CanvasGroup>();
        playerIconButton.onClick.AddListener(OnPlayerIconButtonClicked);
    }

    /// <summary>
    /// Refreshes the shown player's data. In the action phase the panel follows the game's current player.
    /// </summary>
    public void Refresh()
    {
        GameState gameState = GameState.GameStateInstance;

        if (gameState != null && gameState.GamePhase == GamePhase.Action && getShownPlayer() != gameState.CurrentPlayer)
        {
            SwitchToPlayer(gameState.CurrentPlayer);
        }
        else if (!switchAnimationProceeding)
        {
            refreshLabels();
        }
    }

    public void SwitchToPlayer(PlayerInfo player)
    {
        int newPlayerId = player != null ? player.ID : noPlayerId;

        if (newPlayerId != shownPlayerId)
        {
            shownPlayerId = newPlayerId;
            StartCoroutine(switchPlayerAnimation());
        }
        else if (!switchAnimationProceeding)
        {
            refreshLabels();
        }
    }

    private IEnumerator switchPlayerAnimation()
    {
        int thisAnimationNumber = ++switchAnimationNumber;
        float halfDuration = AnimationsConsts.ShowHideCurrentPlayerPanelAnimationDuration / 2f;
        switchAnimationProceeding = true;

        yield return StartCoroutine(iTweenUI.FadeCanvasGroupToAlpha(playerCanvasGroup, 0f, halfDuration, this));

        if (thisAnimationNumber == switchAnimationNumber)
        {
            refreshLabels();

            if (getShownPlayer() != null)
            {
                yield return StartCoroutine(iTweenUI.FadeCanvasGroupToAlpha(playerCanvasGroup, 1f, halfDuration, this));
            }

            if (thisAnimationNumber == switchAnimationNumber)
            {
                switchAnimationProceeding = false;
            }
        }
    }

    private PlayerInfo getShownPlayer()
    {
        PlayerInfo player = null;
        GameState gameState = GameState.GameStateInstance;

        if (gameState != null)
        {
            if (shownPlayerId == currentPlayerOfGameId)
            {
                player = gameState.CurrentPlayer;
            }
            else if (shownPlayerId >= 0 && shownPlayerId < gameState.Players.Length)
            {
                player = gameState.Players[shownPlayerId];
            }
        }

        return player;
    }

    private void refreshLabels()
    {
        PlayerInfo player = getShownPlayer();

        if (player != null)
        {
            playerIconImage.sprite = GlobalConsts.GetPlayerIconSpriteFromPlayerColor(player.PlayerColor);
            playerNameLabel.text = player.Name;
            playerNameLabel.color = GlobalConsts.GetColorFromPlayerColor(player.PlayerColor);
            moneyLabel.text = player.Money.ToString();
            troopsLabel.text = player.AvailableTroops.ToString();
            citiesLabel.text = player.AvailableCities.ToString();
        }
        else
        {
            playerNameLabel.text = string.Empty;
            moneyLabel.text = string.Empty;
            troopsLabel.text = string.Empty;
            citiesLabel.text = string.Empty;
        }

        playerCanvasGroup.blocksRaycasts = player != null;
    }

    private void OnPlayerIconButtonClicked()
    {
        if (OnPlayerIconClicked != null)
        {
            OnPlayerIconClicked(this);
        }
    }
}
