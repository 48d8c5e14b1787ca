// The "MainMenu" scene: the camera with the navigator, the canvas with every window and pop-up, the language manager.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneBuilder;

internal static class MainMenuScene
{
    internal static void Build()
    {
        MainMenuNavigator navigator = Add<Camera>(null, "Main Camera").With<MainMenuNavigator>();
        Add<EventSystem>(null, "EventSystem");
        Add<AudioSource>(null, "Music").With<MusicOnOff>();

        Canvas canvas = Add<Canvas>(null, "Canvas");
        canvas.With<RectTransform>();
        canvas.With<CanvasScaler>();
        canvas.With<MainCanvasManager>().Set("canvasRectTransform", canvas.transform).Set("canvasScaler", canvas.GetComponent<CanvasScaler>());
        Add<ScaleToFillParentCanvas>(canvas, "Background").With<Image>();

        MainMenu mainMenu = Add<MainMenu>(canvas, "Main Menu");
        SettingsWindow settings = Add<SettingsWindow>(canvas, "Settings Window").Inactive();
        LanguageSelectionWindow languages = Add<LanguageSelectionWindow>(canvas, "Language Selection Window").Inactive();
        HelpWindow help = Add<HelpWindow>(canvas, "Help Window").Inactive();
        MainMenuWindowTemplate achievements = Add<AchievementsWindow>(canvas, "Achievements Window").Inactive();
        CreditsWindow credits = Add<CreditsWindow>(canvas, "Credits Window").Inactive();
        MainMenuWindowTemplate promotion = Add<MainMenuWindowTemplate>(canvas, "Promotion Window").Inactive();
        MapsWindow maps = Add<MapsWindow>(canvas, "Maps Window").Inactive();
        PlayersListWindow players = Add<PlayersListWindow>(canvas, "Players Window").Inactive();
        MultiplayerLoginWindow login = Add<MultiplayerLoginWindow>(canvas, "Multiplayer Login Window").Inactive();
        MultiplayerSignUpWindow signUp = Add<MultiplayerSignUpWindow>(canvas, "Multiplayer Sign Up Window").Inactive();
        MultiplayerResetPasswordWindow resetPassword = Add<MultiplayerResetPasswordWindow>(canvas, "Multiplayer Reset Password Window").Inactive();
        MultiplayerUserAccountWindow account = Add<MultiplayerUserAccountWindow>(canvas, "Multiplayer User Account Window").Inactive();
        MultiplayerSetupAccountWindow setupAccount = Add<MultiplayerSetupAccountWindow>(canvas, "Multiplayer Setup Account Window").Inactive();
        MultiplayerOpenAndSavedRoomsWindow rooms = Add<MultiplayerOpenAndSavedRoomsWindow>(canvas, "Multiplayer Rooms Window").Inactive();
        MultiplayerRoomWindow room = Add<MultiplayerRoomWindow>(canvas, "Multiplayer Room Window").Inactive();
        MultiplayerNewRoomSettingsWindow newRoom = Add<MultiplayerNewRoomSettingsWindow>(canvas, "Multiplayer New Room Settings Window").Inactive();
        Add<ChatPanel>(canvas, "Chat Panel");

        PopUp<PopUpWindowWithMessage>(canvas, "Pop Up Window With Message");
        PopUp<LoadingPopUpWindow>(canvas, "Loading Pop Up Window");
        PopUp<InputPopUpWindow>(canvas, "Input Pop Up Window");
        ColorSelectionPopUp colors = PopUp<ColorSelectionPopUp>(canvas, "Color Selection Pop Up");
        colors.Set("playerColorSelectionPanel", Add<PlayerColorSelectionPanel>(colors, "Player Color Selection Panel")
            .Set("colorButtonPrefab", Prefab("Main Menu Prefabs/Player Color Button")));
        PopUp<WebViewPopUpWindow>(canvas, "Web View Pop Up Window");

        Add<LanguageManager>(null, "Language Manager").Set("languageSelectionWindow", languages);
        CanvasGroup newsBadge = Add<CanvasGroup>(mainMenu, "News Badge");
        mainMenu.Set("wordPressNewsChecker", Add<WordPressNewsChecker>(null, "WordPress News Checker"))
                .Set("newsBagdeCanvasGroup", newsBadge).Set("newsBadgeLabel", Add<Text>(newsBadge, "Label"));

        // The windows each window switches to.
        navigator.Set("mainMenu", mainMenu).Set("settingsWindow", settings).Set("helpWindow", help)
                 .Set("multiplayerRoomsWindow", rooms).Set("roomWindow", room);
        MainMenuWindowTemplate[] windows = { mainMenu, settings, languages, help, achievements, credits, promotion, maps, players,
                                             login, signUp, resetPassword, account, setupAccount, rooms, room, newRoom };
        foreach (MainMenuWindowTemplate window in windows)
        {
            window.Set("settingsWindow", settings);
            if (window is MultiplayerWindowTemplate)
                window.Set("accountDetailsPanel", account);
        }
        mainMenu.Set("multiplayerLoginWindow", login).Set("newGameWindow", maps).Set("helpWindow", help)
                .Set("achievementsWindow", achievements).Set("multiplayerSavedRoomsWindow", rooms)
                .Set("creditsWindow", credits).Set("promotionWindow", promotion);
        settings.Set("languageSelectionWindow", languages).Set("multiplayerLoginWindow", login).Set("manageAccountSettingsWindow", account);
        credits.Set("helpWindow", help);
        maps.Set("playersWindow", players).Set("multiplayerNewRoomSettings", newRoom)
            .Set("mapListElementPrefab", Prefab("Main Menu Prefabs/Map List Element"));
        foreach (MultiplayerLoginWindow window in new[] { login, signUp })
            window.Set("passwordResetWindow", resetPassword).Set("signUpWindow", signUp).Set("savedGamesWindow", rooms);
        account.Set("multiplayerLoginPanel", login).Set("multiplayerSetupAccountPanel", setupAccount);
        rooms.Set("mapsSelectionWindow", maps).Set("roomWindow", room)
             .Set("savedGamesPanel", RoomsList(rooms, "Saved Games Panel", "Main Menu Prefabs/Saved Room List Element"))
             .Set("openRoomsPanel", RoomsList(rooms, "Open Rooms Panel", "Main Menu Prefabs/Open Room List Element"));
        room.Set("openRoomsWindow", rooms).Set("playerListElementPrefab", Prefab("Main Menu Prefabs/Multiplayer Player List Element"));
        newRoom.Set("roomWindow", room);
        Own<Localize>(room, "gameStatusLabelLocalization", "syncStateLocalization");
        Own<QuanovoInputField>(login, "usernameInput", "passwordInput");
        Own<QuanovoInputField>(signUp, "usernameInput", "passwordInput", "password2Input", "emailInput", "displayNameInput");
        Own<QuanovoInputField>(resetPassword, "emailInput");
        Own<QuanovoInputField>(setupAccount, "usernameInput", "passwordInput", "password2Input", "emailInput");
        Own<QuanovoInputField>(account, "usernameInput", "emailInput", "displayNameInput");
        Own<QuanovoInputField>(newRoom, "roomNameInput", "passwordInput");

        BuildSettings(settings);
        BuildLanguages(languages);
        BuildHelp(help);
        BuildAchievements(achievements);
        BuildMaps(maps);
        BuildPlayers(players);
    }

    private static MultiplayerRoomsListPanel RoomsList(Component window, string name, string elementPrefab)
    {
        return Add<MultiplayerRoomsListPanel>(window, name).Set("roomListElementPrefab", Prefab(elementPrefab));
    }

    // Sliders and toggles report to the window (the inspector's event entries).
    private static void BuildSettings(SettingsWindow settings)
    {
        foreach (string name in new[] { "musicSlider", "soundFxSlider" })
        {
            Slider slider = Add<Slider>(settings, name);
            slider.onValueChanged.AddListener(v => settings.OnSliderValueChange(slider));
            settings.Set(name, slider);
        }
        foreach (string name in new[] { "pushNotifiactionsAllowedToggle", "force60FPSToggle", "gameInstructorMessagesToggle", "actionsCardsDescriptionsToggle", "colorblindModeToggle" })
        {
            Toggle toggle = Add<Toggle>(settings, name);
            toggle.onValueChanged.AddListener(v => settings.OnToggleCheckChange(toggle));
            settings.Set(name, toggle);
        }
    }

    // One toggle a known language, in the order of Language (English first), in one group.
    private static void BuildLanguages(LanguageSelectionWindow window)
    {
        ToggleGroup group = Add<ToggleGroup>(window, "Languages");
        List<LanguageToggle> toggles = new List<LanguageToggle>();
        for (Language language = Language.English; language <= Language.Korean; language++)
        {
            Toggle toggle = Add<Toggle>(group, language.ToString());
            toggle.group = group;
            toggles.Add(toggle.With<LanguageToggle>().Set("toggle", toggle));
        }
        window.Set("languageOptionsContainer", group).Set("languagesToggles", toggles);
    }

    // Eight help pages and the feedback pane (the ninth tab), shown one at a time in the main content.
    private static void BuildHelp(HelpWindow help)
    {
        string[] pageKeys = { "HelpContentTitle_1", "HelpContentTitle_2", "Tutorial_P2_Title", "Tutorial_P3_Title",
                              "Tutorial_P4_Title", "Tutorial_cardCost", "HelpContent_P4_1_1", "tutorial_hint_title" };
        CanvasGroup title = Add<CanvasGroup>(help, "Title");
        Label(title, "Label", "HelpContentTitle_1");
        CanvasGroup content = Add<CanvasGroup>(help, "Main Content");
        List<Button> tabs = new List<Button>();
        List<CanvasGroup> pages = new List<CanvasGroup>();
        for (int i = 0; i < pageKeys.Length; i++)
        {
            tabs.Add(Add<Button>(help, "Tab " + (i + 1)));
            CanvasGroup page = Add<CanvasGroup>(content, "Help Page " + (i + 1)).Inactive();
            page.alpha = 0f;
            Label(page, "Text", pageKeys[i]);
            pages.Add(page);
        }
        tabs.Add(Add<Button>(help, "Feedback Tab"));
        RectTransform buyMountains = Add<RectTransform>(help, "Buy Mountains");
        help.Set("buyMountainsButtonContainer", buyMountains.gameObject).Set("buyMountainsButton", Add<Button>(buyMountains, "Buy Mountains Button"));
        CanvasGroup feedback = Add<CanvasGroup>(help, "Feedback").Inactive();
        feedback.alpha = 0f;
        feedback.With<FeedbackWindow>();
        feedback.With<LogsSender>();
        help.Set("tabs", tabs).Set("helpContent", pages).Set("titleContentCanvasGroup", title)
            .Set("mainContentWindowCanvasGroup", content).Set("mainContentWindowRectTransform", content.transform)
            .Set("mainContentWindowScrollView", content.With<ScrollRect>()).Set("feedbackWindowCanvasGroup", feedback);
    }

    // Each list inside its tab's panel.
    private static void BuildAchievements(MainMenuWindowTemplate window)
    {
        window.Set("achievementListElementPrefab", Prefab("Main Menu Prefabs/Achievement List Element"));
        foreach (string tab in new[] { "All", "Unlocked", "New" })
        {
            RectTransform panel = Add<RectTransform>(window, tab + "Panel");
            // The window opens on the All tab.
            panel.gameObject.SetActive(tab == "All");
            window.Set(tab + "Panel", panel.gameObject)
                  .Set(tab.ToLower() + "AchievementsListContainerTransform", Add<RectTransform>(panel, "List"));
        }
    }

    // The game settings toggles save at once.
    private static void BuildMaps(MapsWindow maps)
    {
        GameSettingsPanel panel = Add<GameSettingsPanel>(maps, "Game Settings Panel");
        foreach (string name in new[] { "goodsTokensToggle", "threeGamesSetToggle", "mountainsExpansionToggle" })
        {
            Toggle toggle = Add<Toggle>(panel, name);
            toggle.onValueChanged.AddListener(v => panel.OnToggleValueChanged());
            panel.Set(name, toggle);
        }
        HorizontalLayoutGroup buyControls = Add<HorizontalLayoutGroup>(panel, "Buy Mountains");
        panel.Set("mountainsBuyControlsContainer", buyControls).Set("mountiansPriceLabel", Add<Text>(buyControls, "Price"));
        maps.Set("gameSettingsPanel", panel);
    }

    // New players are listed before the add button.
    private static void BuildPlayers(PlayersListWindow players)
    {
        VerticalLayoutGroup list = Add<VerticalLayoutGroup>(players, "Players List");
        players.Set("playersListContainer", list).Set("addPlayerButton", Add<Button>(list, "Add Player Button"))
               .Set("playerListElementPrefab", Prefab("Main Menu Prefabs/Player List Element"));
    }
}
