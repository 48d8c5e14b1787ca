/// <summary>
/// Lifecycle: None, Waiting out the delay, FadeingIn, FullVisible, then Dismissing back to None.
/// </summary>
public enum TooltipState
{
    None = 0,
    Waiting,
    FadeingIn,
    FullVisible,
    Dismissing
}
