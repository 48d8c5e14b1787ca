// Stand-in for the game's Steamworks.NET glue (SteamManager): prints what it would send to Steam.
using UnityEngine;

public static class SteamManager
{
    public static void UploadCurrentStatistics()
    {
        Debug.Log("Steam: StoreStats");
    }

    public static void UnlockAchievement(string achievementId)
    {
        Debug.Log("Steam: SetAchievement " + achievementId);
    }
}
