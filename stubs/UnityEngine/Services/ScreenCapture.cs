// Stand-in for UnityEngine.ScreenCapture (there is no renderer: nothing is written).
using System;

namespace UnityEngine
{
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            Console.Error.WriteLine("CaptureScreenshot: " + filename + " (not written, no renderer)");
        }
    }
}
