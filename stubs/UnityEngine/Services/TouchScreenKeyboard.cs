// Stand-in for UnityEngine.TouchScreenKeyboard (no on-screen keyboard on this platform).
namespace UnityEngine
{
    public class TouchScreenKeyboard
    {
        public bool active { get; set; }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }
    }
}
