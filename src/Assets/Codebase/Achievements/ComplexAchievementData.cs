using UnityEngine;

/// <summary>
/// An achievement as the UI shows it. UnlockDate is in UTC milliseconds, or AchievementsManager.LockedAchivementDate.
/// </summary>
public class ComplexAchievementData
{
    public string ID;
    public string Title;
    public string Description;
    public bool Unlocked;
    public Sprite IconSprite;
    public Sprite IconLockedSprite;
    public long UnlockDate = AchievementsManager.LockedAchivementDate;
}
