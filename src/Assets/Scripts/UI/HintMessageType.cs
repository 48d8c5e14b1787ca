/// <summary>
/// Hints shown by HintPanel. The card-action names share their numbers with ActionType (HintPanel casts one to the other).
/// </summary>
public enum HintMessageType
{
    NoMessage = 0,
    PlaceNewArmies = 1,
    MoveArmies = 2,
    MoveArmiesOverWater = 3,
    BuildCity = 4,
    DestroyArmies = 5,
    // 6 is ActionType.MoveAndDestroyAndBuild, which has no hint of its own.
    ChooseCard = 7,
    ChooseAction,
    MoveArmiesProceeding,
    DestroyArmiesProceeding,
    SelectingPlayerForSettlersProceeding,
    EndTurn,
    MaxNumberOfTroops,
    MaxNumberOfCities,
    MoveArmiesOverMountains,
    BuildersCardLongDescription,
    SettlersCardLongDescription
}
