/// <summary>
/// The side of the trigger a tooltip is pinned to.
/// </summary>
public enum Pivot
{
    /// <summary>
    /// Up is 0, and the others follow clockwise as 1, 2 and 3.
    /// </summary>
    Up = 0,
    Right,
    Bottom,
    Left
}
