/// <summary>
/// Phase of the current game. NoPhase and GameNotCreated both name "no game running" (an online room not started yet).
/// </summary>
public enum GamePhase
{
    NoPhase = 0,
    GameNotCreated = NoPhase,
    Bid = 1,
    SelectPlayerToStartGame = 2,
    Action = 3
}
