// Stand-in for Unity's renderers (Renderer, SpriteRenderer, SpriteMask, MeshRenderer, MeshFilter, TextMesh): state only.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        internal bool m_enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] int m_SortingLayerID;
        [SerializeField] int m_SortingOrder;

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

        public bool isVisible
        {
            get { return m_enabled && !ReferenceEquals(m_gameObject, null) && m_gameObject.activeInHierarchy && !m_gameObject.isAsset; }
        }

        public Material material
        {
            get
            {
                if (ReferenceEquals(m_Material, null) || m_Material.m_destroyed)
                {
                    m_Material = new Material();
                    m_Material.name = "Default-Material (Instance)";
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }

        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public sealed class SpriteMask : Renderer
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] Mesh m_Mesh;

        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value; } }

        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
