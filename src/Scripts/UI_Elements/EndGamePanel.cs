using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The results: places and victory points of the players in a game and, in a set of games, summed over the
/// finished games. From here the player goes on to the next game of the set, starts again or leaves to the menu.
/// </summary>
public class EndGamePanel : EdgePinedPanel
{
    public delegate void OnEndGamePanelButtonClickedHandler(object sender);
    public delegate void OnEndGamePanelClosedHandler(EndGamePanel sender);

    public event OnEndGamePanelButtonClickedHandler OnNextGameClicked;
    public event OnEndGamePanelButtonClickedHandler OnRestartGameClicked;
    public event OnEndGamePanelButtonClickedHandler OnBackToMenuClicked;
    public event OnEndGamePanelClosedHandler OnEndGamePanelClosed;

    [SerializeField]
    private Text gameResultsTitleLabel;
    [SerializeField]
    private RectTransform gameResultsContainer;
    [SerializeField]
    private Text setResultsTitleLabel;
    [SerializeField]
    private RectTransform setResultsContainer;
    [SerializeField]
    private PlayerResultDataView playerResultViewPrefab;
    [SerializeField]
    private Button nextGameButton;
    [SerializeField]
    private Button restartGameButton;
    [SerializeField]
    private Button backToMenuButton;
    [SerializeField]
    private Button closeButton;

    private List<PlayerResultDataView> gameResultViews = new List<PlayerResultDataView>();
    private List<PlayerResultDataView> setResultViews = new List<PlayerResultDataView>();

    protected override void Awake()
    {
        base.Awake();

        nextGameButton.onClick.AddListener(() => raiseButtonEvent(OnNextGameClicked));
        restartGameButton.onClick.AddListener(() => raiseButtonEvent(OnRestartGameClicked));
        backToMenuButton.onClick.AddListener(() => raiseButtonEvent(OnBackToMenuClicked));
        closeButton.onClick.AddListener(OnCloseButtonClicked);
    }

    protected override void Start()
    {
        base.Start();
        setPanelPosition(false);
    }

    /// <summary>
    /// Shows the results of the game (0-based index in the set); once the whole set is over, the set's too.
    /// </summary>
    public void PresentEndGamePanel(int gameIndex)
    {
        GameState gameState = GameState.GameStateInstance;
        PlayerGameResult[] results;
        PlayerInfo[] playersByPlace = gameState.GetPlayersInWinOrder(gameIndex, out results);

        gameResultsTitleLabel.text = string.Format("{0}/{1}", gameIndex + 1, gameState.GamesAmountInSet);
        setupResultViews(gameResultViews, gameResultsContainer, playersByPlace, results);

        setSetResultVisible(false);
        if (gameState.GamesAmountInSet > 1 && gameState.IsSetOfGamesEnded)
        {
            ShowSetResult();
        }

        nextGameButton.gameObject.SetActive(gameState.IsCurrentGameEnded && !gameState.IsSetOfGamesEnded);
        restartGameButton.gameObject.SetActive(!gameState.MultiplayerGame || gameState.IsSetOfGamesEnded);

        if (!IsVisbile)
        {
            startPanelVisibleAnimation(true);
        }
    }

    /// <summary>
    /// Shows the results summed over the finished games of the set.
    /// </summary>
    public void ShowSetResult()
    {
        GameState gameState = GameState.GameStateInstance;
        PlayerGameResult[] results;
        PlayerInfo[] playersByPlace = gameState.GetPlayerInWinOrderInSet(out results);

        setResultsTitleLabel.text = string.Format("\u03a3 {0}/{1}", playersByPlace[0].FinishedGamesResultsCount, gameState.GamesAmountInSet);
        // Shown first: the views made in it wake up with it.
        setSetResultVisible(true);
        setupResultViews(setResultViews, setResultsContainer, playersByPlace, results);
    }

    public void HideEndPanelGame()
    {
        if (IsVisbile)
        {
            startPanelVisibleAnimation(false);
        }
    }

    private void setSetResultVisible(bool visible)
    {
        setResultsTitleLabel.gameObject.SetActive(visible);
        setResultsContainer.gameObject.SetActive(visible);
    }

    // One line a player, in the order given; results are indexed by player id (null: the game is not over).
    private void setupResultViews(List<PlayerResultDataView> views, RectTransform container, PlayerInfo[] players, PlayerGameResult[] results)
    {
        for (int i = 0; i < players.Length; i++)
        {
            if (views.Count == i)
            {
                views.Add(Instantiate(playerResultViewPrefab, container, false));
            }
            views[i].SetupLabels(players[i], results != null ? results[players[i].ID] : null);
        }

        for (int i = views.Count - 1; i >= players.Length; i--)
        {
            Destroy(views[i].gameObject);
            views.RemoveAt(i);
        }
    }

    private void raiseButtonEvent(OnEndGamePanelButtonClickedHandler buttonEvent)
    {
        if (buttonEvent != null)
        {
            buttonEvent(this);
        }
    }

    private void OnCloseButtonClicked()
    {
        HideEndPanelGame();

        if (OnEndGamePanelClosed != null)
        {
            OnEndGamePanelClosed(this);
        }
    }
}
