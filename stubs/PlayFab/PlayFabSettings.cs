// Stand-in for PlayFab.PlayFabSettings (PlayFab Unity SDK).
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId { get; set; }
    }
}
