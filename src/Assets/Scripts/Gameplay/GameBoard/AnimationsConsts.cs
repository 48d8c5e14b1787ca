/// <summary>
/// Shared timing and alpha constants for UI tweens. The durations are in seconds, as passed to the
/// tween helpers. The two Unaffordable values are alpha levels between 0 and 1, used for the shade
/// and the red glow of unaffordable cards.
/// </summary>
public class AnimationsConsts
{
    public const float ShowHidePanelAnimationDuration = 0.7f;
    public const float ShowHidePanelArrowRotationAnimationDuration = 0.4f;
    public const float ShowHideCurrentPlayerPanelAnimationDuration = 0.49f;
    public const float NewCardAnimationDuration = 0.7f;

    public const float QuickFadeAnimationDuration = 0.4f;
    public const float MainMenuWindowFadeAnimationDuration = 0.2f;
    public const float SlowFadeAnimaitonDuration = 0.9f;

    public const float QuickMoveAnimationDuration = 0.3f;

    public const float AchievementShowMoveAnimationDuration = 0.45f;

	public const float UnaffordableCardShadeImageAlphaValue = 0.33f;
	public const float UnaffordableCardRedGlowImageAlphaValue = 0.8509804f;
    public const float BuildCityAnimationDuration = 1.0f;
    public const float CoinsChestExplosionAnimationDuration = 1.0f;
}
