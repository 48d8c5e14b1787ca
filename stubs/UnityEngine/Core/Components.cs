// Stand-in for Unity's Camera, Canvas, CanvasGroup, ParticleSystem, Animator, AudioSource and 2D colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_all = new List<Camera>();

        [SerializeField] float m_OrthographicSize = 5f;

        public Camera()
        {
            lock (s_all) s_all.Add(this);
        }

        // The first enabled camera on an active scene object ("Main Camera" preferred).
        public static Camera main
        {
            get
            {
                Camera first = null;
                List<Camera> all;
                lock (s_all)
                {
                    s_all.RemoveAll(c => c.m_destroyed);
                    all = new List<Camera>(s_all);
                }
                foreach (Camera c in all)
                {
                    GameObject go = c.m_gameObject;
                    if (ReferenceEquals(go, null) || !c.enabled || go.isAsset || !go.activeInHierarchy) continue;
                    if (go.name == "Main Camera") return c;
                    if (ReferenceEquals(first, null)) first = c;
                }
                return first;
            }
        }

        public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }

        public int pixelWidth { get { return Screen.width; } }

        public int pixelHeight { get { return Screen.height; } }

        // Orthographic camera looking along +z.
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float aspect = pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;
            Vector3 local = new Vector3((position.x * 2f - 1f) * m_OrthographicSize * aspect,
                                        (position.y * 2f - 1f) * m_OrthographicSize, position.z);
            Transform t = transform;
            return t.position + t.rotation * local;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = pixelWidth, h = pixelHeight;
            return ViewportToWorldPoint(new Vector3(w == 0f ? 0f : position.x / w, h == 0f ? 0f : position.y / h, position.z));
        }
    }

    public sealed class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value < 0f ? 0f : (value > 1f ? 1f : value); } }

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public sealed class ParticleSystem : Component
    {
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] float m_RateOverTimeMultiplier = 10f;
        [SerializeField] Mesh m_ShapeMesh;
        [SerializeField] ParticleSystemShapeType m_ShapeType;

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Play() { }

        public struct MainModule
        {
            readonly ParticleSystem m_ps;

            internal MainModule(ParticleSystem ps) { m_ps = ps; }

            public int maxParticles { get { return m_ps.m_MaxParticles; } set { m_ps.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_ps;

            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }

            public float rateOverTimeMultiplier
            {
                get { return m_ps.m_RateOverTimeMultiplier; }
                set { m_ps.m_RateOverTimeMultiplier = value; }
            }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem m_ps;

            internal ShapeModule(ParticleSystem ps) { m_ps = ps; }

            public Mesh mesh { get { return m_ps.m_ShapeMesh; } set { m_ps.m_ShapeMesh = value; } }

            public ParticleSystemShapeType shapeType { get { return m_ps.m_ShapeType; } set { m_ps.m_ShapeType = value; } }
        }
    }

    public struct AnimatorStateInfo
    {
        readonly int m_ShortNameHash;
        readonly float m_Length;
        readonly float m_NormalizedTime;

        internal AnimatorStateInfo(int shortNameHash, float length, float normalizedTime)
        {
            m_ShortNameHash = shortNameHash;
            m_Length = length;
            m_NormalizedTime = normalizedTime;
        }

        public int shortNameHash { get { return m_ShortNameHash; } }

        public float length { get { return m_Length; } }

        public float normalizedTime { get { return m_NormalizedTime; } }

        public bool IsName(string name)
        {
            if (name == null) return false;
            int h = Animator.StringToHash(name);
            return h == m_ShortNameHash || h == Animator.StringToHash("Base Layer." + Animator.StateName(m_ShortNameHash));
        }
    }

    // Keeps its parameters and the state played; plays nothing.
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> s_names = new Dictionary<int, string>();

        [SerializeField] RuntimeAnimatorController m_Controller;
        readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();
        readonly HashSet<string> m_triggers = new HashSet<string>();
        string m_state = "";
        float m_normalizedTime;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return m_Controller; }
            set { m_Controller = value; }
        }

        public static int StringToHash(string name)
        {
            // CRC-32 of the name, as a signed int.
            uint crc = 0xFFFFFFFFu;
            foreach (char ch in name ?? "")
            {
                crc ^= (byte)ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int h = (int)~crc;
            lock (s_names) s_names[h] = name ?? "";
            return h;
        }

        internal static string StateName(int hash)
        {
            string n;
            lock (s_names) return s_names.TryGetValue(hash, out n) ? n : "";
        }

        float StateLength()
        {
            if (!ReferenceEquals(m_Controller, null))
                foreach (AnimationClip clip in m_Controller.animationClips)
                    if (!ReferenceEquals(clip, null) && clip.name == m_state) return clip.length;
            return 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(StringToHash(m_state), StateLength(), m_normalizedTime);
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_state = stateName ?? "";
            m_normalizedTime = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
        }

        public void SetBool(string name, bool value) { m_bools[name] = value; }

        public void SetTrigger(string name) { m_triggers.Add(name); }

        public void Update(float deltaTime)
        {
            float len = StateLength();
            if (len > 0f) m_normalizedTime += deltaTime / len;
        }
    }

    public class AudioBehaviour : Behaviour
    {
    }

    // Plays nothing; keeps its settings.
    public sealed class AudioSource : AudioBehaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] float m_Volume = 1f;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }

        public bool loop { get { return m_Loop; } set { m_Loop = value; } }

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        public float volume { get { return m_Volume; } set { m_Volume = value < 0f ? 0f : (value > 1f ? 1f : value); } }

        public void Play() { }

        public void PlayOneShot(AudioClip clip) { }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] Vector2 m_Offset = Vector2.zero;

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        public bool OverlapPoint(Vector2 point)
        {
            if (!enabled || ReferenceEquals(m_gameObject, null) || !m_gameObject.activeInHierarchy) return false;
            Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, 0f));
            return OverlapLocal(new Vector2(local.x - m_Offset.x, local.y - m_Offset.y));
        }

        internal virtual bool OverlapLocal(Vector2 p) { return false; }
    }

    // Paths are kept flat: m_Points holds all points, m_PathLengths the number of points of each path
    // (empty: one path with all points).
    public sealed class PolygonCollider2D : Collider2D
    {
        [SerializeField] Vector2[] m_Points = new Vector2[0];
        [SerializeField] int[] m_PathLengths = new int[0];

        int[] Lengths()
        {
            Vector2[] pts = m_Points ?? new Vector2[0];
            if (m_PathLengths != null && m_PathLengths.Length > 0) return m_PathLengths;
            return pts.Length == 0 ? new int[0] : new int[] { pts.Length };
        }

        public int pathCount
        {
            get { return Lengths().Length; }
        }

        public Vector2[] GetPath(int index)
        {
            int[] lens = Lengths();
            if (index < 0 || index >= lens.Length) throw new ArgumentOutOfRangeException("index", "Path index out of bounds");
            int start = 0;
            for (int i = 0; i < index; i++) start += lens[i];
            Vector2[] path = new Vector2[lens[index]];
            Array.Copy(m_Points, start, path, 0, path.Length);
            return path;
        }

        public int GetTotalPointCount() { return (m_Points ?? new Vector2[0]).Length; }

        // Even-odd rule over all paths.
        internal override bool OverlapLocal(Vector2 p)
        {
            Vector2[] pts = m_Points ?? new Vector2[0];
            bool inside = false;
            int start = 0;
            foreach (int len in Lengths())
            {
                for (int i = 0, j = len - 1; i < len; j = i++)
                {
                    Vector2 a = pts[start + i], b = pts[start + j];
                    if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x)
                        inside = !inside;
                }
                start += len;
            }
            return inside;
        }
    }
}
