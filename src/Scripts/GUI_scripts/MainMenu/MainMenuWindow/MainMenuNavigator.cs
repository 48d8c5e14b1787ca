/*
 * Moves between main menu windows with a coroutine that hides the source window and, once that is
 * done, shows the target. Forward switches record the target's origin through SetPreviousWindow,
 * where null means the main menu. The back methods leave the recorded origin untouched. When no
 * source window is passed, the Switch helpers use the main menu as the source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuNavigator : MonoBehaviour {

    [SerializeField]
    private MainMenu mainMenu;
    [SerializeField]
    private ChatPanel chatPanel;


    [SerializeField]
    private MainMenuWindowTemplate settingsWindow;
    [SerializeField]
    private MainMenuWindowTemplate helpWindow;

    [SerializeField]
    private MainMenuWindowTemplate multiplayerRoomsWindow;
    [SerializeField]
    private MainMenuWindowTemplate roomWindow;

    #region PUBLIC_METHODS
    public void BackToMainMenuFromWindow(MainMenuWindowTemplate window)
    {
        StartCoroutine(makeTransitionBetweenWindows(window, mainMenu));
    }

    public void SwitchFromMainMenuToWindow(MainMenuWindowTemplate window)
    {
        // Null marks the main menu as the origin. The language selection window uses this to
        // decide which button to show.
        window.SetPreviousWindow(null);
        StartCoroutine(makeTransitionBetweenWindows(mainMenu, window));
    }

    public void SwitchFromWindowToWindow(MainMenuWindowTemplate sourceWindow, MainMenuWindowTemplate targetWindow)
    {
        targetWindow.SetPreviousWindow(sourceWindow);

        StartCoroutine(makeTransitionBetweenWindows(sourceWindow, targetWindow));
    }

    public void BackFromWindowToWindow(MainMenuWindowTemplate sourceWindow, MainMenuWindowTemplate targetWindow)
    {
        StartCoroutine(makeTransitionBetweenWindows(sourceWindow, targetWindow));
    }

    public void SwitchToSettings(MainMenuWindowTemplate sourceWindow = null)
    {
        switchToWindow(settingsWindow, sourceWindow);
    }

    public void SwitchToHelp(MainMenuWindowTemplate sourceWindow = null)
    {
        switchToWindow(helpWindow, sourceWindow);
    }

    public void SwitchToFeedback(MainMenuWindowTemplate sourceWindow = null)
    {
        switchToWindow(helpWindow, sourceWindow, true);
    }

    public void SwitchToMultiplayerRooms(MainMenuWindowTemplate sourceWindow = null)
    {
        switchToWindow(multiplayerRoomsWindow, sourceWindow);
    }

    public void SwitchToLastOpenedRoom(MainMenuWindowTemplate sourceWindow = null)
    {
        // A missing source is replaced by the main menu itself, so the room window records the
        // main menu as its previous window instead of null.
        SwitchFromWindowToWindow(object.ReferenceEquals(sourceWindow, null) ? mainMenu : sourceWindow, roomWindow);
    }

    public void SetChatVisible(bool visible)
    {
        chatPanel.gameObject.SetActive(visible);

        if (visible)
        {
            // The channel check runs only when the chat is being shown.
            chatPanel.CheckChatChannelIsAvailable();
        }
    }
    #endregion

    #region PRIVATE_METHODS
    protected void switchToWindow(MainMenuWindowTemplate targetWindow, MainMenuWindowTemplate sourceWindow = null, bool helpWithFeedback = false)
    {
        // ReferenceEquals tests for an actual null argument, not Unity's destroyed-object
        // comparison.
        if (object.ReferenceEquals(sourceWindow, null))
        {
            SwitchFromMainMenuToWindow(targetWindow);
        }
        else
        {
            SwitchFromWindowToWindow(sourceWindow, targetWindow);
        }

        if (helpWithFeedback)
        {
            // The cast requires targetWindow to be a HelpWindow. SwitchToFeedback is the only
            // caller that passes true, and it passes helpWindow. HelpWindow reads and clears the
            // flag in its OnEnable.
            HelpWindow helpWindow = (HelpWindow)targetWindow;
            helpWindow.SwitchToFeedback = true;
        }
    }
    #endregion

    #region Coroutines
    private IEnumerator makeTransitionBetweenWindows(MainMenuWindowTemplate sourceWindow, MainMenuWindowTemplate targetWindow)
    {
        // Each step is awaited, so the target starts showing only after the source has been
        // hidden.
        yield return StartCoroutine(MainMenuWindowTemplate.HideWindow(sourceWindow));
        yield return StartCoroutine(MainMenuWindowTemplate.ShowWindow(targetWindow));
    }
    #endregion
}
