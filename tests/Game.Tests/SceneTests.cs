using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameScreen;

// The screen jobs as a player meets them: the game started from the host's build list, its windows and the gameplay
// panels clicked through the text screen, the AI players thinking on their worker thread.
public class SceneTests : IDisposable
{
    const string MainMenu = "Canvas/Main Menu/";
    const string Tutorial = "Canvas/Tutorial Message View/";
    const string Bid = "Canvas/Bid And Order Panel/";
    const string FirstCard = "Canvas/Cards Panel/Small Cards Panel/cardsContainer/Small Card Slot/Small Card View(Clone)";
    const string FirstActionsSet = "Canvas/Cards Panel/Big Card View(Clone)/Actions Set 1";
    const string Menu = "Canvas/Pop Up Gameplay Menu/";
    const string Winner = "Canvas/End Game Panel/gameResultsContainer/Player Game Result Data View(Clone)/";
    const string Achievements = "Canvas/Achievements Window/";
    const string Maps = "Canvas/Maps Window/";
    const string Cards = "Canvas/Cards Panel/";
    const string Expected = "Canvas/Expected Actions Panel/";
    const string SettlersCard = "Canvas/Cards Panel/Small Expansion Cards Panel/Settlers Card";

    string dataFolder;

    public SceneTests()
    {
        PlayerLoop.Reset();
        dataFolder = Games.UseNewDataFolder();
        GameScreen.CaptureErrors();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        GameScreen.RestoreErrors();
    }

    #region screen helpers

    // The texts shown under the path, in screen order.
    static List<string> TextsUnder(string path)
    {
        List<string> texts = new List<string>();
        foreach (string line in TextScreen.Render().Split('\n'))
        {
            // This is an ordinal prefix match, so texts in objects nested deeper under the path
            // are collected too, in the order the screen renders them.
            if (line.StartsWith("[text] " + path, StringComparison.Ordinal))
            {
                // The text starts after its first space-and-quote pair, so the "+ 2" skips both
                // and TrimEnd drops the closing quote. For example, [text] Canvas/Players Panel/x
                // "Alice: 11 Coins" gives Alice: 11 Coins.
                texts.Add(line.Substring(line.IndexOf(" \"", StringComparison.Ordinal) + 2).TrimEnd('"'));
            }
        }
        return texts;
    }

    // The path of a scene object on the screen.
    static string PathOf(Component component)
    {
        string path = component.name;
        for (Transform parent = component.transform.parent; parent != null; parent = parent.parent)
        {
            path = parent.name + "/" + path;
        }
        return path;
    }

    static string SmallCard(int index)
    {
        // Sibling slots with the same name are told apart by a "#n" suffix counted from 2. Index 0
        // is the bare name, index 1 is "Small Card Slot#2" and index 2 is "Small Card Slot#3".
        return Cards + "Small Cards Panel/cardsContainer/Small Card Slot" + (index > 0 ? "#" + (index + 1) : "") + "/Small Card View(Clone)";
    }

    // The goods the player's line in the Players Panel shows with the sprite (collected, or taken from a good token).
    static int GoodsListedFor(string playerName, string sprite)
    {
        int listed = 0;
        foreach (Text line in UnityEngine.Object.FindObjectOfType<PlayersPanel>().GetComponentsInChildren<Text>())
        {
            // A line may start with '>' and spaces, which are stripped first. The colon after the
            // name keeps one player's name from matching a longer name that starts with it.
            if (line.text.TrimStart('>', ' ').StartsWith(playerName + ":", StringComparison.Ordinal))
            {
                foreach (GoodInTierCollectionView good in line.GetComponentsInChildren<GoodInTierCollectionView>())
                {
                    Sprite shown = good.transform.Find("mainImage").GetComponent<Image>().sprite;
                    // A good with no sprite counts as nothing instead of failing.
                    listed += shown != null && shown.name == sprite ? 1 : 0;
                }
            }
        }
        return listed;
    }

    #endregion

    #region game steps

    // The steps of the tutorial and the bid, each confirmed as it comes.
    static readonly string[] TutorialAndBidSteps = { Tutorial + "confirmButton", Bid + "Bid Control Panel/confirmButton",
                                                     Bid + "bidResultControlPanel/confirmButton", Bid + "selectingFirstPlayerControlPanel/confirmButton" };

    // Clicks the first of the buttons that is shown; whether one was.
    static bool ClickTheFirstShown(params string[] buttons)
    {
        foreach (string button in buttons)
        {
            if (Shows(button))
            {
                Click(button);
                // Only one button is clicked per call, so a RunUntil poll lets the screen move on
                // before the next step is tried.
                return true;
            }
        }
        return false;
    }

    // Alice's name, typed when the game first asks for it.
    static void TypeTheNameWhenAsked()
    {
        RunUntil(() => Shows("Canvas/Input Pop Up Window/inputField"));
        TypeInto("Canvas/Input Pop Up Window/inputField", "Alice");
        PlayerLoop.RunFor(0.5f);
    }

    // A new run of the game on the same data folder (PlayerPrefs read again from its file).
    void Restart()
    {
        GameScreen.Restart(dataFolder);
    }

    // Map 1, Alice (asked for her name on the first game) and two AI players added in the players window.
    void SetUpGame()
    {
        Click(MainMenu + "newGameButton");
        Click("Canvas/Maps Window/confirmButton");
        TypeTheNameWhenAsked();
        Click("Canvas/Players Window/Players List/Add Player Button");
        Click("Canvas/Players Window/confirmButton");
        RunUntil(() => Shows(Bid + "Bid Control Panel/confirmButton"));
    }

    // Through the tutorial messages, the bid (Alice bids nothing) and the AI turns up to Alice's choice of a card.
    void PlayUntilAlicesTurn()
    {
        // ClickTheFirstShown is evaluated first and short-circuits the rest. While any tutorial or
        // bid step is still shown, the poll clicks it and keeps running. The state is checked only
        // once nothing was left to click, and the turn pop-up must be gone too.
        RunUntil(() => !ClickTheFirstShown(TutorialAndBidSteps) && TextAt("Canvas/Current Player Panel/playerNameLabel") == "Alice"
                       && Shows(FirstCard) && !Shows("Canvas/Pop Up Window Player Turn/bakcgroundClickDetector"));
    }

    // The first card of the row with its first set of actions, the turn ended without using them.
    void TakeTheFirstCardAndEndTheTurn()
    {
        Click(FirstCard);
        Click(FirstActionsSet);
        EndTheTurn();
    }

    // Through the bid and the turn pop-ups of a game at one device up to a player's choice of a card.
    static void PlayUntilACardIsToBeTaken()
    {
        // Same shape as the tutorial loop. The state is read only when no bid or turn pop-up was
        // clicked this poll.
        RunUntil(() => !ClickTheFirstShown(Bid + "Bid Control Panel/confirmButton", Bid + "bidResultControlPanel/confirmButton",
                                           Bid + "selectingFirstPlayerControlPanel/confirmButton", "Canvas/Pop Up Window Player Turn/ConfirmButton")
                       && GameState.GameStateInstance.IsCardSelectionOperationExpected && Shows(SmallCard(0)));
    }

    // The cheapest card of the row that the current player can pay and wants, or -1.
    static int CheapestCard(Predicate<Card> wanted)
    {
        GameState game = GameState.GameStateInstance;
        int found = -1;
        for (int i = 0; i < game.NumberOfExposedCards; i++)
        {
            // The strict "<" keeps the lower index on a tie in cost. No payable, wanted card
            // leaves -1.
            if (game.CanCurrentPlayerSelectCard(i) && wanted(game.GetExposedCard(i)) && (found < 0 || game.GetExposedCardCost(i) < game.GetExposedCardCost(found)))
            {
                found = i;
            }
        }
        return found;
    }

    static void TakeCard(int index)
    {
        Click(SmallCard(index));
        Click(FirstActionsSet);
    }

    // Ends the turn, its actions skipped in the expected actions panel. The Builders, offered once the player has a good
    // of each kind, are claimed and build a city at the start; whether they were.
    static bool EndTheTurnClaimingTheBuilders()
    {
        GameState game = GameState.GameStateInstance;
        string cities = TextAt("Canvas/Current Player Panel/citiesLabel");
        bool claimed = false;
        // Each pass handles one step. The loop stops only when the End Turn button is gone, which
        // happens after the turn has really ended.
        while (Shows("Canvas/End Turn/End Turn Button"))
        {
            if (game.GetExpectedActionInfo() != null && game.GetExpectedActionInfo().ActionType == ActionType.DecideIfClaimBuilders)
            {
                RunUntil(() => TextAt(PopUp + "MessageLabel") == "Do you want to claim the builders?");
                Click(PopUp + "ConfirmButton");
                Assert.Equal("Build a city", TextAt(Expected + "actionsContainer/ActionView(Clone)/Description"));
                Click(PathOf(game.Board.GetStartRegion().RegionView));
                // The label counts the cities the player still has to place, so building one
                // lowers it by 1.
                Assert.Equal(int.Parse(cities) - 1, int.Parse(TextAt("Canvas/Current Player Panel/citiesLabel")));
                Assert.Equal("1", TextAt(PathOf(game.Board.GetStartRegion().RegionView) + "/City(Clone)/Amount"));
                // The claimed card stays in the hierarchy but is hidden: Listed is true while
                // Shows is false.
                Assert.True(Listed(Cards + "Small Expansion Cards Panel/Builders Card") && !Shows(Cards + "Small Expansion Cards Panel/Builders Card"));
                claimed = true;
            }
            else if (Shows(Expected + "skipActionButton"))
            {
                Click(Expected + "skipActionButton");
                // Skipping may bring up the next expected action, so the loop looks again before
                // ending the turn.
                continue;
            }
            EndTheTurn();
        }
        return claimed;
    }

    // The tutorial's messages marked as seen.
    static void SkipTheTutorial()
    {
        for (int message = 0; message < TutorialController.TutorialMessagesCount; message++)
        {
            GlobalPrefs.SetTutorialMessageAsShowed(message);
        }
    }

    // A game of players at one device saved, the game left to go on from the main menu's Continue.
    void SaveForContinue(GameState game)
    {
        // The data folder follows GAME_DATA_PATH, the folder the autosave is written to.
        dataFolder = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        // The tutorial is marked as seen before the save is loaded, so no tutorial message stands
        // in front of the first bid click.
        SkipTheTutorial();
        GameDataManager.MakeAutoSave();
        // This drops the running game, so Continue has to load it from the autosave.
        PlayerLoop.Reset();
        StartToMainMenu();
        Click(MainMenu + "continueGameButton");
    }

    void OpenTheGameplayMenu()
    {
        // Execute echoes the key it pressed; the menu opens on a later frame, hence the wait.
        Assert.Equal("pressed Escape", TextScreen.Execute("key Escape"));
        RunUntil(() => Shows(Menu + "backToMenuButton"));
    }

    // A game of "Player 0" (the human) and two easy AIs on map 1, autosaved at the human's last turn with a clear lead:
    // the human's turns as the hard AI takes them, the AIs taking the free card.
    void SaveAGameLeftAtTheHumansLastTurn()
    {
        GameState game = Games.New(3, seed: 3, playerTypes: new[] { PlayerType.Human, PlayerType.AIEasy, PlayerType.AIEasy });
        dataFolder = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        Games.Start(game, first: 0);
        // This runs until the last round has come and it is Player 0's turn. Every other player's
        // turn is played cheaply in between.
        while (game.RoundNumber < game.RoundsAmount || game.CurrentPlayer.ID != 0)
        {
            if (game.CurrentPlayer.ID != 0)
            {
                Games.PlayCheapTurn(game);
                continue;
            }
            // The hard AI's turn on a copy of the board reaches the game's board as an online turn does, in its saved form.
            Board copy = game.Board.GetLogicCopyOfBoard();
            ComplexPlayerTurnInfo turn = AIAlgorithmer.GetAIOfType(PlayerType.AIHard, 0, copy).getMove();
            string sent = GameDataManager.ConvertPlayerTurnInfoToFormatedString(turn);
            UnityEngine.Object.Destroy(copy.gameObject);
            Games.Replay(game, GameDataManager.GetPlayerTurnInfoFromFormatedString(sent));
        }
        // Player 0 must lead each AI by more than 5 points. The winning test relies on this to
        // find Player 0 in first place.
        Assert.True(game.GetPlayersVictoryPoints(0) > game.GetPlayersVictoryPoints(1) + 5);
        Assert.True(game.GetPlayersVictoryPoints(0) > game.GetPlayersVictoryPoints(2) + 5);
        GameDataManager.MakeAutoSave();
        PlayerLoop.Reset();
    }

    #endregion

    [Fact]
    public void LaunchReachesTheMainMenuWithNothingToContinue()
    {
        GameScreen.Start();
        RunUntil(() => Shows("Canvas/Language Selection Window/confirmButton"));
        Click("Canvas/Language Selection Window/Languages/English");
        Click("Canvas/Language Selection Window/confirmButton");
        RunUntil(() => Shows(MainMenu + "newGameButton"));
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.True(Shows(MainMenu + "onlineGameButton"));
        Assert.False(Shows(MainMenu + "continueGameButton"));
    }

    [Fact]
    public void GameSetUpInTheWindowsReachesTheBidWithTheTutorialMessages()
    {
        StartToMainMenu();
        SetUpGame();
        Assert.Equal("GamePlay", SceneManager.GetActiveScene().name);
        Assert.Equal("Alice", TextAt(Bid + "Bid Control Panel/playerLabel"));
        // A line a player, with his points split into regions, continents and goods.
        List<string> players = TextsUnder("Canvas/Players Panel/");
        // Each of the 3 players shows 4 texts: the line, then region, continent and goods points.
        // Joined with "|", Alice's four read "Alice: 11 Coins, 0 VP|0|0|0".
        Assert.Equal(3 * 4, players.Count);
        Assert.Contains("Alice: 11 Coins, 0 VP|0|0|0", string.Join("|", players));

        List<string> titles = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            RunUntil(() => Shows(Tutorial + "confirmButton"));
            string title = TextAt(Tutorial + "titleLabel");
            titles.Add(title);
            Click(Tutorial + "confirmButton");
            // This waits for the title to change, so the next pass does not read the same message
            // again.
            RunUntil(() => TextAt(Tutorial + "titleLabel") != title);
        }
        Assert.Equal(new[] { "Goal of the game", "Scoring", "The bid" }, titles.ToArray());
        Assert.False(Shows(Tutorial + "confirmButton"));
        Assert.True(Shows(Bid + "Bid Control Panel/confirmButton"));

        // The camera put on the start region at the board's edge, as a game starts, shows only the board.
        Board board = GameState.GameStateInstance.Board;
        CameraScroll.CameraScrollInstance.SetPositionToRegion(board.GetStartRegion().RegionView);
        Rect shown = UnityEngine.Object.FindObjectOfType<MainCanvasManager>().VisibleScreenSpace;
        Vector2 low = Camera.main.ViewportToWorldPoint(shown.min), high = Camera.main.ViewportToWorldPoint(shown.max);
        // The 0.01 allows for float rounding at the board's edge.
        Assert.True(low.x >= -board.BoardSize.x / 2 - 0.01f && high.x <= board.BoardSize.x / 2 + 0.01f, low + " - " + high);
        Assert.True(low.y >= -board.BoardSize.y / 2 - 0.01f && high.y <= board.BoardSize.y / 2 + 0.01f, low + " - " + high);
    }

    [Fact]
    public void TheTutorialGameFromTheHelpShowsItsMessagesAgain()
    {
        StartToMainMenu();
        for (int message = 0; message < TutorialController.TutorialMessagesCount; message++)
        {
            GlobalPrefs.SetTutorialMessageAsShowed(message);
        }
        Click(MainMenu + "helpButton");
        // The feedback asked for while a help page was left open goes to the feedback pane without showing the title.
        Click("Canvas/Help Window/Tab 2");
        Click("Canvas/Help Window/backButton");
        UnityEngine.Object.FindObjectOfType<MainMenuNavigator>().SwitchToFeedback();
        // The between check runs on every step, so the help title must never be listed while the
        // feedback pane opens.
        RunUntil(() => Shows("Canvas/Help Window/Feedback/sendButton"), between: () => Assert.False(Listed("Canvas/Help Window/Title/Label")));
        Click("Canvas/Help Window/playeTutorialButton");
        RunUntil(() => Shows(Tutorial + "confirmButton"));
        Assert.Equal("Goal of the game", TextAt(Tutorial + "titleLabel"));
        // The expected text ends with a space, as the label shows it.
        Assert.Equal("Build the greatest empire before the cards run out. ", TextAt(Tutorial + "Image With Label(Clone)/label"));

        // The first turn explains itself.
        PlayerLoop.RunFor(0.5f);
        RunUntil(() =>
        {
            if (TextAt(Tutorial + "titleLabel") == "Your turn")
            {
                return true;
            }
            ClickTheFirstShown(TutorialAndBidSteps);
            return false;
        });
        Assert.Equal("Take one card from the row and pay its cost in coins. ", TextAt(Tutorial + "Image With Label(Clone)/label"));
    }

    [Fact]
    public void UndoTakesBackTheCardAndItsMoves()
    {
        StartToMainMenu();
        SetUpGame();
        PlayUntilAlicesTurn();
        string money = TextAt("Canvas/Current Player Panel/moneyLabel");
        Assert.False(Shows("Canvas/Undo Button"));

        Click(FirstCard);
        Click(FirstActionsSet);
        RunUntil(() => Listed(Expected + "actionsContainer/ActionView(Clone)/Description"));
        Click("Canvas/Undo Button");

        RunUntil(() => Shows(FirstCard) && !Listed(Expected + "actionsContainer/ActionView(Clone)/Description"));
        Assert.False(Shows("Canvas/Undo Button"));
        Assert.False(Shows("Canvas/End Turn/End Turn Button"));
        Assert.Equal(money, TextAt("Canvas/Current Player Panel/moneyLabel"));
        Assert.Equal("Alice", TextAt("Canvas/Current Player Panel/playerNameLabel"));
    }

    [Fact]
    public void TheGameplayMenuReplaysRestartsAndSurrenders()
    {
        StartToMainMenu();
        SetUpGame();
        PlayUntilAlicesTurn();
        TakeTheFirstCardAndEndTheTurn();
        PlayUntilAlicesTurn();
        List<string> players = TextsUnder("Canvas/Players Panel/");

        // Replay: the last round is shown again and the game is back at Alice's turn as it was.
        OpenTheGameplayMenu();
        Click(Menu + "replayButton");
        RunUntil(() => TextAt("Canvas/Current Player Panel/playerNameLabel") != "Alice");
        PlayUntilAlicesTurn();
        Assert.Equal(players, TextsUnder("Canvas/Players Panel/"));

        // Restart, confirmed: the bid again with the coins of the start.
        OpenTheGameplayMenu();
        Click(Menu + "restartGameButton");
        Assert.Equal("Do you want to play again?", TextAt(PopUp + "MessageLabel"));
        Click(PopUp + "ConfirmButton");
        RunUntil(() => Shows(Bid + "Bid Control Panel/confirmButton"));
        // After a restart the round label is back at round 1 of 10.
        Assert.Equal("1/10", TextAt("Canvas/Menu Button"));
        Assert.Equal("11", TextAt(Bid + "Bid Control Panel/playerMoneyLabel"));

        // Surrender, confirmed: with no human left the game goes back to the menu.
        PlayUntilAlicesTurn();
        OpenTheGameplayMenu();
        Click(Menu + "surrenderButton");
        Assert.Equal("Do you really want to surrender?", TextAt(PopUp + "MessageLabel"));
        Click(PopUp + "ConfirmButton");
        RunUntil(() => Shows("Canvas/Pop Up Window Player Surrender/ConfirmButton"));
        Assert.Equal("Alice has surrendered", TextAt("Canvas/Pop Up Window Player Surrender/TitleLabel"));
        Click("Canvas/Pop Up Window Player Surrender/ConfirmButton");
        RunUntil(() => Shows(MainMenu + "newGameButton"));
    }

    [Fact]
    public void ContinueResumesAGameLeftMidwayAfterARestart()
    {
        StartToMainMenu();
        SetUpGame();
        PlayUntilAlicesTurn();
        TakeTheFirstCardAndEndTheTurn();
        PlayUntilAlicesTurn();
        List<string> players = TextsUnder("Canvas/Players Panel/");
        // The round label fades to a new number a moment after the round begins.
        string round = GameState.GameStateInstance.RoundNumber + "/10";
        // Reading the label sooner could catch the previous round's number mid-fade.
        RunUntil(() => TextAt("Canvas/Menu Button") == round);

        Restart();
        Click(MainMenu + "continueGameButton");
        RunUntil(() => Shows(FirstCard));
        Assert.Equal("Alice", TextAt("Canvas/Current Player Panel/playerNameLabel"));
        Assert.Equal(players, TextsUnder("Canvas/Players Panel/"));
        Assert.Equal(round, TextAt("Canvas/Menu Button"));

        // The game goes on from there.
        TakeTheFirstCardAndEndTheTurn();
        RunUntil(() => TextAt("Canvas/Current Player Panel/playerNameLabel") != "Alice");
    }

    [Fact]
    public void AWonGameEndsWithTheWinnerListedAndItsAchievementsInTheMenu()
    {
        SaveAGameLeftAtTheHumansLastTurn();
        StartToMainMenu();
        Click(MainMenu + "achievementsButton");
        // The data folder is new, so no achievement has been unlocked before this win.
        Assert.Equal("0/75", TextAt(Achievements + "achievementsCounter"));
        Click(Achievements + "backButton");

        Click(MainMenu + "continueGameButton");
        RunUntil(() => Shows(FirstCard));
        Assert.Equal("10/10", TextAt("Canvas/Menu Button"));
        // Alice here is "Player 0" of the saved game; the first card's actions are left unused.
        TakeTheFirstCardAndEndTheTurn();

        // The AI players take their last turns, then the results.
        RunUntil(() => Shows("Canvas/End Game Panel/backToMenuButton"));
        Assert.Equal("1", TextAt(Winner + "placeLabel"));
        Assert.Equal("Player 0", TextAt(Winner + "playerNameLabel"));
        // The winner's points split as the board gives them.
        GameState game = GameState.GameStateInstance;
        int regions = game.GetPlayersVictoryPoinstForRegions(0), continents = game.GetPlayersVictoryPointsForContinents(0);
        int goods = game.Players[0].GetVictoryPointFromOwnedGoods(true);
        Assert.Equal(regions.ToString(), TextAt(Winner + "Points/regionsVictoryPointsText"));
        Assert.Equal(continents.ToString(), TextAt(Winner + "Points/continentsVictoryPointsText"));
        Assert.Equal(goods.ToString(), TextAt(Winner + "Points/goodsVictoryPointsText"));
        Assert.Equal((regions + continents + goods).ToString(), TextAt(Winner + "victoryPointsLabel"));
        Assert.Equal(1, GlobalPrefs.AmountOfWonGames);

        Click("Canvas/End Game Panel/backToMenuButton");
        RunUntil(() => Shows(MainMenu + "achievementsButton"));
        Assert.False(Shows(MainMenu + "continueGameButton"));
        Click(MainMenu + "achievementsButton");
        int unlocked = AchievementsManager.GetNumberOfUnlockedAchievements();
        Assert.True(unlocked > 0);
        Assert.Equal(unlocked + "/75", TextAt(Achievements + "achievementsCounter"));
        Assert.Equal("First Victory", TextAt(Achievements + "AllPanel/List/Achievement List Element(Clone)/titleLabel"));
        // The panel of the tab not chosen renders no texts.
        Assert.Empty(TextsUnder(Achievements + "UnlockedPanel/"));

        Click(Achievements + "unlockedTabButton");
        Assert.Empty(TextsUnder(Achievements + "AllPanel/"));
        Assert.Equal("First Victory", TextAt(Achievements + "UnlockedPanel/List/Achievement List Element(Clone)/titleLabel"));
        Assert.Equal("Win a game.", TextAt(Achievements + "UnlockedPanel/List/Achievement List Element(Clone)/descriptionLabel"));
        // Each unlocked element shows two texts, a title and a description.
        Assert.Equal(unlocked * 2, TextsUnder(Achievements + "UnlockedPanel/").Count);
    }

    [Fact]
    public void SettingsSetInTheWindowAreKeptAfterARestart()
    {
        StartToMainMenu();
        Click(MainMenu + "settingsButton");
        Assert.Equal("set Canvas/Settings Window/musicSlider", TextScreen.Execute("type Canvas/Settings Window/musicSlider 0.3"));
        Assert.Contains("[toggle off] Canvas/Settings Window/colorblindModeToggle", TextScreen.Render());
        Click("Canvas/Settings Window/colorblindModeToggle");
        Click("Canvas/Settings Window/force60FPSToggle");
        Click("Canvas/Settings Window/backButton");
        // The game set up last, with good tokens, is offered again.
        Click(MainMenu + "newGameButton");
        Click("Canvas/Maps Window/Game Settings Panel/goodsTokensToggle");
        Click("Canvas/Maps Window/confirmButton");
        TypeTheNameWhenAsked();
        Click("Canvas/Players Window/confirmButton");
        RunUntil(() => Shows(Bid + "Bid Control Panel/confirmButton"));

        Restart();
        // The language button is optional in the window.
        GameObject.Find("Canvas").transform.Find("Settings Window").GetComponent<SettingsWindow>().Set("chooseLanguageButton", null);
        Click(MainMenu + "settingsButton");
        string screen = TextScreen.Render();
        Assert.Contains("[slider 0.30] Canvas/Settings Window/musicSlider", screen);
        Assert.Contains("[slider 1.00] Canvas/Settings Window/soundFxSlider", screen);
        Assert.Contains("[toggle on] Canvas/Settings Window/colorblindModeToggle", screen);
        Assert.Contains("[toggle off] Canvas/Settings Window/force60FPSToggle", screen);
        // The volume is compared to 3 decimal places.
        Assert.Equal(0.3f, GameObject.Find("Music").GetComponent<AudioSource>().volume, 3);
        // Force 60 FPS was clicked off before the restart, and the target frame rate read back is
        // 30.
        Assert.Equal(30, Application.targetFrameRate);
        Click("Canvas/Settings Window/backButton");
        Click(MainMenu + "newGameButton");
        Assert.Contains("[toggle on] Canvas/Maps Window/Game Settings Panel/goodsTokensToggle", TextScreen.Render());
        Click("Canvas/Maps Window/confirmButton");
        Assert.Equal("Alice", TextAt("Canvas/Players Window/Players List/Player List Element(Clone)/playerNameInput"));
        // The second player's row is there again after the restart, next to Alice's remembered
        // name.
        Assert.True(Shows("Canvas/Players Window/Players List/Player List Element(Clone)#2/playerNameInput"));
    }

    [Fact]
    public void ABoughtSeaMapWithTheMountainsPlaysTheShipTheSettlersAndTheBuilders()
    {
        StartToMainMenu();
        SkipTheTutorial();
        // Map 4 and the expansion bought in the maps window, the store answering paid for the two.
        StandInStore.MarkPaid(GlobalConsts.GetMapInAppID(4));
        StandInStore.MarkPaid(GlobalConsts.GetMountainsExpansionInAppID());
        Click(MainMenu + "newGameButton");
        string map4 = ElementShowing("mapNameLabel", "Northern Seas");
        Click(map4 + "buyMapButton");
        Click(Maps + "Game Settings Panel/lockedMountainsExpansionButton");
        Click(Maps + "Game Settings Panel/mountainsExpansionToggle");
        Click(map4 + "mapButton");
        Click(Maps + "confirmButton");
        // Alice and a second player at the same device.
        TypeTheNameWhenAsked();
        Click("Canvas/Players Window/Players List/Player List Element(Clone)#2/playerTypeDecreaseButton");
        Click("Canvas/Players Window/confirmButton");
        PlayUntilACardIsToBeTaken();

        GameState game = GameState.GameStateInstance;
        Assert.True(game.SeaMapRulesApplied && game.MountainsBuildersSettlersGame);
        Assert.Contains(game.Board.GetRegions(), region => region.MountainToken);
        foreach (Region region in game.Board.GetRegions())
        {
            Assert.Equal(region.MountainToken, region.RegionView.transform.Find("Mountain Token PositionMarker").gameObject.activeSelf);
        }
        Transform settlersCost = UnityEngine.Object.FindObjectOfType<SmallSettlersCardView>().transform.Find("cardCostIcon");
        Assert.True(settlersCost.gameObject.activeInHierarchy);

        // The first player collects a good of each kind for the Builders; the other takes a ship (offered on two
        // turns) and the Settlers.
        int collector = game.CurrentPlayer.ID;
        string collectorName = game.CurrentPlayer.Name;
        int shipsOffered = 0;
        bool settlersUsed = false, buildersClaimed = false;
        // The loop runs until the Builders are claimed, the Settlers used, and a ship offered
        // twice. A player with none of these to do just takes the first card.
        while (!(buildersClaimed && settlersUsed && shipsOffered == 2))
        {
            PlayUntilACardIsToBeTaken();
            Assert.False(game.IsCurrentGameEnded);
            PlayerInfo player = game.CurrentPlayer;
            // A ship card is a card whose first action moves at least 2 armies. A Settlers card is
            // one that places at least 2 new armies.
            int shipCard = CheapestCard(card => card.ActionsInfo[0].ActionType == ActionType.MoveArmies && card.ActionsInfo[0].Amount >= 2);
            int settlersCard = CheapestCard(card => card.ActionsInfo[0].ActionType == ActionType.PlaceNewArmies && card.ActionsInfo[0].Amount >= 2);
            if (player.ID == collector)
            {
                bool first = player.OwnedGoods.Count == 0;
                // The card must carry a good from Tree on that the collector does not own yet.
                // When there is none, Math.Max turns -1 into the first card.
                TakeCard(Math.Max(0, CheapestCard(card => card.GoodInfo.GoodType >= GoodType.Tree
                                                         && GoodInfo.GetAmountOfGoodInCollection(player.OwnedGoods, card.GoodInfo.GoodType) == 0)));
                if (first)
                {
                    // On the first good taken, the Players Panel shows one progress sprite for
                    // each unit of it.
                    Assert.Equal(player.OwnedGoods[0].Amount, GoodsListedFor(collectorName, "goods_progress"));
                }
                buildersClaimed |= EndTheTurnClaimingTheBuilders();
            }
            else if (shipsOffered < 2 && shipCard >= 0)
            {
                TakeCard(shipCard);
                Assert.Equal("Move armies", TextAt(Expected + "actionsContainer/ActionView(Clone)/Description"));
                Assert.True(Shows(Expected + "addShipButton"));
                // The post-increment makes only the first offer buy the ship; the second offer is
                // just counted.
                if (shipsOffered++ == 0)
                {
                    // For a coin the move goes over water too: one army over land, then on over the sea.
                    string coins = TextAt("Canvas/Current Player Panel/moneyLabel");
                    Click(Expected + "addShipButton");
                    Assert.Equal("Move armies over land or water", TextAt(Expected + "actionsContainer/ActionView(Clone)/Description"));
                    Assert.False(Listed(Expected + "addShipButton"));
                    Assert.Equal(int.Parse(coins) - 1, int.Parse(TextAt("Canvas/Current Player Panel/moneyLabel")));
                    Region start = game.Board.GetStartRegion();
                    // The land step needs a neighbour without a mountain token.
                    Region land = start.GetListOfNeighbours(false).Find(region => !region.MountainToken);
                    // The sea region is one reachable from the land region only when water counts.
                    Region sea = land.GetListOfNeighbours(true).Find(region => !land.GetListOfNeighbours(false).Contains(region));
                    Click(PathOf(start.RegionView));
                    // The land region is clicked twice: first as the first move's target, then as
                    // the source of the move over the sea.
                    Click(PathOf(land.RegionView));
                    Click(PathOf(land.RegionView));
                    Click(PathOf(sea.RegionView));
                    Assert.Equal("1", TextAt(PathOf(sea.RegionView) + "/Troops/Amount"));
                }
                buildersClaimed |= EndTheTurnClaimingTheBuilders();
            }
            else if (!settlersUsed && settlersCard >= 0)
            {
                // The Settlers: 2 coins to the other player, whose cities may take this turn's new armies.
                TakeCard(settlersCard);
                string coins = TextAt("Canvas/Current Player Panel/moneyLabel");
                int collectorCoins = game.Players[collector].Money;
                // An army placed, then taken back while the Settlers card is shown: the card stays usable.
                Click(PathOf(game.Board.GetStartRegion().RegionView));
                Click(SettlersCard);
                Click("Canvas/Undo Button");
                Click(Cards + "Big Settlers Card(Clone)/Actions Set 1");
                Click("Canvas/Choose Player Panel/" + collectorName);
                Assert.Equal(int.Parse(coins) - 2, int.Parse(TextAt("Canvas/Current Player Panel/moneyLabel")));
                Assert.Contains(collectorName + ": " + (collectorCoins + 2) + " Coins", string.Join("|", TextsUnder("Canvas/Players Panel/")));
                // The used Settlers card stays listed but hidden, and its cost icon goes inactive
                // with it.
                Assert.True(Listed(SettlersCard) && !Shows(SettlersCard));
                Assert.False(settlersCost.gameObject.activeInHierarchy);
                settlersUsed = true;
                buildersClaimed |= EndTheTurnClaimingTheBuilders();
            }
            else
            {
                TakeCard(0);
                buildersClaimed |= EndTheTurnClaimingTheBuilders();
            }
        }
        // Hiding the cost icon must not have logged a call on an inactive object.
        Assert.DoesNotContain("'costIcon' is inactive", GameScreen.Errors);
    }

    [Fact]
    public void ASetOfThreeGamesEndsWithTheResultsOfTheSet()
    {
        // Two players at one device, the last turn of the set's third game left.
        GameState saved = Games.New(2, seed: 5, gamesInSet: 3);
        // Two games of the set are played to their end, each followed by the start of the next
        // game in the set.
        for (int played = 0; played < 2; played++)
        {
            Games.Start(saved);
            while (!saved.IsCurrentGameEnded)
            {
                Games.PlayCheapTurn(saved);
            }
            saved.StartNewGameInSet();
        }
        Games.Start(saved);
        // The third game stops at its last round on Player 1's turn, which is then played on the
        // screen.
        while (saved.RoundNumber < saved.RoundsAmount || saved.CurrentPlayer.ID != 1)
        {
            Games.PlayCheapTurn(saved);
        }
        SaveForContinue(saved);

        PlayUntilACardIsToBeTaken();
        TakeTheFirstCardAndEndTheTurn();
        RunUntil(() => Shows("Canvas/End Game Panel/backToMenuButton"));
        Assert.Equal("3/3", TextAt("Canvas/End Game Panel/gameResultsTitleLabel"));
        // The set title carries a sigma before the count of games played.
        Assert.Equal("\u03a3 3/3", TextAt("Canvas/End Game Panel/setResultsTitleLabel"));
        // After the last game of the set there is no next game to offer.
        Assert.False(Listed("Canvas/End Game Panel/nextGameButton"));
        // Each player's line of the set sums his three games.
        foreach (PlayerInfo player in GameState.GameStateInstance.Players)
        {
            string line = ElementShowing("playerNameLabel", player.Name, "Canvas/End Game Panel/setResultsContainer/");
            // A player's set line is the sum of his results in games 0, 1 and 2.
            Assert.Equal(player.GetGameResult(0).TotalVPs + player.GetGameResult(1).TotalVPs + player.GetGameResult(2).TotalVPs,
                         int.Parse(TextAt(line + "victoryPointsLabel")));
        }
    }

    [Fact]
    public void AfterASurrenderTheBidWinnerChoosesWhoStarts()
    {
        // Three players at one device; the first has surrendered before the bid.
        GameState saved = Games.New(3, seed: 3);
        // The player who surrendered takes no part in the bid or the order.
        Assert.True(saved.MarkPlayerAsSurrendered(0));
        SaveForContinue(saved);

        // Player 1 bids nothing, Player 2 raises the bid to 1.
        Click(Bid + "Bid Control Panel/confirmButton");
        RunUntil(() => TextAt(Bid + "Bid Control Panel/playerLabel") == "Player 2");
        Click(Bid + "Bid Control Panel/increaseButton");
        // Two raises and one lower leave the bid at 1, which exercises both buttons.
        Click(Bid + "Bid Control Panel/increaseButton");
        Click(Bid + "Bid Control Panel/decreaseButton");
        Assert.Equal("1", TextAt(Bid + "Bid Control Panel/currentBidLevelLabel"));
        Click(Bid + "Bid Control Panel/confirmButton");

        // The winner picks Player 1 in the order view, the only other player in the game, and confirms him.
        RunUntil(() => Shows(Bid + "bidResultControlPanel/confirmButton"));
        Assert.Equal("Player 2 won the bid", TextAt(Bid + "bidResultControlPanel/playerLabel"));
        // Only two players remain, so there is no third entry in the order view.
        Assert.False(Listed(Bid + "Order View/Player Order View(Clone)#3/playerButton"));
        Click(ElementShowing("playerNameLabel", "Player 1", Bid) + "playerButton");
        RunUntil(() => Shows(Bid + "selectingFirstPlayerControlPanel/confirmButton"));
        Assert.Equal("Player 2: choose who starts the game", TextAt(Bid + "selectingFirstPlayerControlPanel/playerLabel"));
        Click(Bid + "selectingFirstPlayerControlPanel/confirmButton");
        PlayUntilACardIsToBeTaken();
        Assert.Equal("Player 1", TextAt("Canvas/Current Player Panel/playerNameLabel"));
    }

    [Fact]
    public void ClosingTheWebViewTellsItsCaller()
    {
        StartToMainMenu();
        // The value starts as null, so a callback that never fires fails the check instead of
        // passing as false.
        bool? confirmed = null;
        WebViewPopUpWindow.Instance.Show("http://127.0.0.1:9/", userConfirmed => confirmed = userConfirmed);
        PlayerLoop.RunFor(1f);
        // Escape closes the view without the user confirming, so the callback gets false.
        Assert.Equal("pressed Escape", TextScreen.Execute("key Escape"));
        Assert.Equal(false, confirmed);
    }
}
