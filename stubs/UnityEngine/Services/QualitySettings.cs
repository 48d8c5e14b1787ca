// Stand-in for UnityEngine.QualitySettings (only keeps the value).
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
