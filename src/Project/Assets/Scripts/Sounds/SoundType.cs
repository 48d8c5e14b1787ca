/// <summary>
/// The sound effects FxSingleton plays.
/// </summary>
public enum SoundType
{
    Click = 0,
    CardSelection,
    PopUpShow,
    PopUpHide,
    SelectArmies,
    MoveArmies,
    SailArmies,
    DestroyArmies,
    PlaceNewArmies,
    BuildCity,
    ConquerRegion,
    ConquerContinent,
    DecreaseBidValue,
    IncreaseBidValue,
    BidConfirm,
    EndBid,
    CoinsChestExplosion,
    GameEnd
}
