using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Game constants and lookups: player colours and names, maps and in-app products, languages, sprites and time helpers.
/// </summary>
public static class GlobalConsts
{
    #region Players
    private static readonly string[] aiMaleNames = { "Arthur", "Bertrand", "Cedric", "Duncan", "Edmund", "Frederick", "Godfrey", "Harold" };
    private static readonly string[] aiFemaleNames = { "Adela", "Beatrice", "Cecilia", "Dorothea", "Eleanor", "Florence", "Gwendolyn", "Helena" };

    public static int AiMaleNamesCount { get { return aiMaleNames.Length; } }
    public static int AiFemaleNamesCount { get { return aiFemaleNames.Length; } }

    public static string GetAIPlayerName(int index, bool isMale)
    {
        string[] names = isMale ? aiMaleNames : aiFemaleNames;
        return names[Mathf.Clamp(index, 0, names.Length - 1)];
    }

    public static string GetDefaultAIPlayerName(bool isMale)
    {
        return isMale ? "Sir Bot" : "Lady Bot";
    }

    /// <summary>
    /// Gender of the avatar of a colour: true = male.
    /// </summary>
    public static bool GetGenderForPlayerColor(PlayerColor playerColor)
    {
        switch (playerColor)
        {
            case PlayerColor.Green:
            case PlayerColor.Yellow:
            case PlayerColor.Orange:
                return false;
            default:
                return true;
        }
    }

    public static string GetPlayerTypeName(PlayerType playerType)
    {
        return Localization.Get("PlayerType" + playerType.ToString());
    }

    public static Sprite GetAIIconForPlayerType(PlayerType playerType)
    {
        string spriteName = null;
        switch (playerType)
        {
            case PlayerType.AIEasy:
                spriteName = "ic_ai_easy";
                break;
            case PlayerType.AIMedium:
                spriteName = "ic_ai_medium";
                break;
            case PlayerType.AIHard:
            case PlayerType.AITest:
                spriteName = "ic_ai_hard";
                break;
        }
        return spriteName != null ? getSprite(QuanovoAtlasesCollector.Instance.UIAtlas, spriteName) : null;
    }

    public static Color GetColorFromPlayerColor(PlayerColor playerColor)
    {
        switch (playerColor)
        {
            case PlayerColor.Blue:
                return new Color(0.16f, 0.42f, 0.82f, 1f);
            case PlayerColor.Green:
                return new Color(0.22f, 0.62f, 0.27f, 1f);
            case PlayerColor.Purple:
                return new Color(0.52f, 0.28f, 0.68f, 1f);
            case PlayerColor.Red:
                return new Color(0.82f, 0.18f, 0.18f, 1f);
            case PlayerColor.Yellow:
                return new Color(0.96f, 0.80f, 0.18f, 1f);
            case PlayerColor.Orange:
                return new Color(0.95f, 0.52f, 0.12f, 1f);
            default:
                return new Color(0.6f, 0.6f, 0.6f, 1f);
        }
    }

    /// <summary>
    /// Colour of icons and texts drawn on the player's colour.
    /// </summary>
    public static Color GetContentColorForPlayerColorAsBackground(PlayerColor playerColor)
    {
        switch (playerColor)
        {
            case PlayerColor.Yellow:
            case PlayerColor.Orange:
                return new Color(0.15f, 0.12f, 0.1f, 1f);
            default:
                return Color.white;
        }
    }

    public static Sprite GetActivePlayerSptiteFromPlayerColor(PlayerColor playerColor)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.UIAtlas, "player_active_" + GetSptiteSetNumberFromPlayerColor(playerColor));
    }

    public static Sprite GetCrestIconSptiteFromPlayerColor(PlayerColor playerColor)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.UIAtlas, "crest_" + GetSptiteSetNumberFromPlayerColor(playerColor));
    }

    public static Sprite GetPlayerIconSpriteFromPlayerColor(PlayerColor playerColor)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.UIAtlas, "bar_icon_player_" + GetSptiteSetNumberFromPlayerColor(playerColor));
    }

    public static Sprite GetColorblindMarkerSptiteFromPlayerColor(PlayerColor playerColor)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.OnMapElementsAtlas, "colorblind_marker_" + GetSptiteSetNumberFromPlayerColor(playerColor));
    }

    /// <summary>
    /// The still troop sprite: the first frame of the troop's idle animation.
    /// </summary>
    public static Sprite GetTroopsSptiteFromPlayerColor(PlayerColor playerColor, bool miniature = false)
    {
        string spriteName = string.Format(miniature ? "soldier_m_{0}_0_0000" : "soldier_{0}_0_0000", GetSptiteSetNumberFromPlayerColor(playerColor));
        return getSprite(QuanovoAtlasesCollector.Instance.TroopsFramesAtlas, spriteName);
    }

    /// <summary>
    /// Number of the colour's sprite set (1..5 for the playable colours).
    /// </summary>
    public static int GetSptiteSetNumberFromPlayerColor(PlayerColor playerColor)
    {
        int setNumber = (int)playerColor;
        return setNumber < 1 ? 1 : setNumber;
    }

    public static string ConvertToRomanNumeral(int number)
    {
        int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
        string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

        StringBuilder result = new StringBuilder();
        for (int i = 0; i < values.Length && number > 0; i++)
        {
            while (number >= values[i])
            {
                result.Append(numerals[i]);
                number -= values[i];
            }
        }
        return result.ToString();
    }
    #endregion

    #region Goods and actions
    public static Color GetColorFromGoodType(GoodType goodType)
    {
        switch (goodType)
        {
            case GoodType.Carrot:
                return new Color(0.93f, 0.55f, 0.13f, 1f);
            case GoodType.Iron:
                return new Color(0.55f, 0.58f, 0.62f, 1f);
            case GoodType.Tree:
                return new Color(0.33f, 0.55f, 0.2f, 1f);
            case GoodType.Ruby:
                return new Color(0.8f, 0.1f, 0.25f, 1f);
            case GoodType.Coal:
                return new Color(0.22f, 0.22f, 0.24f, 1f);
            default:
                return Color.white;
        }
    }

    public static Sprite GetGraphicsSpriteOfGood(GoodType goodType)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.GoodsAtlas, "good_" + goodType.ToString().ToLowerInvariant());
    }

    public static Sprite GetGraphicsSpriteOfEmptyGoodIcon(GoodType goodType)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.GoodsAtlas, "good_empty_" + goodType.ToString().ToLowerInvariant());
    }

    public static Sprite GetGraphicsSpriteOfGoodOnMap(GoodType goodType)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.OnMapElementsAtlas, "good_token_" + goodType.ToString().ToLowerInvariant());
    }

    public static Sprite GetMainGraphicsSpriteOfAction(ActionType actionType)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.UIAtlas, "action_" + actionType.ToString().ToLowerInvariant());
    }
    #endregion

    #region Languages
    public static string GetLanguageName(Language language)
    {
        switch (language)
        {
            case Language.Polish:
                return "Polski";
            case Language.German:
                return "Deutsch";
            case Language.French:
                return "Français";
            case Language.Spanish:
                return "Español";
            case Language.Italian:
                return "Italiano";
            case Language.Russian:
                return "Русский";
            case Language.Chinese:
                return "中文";
            case Language.Japanese:
                return "日本語";
            case Language.Korean:
                return "한국어";
            default:
                return "English";
        }
    }

    /// <summary>
    /// The language's column name in the Localization file; English while no language is chosen.
    /// </summary>
    public static string GetEnglishLanguageName(Language language)
    {
        if (language == Language.NotSet)
        {
            language = Language.English;
        }
        return language.ToString();
    }

    public static Sprite GetGraphicsSpriteOfLanguageIcon(Language language)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.LangugagesAtlas, "flag_" + GetEnglishLanguageName(language).ToLowerInvariant());
    }
    #endregion

    #region Achievements
    public static Sprite GetAchievementSprite(string achievementId, bool locked)
    {
        return getSprite(QuanovoAtlasesCollector.Instance.AchievementsIconsAtlas, locked ? achievementId + "_locked" : achievementId);
    }
    #endregion

    #region Maps and in-app products
    public const int MapsCount = 7;
    public const int FreeMapsCount = 3;

    public static MapData GetMapData(int mapNumber)
    {
        MapData mapData = new MapData();
        mapData.MapNumber = mapNumber;
        mapData.MapName = GetMapName(mapNumber);
        mapData.MapDescription = Localization.Get("MapDesc" + mapNumber);
        mapData.InAppID = GetMapInAppID(mapNumber);
        mapData.MapIconSpriteName = "map_icon_" + mapNumber.ToString("00");
        mapData.MapSpriteName = "map_" + mapNumber.ToString("00");
        mapData.IsBought = IsMapBought(mapNumber);
        return mapData;
    }

    public static string GetMapName(int mapNumber)
    {
        return Localization.Get("MapName" + mapNumber);
    }

    public static string GetMapInAppID(int mapNumber)
    {
        return "map" + mapNumber.ToString("00");
    }

    /// <summary>
    /// In-app ids of the paid maps (the ones the all-maps pack contains).
    /// </summary>
    public static List<string> GetAllMapsInAppsIDs()
    {
        List<string> ids = new List<string>();
        for (int i = FreeMapsCount + 1; i <= MapsCount; i++)
        {
            ids.Add(GetMapInAppID(i));
        }
        return ids;
    }

    public static string GetAllMapsPackInAppID()
    {
        return "all_maps_pack";
    }

    public static string GetMountainsExpansionInAppID()
    {
        return "mountains_expansion";
    }

    public static bool IsBought(string inAppId)
    {
        return GlobalPrefs.IsProductBought(inAppId);
    }

    public static bool IsMapBought(int mapNumber)
    {
        return mapNumber <= FreeMapsCount || IsBought(GetMapInAppID(mapNumber));
    }
    #endregion

    #region Time (UTC milliseconds since the Unix epoch)
    private static readonly DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long NowTimeInMilliseconds
    {
        get { return (long)(DateTime.UtcNow - unixEpoch).TotalMilliseconds; }
    }

    /// <summary>
    /// Milliseconds that have passed since the given time.
    /// </summary>
    public static long GetTimeLeftFromTimeInMiliseconds(long startTimeInMilliseconds)
    {
        return NowTimeInMilliseconds - startTimeInMilliseconds;
    }

    /// <summary>
    /// Whole minutes that have passed since the given time.
    /// </summary>
    public static long GetTimeLeftFromTimeInMinutes(long startTimeInMilliseconds)
    {
        return GetTimeLeftFromTimeInMiliseconds(startTimeInMilliseconds) / 60000;
    }

    /// <summary>
    /// Time passed since the given time.
    /// </summary>
    public static TimeSpan GetTimeSpan(long timeInMilliseconds)
    {
        return TimeSpan.FromMilliseconds(GetTimeLeftFromTimeInMiliseconds(timeInMilliseconds));
    }

    /// <summary>
    /// "x min ago"-style text for a past time.
    /// </summary>
    public static string GetTimeLeftString(long timeInMilliseconds)
    {
        TimeSpan span = GetTimeSpan(timeInMilliseconds);
        if (span.TotalMinutes < 1)
        {
            return Localization.Get("TimeAgoNow");
        }
        if (span.TotalHours < 1)
        {
            return string.Format(Localization.Get("TimeAgoMinutes"), (int)span.TotalMinutes);
        }
        if (span.TotalDays < 1)
        {
            return string.Format(Localization.Get("TimeAgoHours"), (int)span.TotalHours);
        }
        return string.Format(Localization.Get("TimeAgoDays"), (int)span.TotalDays);
    }

    /// <summary>
    /// Duration text, e.g. "3 min" or "1 h 30 min".
    /// </summary>
    public static string GetTimeString(TimeSpan timeSpan)
    {
        List<string> parts = new List<string>();
        if ((int)timeSpan.TotalHours > 0)
        {
            parts.Add((int)timeSpan.TotalHours + " h");
        }
        if (timeSpan.Minutes > 0)
        {
            parts.Add(timeSpan.Minutes + " min");
        }
        if (timeSpan.Seconds > 0 || parts.Count == 0)
        {
            parts.Add(timeSpan.Seconds + " s");
        }
        return string.Join(" ", parts.ToArray());
    }
    #endregion

    private static Sprite getSprite(QuanovoSpritePacker atlas, string spriteName)
    {
        return atlas != null ? atlas.GetSpriteByName(spriteName) : null;
    }
}
