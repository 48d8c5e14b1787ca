// Stand-in for UnityEngine.Application (headless Linux player; data folder from GAME_DATA_PATH).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static bool isShowingSplashScreen { get { return false; } }

        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static bool runInBackground { get; set; }

        public static int targetFrameRate { get; set; } = -1;

        // Read on every call so that tests can point GAME_DATA_PATH at a fresh folder.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    path = Path.Combine(home, ".local", "share", "EightMinuteEmpire");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            PlayerLoop.RequestQuit();
        }
    }
}
