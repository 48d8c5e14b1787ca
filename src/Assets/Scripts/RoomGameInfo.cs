using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// One entry of the saved-games or open-rooms list: a room and the custom properties it was listed with
/// (from a GetGameList/GetOpenGameList WebRPC entry or from a lobby RoomInfo).
/// </summary>
public class RoomGameInfo
{
    private Dictionary<string, object> properties = new Dictionary<string, object>();

    public string RoomName { get; private set; }

    /// <summary>
    /// Actor number of the local user in the room; 0 when the user is not a member.
    /// </summary>
    public int MyPlayerId { get; private set; }

    public int PlayersCount { get; set; }

    public int MaxPlayers { get; private set; }

    public bool RoomIsOnline { get; set; }

    public string DisplayRoomName
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsDisplayNameKey, string.Empty); }
    }

    public string Password
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsPasswordKey, string.Empty); }
    }

    public int MapNumber
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsMapNumberKey, 0); }
    }

    public bool SynchronousGame
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsSyncTurnTime, 0f) > 0; }
    }

    public bool GoodTokens
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsGoodTokensKey, false); }
    }

    public bool ThreeGamesSet
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsThreeGamesSetKey, false); }
    }

    public bool MountainsExpansion
    {
        get { return getProperty(MultiplayerHelper.RoomOptionsMountainsExpansionKey, false); }
    }

    public bool ActorRequestedRestart
    {
        get { return getProperty(MultiplayerHelper.ActorRequestedRestart + MyPlayerId, false); }
    }

    public string CurrentPlayerNick
    {
        get { return getProperty(MultiplayerHelper.ActorNickTurnKey, string.Empty); }
    }

    public bool GameIsEnded
    {
        get { return getProperty(MultiplayerHelper.GameEndedKey, false); }
    }

    public GamePhase GamePhase
    {
        get { return (GamePhase)getProperty(MultiplayerHelper.GamePhaseKey, (int)GamePhase.GameNotCreated); }
    }

    /// <summary>
    /// Actor number of the player whose turn it is; -1 when no game runs yet.
    /// </summary>
    public int CurrentPlayerId
    {
        get { return getProperty(MultiplayerHelper.ActorNumberTurnKey, -1); }
    }

    public int CurrentRoundNumber
    {
        get { return getProperty(MultiplayerHelper.GameCurrentRoundNumberKey, 0); }
    }

    public int AmountOfRounds
    {
        get { return getProperty(MultiplayerHelper.GameAmountOfRoundsKey, 0); }
    }

    public long LastMoveTimestamp
    {
        get { return getProperty(MultiplayerHelper.GameLastMoveTimestampKey, 0L); }
    }

    /// <summary>
    /// Entry of a game list WebRPC: key = room name, value = { "ActorNr", "Properties", "MaxPlayers", "PlayerCount" }.
    /// </summary>
    public void SetupFromKeyValuePairWebResponse(KeyValuePair<string, object> pair)
    {
        RoomName = pair.Key;
        RoomIsOnline = false;

        IDictionary gameInfo = pair.Value as IDictionary;
        if (gameInfo != null)
        {
            MyPlayerId = gameInfo.Contains("ActorNr") ? Convert.ToInt32(gameInfo["ActorNr"]) : 0;
            MaxPlayers = gameInfo.Contains("MaxPlayers") ? Convert.ToInt32(gameInfo["MaxPlayers"]) : 0;
            PlayersCount = gameInfo.Contains("PlayerCount") ? Convert.ToInt32(gameInfo["PlayerCount"]) : 0;
            setProperties(gameInfo["Properties"] as IDictionary);
        }
    }

    public void SetupFromPhotonRoomInfo(RoomInfo roomInfo, bool roomIsOnline)
    {
        RoomName = roomInfo.Name;
        MyPlayerId = 0;
        MaxPlayers = roomInfo.MaxPlayers;
        PlayersCount = roomInfo.PlayerCount;
        RoomIsOnline = roomIsOnline;
        setProperties(roomInfo.CustomProperties);
    }

    public bool HasLocalPlayerAllRequiredInApps()
    {
        bool hasAll = GlobalConsts.IsMapBought(MapNumber);
        if (MountainsExpansion)
        {
            hasAll = hasAll && GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID());
        }
        return hasAll;
    }

    public string ToStringFull()
    {
        return string.Format("\"{0}\"[{1}] {2}/{3} online: {4} ({5})", RoomName, MyPlayerId, PlayersCount, MaxPlayers, RoomIsOnline, SupportClass.DictionaryToString(properties));
    }

    private void setProperties(IDictionary newProperties)
    {
        properties = new Dictionary<string, object>();
        if (newProperties != null)
        {
            foreach (DictionaryEntry entry in newProperties)
            {
                string key = entry.Key as string;
                if (key != null)
                {
                    properties[key] = entry.Value;
                }
            }
        }
    }

    private T getProperty<T>(string key, T defaultValue)
    {
        object value;
        if (properties.TryGetValue(key, out value) && value != null)
        {
            if (value is T)
            {
                return (T)value;
            }
            if (value is IConvertible)
            {
                return (T)Convert.ChangeType(value, typeof(T));
            }
        }
        return defaultValue;
    }
}
