// Stand-in helper for the SDKs' own main-thread dispatch (PlayFabHttp, Facebook's plugin object, Unity IAP): callbacks queued and run on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal static class NextFrame
    {
        private static Runner runner;

        // Queues the callback; it runs in the Update of the next frame on the main thread.
        internal static void Post(Action action)
        {
            // Unity's null: a runner destroyed by a scene reset is made anew, and its queue went with it.
            if (runner == null)
            {
                GameObject holder = new GameObject("SDK Callbacks");
                UnityEngine.Object.DontDestroyOnLoad(holder);
                runner = holder.AddComponent<Runner>();
            }
            runner.Enqueue(action);
        }

        internal sealed class Runner : MonoBehaviour
        {
            private readonly object gate = new object();
            private List<Action> queue = new List<Action>();

            internal void Enqueue(Action action)
            {
                lock (gate)
                {
                    queue.Add(action);
                }
            }

            private void Update()
            {
                List<Action> due;
                lock (gate)
                {
                    due = queue;
                    queue = new List<Action>();
                }
                // What a callback queues runs on the frame after.
                for (int i = 0; i < due.Count; i++)
                {
                    try
                    {
                        due[i]();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
