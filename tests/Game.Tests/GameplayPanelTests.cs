using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The gameplay screen's panels, each made from a prefab file as the GamePlay scene holds it (the wiring fills the
// inspector's references), with a game from the map prefabs as SceneLoader starts it, read and clicked through
// the text screen.
public class GameplayPanelTests : IDisposable
{
    readonly StringWriter log = new StringWriter();
    readonly TextWriter previousErrorWriter;
    readonly string prefabsFolder;

    public GameplayPanelTests()
    {
        PlayerLoop.Reset();
        string folder = Path.Combine(Path.GetTempPath(), "gameplay-tests-" + Guid.NewGuid().ToString("N"));
        prefabsFolder = Path.Combine(folder, "Prefabs");
        Directory.CreateDirectory(prefabsFolder);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
        previousErrorWriter = Console.Error;
        Console.SetError(log);
    }

    public void Dispose()
    {
        Console.SetError(previousErrorWriter);
    }

    void AssertNoExceptionLogged()
    {
        Assert.DoesNotContain("Exception:", log.ToString());
    }

    #region prefab, game and screen helpers

    // A prefab file of this test, read (and wired) as Resources reads the game's.
    GameObject LoadPrefab(string name, string json)
    {
        File.WriteAllText(Path.Combine(prefabsFolder, name + ".prefab.json"), json);
        string resourcesRoot = Resources.ResourcesRoot;
        Resources.ResourcesRoot = prefabsFolder;
        GameObject prefab = Resources.Load<GameObject>(name);
        Resources.ResourcesRoot = resourcesRoot;
        Assert.NotNull(prefab);
        return prefab;
    }

    static string PrefabJson(string name, Type component, string fields = "{}", string children = "[]")
    {
        return "{ \"name\": \"" + name + "\", \"rect\": true, \"components\": [ { \"type\": \"" + component.Name + "\", \"fields\": " + fields + " } ], \"children\": " + children + " }";
    }

    // The panel on the canvas, made from a prefab with the component.
    T Panel<T>(string name, string fields = "{}", string children = "[]") where T : Component
    {
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas == null)
        {
            canvas = new GameObject("Canvas");
            canvas.AddComponent<RectTransform>();
        }
        GameObject panel = (GameObject)UnityEngine.Object.Instantiate(LoadPrefab(name, PrefabJson(name, typeof(T), fields, children)), canvas.transform, false);
        panel.name = name;
        return panel.GetComponent<T>();
    }

    static GameObject UI(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    // What the inspector sets and the wiring cannot guess.
    static void SetField(object target, string field, object value)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
        }
        throw new ArgumentException(field);
    }

    // A game started after the scene, as SceneLoader does it.
    static GameState NewGame(int players, int gamesInSet = 1)
    {
        UnityEngine.Random.InitState(3);
        Board board = Board.CreateBoard(new[] { 1 });
        List<NewGameData.PlayerData> playersData = new List<NewGameData.PlayerData>();
        for (int i = 0; i < players; i++)
        {
            playersData.Add(new NewGameData.PlayerData("Player " + i, PlayerInfo.GetPlayerColorFromIndex(i), PlayerType.Human));
        }
        return new GameState(playersData, board, false, gamesInSet, false);
    }

    static void PlayToTheEnd(GameState game)
    {
        Games.Start(game);
        while (!game.IsCurrentGameEnded)
        {
            Games.PlayCheapTurn(game);
        }
    }

    // The text screen's path of an object (a name repeated among siblings gets "#2", "#3"...).
    static string PathOf(GameObject go)
    {
        Transform t = go.transform;
        string name = t.name;
        if (t.parent != null)
        {
            int n = 0;
            for (int i = 0; i <= t.GetSiblingIndex(); i++)
            {
                if (t.parent.GetChild(i).name == name) n++;
            }
            return PathOf(t.parent.gameObject) + "/" + (n > 1 ? name + "#" + n : name);
        }
        return name;
    }

    static void Click(GameObject go)
    {
        string result = TextScreen.Execute("click " + PathOf(go));
        Assert.StartsWith("clicked", result);
    }

    static void Click(Component parent, string child)
    {
        Click(parent.transform.Find(child).gameObject);
    }

    static string TextOf(Component parent, string child)
    {
        return parent.transform.Find(child).GetComponent<Text>().text;
    }

    // The screen's lines under a path, each as (path, text).
    static List<KeyValuePair<string, string>> ScreenTexts(string pathPart)
    {
        List<KeyValuePair<string, string>> texts = new List<KeyValuePair<string, string>>();
        foreach (string line in TextScreen.Render().Split('\n'))
        {
            if (!line.StartsWith("[text] ") || !line.Contains(pathPart)) continue;
            int quote = line.IndexOf(" \"", StringComparison.Ordinal);
            texts.Add(new KeyValuePair<string, string>(line.Substring(7, quote - 7), line.Substring(quote + 2, line.Length - quote - 3)));
        }
        return texts;
    }

    // The result lines of a container, in screen order: place, name and points of each player.
    static List<string[]> ResultLines(string container)
    {
        List<string[]> lines = new List<string[]>();
        Dictionary<string, string[]> byView = new Dictionary<string, string[]>();
        foreach (KeyValuePair<string, string> text in ScreenTexts("/" + container + "/"))
        {
            string view = text.Key.Substring(0, text.Key.LastIndexOf('/'));
            string[] line;
            if (!byView.TryGetValue(view, out line))
            {
                line = new string[3];
                byView[view] = line;
                lines.Add(line);
            }
            if (text.Key.EndsWith("/placeLabel")) line[0] = text.Value;
            if (text.Key.EndsWith("/playerNameLabel")) line[1] = text.Value;
            if (text.Key.EndsWith("/victoryPointsLabel")) line[2] = text.Value;
        }
        return lines;
    }

    #endregion

    [Fact]
    public void EndGamePanelShowsThePlacesAndPointsOfAFinishedGame()
    {
        EndGamePanel panel = Panel<EndGamePanel>("End Game Panel");
        PlayerLoop.Frame();
        GameState game = NewGame(3);
        PlayToTheEnd(game);
        Assert.DoesNotContain("End Game Panel", TextScreen.Render());

        Assert.Same(panel, GameObject.Find("End Game Panel").GetComponent<EndGamePanel>());
        panel.PresentEndGamePanel(game.GameNumber - 1);
        Assert.True(panel.IsVisbile);
        PlayerLoop.RunFor(1.5f);

        PlayerGameResult[] results;
        PlayerInfo[] order = game.GetPlayersInWinOrder(0, out results);
        List<string[]> lines = ResultLines("gameResultsContainer");
        Assert.Equal(3, lines.Count);
        for (int i = 0; i < order.Length; i++)
        {
            PlayerGameResult result = results[order[i].ID];
            Assert.Equal(new[] { result.Place.ToString(), order[i].Name, result.TotalVPs.ToString() }, lines[i]);
        }
        Assert.Equal("1", lines[0][0]);
        Assert.Empty(ResultLines("setResultsContainer"));

        string screen = TextScreen.Render();
        Assert.Contains("End Game Panel/restartGameButton", screen);
        Assert.Contains("End Game Panel/backToMenuButton", screen);
        Assert.DoesNotContain("End Game Panel/nextGameButton", screen);

        object restartSender = null, menuSender = null;
        EndGamePanel closed = null;
        panel.OnRestartGameClicked += sender => restartSender = sender;
        panel.OnBackToMenuClicked += sender => menuSender = sender;
        panel.OnEndGamePanelClosed += sender => closed = sender;
        Click(panel, "restartGameButton");
        Click(panel, "backToMenuButton");
        Assert.Same(panel, restartSender);
        Assert.Same(panel, menuSender);

        Click(panel, "closeButton");
        Assert.Same(panel, closed);
        Assert.False(panel.IsVisbile);
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("End Game Panel", TextScreen.Render());
        AssertNoExceptionLogged();
    }

    [Fact]
    public void EndGamePanelLeadsThroughASetOfGamesToTheSetResult()
    {
        EndGamePanel panel = Panel<EndGamePanel>("End Game Panel");
        PlayerLoop.Frame();
        GameState game = NewGame(2, gamesInSet: 3);
        PlayToTheEnd(game);

        object nextSender = null;
        panel.OnNextGameClicked += sender => nextSender = sender;
        panel.PresentEndGamePanel(0);
        PlayerLoop.RunFor(1.5f);
        Assert.Contains("End Game Panel/gameResultsTitleLabel \"1/3\"", TextScreen.Render());
        Click(panel, "nextGameButton");
        Assert.Same(panel, nextSender);

        // The next game: its results are not there yet, the set's so far are.
        game.StartNewGameInSet();
        panel.HideEndPanelGame();
        Games.Start(game);
        panel.PresentEndGamePanel(game.GameNumber - 1);
        panel.ShowSetResult();
        PlayerLoop.RunFor(1.5f);
        foreach (string[] line in ResultLines("gameResultsContainer"))
        {
            Assert.Equal("-", line[2]);
        }
        List<string[]> setLines = ResultLines("setResultsContainer");
        Assert.Equal(2, setLines.Count);
        foreach (string[] line in setLines)
        {
            PlayerInfo player = Array.Find(game.Players, p => p.Name == line[1]);
            Assert.Equal(player.GetGameResult(0).TotalVPs.ToString(), line[2]);
        }
        Assert.Contains("End Game Panel/setResultsTitleLabel \"\u03a3 1/3\"", TextScreen.Render());

        while (!game.IsCurrentGameEnded) Games.PlayCheapTurn(game);
        game.StartNewGameInSet();
        PlayToTheEnd(game);
        Assert.True(game.IsSetOfGamesEnded);
        panel.PresentEndGamePanel(2);
        PlayerLoop.RunFor(1.5f);

        PlayerGameResult[] setResults;
        PlayerInfo[] setOrder = game.GetPlayerInWinOrderInSet(out setResults);
        setLines = ResultLines("setResultsContainer");
        for (int i = 0; i < setOrder.Length; i++)
        {
            int total = 0;
            for (int g = 0; g < 3; g++) total += setOrder[i].GetGameResult(g).TotalVPs;
            Assert.Equal(new[] { setResults[setOrder[i].ID].Place.ToString(), setOrder[i].Name, total.ToString() }, setLines[i]);
        }
        Assert.DoesNotContain("End Game Panel/nextGameButton", TextScreen.Render());
        AssertNoExceptionLogged();
    }

    [Fact]
    public void BidControlPanelConfirmsTheBidOfItsPlayer()
    {
        BidControlPanel panel = Panel<BidControlPanel>("Bid Control Panel");
        PlayerLoop.Frame();
        PlayerInfo anna = new PlayerInfo("Anna", PlayerColor.Red, 3, 5);

        panel.SetupWithPlayer(null, false);
        Assert.Equal(-1, panel.CurrentPlayerID);
        Assert.Equal("Waiting for the bids...", TextOf(panel, "playerLabel"));
        Assert.Equal("not interactable: " + PathOf(panel.transform.Find("confirmButton").gameObject),
                     TextScreen.Execute("click " + PathOf(panel.transform.Find("confirmButton").gameObject)));

        panel.SetupWithPlayer(anna, true);
        Click(panel, "increaseButton");
        Click(panel, "increaseButton");
        Click(panel, "increaseButton");
        Click(panel, "decreaseButton");
        Assert.Equal("2", TextOf(panel, "currentBidLevelLabel"));
        Assert.Equal("3", TextOf(panel, "playerMoneyLabel"));
        Assert.Equal("Anna", TextOf(panel, "playerLabel"));

        object confirmSender = null;
        int confirmedPlayerId = -1, confirmedBid = -1;
        panel.OnConfirmClicked += sender =>
        {
            confirmSender = sender;
            confirmedPlayerId = panel.CurrentPlayerID;
            confirmedBid = panel.CurrentBidLevel;
        };
        Click(panel, "confirmButton");
        Assert.Same(panel, confirmSender);
        Assert.Equal(3, confirmedPlayerId);
        Assert.Equal(2, confirmedBid);
        AssertNoExceptionLogged();
    }

    [Fact]
    public void AfterASurrenderTheClickedPlayerIsConfirmedAsFirst()
    {
        // The order view with its position markers, and the prefabs of its player views and slots.
        List<string> markers = new List<string>(), markerRefs = new List<string>();
        for (int i = 0; i < 5; i++)
        {
            markers.Add("{ \"name\": \"Marker " + i + "\", \"rect\": true }");
            markerRefs.Add("{ \"ref\": \"Order View/Marker " + i + "\" }");
        }
        string orderView = "{ \"name\": \"Order View\", \"rect\": true, \"components\": [ { \"type\": \"BidOrderView\", \"fields\": { \"positionMarkers\": [ "
                           + string.Join(", ", markerRefs.ToArray()) + " ] } } ], \"children\": [ " + string.Join(", ", markers.ToArray()) + " ] }";
        BidAndOrderPanel panel = Panel<BidAndOrderPanel>("Bid And Order Panel", children: "[ " + orderView + " ]");
        SetField(panel.GetComponentInChildren<BidOrderView>(), "playerBidOrderViewPrefab",
                 LoadPrefab("Player Order View", PrefabJson("Player Order View", typeof(PlayerOrderView))));
        SetField(panel.GetComponentInChildren<BidOrderView>(), "playerBidOrderSlotPrefab",
                 LoadPrefab("Bid Order Slot", PrefabJson("Bid Order Slot", typeof(PlayerBidOrderSlot), "{ \"rectTransform\": { \"ref\": \"\" } }")));
        PlayerLoop.Frame();
        GameState game = NewGame(3);
        Assert.True(game.MarkPlayerAsSurrendered(0));
        Assert.True(game.Bid(1, 0));
        Assert.True(game.Bid(2, 1));
        Assert.Equal(2, game.EndBid(-1));
        List<PlayerInfo> playersInBid = game.GetPlayersInGame();

        int suggestedFirstPlayerId = -2;
        panel.OnBidResultsConfirmed += (sender, playerId) => suggestedFirstPlayerId = playerId;
        panel.PresentBidResults(playersInBid, new List<int> { 0, 1 }, game.BidWinner, false);
        PlayerLoop.RunFor(1.5f);
        Assert.Equal(Localization.Get("BidResultTitle"), TextOf(panel, "windowTitleLabelLocalization"));
        Click(findOrderView(panel, "Player 1"), "playerButton");
        Assert.Equal(1, suggestedFirstPlayerId);

        int firstPlayerId = -2;
        panel.OnSelectFirtPlayerConfirmed += (sender, playerId) => firstPlayerId = playerId;
        panel.PresentSelectFirstPlayer(playersInBid, game.BidWinner, suggestedFirstPlayerId, true);
        PlayerLoop.RunFor(1.5f);
        Assert.Equal(string.Format(Localization.Get("PlayerSelectFirstPlayerDesc"), "Player 2"),
                     TextOf(panel.transform.Find("selectingFirstPlayerControlPanel"), "playerLabel"));
        Click(panel.transform.Find("selectingFirstPlayerControlPanel"), "confirmButton");
        Assert.Equal(1, firstPlayerId);

        Click(findOrderView(panel, "Player 2"), "playerButton");
        PlayerLoop.RunFor(1.5f);
        Click(panel.transform.Find("selectingFirstPlayerControlPanel"), "confirmButton");
        Assert.Equal(2, firstPlayerId);

        Click(panel.transform.Find("selectingFirstPlayerControlPanel"), "increaseButton");
        Click(panel.transform.Find("selectingFirstPlayerControlPanel"), "confirmButton");
        Assert.Equal(1, firstPlayerId);
        AssertNoExceptionLogged();
    }

    static PlayerOrderView findOrderView(BidAndOrderPanel panel, string playerName)
    {
        foreach (PlayerOrderView view in panel.GetComponentsInChildren<PlayerOrderView>())
        {
            if (TextOf(view, "playerNameLabel") == playerName) return view;
        }
        throw new ArgumentException(playerName);
    }

    [Fact]
    public void ChoosePlayerPanelReportsTheChosenPlayerAndCloses()
    {
        ChoosePlayerPanel panel = Panel<ChoosePlayerPanel>("Choose Player Panel");
        PlayerLoop.Frame();
        GameState game = NewGame(3);
        Assert.False(panel.IsVisbile);

        panel.ShowWindowAndSetupPlayersToChoose(new List<int> { 0, 2 }, game.Players);
        PlayerLoop.RunFor(1.5f);
        string screen = TextScreen.Render();
        Assert.Contains("[button] Canvas/Choose Player Panel/Player 0", screen);
        Assert.Contains("[button] Canvas/Choose Player Panel/Player 2", screen);
        Assert.DoesNotContain("Player 1", screen);

        int selected = -1;
        panel.OnPlayerSelected += playerId => selected = playerId;
        Assert.StartsWith("clicked", TextScreen.Execute("click Player 2"));
        Assert.Equal(2, selected);
        Assert.False(panel.IsVisbile);
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("Choose Player Panel", TextScreen.Render());

        // Shown again for another choice, then abandoned.
        panel.ShowWindowAndSetupPlayersToChoose(new List<int> { 1 }, game.Players);
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("Player 0", TextScreen.Render());
        Assert.Contains("Choose Player Panel/Player 1", TextScreen.Render());
        panel.Close();
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("Choose Player Panel", TextScreen.Render());
        Assert.Equal(2, selected);
        AssertNoExceptionLogged();
    }

    [Fact]
    public void ExpectedActionsPanelListsTheActionsAndOffersTheSkip()
    {
        ExpectedActionsPanel panel = Panel<ExpectedActionsPanel>("Expected Actions Panel");
        PlayerLoop.Frame();
        GameState game = NewGame(2);
        Games.Start(game);
        Assert.True(game.SelectCard(0, 0));
        if (game.IsActionsSetSelectionOperationExpected)
        {
            Assert.True(game.SelectActionsSet(0, 0));
        }
        List<ActionInfo> expected = game.GetExpectedActions();
        Assert.NotEmpty(expected);

        panel.ShowAndSetupWindow(expected, game.CurrentPlayer.PlayerColor, true);
        Assert.True(panel.IsVisbile);
        PlayerLoop.RunFor(1.5f);
        List<KeyValuePair<string, string>> labels = ScreenTexts("Expected Actions Panel/actionsContainer/");
        Assert.Equal(expected.Count, labels.Count);
        for (int i = 0; i < expected.Count; i++)
        {
            Assert.Equal(expected[i].ActionType + " x" + expected[i].Amount, labels[i].Value);
        }
        Assert.False(game.SeaMapRulesApplied);
        Assert.DoesNotContain("addShipButton", TextScreen.Render());

        int skips = 0;
        panel.OnSkipActionSelected += () => skips++;
        Click(panel, "skipActionButton");
        Assert.Equal(1, skips);

        panel.SetupWindow(expected.GetRange(0, 1), game.CurrentPlayer.PlayerColor, false);
        Assert.Single(ScreenTexts("Expected Actions Panel/actionsContainer/"));
        Assert.StartsWith("not interactable", TextScreen.Execute("click " + PathOf(panel.transform.Find("skipActionButton").gameObject)));

        panel.CloseWindow();
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("Expected Actions Panel", TextScreen.Render());
        AssertNoExceptionLogged();
    }

    [Fact]
    public void CurrentPlayerAndPlayersPanelsFollowTheTurns()
    {
        CurrentPlayerPanel currentPlayerPanel = Panel<CurrentPlayerPanel>("Current Player Panel");
        PlayersPanel playersPanel = Panel<PlayersPanel>("Players Panel");
        PlayerLoop.Frame();
        GameState game = NewGame(3);
        Games.Start(game, first: 1);

        currentPlayerPanel.Refresh();
        playersPanel.Refresh();
        PlayerLoop.RunFor(1f);
        Assert.Equal("Player 1", TextOf(currentPlayerPanel, "playerNameLabel"));
        Assert.Equal(game.Players[1].Money.ToString(), TextOf(currentPlayerPanel, "moneyLabel"));
        Assert.Equal(PlayerInfo.StartNumberOfCities.ToString(), TextOf(currentPlayerPanel, "citiesLabel"));
        List<KeyValuePair<string, string>> lines = ScreenTexts("Players Panel/");
        Assert.Equal(3, lines.Count);
        for (int i = 0; i < 3; i++)
        {
            string expectedLine = string.Format("{0}Player {1}: {2} Coins, {3} VP", i == 1 ? "> " : "", i, game.Players[i].Money, game.GetPlayersVictoryPoints(i));
            Assert.Equal(expectedLine, lines[i].Value);
        }

        Games.PlayCheapTurn(game);
        currentPlayerPanel.SwitchToPlayer(game.CurrentPlayer);
        playersPanel.Refresh();
        PlayerLoop.RunFor(1f);
        Assert.Equal("Player 2", TextOf(currentPlayerPanel, "playerNameLabel"));
        Assert.StartsWith("> Player 2", ScreenTexts("Players Panel/")[2].Value);
        Assert.Equal(playersPanel.transform.GetChild(2).position, playersPanel.GetWorldPositionToTargetGoodsAnimationOfCurrentPlayer());

        // In the action phase a refresh follows the game's current player.
        Games.PlayCheapTurn(game);
        currentPlayerPanel.Refresh();
        PlayerLoop.RunFor(1f);
        Assert.Contains("Current Player Panel/playerNameLabel \"Player 0\"", TextScreen.Render());

        object iconSender = null;
        currentPlayerPanel.OnPlayerIconClicked += sender => iconSender = sender;
        Click(currentPlayerPanel, "playerIconButton");
        Assert.Same(currentPlayerPanel, iconSender);

        // Nobody's panel while others bid.
        currentPlayerPanel.SwitchToPlayer(null);
        PlayerLoop.RunFor(1f);
        Assert.DoesNotContain("Current Player Panel", TextScreen.Render());
        AssertNoExceptionLogged();
    }

    [Fact]
    public void GameplayMenuReportsTheChosenOptionAndCloses()
    {
        // Silent: the sound effects' prefab is not part of these tests.
        PopUpGameplayMenu menu = Panel<PopUpGameplayMenu>("Gameplay Menu", "{ \"silencePopUp\": true }");
        LoadingPopUpWindow loading = Panel<LoadingPopUpWindow>("Loading Pop Up", "{ \"silencePopUp\": true }");
        Assert.Same(menu, PopUpGameplayMenu.Instance);
        Assert.Same(loading, LoadingPopUpWindow.Instance);
        PlayerLoop.Frame();
        Assert.DoesNotContain("Gameplay Menu", TextScreen.Render());

        object replaySender = null, surrenderSender = null;
        menu.OnReplayClicked += sender => replaySender = sender;
        menu.OnSurrenderClicked += sender => surrenderSender = sender;

        menu.Show(false, false, true);
        PlayerLoop.RunFor(1f);
        Assert.True(menu.IsVisbile);
        string screen = TextScreen.Render();
        Assert.Contains("[button] Canvas/Gameplay Menu/restartGameButton", screen);
        Assert.Contains("[button disabled] Canvas/Gameplay Menu/surrenderButton", screen);
        Click(menu, "replayButton");
        Assert.Same(menu, replaySender);
        PlayerLoop.RunFor(1f);
        Assert.False(menu.IsVisbile);
        Assert.DoesNotContain("Gameplay Menu", TextScreen.Render());

        menu.Show(true, true, false);
        PlayerLoop.RunFor(1f);
        screen = TextScreen.Render();
        Assert.DoesNotContain("restartGameButton", screen);
        Assert.Contains("[button disabled] Canvas/Gameplay Menu/replayButton", screen);
        Click(menu, "surrenderButton");
        Assert.Same(menu, surrenderSender);

        loading.Show();
        PlayerLoop.RunFor(1f);
        Assert.True(loading.IsVisbile);
        loading.Close();
        PlayerLoop.RunFor(1f);
        Assert.False(loading.IsVisbile);
        AssertNoExceptionLogged();
    }

    [Fact]
    public void EdgePinedPanelSlidesInAndOut()
    {
        LastRoundNotificationPanel panel = Panel<LastRoundNotificationPanel>("Last Round Panel");
        Vector2 placeInScene = ((RectTransform)panel.transform).anchoredPosition;
        UI("Message", panel.transform).AddComponent<Text>().text = "Last round!";
        PlayerLoop.Frame();
        Assert.False(panel.IsVisbile);
        Assert.DoesNotContain("Last round!", TextScreen.Render());
        Assert.NotEqual(placeInScene, ((RectTransform)panel.transform).anchoredPosition);

        panel.Show();
        Assert.True(panel.IsVisbile);
        Assert.True(panel.IsAnimating);
        PlayerLoop.RunFor(1.5f);
        Assert.False(panel.IsAnimating);
        Assert.Equal(placeInScene, ((RectTransform)panel.transform).anchoredPosition);
        Assert.Contains("Last Round Panel/Message \"Last round!\"", TextScreen.Render());

        panel.Hide();
        Assert.False(panel.IsVisbile);
        Assert.Contains("Last round!", TextScreen.Render());
        PlayerLoop.RunFor(1.5f);
        Assert.DoesNotContain("Last round!", TextScreen.Render());
        AssertNoExceptionLogged();
    }

    [Fact]
    public void ABuiltCityGrowsAndATakenCoinsChestBurstsAway()
    {
        GameObject cityPrefab = LoadPrefab("City", "{ \"name\": \"City\", \"components\": [ { \"type\": \"CityView\", \"fields\": { \"amountText\": { \"ref\": \"amountText\" } } } ], "
                                           + "\"children\": [ { \"name\": \"amountText\", \"components\": [ { \"type\": \"MeshRenderer\" }, { \"type\": \"TextMesh\" } ] } ] }");
        CityView city = ((GameObject)UnityEngine.Object.Instantiate(cityPrefab)).GetComponent<CityView>();
        city.name = "City";
        GameObject chestPrefab = LoadPrefab("Coins Chest", "{ \"name\": \"Coins Chest\", \"components\": [ { \"type\": \"CoinsChest\" } ] }");
        CoinsChest chest = ((GameObject)UnityEngine.Object.Instantiate(chestPrefab)).GetComponent<CoinsChest>();
        NewGame(2);
        PlayerLoop.Frame();

        city.SetAmount(2, 3);
        city.SetOwnerPlayerColor(PlayerColor.Blue);
        city.ShowBuildCityAnimation();
        Assert.Equal(Vector3.zero, city.transform.localScale);
        PlayerLoop.RunFor(1.5f);
        Assert.True(Vector3.Distance(Vector3.one, city.transform.localScale) < 0.001f);
        string screen = TextScreen.Render();
        Assert.Contains("City/amountText \"2\"", screen);
        Assert.Contains("City/cityPowerText \"3\"", screen);

        SpriteRenderer chestSprite = chest.transform.Find("chestSprite").GetComponent<SpriteRenderer>();
        chest.SetVisible(true);
        chest.ShowCoinsExplosionAnimation();
        chest.SetVisible(false);
        Assert.True(chestSprite.enabled);
        PlayerLoop.RunFor(1.5f);
        Assert.False(chestSprite.enabled);
        Assert.Equal(1f, chestSprite.color.a);
        Assert.True(Vector3.Distance(Vector3.one, chest.transform.localScale) < 0.001f);
        AssertNoExceptionLogged();
    }
}
