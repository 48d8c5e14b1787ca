/// <summary>
/// Kinds of actions and moves. HintPanel casts values up to MoveAndDestroyAndBuild to HintMessageType, so
/// NoAction and the five card actions carry the numbers of their HintMessageType namesakes; the AI hashes
/// action types as one decimal digit, so those stay below 10.
/// </summary>
public enum ActionType
{
    NoAction = 0,
    PlaceNewArmies = 1,
    MoveArmies = 2,
    MoveArmiesOverWater = 3,
    BuildCity = 4,
    DestroyArmies = 5,
    /// <summary>
    /// HintPanel's casts cover values through this one, so renumbering 0 to 6 breaks hints.
    /// </summary>
    MoveAndDestroyAndBuild = 6,
    AddShipToActions = 7,
    AddSettlersToActions = 8,
    DecideIfClaimBuilders = 9,
    SkipAction = 10,
    // Marks the end of a move list; the AI ends its lists with NoAction instead.
    EndOfMoves = 11,
    // Old name of MoveArmies.
    MoveArmy = MoveArmies
}
