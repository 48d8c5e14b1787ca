/*
 * Sets up a new multiplayer room: the user picks a room name, an optional password, a per-move
 * time limit and a player color, while icons and the title show the map and rules held in
 * NewGameData. Event handlers are attached on enable and removed on disable, and each enable
 * resets the name, password and color from the display name and stored preferences. Confirming
 * saves the preferred color and asks MultiplayerHelper to create the room. The join result comes
 * back by event: success claims the color and opens the room window, and failure shows the server
 * message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MultiplayerNewRoomSettingsWindow : MultiplayerWindowTemplate
{
    [SerializeField]
    protected MainMenuWindowTemplate roomWindow;
    [SerializeField]
    protected Text windowTitleLabel;
    [SerializeField]
    protected Button choosePlayerColorButton;
    [SerializeField]
    protected QuanovoInputField roomNameInput;
    [SerializeField]
    protected QuanovoInputField passwordInput;
    [SerializeField]
    protected Toggle passwordToggle;
    [SerializeField]
    protected Dropdown timeLimitForMoveDropdown;
    [SerializeField]
    protected Text playerNameLabel;
    [SerializeField]
    protected Image playerColorIconBackground;
    [SerializeField]
    protected Image playerColorIcon;
    [SerializeField]
    protected Image playerColorCrestIcon;
    [SerializeField]
    protected Image mapIcon;
    [SerializeField]
    protected Image goodTokensIcon;
    [SerializeField]
    protected Image threeGamesSetIcon;
    [SerializeField]
    protected Image mountainsIcon;
    [SerializeField]
    protected Image passwordProtectionActivatedIcon;

    protected const string noTimeLimitLocalizationKey = "NoTimeLimit";
    protected const string timeLimitLocalizationKey = "TimeLimit";

    /// <summary>
    /// The player's color choice while this window is open. It is saved to preferences on confirm
    /// and claimed on the server after joining.
    /// </summary>
    protected PlayerColor currentlySelectedPlayerColor = PlayerColor.Blue;

    protected void Awake()
    {
        base.Awake();
        confirmationByEnterOn = false;
    }

    // Use this for initialization
    protected void Start()
    {
        base.Start();

        roomNameInput.OnInputFieldSubmit += OnRoomNameSubmit;
        passwordInput.OnInputFieldSubmit += OnPasswordSubmit;
        passwordInput.onValueChanged.AddListener((string newValue) => { OnPasswordInputValueChange(newValue); });
        passwordToggle.onValueChanged.AddListener((bool newValue) => { OnPasswordToggleClicked(newValue); });
        if (choosePlayerColorButton != null)
        {
            choosePlayerColorButton.onClick.AddListener(() => { OnChoosePlayerColorButtonClicked(); });
        }

        // The dropdown has two entries: index 0 for no limit, and index 1 for a limit of
        // MultiplayerHelper.DefaultTurnTime seconds. OnConfirmButtonClicked relies on this order.
        List<string> timeLimitForMoveOptions = new List<string>();
        timeLimitForMoveOptions.Add(Localization.Get(noTimeLimitLocalizationKey));
        TimeSpan timeLimitTime = TimeSpan.FromSeconds(MultiplayerHelper.DefaultTurnTime);
        timeLimitForMoveOptions.Add(Localization.Get(timeLimitLocalizationKey) + " " + GlobalConsts.GetTimeString(timeLimitTime));
        timeLimitForMoveDropdown.AddOptions(timeLimitForMoveOptions);
    }

    protected void OnEnable()
    {
        base.OnEnable();
        MultiplayerHelper.Instance.OnJoined += OnJoinedToRoom;
        MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed += OnJoinedError;
        // Every time the window opens, the name is reset to the display name followed by "'s Room"
        // and password protection is turned off.
        roomNameInput.text = MultiplayerHelper.Instance.DisplayName + "'s Room";
        passwordToggle.isOn = false;
        currentlySelectedPlayerColor = GlobalPrefs.GetHumanPlayerPreferredData().PlayerColor;
        playerNameLabel.text = MultiplayerHelper.Instance.DisplayName;
        refreshPlayerColorControls();
        refreshPasswordProtectionControls();
        refreshGameDetailsIcons();

        StartCoroutine(autofocusOnInputField(roomNameInput));
    }

    protected void OnDisable()
    {
        base.OnDisable();
        // Instance is used only while the helper is still active.
        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnJoined -= OnJoinedToRoom;
            MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed -= OnJoinedError;
        }
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
    }

    protected void OnJoinedToRoom(object sender, string roomID, int playerInRoomCount)
    {
        // The color is claimed only after the room is joined, then the loading popup closes and
        // the room window opens.
        MultiplayerHelper.Instance.TakePlayerColorForLocalPlayer(currentlySelectedPlayerColor);
        CloseLoadingPopUpWindow();
        switchToWindow(roomWindow);
    }

    protected void OnJoinedError(object sender, string message)
    {
        CloseLoadingPopUpWindow();
        ShowOperationFailedPopUpWithServerErrorMessage(message);
    }

    protected void OnRoomNameSubmit(QuanovoInputField sender)
    {
        // Focus moves to the password toggle only while the password field is enabled, which means
        // the toggle is on.
        if (passwordInput.interactable)
        {
            passwordToggle.Select();
        }
    }

    protected void OnPasswordSubmit(QuanovoInputField sender)
    {
        refreshPasswordProtectionControls();
    }

    protected void OnPasswordInputValueChange(string newValue)
    {
        refreshPasswordProtectionControls();
    }

    protected void OnPasswordToggleClicked(bool newValue)
    {
        refreshPasswordProtectionControls();
        if (passwordInput.interactable)
        {
            passwordInput.Select();
        }
    }

    protected void OnChoosePlayerColorButtonClicked()
    {
        PlayerColor newColor = currentlySelectedPlayerColor;
        // The choice cycles through the enum by its integer value, and any value from Orange on
        // wraps back to the color at index 0. Example: pressing the button on Orange gives
        // PlayerInfo.GetPlayerColorFromIndex(0).
        if (newColor >= PlayerColor.Orange)
        {
            newColor = PlayerInfo.GetPlayerColorFromIndex(0);
        }
        else
        {
            newColor = (PlayerColor)((int)newColor + 1);
        }
        currentlySelectedPlayerColor = newColor;
        refreshPlayerColorControls();
    }

    protected override void OnConfirmButtonClicked()
    {
        base.OnConfirmButtonClicked();
        // The preferred color is saved before the room name is checked, so it is kept even when
        // room creation is refused.
        NewGameData.PlayerData humanPlayerData = GlobalPrefs.GetHumanPlayerPreferredData();
        humanPlayerData.PlayerColor = currentlySelectedPlayerColor;
        GlobalPrefs.SetHumanPlayerPreferredData(humanPlayerData);
        if (string.IsNullOrEmpty(roomNameInput.text))
        {
            string errorMessage = Localization.Get("EmptyRoomNameFieldKey");
            ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
        }
        else
        {
            bool result = MultiplayerHelper.Instance.CreateRoom(roomNameInput.text,
                                                    NewGameData.Instance.MapNumber,
                                                    NewGameData.Instance.GoodTokens,
                                                    NewGameData.Instance.ThreeGamesSet,
                                                    NewGameData.Instance.MountainsExpansionRules,
                                                    timeLimitForMoveDropdown.value != 0 ? MultiplayerHelper.DefaultTurnTime : 0.0f,
                                                    passwordInput.text
                                                    );
            // The result of the create request is reported later through OnJoinedToRoom or
            // OnJoinedError.
            ShowLoadingOrInternetConnectionProblemPopUp(result);
        }
    }

    protected void refreshPasswordProtectionControls()
    {
        // Turning the toggle off disables the field and clears it, so CreateRoom then receives an
        // empty password.
        passwordInput.interactable = passwordToggle.isOn;
        if (!passwordInput.interactable)
        {
            passwordInput.text = string.Empty;
        }
        // The lock icon appears only when the toggle is on and a password has actually been typed.
        passwordProtectionActivatedIcon.gameObject.SetActive(passwordToggle.isOn && (!string.IsNullOrEmpty(passwordInput.text)));
    }

    protected void refreshGameDetailsIcons()
    {
        goodTokensIcon.gameObject.SetActive(NewGameData.Instance.GoodTokens);
        threeGamesSetIcon.gameObject.SetActive(NewGameData.Instance.ThreeGamesSet);
        mountainsIcon.gameObject.SetActive(NewGameData.Instance.MountainsExpansionRules);
        // The map number from NewGameData selects the map data, which supplies both the icon
        // sprite and the window title.
        MapData mapData = GlobalConsts.GetMapData(NewGameData.Instance.MapNumber);
        mapIcon.sprite = QuanovoAtlasesCollector.Instance.MapsLowAtlas.GetSpriteByName(mapData.MapSpriteName);
        windowTitleLabel.text = mapData.MapName;
    }

    protected void refreshPlayerColorControls()
    {
        // The background color, the player icon and the crest all come from the current color
        // choice, so this must run after each change to it.
        playerColorIconBackground.color = GlobalConsts.GetColorFromPlayerColor(currentlySelectedPlayerColor);
        playerColorIcon.sprite = GlobalConsts.GetPlayerIconSpriteFromPlayerColor(currentlySelectedPlayerColor);
        playerColorCrestIcon.sprite = GlobalConsts.GetCrestIconSptiteFromPlayerColor(currentlySelectedPlayerColor);
    }
}
