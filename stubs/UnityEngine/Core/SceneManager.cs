// Stand-in for UnityEngine.SceneManagement: a build list of scene builder methods, LoadScene/LoadSceneAsync.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_name;

        internal Scene(string name)
        {
            m_name = name;
        }

        public string name { get { return m_name; } }
    }

    public static class SceneManager
    {
        sealed class Entry
        {
            public string name;
            public Action builder;
        }

        sealed class PendingLoad
        {
            public int index;
            public AsyncOperation operation;
        }

        static readonly List<Entry> s_build = new List<Entry>();
        static readonly List<PendingLoad> s_pending = new List<PendingLoad>();
        static Scene s_active = new Scene("");

        // Stand-in only: appends a scene to the build list (index 0 first).
        public static void AddToBuild(string name, Action builder)
        {
            lock (s_build) s_build.Add(new Entry { name = name, builder = builder });
        }

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(int sceneBuildIndex)
        {
            Queue(sceneBuildIndex, "#" + sceneBuildIndex);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Queue(IndexOf(sceneName), sceneName);
        }

        static int IndexOf(string sceneName)
        {
            lock (s_build)
                for (int i = 0; i < s_build.Count; i++)
                    if (s_build[i].name == sceneName) return i;
            return -1;
        }

        static AsyncOperation Queue(int index, string label)
        {
            int count;
            lock (s_build) count = s_build.Count;
            if (index < 0 || index >= count)
            {
                Debug.LogError("Scene '" + label + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            lock (s_pending) s_pending.Add(new PendingLoad { index = index, operation = op });
            return op;
        }

        // Called by the player loop at the start of a frame.
        internal static void ProcessPendingLoads()
        {
            while (true)
            {
                PendingLoad load;
                lock (s_pending)
                {
                    if (s_pending.Count == 0) return;
                    load = s_pending[0];
                    s_pending.RemoveAt(0);
                }
                Load(load.index);
                // Loading finishes here in one step at the start of the frame, so progress jumps
                // to 1 and isDone turns true together. Unity's asynchronous loads run over several
                // frames and report progress in between.
                load.operation.progress = 1f;
                load.operation.isDone = true;
            }
        }

        static void Load(int index)
        {
            Entry entry;
            lock (s_build) entry = s_build[index];
            PlayerLoop.ProcessDestroyQueue();
            foreach (GameObject root in GameObject.SceneRoots())
                if (!root.m_dontDestroyOnLoad) PlayerLoop.DestroyNow(root);
            s_active = new Scene(entry.name);
            HashSet<GameObject> before = new HashSet<GameObject>(GameObject.SceneRoots());
            PlayerLoop.BeginDeferred();
            try
            {
                if (entry.builder != null) entry.builder();
                List<GameObject> newRoots = new List<GameObject>();
                foreach (GameObject root in GameObject.SceneRoots())
                    if (!before.Contains(root)) newRoots.Add(root);
                Wiring.Wire(newRoots);
            }
            finally
            {
                PlayerLoop.EndDeferred();
            }
        }

        internal static void ClearPending()
        {
            lock (s_pending) s_pending.Clear();
        }

        internal static void ResetActive()
        {
            s_active = new Scene("");
        }
    }
}
