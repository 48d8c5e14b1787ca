using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game menu: back to the main menu, restart, surrender, replay of the last moves, help and settings.
/// Each option closes the menu and is reported by its event.
/// </summary>
public class PopUpGameplayMenu : PopUpWindow
{
    public delegate void OnGameplayMenuOptionClickedHandler(object sender);

    public event OnGameplayMenuOptionClickedHandler OnBackToMenuClicked;
    public event OnGameplayMenuOptionClickedHandler OnRestartGameClicked;
    public event OnGameplayMenuOptionClickedHandler OnSurrenderClicked;
    public event OnGameplayMenuOptionClickedHandler OnReplayClicked;
    public event OnGameplayMenuOptionClickedHandler OnHelpClicked;
    public event OnGameplayMenuOptionClickedHandler OnSettingsClicked;

    [SerializeField]
    private Button backToMenuButton;
    [SerializeField]
    private Button restartGameButton;
    [SerializeField]
    private Button surrenderButton;
    [SerializeField]
    private Button replayButton;
    [SerializeField]
    private Button helpButton;
    [SerializeField]
    private Button settingsButton;

    public static PopUpGameplayMenu Instance { get; private set; }

    // Set before any Start: GameplayController subscribes in its Start.
    private void Awake()
    {
        PopUpGameplayMenu.Instance = this;

        backToMenuButton.onClick.AddListener(() => closeAndRaise(OnBackToMenuClicked));
        restartGameButton.onClick.AddListener(() => closeAndRaise(OnRestartGameClicked));
        surrenderButton.onClick.AddListener(() => closeAndRaise(OnSurrenderClicked));
        replayButton.onClick.AddListener(() => closeAndRaise(OnReplayClicked));
        helpButton.onClick.AddListener(() => closeAndRaise(OnHelpClicked));
        settingsButton.onClick.AddListener(() => closeAndRaise(OnSettingsClicked));
    }

    /// <summary>
    /// Shows the menu; restarting is for games on this device only.
    /// </summary>
    public void Show(bool onLineGame, bool isPlayerCanSurrender, bool isReplayButtonActive)
    {
        restartGameButton.gameObject.SetActive(!onLineGame);
        surrenderButton.interactable = isPlayerCanSurrender;
        replayButton.interactable = isReplayButtonActive;

        showWindow();
    }

    private void closeAndRaise(OnGameplayMenuOptionClickedHandler optionEvent)
    {
        Close();

        if (optionEvent != null)
        {
            optionEvent(this);
        }
    }
}
