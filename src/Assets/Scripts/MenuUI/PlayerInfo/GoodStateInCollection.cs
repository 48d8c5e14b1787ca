/// <summary>
/// How a good slot of a goods collection view is filled.
/// </summary>
public enum GoodStateInCollection
{
    NotCollected = 0,
    Collected,
    CollectedAsUniversal,
    CollectedAsTemporary
}
