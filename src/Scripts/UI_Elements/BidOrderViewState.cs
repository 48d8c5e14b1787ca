/// <summary>
/// What the bid and order view shows: the bid, its result, or the choice of the first player.
/// </summary>
public enum BidOrderViewState
{
    /// <summary>
    /// Bid is 0, so an unset field means the bid state.
    /// </summary>
    Bid = 0,
    BidResult,
    SelectingFirstPlayer
}
