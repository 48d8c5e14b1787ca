using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MenuTests
{
    // PlayerPrefs reads its file again when the data folder changes: leave the folder and come back.
    static void Restart(string dataFolder)
    {
        Games.UseNewDataFolder();
        PlayerLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
    }

    [Fact]
    public void SettingsAndPreferencesSurviveARestart()
    {
        PlayerLoop.Reset();
        string dataFolder = Games.UseNewDataFolder();
        Assert.Equal(1f, GlobalPrefs.MusicVolume);
        Assert.True(GlobalPrefs.Force60FPS);
        Assert.False(GlobalPrefs.IsAnyLanguageSet);
        Assert.Empty(GlobalPrefs.GetPlayersPreferredData());

        bool? force60FPSEvent = null;
        GlobalPrefs.OnForce60FPSPrefsChangedHandler onForce60FPS = value => force60FPSEvent = value;
        GlobalPrefs.OnForce60FPSPrefsChanged += onForce60FPS;
        GlobalPrefs.Force60FPS = false;
        GlobalPrefs.OnForce60FPSPrefsChanged -= onForce60FPS;
        Assert.Equal((bool?)false, force60FPSEvent);

        GlobalPrefs.MusicVolume = 0.25f;
        GlobalPrefs.ColorblindModeOn = true;
        GlobalPrefs.Language = Language.Polish;
        NewGameData.PlayerData anna = new NewGameData.PlayerData("Anna", PlayerInfo.GetPlayerColorFromIndex(2), PlayerType.Human);
        NewGameData.PlayerData bot = new NewGameData.PlayerData("Bot", PlayerInfo.GetPlayerColorFromIndex(0), PlayerType.AIHard);
        NewGameData newGameData = new NewGameData { MapNumber = 2, GoodTokens = true, PlayersData = new List<NewGameData.PlayerData> { anna, bot } };
        newGameData.SaveCurrentDataAsPreferred();

        Restart(dataFolder);

        Assert.Equal(0.25f, GlobalPrefs.MusicVolume);
        Assert.False(GlobalPrefs.Force60FPS);
        Assert.True(GlobalPrefs.ColorblindModeOn);
        Assert.Equal(Language.Polish, GlobalPrefs.Language);
        Assert.Equal(2, GlobalPrefs.MapPreferred);
        Assert.True(GlobalPrefs.GoodTokensPreferred);
        Assert.Equal(anna, GlobalPrefs.GetHumanPlayerPreferredData());
        Assert.Equal(new List<NewGameData.PlayerData> { anna, bot }, GlobalPrefs.GetPlayersPreferredData());

        // The game reads them back: the music follows the stored volume and the frame rate the 60 FPS option.
        GameObject music = new GameObject("Music");
        music.AddComponent<AudioSource>();
        music.AddComponent<MusicOnOff>();
        Assert.Equal(0.25f, music.GetComponent<AudioSource>().volume);
        Assert.Equal(30, Application.targetFrameRate);
    }

    [Fact]
    public void ChoosingALanguageChangesTheTexts()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        for (int i = 0; i < Localization.knownLanguages.Length; i++)
        {
            Assert.Equal(Localization.knownLanguages[i], GlobalConsts.GetEnglishLanguageName((Language)(i + 1)));
        }

        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("Loading...", Localization.Get("Loading"));

        GlobalPrefs.Language = Language.Polish;
        PlayerLoop.Reset();
        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("Ładowanie...", Localization.Get("Loading"));
        Assert.Equal("Gracz", GlobalPrefs.GetHumanPlayerPreferredData().PlayerName);
        Assert.False(GlobalPrefs.IsAsianLanguageExeptKoreanSet());

        GlobalPrefs.Language = Language.Japanese;
        PlayerLoop.Reset();
        new GameObject("Language Manager").AddComponent<LanguageManager>();
        PlayerLoop.Frame();
        Assert.Equal("読み込み中...", Localization.Get("Loading"));
        Assert.True(GlobalPrefs.IsAsianLanguageExeptKoreanSet());

        Localization.language = "English";
    }

    [Fact]
    public void FreeMapsAreOpenAndMapFourIsLockedUntilBought()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        for (int map = 1; map <= 3; map++)
        {
            Assert.True(GlobalConsts.IsMapBought(map));
            Assert.True(GlobalConsts.GetMapData(map).IsBought);
        }
        Assert.False(GlobalConsts.IsMapBought(4));
        Assert.False(GlobalConsts.GetMapData(4).IsBought);
        Assert.Equal("map04", GlobalConsts.GetMapData(4).InAppID);

        GlobalPrefs.SetProductAsBought(GlobalConsts.GetMapInAppID(4));

        Assert.True(GlobalConsts.IsMapBought(4));
        Assert.False(GlobalConsts.IsMapBought(5));
        Assert.Equal(new List<string> { "map04", "map05", "map06", "map07" }, GlobalConsts.GetAllMapsInAppsIDs());
        Assert.NotNull(QuanovoAtlasesCollector.Instance.MapsLowAtlas.GetSpriteByName(GlobalConsts.GetMapData(4).MapSpriteName));
    }

    [Fact]
    public void UnlockedAchievementsAreListedWithTheirDates()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        Localization.language = "English";
        Assert.Equal(0, AchievementsManager.GetNumberOfUnlockedAchievements());
        ComplexAchievementData locked = AchievementsManager.GetAchievementDataForAchievementID("A_008");
        Assert.False(locked.Unlocked);
        Assert.Equal(AchievementsManager.LockedAchivementDate, locked.UnlockDate);

        long before = GlobalConsts.NowTimeInMilliseconds;
        GlobalPrefs.UnlockAchievement("A_008");
        long after = GlobalConsts.NowTimeInMilliseconds;

        Assert.Equal(1, AchievementsManager.GetNumberOfUnlockedAchievements());
        Assert.Equal(AchievementsManager.AchievementsCount, AchievementsManager.GetAllAchievementsIDs().Count);
        ComplexAchievementData unlocked = AchievementsManager.GetAchievementDataForAchievementID("A_008");
        Assert.True(unlocked.Unlocked);
        Assert.Equal("Sea Voyage", unlocked.Title);
        Assert.Equal("Move armies over water.", unlocked.Description);
        Assert.InRange(unlocked.UnlockDate, before, after);
        Assert.Equal(0, GlobalConsts.GetTimeSpan(unlocked.UnlockDate).Days);
        Assert.Equal("A_008", unlocked.IconSprite.name);
        Assert.Equal("A_008_locked", unlocked.IconLockedSprite.name);
    }
}
