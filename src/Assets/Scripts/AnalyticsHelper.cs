/*
 * Sends game and menu analytics to Firebase Analytics through static wrapper methods. Each public
 * method builds an event name, and for some events a parameter array, then hands it to the private
 * LogEvent, or passes a user property to SetUserProperty. Both of these first consult the cached
 * dependency status and discard exceptions thrown by the Firebase call. Game events can be built
 * from either NewGameData or a running GameState, and both use the same parameter keys.
 */
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class AnalyticsHelper
{
    #region Event names
    /// <summary>
    /// Custom event names, used next to the predefined Firebase event constants that some methods
    /// pass instead.
    /// </summary>
    static string StartGameEventName = "Start_Game";
    static string EndGameEventName = "End_Game";
    static string LoadGameEventName = "Load_Game";
    static string MainMenuWindowEnterEventName = "Open_Window";
    #endregion

    #region Parameter names
    static string WindowNameParameterName = "Window_Name";

    /// <summary>
    /// Keys shared by the start, load and end game events, so each of those events carries the same
    /// set of fields.
    /// </summary>
    static string OnlineGameParameterName = "Online_Game";
    static string GoodTokensParameterName = "Good_Tokens";
    static string MountainsExpansionParameterName = "Mountains_Expansion";
    static string MapNumberParameterName = "Map_Number";
    static string GameAmountInSetParameterName = "Games_Amount_In_Set";
    static string PlayersCountParameterName = "Players_Count";
    static string HumanPlayersCountParameterName = "Human_Players_Count";
    static string GameDurationParameterName = "Game_Duration";

    static string OpenCrossPromotionLinkEventName = "Open_Crosspromotion_Link";
    static string CrosspromotionGameParameterName = "Game_Name";

    /// <summary>
    /// User property names, attached to the user through SetUserProperty rather than sent with a
    /// single event.
    /// </summary>
    static string PlatformPropertyName = "Used_Platfrom";
    static string LanguagePropertyName = "Language";
    static string FinishedGamesPropertyName = "Finished_Games";
    #endregion

#region Analytics Related
    /// <summary>
    /// Starts as UnavailableOther, so anything that reads it before the first check treats Firebase
    /// as unavailable.
    /// </summary>
    static DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;
    /// <summary>
    /// Firebase is checked once per run. A result other than Available stays cached and is not
    /// retried.
    /// </summary>
    static bool dependenciesChecked = false;
    public static bool CheckDependencies()
    {
        if (dependenciesChecked == false)
        {
            dependencyStatus = FirebaseApp.CheckDependencies();
            dependenciesChecked = true;
        }

        // The warning is logged on every call while the status is not Available, not only on the
        // first call.
        bool result = dependencyStatus == DependencyStatus.Available;
        if (result == false)
        {
            Debug.LogWarning("Firebase error. Status: " + dependencyStatus.ToString());
        }

        return result;
    }

    public static void SetCurrentPlatform()
    {
        // The platform value is a fixed string, not detected at runtime.
        SetUserProperty(PlatformPropertyName, "GooglePlay");
    }

    public static void SetCurrentLanguage(string languageName)
    {
        SetUserProperty(LanguagePropertyName, languageName);
    }

    public static void SetAmountOfFinishedGames(int value)
    {
        // The count is sent as text, so 12 becomes "12".
        SetUserProperty(FinishedGamesPropertyName, value.ToString());
    }

    /// <summary>
    /// Events without parameters make no check of their own and rely on the dependency check inside
    /// LogEvent.
    /// </summary>
    public static void LogAppOpen()
    {
        try
        {
            LogEvent(FirebaseAnalytics.EventAppOpen);
        }
        catch { }
    }
    public static void LogLoginEvent()
    {
        try
        {
            LogEvent(FirebaseAnalytics.EventLogin);
        }
        catch { }
    }
    public static void LogSignUpEvent()
    {
        try
        {
            LogEvent(FirebaseAnalytics.EventSignUp);
        }
        catch { }
    }
    public static void LogStartTutorialEvent()
    {
        try
        {
            LogEvent(FirebaseAnalytics.EventTutorialBegin);
        }
        catch { }
    }
    public static void LogCompleteTutorialEvent()
    {
        try
        {
            LogEvent(FirebaseAnalytics.EventTutorialComplete);
        }
        catch { }
    }
    public static void LogStartGameEvent(NewGameData gameData)
    {
        try
        {
            // PlayersData must be non-null because the players count reads its Count.
            if (CheckDependencies() && gameData != null && gameData.PlayersData != null)
            {
                // Mode flags are sent as strings through ToString, while counts and the map number
                // are sent as numbers. ThreeGamesSet true is sent as 3 games in the set and false
                // as 1.
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(OnlineGameParameterName, gameData.MultiplayerGame.ToString()),
                    new Parameter(GoodTokensParameterName, gameData.GoodTokens.ToString()),
                    new Parameter(MountainsExpansionParameterName, gameData.MountainsExpansionRules.ToString()),
                    new Parameter(MapNumberParameterName, gameData.MapNumber),
                    new Parameter(GameAmountInSetParameterName, (gameData.ThreeGamesSet ? 3 : 1)),
                    new Parameter(PlayersCountParameterName, gameData.PlayersData.Count),
                    new Parameter(HumanPlayersCountParameterName, gameData.GetHumanPlayersCount()),
                };

                LogEvent(StartGameEventName, parameters);
            }
        }
        catch { }
    }
    /// <summary>
    /// This overload sends the same event and keys as the NewGameData overload, but reads them from
    /// a game in progress. The set size comes directly from GamesAmountInSet.
    /// </summary>
    public static void LogStartGameEvent(GameState gameState)
    {
        try
        {
            // At least one map is required because the map number is taken from Maps[0].
            if (CheckDependencies() && gameState != null &&
                gameState.Board != null && gameState.Board.Maps != null &&
                gameState.Board.Maps.Count > 0)
            {
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(OnlineGameParameterName, gameState.MultiplayerGame.ToString()),
                    new Parameter(GoodTokensParameterName, gameState.GoodsTokenGame.ToString()),
                    new Parameter(MountainsExpansionParameterName, gameState.MountainsBuildersSettlersGame.ToString()),
                    new Parameter(MapNumberParameterName, gameState.Board.Maps[0].MapPrefabNumber),
                    new Parameter(GameAmountInSetParameterName, gameState.GamesAmountInSet),
                    new Parameter(PlayersCountParameterName, gameState.NumberOfPlayers),
                    new Parameter(HumanPlayersCountParameterName, gameState.GetNumberOfHumanPlayers()),
                };

                LogEvent(StartGameEventName, parameters);
            }
        }
        catch { }
    }
    public static void LogEndGameEvent(GameState gameState)
    {
        try
        {
            if (CheckDependencies() && gameState != null &&
                gameState.Board != null && gameState.Board.Maps != null &&
                gameState.Board.Maps.Count > 0)
            {
                // These are the same fields as the GameState start event, plus a duration derived
                // from StartTimeInMiliseconds through GlobalConsts.
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(OnlineGameParameterName, gameState.MultiplayerGame.ToString()),
                    new Parameter(GoodTokensParameterName, gameState.GoodsTokenGame.ToString()),
                    new Parameter(MountainsExpansionParameterName, gameState.MountainsBuildersSettlersGame.ToString()),
                    new Parameter(MapNumberParameterName, gameState.Board.Maps[0].MapPrefabNumber),
                    new Parameter(GameAmountInSetParameterName, gameState.GamesAmountInSet),
                    new Parameter(PlayersCountParameterName, gameState.NumberOfPlayers),
                    new Parameter(HumanPlayersCountParameterName, gameState.GetNumberOfHumanPlayers()),
                    new Parameter(GameDurationParameterName, GlobalConsts.GetTimeLeftFromTimeInMinutes(gameState.StartTimeInMiliseconds)),
                };

                LogEvent(EndGameEventName, parameters);
            }
        }
        catch { }
    }
    /// <summary>
    /// The parameters are identical to the NewGameData start event. Only the event name differs, so
    /// loaded games are counted apart from new ones.
    /// </summary>
    public static void LogLoadGameEvent(NewGameData gameData)
    {
        try
        {
            if (CheckDependencies() && gameData != null && gameData.PlayersData != null)
            {
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(OnlineGameParameterName, gameData.MultiplayerGame.ToString()),
                    new Parameter(GoodTokensParameterName, gameData.GoodTokens.ToString()),
                    new Parameter(MountainsExpansionParameterName, gameData.MountainsExpansionRules.ToString()),
                    new Parameter(MapNumberParameterName, gameData.MapNumber),
                    new Parameter(GameAmountInSetParameterName, (gameData.ThreeGamesSet ? 3 : 1)),
                    new Parameter(PlayersCountParameterName, gameData.PlayersData.Count),
                    new Parameter(HumanPlayersCountParameterName, gameData.GetHumanPlayersCount()),
                };

                LogEvent(LoadGameEventName, parameters);
            }
        }
        catch { }
    }
    public static void LogOpenCrosspromotionLinkEvent(string gameName)
    {
        try
        {
            // A null or empty game name means nothing is logged.
            if (CheckDependencies() && string.IsNullOrEmpty(gameName) == false)
            {
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(CrosspromotionGameParameterName, gameName),
                };

                LogEvent(OpenCrossPromotionLinkEventName, parameters);
            }
        }
        catch { }
    }
    public static void LogUnlockAchievementEvent(string achievementId)
    {
        try
        {
            // Uses the predefined Firebase achievement event and parameter names, so the event
            // matches the standard achievement schema.
            if (CheckDependencies() && string.IsNullOrEmpty(achievementId) == false)
            {
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(FirebaseAnalytics.ParameterAchievementId, achievementId),
                };

                LogEvent(FirebaseAnalytics.EventUnlockAchievement, parameters);
            }
        }
        catch { }
    }

    public static void LogMainMenuWindowEnterEvent(string windowName)
    {
        try
        {
            // A null or empty window name means nothing is logged.
            if (CheckDependencies() && string.IsNullOrEmpty(windowName) == false)
            {
                Parameter[] parameters = new Parameter[]
                {
                    new Parameter(WindowNameParameterName, windowName),
                };

                LogEvent(MainMenuWindowEnterEventName, parameters);
            }
        }
        catch { }
    }

    /// <summary>
    /// Public callers often check dependencies before calling this method, and it checks again
    /// here. After the first check this is only a read of the cached status.
    /// </summary>
    private static void LogEvent(string eventName, Parameter[] parameters = null)
    {
        if (CheckDependencies())
        {
            try
            {
                // Picks the parameterless Firebase overload when no array is given, as the simple
                // events such as app open do.
                if (parameters == null)
                {
                    FirebaseAnalytics.LogEvent(eventName);
                }
                else
                {
                    FirebaseAnalytics.LogEvent(eventName, parameters);
                }
            }
            catch { }
        }
    }
    private static void SetUserProperty(string propertyName, string value)
    {
        // An empty name or value is skipped rather than sent. For example, SetCurrentLanguage("")
        // makes no Firebase call, and any earlier value is not cleared by this code.
        if (CheckDependencies() && string.IsNullOrEmpty(propertyName) == false && string.IsNullOrEmpty(value) == false)
        {
            try
            {
                FirebaseAnalytics.SetUserProperty(propertyName, value);
            }
            catch { }
        }
    }
    #endregion
}
