// Stand-in for Unity's player loop (not Unity API): frames, messages, coroutines, deferred Destroy, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Time
    {
        static float s_deltaTime = 1f / 30f;

        public static float deltaTime { get { return s_deltaTime; } internal set { s_deltaTime = value; } }

        public static int frameCount { get; internal set; }
    }

    public static class PlayerLoop
    {
        // The game time of one frame.
        public static float FixedDeltaTime = 1f / 30f;

        internal static readonly object Sync = new object();

        static List<GameObject> s_objects = new List<GameObject>();
        static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Object> s_destroyQueue = new List<Object>();
        static List<GameObject> s_deferred = new List<GameObject>();
        static int s_deferDepth;
        static bool s_inFrame;
        static int s_eofPass;
        static bool s_quitRequested;
        internal static float s_time;

        public static bool QuitRequested { get { return s_quitRequested; } }

        // ---------------------------------------------------------------- frames
        public static void Frame()
        {
            s_inFrame = true;
            try
            {
                Time.deltaTime = FixedDeltaTime;
                s_time += FixedDeltaTime;
                Compact();

                SceneManager.ProcessPendingLoads();

                StartPhase();
                UpdatePhase();
                CoroutinePhase();
                StartPhase();
                EndOfFramePhase();
                ProcessDestroyQueue();
                Input.EndFrame();
            }
            finally
            {
                s_inFrame = false;
                Time.frameCount++;
            }
        }

        public static void RunFor(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FixedDeltaTime - 1e-4);
            for (int i = 0; i < frames; i++) Frame();
        }

        internal static void RequestQuit()
        {
            if (s_quitRequested) return;
            s_quitRequested = true;
            foreach (MonoBehaviour mb in Behaviours())
                if (mb.m_awoken && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy && !mb.m_gameObject.isAsset)
                    Messages.Send(mb, "OnApplicationQuit");
        }

        public static void Reset()
        {
            SceneManager.ClearPending();
            lock (Sync) s_destroyQueue.Clear();
            s_deferDepth = 0;
            lock (Sync) s_deferred.Clear();
            foreach (GameObject root in AllObjects())
                if (!root.m_destroyed && !root.isAsset && ReferenceEquals(root.m_transform.m_parent, null))
                    DestroyNow(root);
            lock (Sync)
            {
                foreach (Coroutine c in s_coroutines) c.m_done = true;
                s_coroutines.Clear();
                s_destroyQueue.Clear();
                s_deferred.Clear();
            }
            s_deferDepth = 0;
            s_quitRequested = false;
            Time.deltaTime = FixedDeltaTime;
            SceneManager.ResetActive();
            Compact();
        }

        static void Compact()
        {
            lock (Sync)
            {
                s_objects.RemoveAll(g => g.m_destroyed);
                s_behaviours.RemoveAll(b => b.m_destroyed);
            }
        }

        static void StartPhase()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in Behaviours())
                {
                    if (mb.m_started || !mb.m_awoken || mb.m_destroyed || !mb.m_enabled) continue;
                    GameObject go = mb.m_gameObject;
                    if (!go.activeInHierarchy || go.isAsset) continue;
                    mb.m_started = true;
                    any = true;
                    IEnumerator routine = Messages.Send(mb, "Start") as IEnumerator;
                    if (routine != null && !mb.m_destroyed && go.activeInHierarchy) StartCoroutine(mb, routine);
                }
                if (!any) break;
            }
        }

        static void UpdatePhase()
        {
            foreach (MonoBehaviour mb in Behaviours())
            {
                if (!mb.m_started || mb.m_destroyed || !mb.m_enabled || !mb.m_enableSent) continue;
                if (!mb.m_gameObject.activeInHierarchy) continue;
                System.Reflection.MethodInfo m = Messages.Find(mb.GetType(), "Update");
                if (m != null) Messages.Invoke(mb, m, null);
            }
        }

        // ---------------------------------------------------------------- registry
        internal static List<GameObject> AllObjects()
        {
            lock (Sync) return new List<GameObject>(s_objects);
        }

        static List<MonoBehaviour> Behaviours()
        {
            lock (Sync) return new List<MonoBehaviour>(s_behaviours);
        }

        internal static void RegisterObject(GameObject go)
        {
            lock (Sync)
            {
                s_objects.Add(go);
                if (s_deferDepth > 0) s_deferred.Add(go);
            }
        }

        internal static void MoveToRootEnd(GameObject go)
        {
            lock (Sync)
            {
                s_objects.Remove(go);
                s_objects.Add(go);
            }
        }

        static List<GameObject> RootsOf(GameObject like)
        {
            List<GameObject> roots = new List<GameObject>();
            bool asset = like.isAsset;
            foreach (GameObject g in AllObjects())
                if (!g.m_destroyed && ReferenceEquals(g.m_transform.m_parent, null) && g.isAsset == asset) roots.Add(g);
            return roots;
        }

        internal static int RootIndex(GameObject go)
        {
            return RootsOf(go).IndexOf(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            lock (Sync)
            {
                List<GameObject> roots = RootsOf(go);
                roots.Remove(go);
                s_objects.Remove(go);
                if (index < 0) index = 0;
                if (index >= roots.Count) s_objects.Add(go);
                else s_objects.Insert(s_objects.IndexOf(roots[index]), go);
            }
        }

        // ---------------------------------------------------------------- deferral and messages
        internal static void BeginDeferred()
        {
            lock (Sync) s_deferDepth++;
        }

        internal static void EndDeferred()
        {
            List<GameObject> list;
            lock (Sync)
            {
                if (s_deferDepth > 0) s_deferDepth--;
                if (s_deferDepth > 0) return;
                list = new List<GameObject>(s_deferred);
                s_deferred.Clear();
            }
            HashSet<GameObject> recorded = new HashSet<GameObject>(list);
            HashSet<GameObject> tops = new HashSet<GameObject>();
            foreach (GameObject go in list)
            {
                GameObject top = go;
                for (Transform p = go.m_transform.m_parent; !ReferenceEquals(p, null); p = p.m_parent)
                    if (recorded.Contains(p.m_gameObject)) top = p.m_gameObject;
                if (tops.Add(top)) ActivateTree(top);
            }
        }

        static bool Deferred { get { return s_deferDepth > 0; } }

        static void Record(GameObject go)
        {
            lock (Sync) s_deferred.Add(go);
        }

        internal static void ComponentAdded(GameObject go, Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (ReferenceEquals(mb, null)) return;
            lock (Sync) s_behaviours.Add(mb);
            if (go.isAsset) return;
            if (Deferred) { Record(go); return; }
            if (!go.activeInHierarchy) return;
            mb.m_awoken = true;
            Messages.Send(mb, "Awake");
            if (mb.m_enabled && !mb.m_enableSent && !mb.m_destroyed && go.activeInHierarchy)
            {
                mb.m_enableSent = true;
                Messages.Send(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            if (nowActive)
            {
                if (Deferred) Record(go);
                else ActivateTree(go);
            }
            else DeactivateTree(go);
        }

        internal static void MaybeActivate(GameObject go)
        {
            if (go.isAsset || !go.activeInHierarchy) return;
            if (Deferred) Record(go);
            else ActivateTree(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.m_gameObject;
            if (ReferenceEquals(go, null) || mb.m_destroyed || go.isAsset) return;
            if (mb.m_enabled)
            {
                if (Deferred) { Record(go); return; }
                if (mb.m_awoken && !mb.m_enableSent && go.activeInHierarchy)
                {
                    mb.m_enableSent = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            else if (mb.m_enableSent)
            {
                mb.m_enableSent = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        // Awake (first time) then OnEnable, per component in order, for the object and its active children.
        static void ActivateTree(GameObject go)
        {
            if (go.m_destroyed || go.isAsset || !go.activeInHierarchy) return;
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed) continue;
                if (!go.activeInHierarchy) return;
                if (!mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Messages.Send(mb, "Awake");
                }
                if (mb.m_enabled && !mb.m_enableSent && !mb.m_destroyed && go.activeInHierarchy)
                {
                    mb.m_enableSent = true;
                    Messages.Send(mb, "OnEnable");
                }
            }
            foreach (Transform ch in go.m_transform.m_children) ActivateTree(ch.m_gameObject);
        }

        // OnDisable and the end of the coroutines for the object and its children.
        static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null)) continue;
                StopAllCoroutines(mb);
                if (mb.m_enableSent)
                {
                    mb.m_enableSent = false;
                    Messages.Send(mb, "OnDisable");
                }
            }
            foreach (Transform ch in go.m_transform.m_children) DeactivateTree(ch.m_gameObject);
        }

        // ---------------------------------------------------------------- destroy
        internal static void QueueDestroy(Object o)
        {
            lock (Sync) s_destroyQueue.Add(o);
        }

        internal static void ProcessDestroyQueue()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> list;
                lock (Sync)
                {
                    if (s_destroyQueue.Count == 0) return;
                    list = new List<Object>(s_destroyQueue);
                    s_destroyQueue.Clear();
                }
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            GameObject go = o as GameObject;
            if (!ReferenceEquals(go, null)) { DestroyGameObject(go); return; }
            if (o is Transform)
            {
                o.m_destroyPending = false;
                Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
                return;
            }
            Component c = o as Component;
            if (!ReferenceEquals(c, null)) { DestroyComponent(c); return; }
            o.m_destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            bool inScene = !go.isAsset;
            if (inScene && go.activeInHierarchy) DeactivateTree(go);
            else StopCoroutinesTree(go);
            if (inScene) SendDestroyTree(go);
            Transform t = go.m_transform;
            lock (Sync)
            {
                if (!ReferenceEquals(t.m_parent, null))
                {
                    List<Transform> siblings = new List<Transform>(t.m_parent.m_children);
                    siblings.Remove(t);
                    t.m_parent.m_children = siblings;
                }
            }
            MarkDestroyedTree(go);
        }

        static void StopCoroutinesTree(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (!ReferenceEquals(mb, null)) StopAllCoroutines(mb);
            }
            foreach (Transform ch in go.m_transform.m_children) StopCoroutinesTree(ch.m_gameObject);
        }

        static void SendDestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (ReferenceEquals(mb, null) || mb.m_destroyed || !mb.m_awoken) continue;
                Messages.Send(mb, "OnDestroy");
            }
            foreach (Transform ch in go.m_transform.m_children) SendDestroyTree(ch.m_gameObject);
        }

        static void MarkDestroyedTree(GameObject go)
        {
            foreach (Transform ch in go.m_transform.m_children) MarkDestroyedTree(ch.m_gameObject);
            foreach (Component c in go.m_components) c.m_destroyed = true;
            go.m_destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                StopAllCoroutines(mb);
                if (mb.m_enableSent)
                {
                    mb.m_enableSent = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb.m_awoken && !mb.m_gameObject.isAsset) Messages.Send(mb, "OnDestroy");
            }
            if (!ReferenceEquals(c.m_gameObject, null)) c.m_gameObject.RemoveComponentInternal(c);
            c.m_destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines
        static int FrameStamp()
        {
            return s_inFrame ? Time.frameCount : Time.frameCount - 1;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine(owner, routine);
            lock (Sync) s_coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            List<Coroutine> list;
            lock (Sync) list = new List<Coroutine>(s_coroutines);
            foreach (Coroutine c in list)
                if (!c.m_done && ReferenceEquals(c.m_owner, owner) && ReferenceEquals(c.m_routine, routine)) Stop(c);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            List<Coroutine> list;
            lock (Sync) list = new List<Coroutine>(s_coroutines);
            foreach (Coroutine c in list)
                if (!c.m_done && ReferenceEquals(c.m_owner, owner)) Stop(c);
        }

        static void Stop(Coroutine c)
        {
            c.m_done = true;
            lock (Sync) s_coroutines.Remove(c);
            if (c.m_waitingOn != null && c.m_waitingOn.m_waiters != null) c.m_waitingOn.m_waiters.Remove(c);
            c.m_waitingOn = null;
            // Whoever waited on a stopped coroutine goes on at the next frame.
            if (c.m_waiters != null)
            {
                foreach (Coroutine w in c.m_waiters)
                {
                    if (w.m_done) continue;
                    w.m_waitingOn = null;
                    w.m_wait = null;
                    w.m_frameStamp = FrameStamp();
                }
                c.m_waiters = null;
            }
        }

        static void Step(Coroutine c)
        {
            if (c.m_done || c.m_running) return;
            c.m_running = true;
            bool more;
            try
            {
                more = c.m_routine.MoveNext();
            }
            catch (Exception e)
            {
                LogException(e);
                more = false;
            }
            finally
            {
                c.m_running = false;
            }
            if (c.m_done) return;
            if (!more) { Finish(c); return; }
            SetWait(c, c.m_routine.Current);
        }

        static void Finish(Coroutine c)
        {
            c.m_done = true;
            lock (Sync) s_coroutines.Remove(c);
            List<Coroutine> waiters = c.m_waiters;
            c.m_waiters = null;
            if (waiters == null) return;
            foreach (Coroutine w in waiters)
            {
                if (w.m_done) continue;
                w.m_waitingOn = null;
                Step(w);
            }
        }

        static void SetWait(Coroutine c, object y)
        {
            c.m_wait = y;
            c.m_frameStamp = FrameStamp();
            c.m_eofStamp = s_eofPass;
            c.m_waitingOn = null;
            WaitForSeconds ws = y as WaitForSeconds;
            if (ws != null) { c.m_resumeAt = s_time + ws.m_Seconds; return; }
            Coroutine inner = y as Coroutine;
            if (inner == null && y is IEnumerator && !(y is CustomYieldInstruction))
                inner = StartCoroutine(c.m_owner, (IEnumerator)y);
            if (inner != null)
            {
                if (inner.m_done) { c.m_wait = null; return; }
                if (inner.m_waiters == null) inner.m_waiters = new List<Coroutine>();
                inner.m_waiters.Add(c);
                c.m_waitingOn = inner;
            }
        }

        static bool IsReady(Coroutine c)
        {
            if (c.m_waitingOn != null) return false;
            if (Time.frameCount <= c.m_frameStamp) return false;
            object w = c.m_wait;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return s_time + 1e-4f >= c.m_resumeAt;
            CustomYieldInstruction cy = w as CustomYieldInstruction;
            if (cy != null) return !cy.keepWaiting;
            AsyncOperation ao = w as AsyncOperation;
            if (ao != null) return ao.isDone;
            return true;
        }

        static void CoroutinePhase()
        {
            List<Coroutine> list;
            lock (Sync) list = new List<Coroutine>(s_coroutines);
            foreach (Coroutine c in list)
            {
                if (c.m_done) continue;
                MonoBehaviour owner = c.m_owner;
                if (owner.m_destroyed || !owner.m_gameObject.activeInHierarchy) { Stop(c); continue; }
                bool ready;
                try
                {
                    ready = IsReady(c);
                }
                catch (Exception e)
                {
                    LogException(e);
                    Finish(c);
                    continue;
                }
                if (ready) Step(c);
            }
        }

        static void EndOfFramePhase()
        {
            s_eofPass++;
            List<Coroutine> list;
            lock (Sync) list = new List<Coroutine>(s_coroutines);
            foreach (Coroutine c in list)
                if (!c.m_done && c.m_waitingOn == null && c.m_wait is WaitForEndOfFrame && c.m_eofStamp < s_eofPass)
                    Step(c);
        }

        internal static void LogException(Exception e)
        {
            Debug.LogException(e);
        }
    }
}
