using System;

/// <summary>
/// One logged activity of a game: a bid, the end of the bid, the choice of the first player, a turn or a surrender.
/// PlayerID is the bidder, the bid winner, the chosen first player, the player whose turn it was, or the player who surrendered.
/// </summary>
[Serializable]
public class GameStateLog
{
    public int PlayerID { get; private set; }
    public GameStateLogType LogType { get; private set; }
    public int BidValue { get; private set; }
    public ComplexPlayerTurnInfo PlayerTurnInfo { get; private set; }

    public GameStateLog(GameStateLogType logType, int playerId, int bidValue = 0, ComplexPlayerTurnInfo playerTurnInfo = null)
    {
        LogType = logType;
        PlayerID = playerId;
        BidValue = bidValue;
        PlayerTurnInfo = playerTurnInfo;
    }
}
