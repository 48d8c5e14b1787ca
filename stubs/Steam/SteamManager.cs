// Stand-in for the game's Steamworks.NET glue (SteamManager): prints what it would send to Steam.
using System;

public static class SteamManager
{
    public static void UploadCurrentStatistics()
    {
        Console.WriteLine("Steam: StoreStats");
    }

    public static void UnlockAchievement(string achievementId)
    {
        Console.WriteLine("Steam: SetAchievement " + achievementId);
    }
}
