/*
 * Holds the setup of a game about to start: map number, rule toggles, multiplayer flag and the
 * player list, shared through a lazily created static Instance. It converts to and from a
 * dictionary keyed by property name, saves itself as the preferred setup, fills in defaults, and
 * shuffles the seating order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NewGameData
{
    public int MapNumber { get; set; }
    /// <summary>
    /// Wraps the single MapNumber in a new one-element array on each read.
    /// </summary>
    public int[] MapNumbers
    {
        get
        {
            int[] mapIds = new int[1];
            mapIds[0] = MapNumber;
            return mapIds;
        }
    }
    public bool GoodTokens { get; set; }
    public bool ThreeGamesSet { get; set; }
    public bool MountainsExpansionRules { get; set; }
    public bool MultiplayerGame { get; set; }
    public List<PlayerData> PlayersData { get; set; }

    public NewGameData()
    {
    }

    //====================
    // STATIC
    //===================
    private static NewGameData instance = null;
    public static NewGameData Instance
    {
        get
        {
            // The first read creates an object with map 1. Everything else keeps its default, and
            // PlayersData stays null. Setting null makes the next read create a fresh object.
            if (instance == null)
            {
                instance = new NewGameData();
                instance.MapNumber = 1;
            }
            return instance;
        }
        set
        {
            instance = value;

        }
    }

    /// <summary>
    /// A null argument gives an empty dictionary. PlayersData goes in as the same list, not a copy.
    /// </summary>
    public static Dictionary<object, object> GetDictionaryFromNewGameData(NewGameData newGameData)
    {
        Dictionary<object, object> dictionary = new Dictionary<object, object>();
        if (newGameData != null)
        {
            dictionary.Add("MapNumber", newGameData.MapNumber);
            dictionary.Add("GoodTokens", newGameData.GoodTokens);
            dictionary.Add("ThreeGamesSet", newGameData.ThreeGamesSet);
            dictionary.Add("MountainsExpansionRules", newGameData.MountainsExpansionRules);
            dictionary.Add("MultiplayerGame", newGameData.MultiplayerGame);
            dictionary.Add("PlayersData", newGameData.PlayersData);
        }
        return dictionary;
    }
    /// <summary>
    /// Missing keys keep the new object's defaults, so MapNumber is 0 here, not the 1 that Instance
    /// uses. The casts unbox exactly, so a stored value of another type, such as a long, throws
    /// InvalidCastException.
    /// </summary>
    public static NewGameData GetNewGameDataFromDictionary(Dictionary<object, object> dictionary)
    {
        NewGameData newGameData = new NewGameData();
        if (dictionary != null)
        {
            object dictionaryValue;
            if (dictionary.TryGetValue("MapNumber", out dictionaryValue))
            {
                newGameData.MapNumber = (int)dictionaryValue;
            }
            if (dictionary.TryGetValue("GoodTokens", out dictionaryValue))
            {
                newGameData.GoodTokens = (bool)dictionaryValue;
            }
            if (dictionary.TryGetValue("ThreeGamesSet", out dictionaryValue))
            {
                newGameData.ThreeGamesSet = (bool)dictionaryValue;
            }
            if (dictionary.TryGetValue("MountainsExpansionRules", out dictionaryValue))
            {
                newGameData.MountainsExpansionRules = (bool)dictionaryValue;
            }
            if (dictionary.TryGetValue("MultiplayerGame", out dictionaryValue))
            {
                newGameData.MultiplayerGame = (bool)dictionaryValue;
            }
            if (dictionary.TryGetValue("PlayersData", out dictionaryValue))
            {
                newGameData.PlayersData = (List<PlayerData>)dictionaryValue;
            }
        }
        return newGameData;
    }

    public int GetHumanPlayersCount()
    {
        int humanPlayersCount = 0;
        if (PlayersData != null)
        {
            for (int i = 0; i < PlayersData.Count; i++)
            {
                if (PlayersData[i].PlayerType == PlayerType.Human)
                {
                    humanPlayersCount++;
                }
            }
        }
        return humanPlayersCount;
    }
    public void SaveCurrentDataAsPreferred()
    {
        // Nothing is saved, not even the map or rule choices, when PlayersData is null. Only the
        // first human is stored as the preferred human player.
        if (PlayersData != null)
        {
            GlobalPrefs.SetPlayersPreferredData(PlayersData);
            for (int i = 0; i < PlayersData.Count; i++)
            {
                if (PlayersData[i].PlayerType == PlayerType.Human)
                {
                    GlobalPrefs.SetHumanPlayerPreferredData(PlayersData[i]);
                    break;
                }
            }

            GlobalPrefs.MapPreferred = MapNumber;
            GlobalPrefs.MountainsPreferred = MountainsExpansionRules;
            GlobalPrefs.GoodTokensPreferred = GoodTokens;
            GlobalPrefs.ThreeGamesSetPreferred = ThreeGamesSet;
        }
    }
    /// <summary>
    /// Builds three players: the preferred human first, then two easy AI players. MultiplayerGame
    /// is left as it was.
    /// </summary>
    public void SetupDefaultGameData()
    {
        this.MapNumber = 1;
        this.MountainsExpansionRules = false;
        this.GoodTokens = false;
        this.ThreeGamesSet = false;

        List<PlayerData> playersData = new List<PlayerData>();

        playersData.Add(GlobalPrefs.GetHumanPlayerPreferredData());

        const int defaultPlayersNumber = 2;
        for (int i = 0; i < defaultPlayersNumber; i++)
        {
            // Each AI takes the first color not yet in the list, so the two get different colors.
            // The gender tied to that color and slot i choose the name.
            PlayerColor playersColor = getUntakenColorByAnyPlayerFromList(playersData);
            bool isMale = GlobalConsts.GetGenderForPlayerColor(playersColor);
            playersData.Add(new PlayerData(GlobalConsts.GetAIPlayerName(i, isMale), playersColor, PlayerType.AIEasy));
        }

        this.PlayersData = playersData;
    }
    /// <summary>
    /// Tries color indexes 0 to 4 in order and returns the first unused color. Returns NoColor when
    /// all five are taken or the list is null. Example: if the only player holds the index-2 color,
    /// index 0's color is returned.
    /// </summary>
    private static PlayerColor getUntakenColorByAnyPlayerFromList(List<PlayerData> playersDataList)
    {
        PlayerColor result = PlayerColor.NoColor;

        if (playersDataList != null)
        {
            for (int i = 0; i < 5; i++)
            {
                PlayerColor currentColor = PlayerInfo.GetPlayerColorFromIndex(i);
                bool foundMatch = false;
                for (int j = 0; j < playersDataList.Count; j++)
                {
                    if (playersDataList[j].PlayerColor == currentColor)
                    {
                        foundMatch = true;
                        break;
                    }
                }

                if (!foundMatch)
                {
                    result = currentColor;
                    break;
                }
            }
        }

        return result;
    }
    /// <summary>
    /// Moves a randomly chosen remaining entry into a new list until none are left. The integer
    /// Random.Range excludes its upper bound, so every index can be picked. The old list object is
    /// emptied and replaced, so any holder of it, such as a dictionary built earlier, sees an empty
    /// list.
    /// </summary>
    public void ShufflePlayersData()
    {
        if (PlayersData != null && PlayersData.Count > 0)
        {
            List<PlayerData> shuffledList = new List<PlayerData>();
            while (PlayersData.Count > 0)
            {
                int toAddIndex = UnityEngine.Random.Range(0, PlayersData.Count);
                PlayerData toAdd = PlayersData[toAddIndex];
                shuffledList.Add(toAdd);
                PlayersData.RemoveAt(toAddIndex);
            }
            PlayersData = shuffledList;
        }
    }

    /// <summary>
    /// A value type, so copies of a PlayerData don't share changes.
    /// </summary>
    [Serializable]
    public struct PlayerData
    {
        public string PlayerName;
        public PlayerColor PlayerColor;
        public PlayerType PlayerType;

        public PlayerData(string playerName, PlayerColor color, PlayerType type)
        {
            this.PlayerName = playerName;
            this.PlayerColor = color;
            this.PlayerType = type;
        }
    }
}
