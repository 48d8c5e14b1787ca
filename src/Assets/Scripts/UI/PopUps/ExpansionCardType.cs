/// <summary>
/// The expansion cards of the mountains rules.
/// </summary>
public enum ExpansionCardType
{
    Unknown = 0,
    Builders,
    Settlers
}
