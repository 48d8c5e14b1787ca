// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect, VertexHelper and UnityEngine.UIVertex.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }
}

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : EventSystems.UIBehaviour
    {
        public virtual void ModifyMesh(Mesh mesh)
        {
            using (VertexHelper vh = new VertexHelper(mesh))
            {
                ModifyMesh(vh);
                vh.FillMesh(mesh);
            }
        }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    // Vertices and triangle indices of a UI mesh.
    public class VertexHelper : IDisposable
    {
        private readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        private readonly List<int> m_Indices = new List<int>();

        public VertexHelper()
        {
        }

        public VertexHelper(Mesh m)
        {
            Vector3[] positions = m.vertices;
            if (positions != null)
            {
                foreach (Vector3 p in positions)
                {
                    UIVertex v = new UIVertex();
                    v.position = p;
                    m_Vertices.Add(v);
                }
            }
            int[] triangles = m.triangles;
            if (triangles != null)
                m_Indices.AddRange(triangles);
        }

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices)
                stream.Add(m_Vertices[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            foreach (UIVertex v in verts)
            {
                m_Indices.Add(m_Vertices.Count);
                m_Vertices.Add(v);
            }
        }

        public void FillMesh(Mesh mesh)
        {
            Vector3[] positions = new Vector3[m_Vertices.Count];
            for (int i = 0; i < positions.Length; i++)
                positions[i] = m_Vertices[i].position;
            mesh.vertices = positions;
            mesh.triangles = m_Indices.ToArray();
        }

        public void Dispose()
        {
            Clear();
        }
    }
}
