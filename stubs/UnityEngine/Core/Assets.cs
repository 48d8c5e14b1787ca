// Stand-in for Unity's art assets (Sprite, Texture, Material, Shader, Mesh, AudioClip...): blank named placeholders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        int[] m_Triangles = new int[0];

        public Mesh() { }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public void RecalculateBounds() { }

        public void RecalculateNormals() { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        internal Shader() { }

        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_shaders)
            {
                Shader s;
                if (!s_shaders.TryGetValue(name, out s) || s.m_destroyed)
                {
                    s = new Shader();
                    s.name = name;
                    s_shaders[name] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        Color m_Color = Color.white;
        Shader m_Shader;
        readonly Dictionary<string, int> m_ints = new Dictionary<string, int>();

        internal Material() { }

        public Color color { get { return m_Color; } set { m_Color = value; } }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public void SetInt(string name, int value) { m_ints[name] = value; }
    }

    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        internal Texture() { }

        public FilterMode filterMode { get; set; }

        public TextureWrapMode wrapMode { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }

        public Texture2D(int width, int height)
        {
            m_Width = width;
            m_Height = height;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
        }

        public void SetPixel(int x, int y, Color color) { }

        public void Apply() { }

        // Only the image size is read (PNG or JPEG header); the pixels are not kept.
        public bool LoadImage(byte[] data)
        {
            int w, h;
            if (!ReadImageSize(data, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            return true;
        }

        // A blank placeholder: a JPEG header holding the size only.
        public byte[] EncodeToJPG()
        {
            return new byte[]
            {
                0xFF, 0xD8,
                0xFF, 0xC0, 0x00, 0x0B, 0x08,
                (byte)(m_Height >> 8), (byte)m_Height, (byte)(m_Width >> 8), (byte)m_Width,
                0x01, 0x01, 0x11, 0x00,
                0xFF, 0xD9
            };
        }

        static bool ReadImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 4) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
            {
                w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
                h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
                return true;
            }
            if (d[0] == 0xFF && d[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < d.Length)
                {
                    if (d[i] != 0xFF) { i++; continue; }
                    byte marker = d[i + 1];
                    if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7)) { i += 2; continue; }
                    if (marker == 0xD9) break;
                    int len = (d[i + 2] << 8) | d[i + 3];
                    bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                    if (sof && i + 8 < d.Length)
                    {
                        h = (d[i + 5] << 8) | d[i + 6];
                        w = (d[i + 7] << 8) | d[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
            }
            return false;
        }
    }

    public sealed class Sprite : Object
    {
        Rect m_Rect = new Rect(0f, 0f, 0f, 0f);
        float m_PixelsPerUnit = 100f;

        internal Sprite() { }

        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }

        public Rect rect { get { return m_Rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            Sprite s = new Sprite();
            s.m_Rect = rect;
            s.m_PixelsPerUnit = pixelsPerUnit;
            if (!ReferenceEquals(texture, null)) s.name = texture.name;
            return s;
        }
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
    }

    public sealed class AnimationClip : Object
    {
        [SerializeField] float m_Length = 1f;

        public AnimationClip() { }

        public float length { get { return m_Length; } }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] AnimationClip[] m_AnimationClips = new AnimationClip[0];

        protected RuntimeAnimatorController() { }

        public AnimationClip[] animationClips
        {
            get { return m_AnimationClips == null ? new AnimationClip[0] : (AnimationClip[])m_AnimationClips.Clone(); }
        }
    }
}
