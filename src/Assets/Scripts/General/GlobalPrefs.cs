using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Typed access to the player's preferences, statistics, purchases and achievements, all kept in PlayerPrefs.
/// </summary>
public static class GlobalPrefs
{
    public delegate void OnForce60FPSPrefsChangedHandler(bool force60FPS);
    public delegate void OnMusicOnPrefsChangedHandler(float volume);
    public delegate void OnSoundFxOnPrefsChangedHandler(float volume);

    public static event OnForce60FPSPrefsChangedHandler OnForce60FPSPrefsChanged;
    public static event OnMusicOnPrefsChangedHandler OnMusicOnPrefsChanged;
    public static event OnSoundFxOnPrefsChangedHandler OnSoundFxOnPrefsChanged;

    /// <summary>
    /// Only tutorial message ids 0 to 6 are reset by SetAllTutorialMessagesAsNotShowed; a message
    /// with a higher id keeps its shown flag.
    /// </summary>
    private const int tutorialMessagesCount = 7;

    #region Launch
    public static void IncreaseLaunchCounter()
    {
        increaseInt("LaunchCounter", 1);
    }

    public static bool IsFirstLaunch
    {
        // This is true before IncreaseLaunchCounter runs (counter 0) and after its first call
        // (counter 1), so the whole first session counts as the first launch.
        get { return PlayerPrefs.GetInt("LaunchCounter", 0) <= 1; }
    }
    #endregion

    #region Graphics and audio
    public static bool TroopsAnimationOn
    {
        get { return getBool("TroopsAnimationOn", true); }
        set { setBool("TroopsAnimationOn", value); }
    }

    public static bool CloudsAndWavesOn
    {
        get { return getBool("CloudsAndWavesOn", true); }
        set { setBool("CloudsAndWavesOn", value); }
    }

    public static bool Force60FPS
    {
        get { return getBool("Force60FPS", true); }
        set
        {
            // The value is saved before the event is raised, so a handler that reads Force60FPS
            // gets the new value.
            setBool("Force60FPS", value);
            if (OnForce60FPSPrefsChanged != null)
            {
                OnForce60FPSPrefsChanged(value);
            }
        }
    }

    public static float MusicVolume
    {
        get { return PlayerPrefs.GetFloat("MusicVolume", 1f); }
        set
        {
            // The volume is stored clamped to 0..1, so 1.4 is kept as 1 and -0.2 as 0. It is saved
            // before the event, so a handler that reads MusicVolume gets the stored value.
            PlayerPrefs.SetFloat("MusicVolume", Mathf.Clamp01(value));
            PlayerPrefs.Save();
            if (OnMusicOnPrefsChanged != null)
            {
                OnMusicOnPrefsChanged(value);
            }
        }
    }

    public static float SoundFxVolume
    {
        get { return PlayerPrefs.GetFloat("SoundFxVolume", 1f); }
        set
        {
            // This follows the same order as MusicVolume: clamp, save, then notify.
            PlayerPrefs.SetFloat("SoundFxVolume", Mathf.Clamp01(value));
            PlayerPrefs.Save();
            if (OnSoundFxOnPrefsChanged != null)
            {
                OnSoundFxOnPrefsChanged(value);
            }
        }
    }
    #endregion

    #region Options
    public static bool PushNotificationsAllowed
    {
        get { return getBool("PushNotificationsAllowed", true); }
        set { setBool("PushNotificationsAllowed", value); }
    }

    public static bool GameInstructorMessagesEnabled
    {
        get { return getBool("GameInstructorMessagesEnabled", true); }
        set { setBool("GameInstructorMessagesEnabled", value); }
    }

    public static bool ActionCardsDescriptionsEnabled
    {
        get { return getBool("ActionCardsDescriptionsEnabled", true); }
        set { setBool("ActionCardsDescriptionsEnabled", value); }
    }

    public static bool ColorblindModeOn
    {
        get { return getBool("ColorblindModeOn", false); }
        set { setBool("ColorblindModeOn", value); }
    }

    public static bool TuringOffHintsPromtShowed
    {
        get { return getBool("TuringOffHintsPromtShowed", false); }
        set { setBool("TuringOffHintsPromtShowed", value); }
    }
    #endregion

    #region Language
    // Not the key "Language": NGUI's Localization keeps its own string there.
    public static Language Language
    {
        // The stored int is cast back to Language without a range check.
        get { return (Language)PlayerPrefs.GetInt("SelectedLanguage", 0); }
        set { setInt("SelectedLanguage", (int)value); }
    }

    public static bool IsAnyLanguageSet
    {
        get { return Language != Language.NotSet; }
    }

    public static bool IsAsianLanguageExeptKoreanSet()
    {
        Language language = Language;
        return language == Language.Chinese || language == Language.Japanese;
    }
    #endregion

    #region New game preferences
    public static int MapPreferred
    {
        get { return PlayerPrefs.GetInt("MapPreferred", 1); }
        set { setInt("MapPreferred", value); }
    }

    public static bool MountainsPreferred
    {
        get { return getBool("MountainsPreferred", false); }
        set { setBool("MountainsPreferred", value); }
    }

    public static bool GoodTokensPreferred
    {
        get { return getBool("GoodTokensPreferred", false); }
        set { setBool("GoodTokensPreferred", value); }
    }

    public static bool ThreeGamesSetPreferred
    {
        get { return getBool("ThreeGamesSetPreferred", false); }
        set { setBool("ThreeGamesSetPreferred", value); }
    }

    public static NewGameData.PlayerData GetHumanPlayerPreferredData()
    {
        // Default: the localized default name (PlayersListWindow asks for a real one), the first playable colour.
        string name = PlayerPrefs.GetString("HumanPreferredName", string.Empty);
        if (string.IsNullOrEmpty(name))
        {
            name = Localization.Get("HumanName");
        }
        PlayerColor color = (PlayerColor)PlayerPrefs.GetInt("HumanPreferredColor", 1);
        return new NewGameData.PlayerData(name, color, PlayerType.Human);
    }

    public static void SetHumanPlayerPreferredData(NewGameData.PlayerData playerData)
    {
        // A null name is stored as empty, which GetHumanPlayerPreferredData turns back into the
        // localized default.
        PlayerPrefs.SetString("HumanPreferredName", playerData.PlayerName ?? string.Empty);
        setInt("HumanPreferredColor", (int)playerData.PlayerColor);
    }

    public static List<NewGameData.PlayerData> GetPlayersPreferredData()
    {
        List<NewGameData.PlayerData> playersData = new List<NewGameData.PlayerData>();
        // With no count saved yet the list is empty; a missing entry reads as an empty name with
        // colour 0 and type 0.
        int count = PlayerPrefs.GetInt("PreferredPlayersCount", 0);
        for (int i = 0; i < count; i++)
        {
            string prefix = "PreferredPlayer" + i;
            playersData.Add(new NewGameData.PlayerData(PlayerPrefs.GetString(prefix + "Name", string.Empty),
                                                       (PlayerColor)PlayerPrefs.GetInt(prefix + "Color", 0),
                                                       (PlayerType)PlayerPrefs.GetInt(prefix + "Type", 0)));
        }
        return playersData;
    }

    public static void SetPlayersPreferredData(List<NewGameData.PlayerData> playersData)
    {
        // A null list is stored as zero players.
        int count = playersData != null ? playersData.Count : 0;
        // The entries are written without saving; the setInt of the count below saves them
        // together with it.
        for (int i = 0; i < count; i++)
        {
            string prefix = "PreferredPlayer" + i;
            PlayerPrefs.SetString(prefix + "Name", playersData[i].PlayerName ?? string.Empty);
            PlayerPrefs.SetInt(prefix + "Color", (int)playersData[i].PlayerColor);
            PlayerPrefs.SetInt(prefix + "Type", (int)playersData[i].PlayerType);
        }
        // The count is written last. Entries left over from a longer earlier list stay in
        // PlayerPrefs but are never read past this count.
        setInt("PreferredPlayersCount", count);
    }
    #endregion

    #region Statistics
    public static void IncreaseStartedGamesCounter() { increaseInt("StartedGames", 1); }
    public static int AmountOfStartedGames { get { return PlayerPrefs.GetInt("StartedGames", 0); } }

    public static void IncreaseFinishedGamesCounter() { increaseInt("FinishedGames", 1); }

    public static void IncreaseWonGamesCounter() { increaseInt("WonGames", 1); }
    public static int AmountOfWonGames { get { return PlayerPrefs.GetInt("WonGames", 0); } }

    public static void IncreaseWonGamesInRowCounter() { increaseInt("WonGamesInRow", 1); }
    public static int AmountOfWonGamesInRow { get { return PlayerPrefs.GetInt("WonGamesInRow", 0); } }
    public static void ResetWonGamesInRowCounter() { setInt("WonGamesInRow", 0); }

    public static void IncreaseWonGamesByTiebreakCounter() { increaseInt("WonGamesByTiebreak", 1); }
    public static int AmountOfWonGamesByTiebreak { get { return PlayerPrefs.GetInt("WonGamesByTiebreak", 0); } }

    public static void IncreaseRecruitedTroopsCounter(int by) { increaseInt("RecruitedTroops", by); }
    public static int AmountOfRecruitedTroops { get { return PlayerPrefs.GetInt("RecruitedTroops", 0); } }

    public static void IncreaseBuiltCitiesCounterBy(int by) { increaseInt("BuiltCities", by); }
    public static int AmountOfBuiltCities { get { return PlayerPrefs.GetInt("BuiltCities", 0); } }

    public static void IncreaseTotalVPsCounterBy(int by) { increaseInt("TotalVPs", by); }
    public static int AmountOfTotalVPs { get { return PlayerPrefs.GetInt("TotalVPs", 0); } }
    #endregion

    #region Achievements
    public static bool IsAchievementUnlocked(string achievementId)
    {
        return getBool("Achievement_" + achievementId, false);
    }

    public static void UnlockAchievement(string achievementId)
    {
        // The unlock time in UTC milliseconds, as a string: PlayerPrefs has no long.
        PlayerPrefs.SetString("Achievement_" + achievementId + "_Time", GlobalConsts.NowTimeInMilliseconds.ToString(CultureInfo.InvariantCulture));
        // The flag is set after the time, and its save also writes the time above. Unlocking again
        // overwrites the stored time.
        setBool("Achievement_" + achievementId, true);
    }

    public static long GetAchievementUnlockTime(string achievementId)
    {
        long time;
        string stored = PlayerPrefs.GetString("Achievement_" + achievementId + "_Time", string.Empty);
        // When no time is stored, or the stored one does not parse,
        // AchievementsManager.LockedAchivementDate is returned.
        if (!long.TryParse(stored, NumberStyles.Integer, CultureInfo.InvariantCulture, out time))
        {
            time = AchievementsManager.LockedAchivementDate;
        }
        return time;
    }
    #endregion

    #region Purchases
    public static bool IsProductBought(string inAppId)
    {
        return getBool("Product_" + inAppId, false);
    }

    public static void SetProductAsBought(string inAppId)
    {
        setBool("Product_" + inAppId, true);
    }
    #endregion

    #region Tutorial
    public static bool WasTutorialMessageShowed(int messageId)
    {
        return getBool("TutorialMessageShowed_" + messageId, false);
    }

    public static void SetTutorialMessageAsShowed(int messageId)
    {
        setBool("TutorialMessageShowed_" + messageId, true);
    }

    public static void SetAllTutorialMessagesAsNotShowed()
    {
        // Each flag is set to 0 directly, and a single save follows the loop instead of one save
        // per key.
        for (int i = 0; i < tutorialMessagesCount; i++)
        {
            PlayerPrefs.SetInt("TutorialMessageShowed_" + i, 0);
        }
        PlayerPrefs.Save();
    }
    #endregion

    #region News and autosave
    public static string LastNewsDate
    {
        get { return PlayerPrefs.GetString("LastNewsDate", string.Empty); }
        set { setString("LastNewsDate", value); }
    }

    public static bool LastGameWasOnline
    {
        get { return getBool("LastGameWasOnline", false); }
        set { setBool("LastGameWasOnline", value); }
    }
    #endregion

    #region Account
    public static bool AutoLogin
    {
        get { return getBool("AutoLogin", false); }
        set { setBool("AutoLogin", value); }
    }

    public static bool FacebookLogin
    {
        get { return getBool("FacebookLogin", false); }
        set { setBool("FacebookLogin", value); }
    }

    public static string UsernameForAutologin
    {
        get { return PlayerPrefs.GetString("UsernameForAutologin", string.Empty); }
        set { setString("UsernameForAutologin", value); }
    }

    public static string PasswordForAutologin
    {
        // Returns the plain text. The setter stores it protected, and stores null or empty as
        // empty.
        get { return getProtectedString("PasswordForAutologin"); }
        set { setString("PasswordForAutologin", protect(value)); }
    }

    public static bool PrivacyPolicy
    {
        get { return getBool("PrivacyPolicy", false); }
        set { setBool("PrivacyPolicy", value); }
    }

    public static bool InformAboutNews
    {
        get { return getBool("InformAboutNews", false); }
        set { setBool("InformAboutNews", value); }
    }

    public static void SetUserAsLogedAtLeastOnce()
    {
        setBool("UserLogedAtLeastOnce", true);
    }
    #endregion

    #region Helpers
    private static bool getBool(string key, bool defaultValue)
    {
        // Any stored non-zero value reads as true.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
    }

    private static void setBool(string key, bool value)
    {
        setInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// Every write through these helpers is saved at once, so it survives the app being killed
    /// before Unity's own save on quit.
    /// </summary>
    private static void setInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }

    private static void setString(string key, string value)
    {
        // Null is stored as empty, since the getters of these strings treat empty as not set.
        PlayerPrefs.SetString(key, value ?? string.Empty);
        PlayerPrefs.Save();
    }

    private static void increaseInt(string key, int by)
    {
        // This is a plain read, add and save. A negative "by" lowers the counter, and the
        // unchecked sum wraps past int.MaxValue.
        setInt(key, PlayerPrefs.GetInt(key, 0) + by);
    }

    // A secret is kept encrypted with the system's key of the user, not as plain text; one saved as plain text
    // before is read as it is and kept encrypted from then on.
    private static string getProtectedString(string key)
    {
        string value = PlayerPrefs.GetString(key, string.Empty);
        try
        {
            // An empty value is returned as it is, without decrypting; this matches protect, which
            // returns empty for null or empty.
            return value.Length == 0 ? value : Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
        }
        catch (Exception e) when (e is FormatException || e is CryptographicException)
        {
            // The value is saved again, protected, so the next read decrypts it; the text read
            // here is returned unchanged.
            setString(key, protect(value));
            return value;
        }
    }

    private static string protect(string value)
    {
        // Empty input gives empty output rather than an encrypted empty string, so the getter can
        // tell that nothing is set without decrypting.
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }
        // The text is turned into UTF-8 bytes, encrypted, then Base64-encoded, since PlayerPrefs
        // stores only strings.
        return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
    }
    #endregion
}
