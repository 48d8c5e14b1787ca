/// <summary>
/// Kind of a logged GameState activity (see GameStateLog).
/// </summary>
public enum GameStateLogType
{
    PlayerBid,
    EndBid,
    SelectPlayerToStartAfterBid,
    PlayerTurn,
    PlayerSurrendered
}
