/*
 * Builds a flat mesh from the paths of the PolygonCollider2D on the same object each time the
 * component is enabled, including in the editor. Each path is triangulated on its own. Its points
 * and indices are then appended to shared arrays. The mesh is assigned to a MeshFilter and,
 * optionally, to a new MeshRenderer and to a ParticleSystem's mesh shape. Without a
 * PolygonCollider2D nothing happens.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("Mesh/Mesh Maker From Polygon Collider 2D")]
public class MeshMakerFromPolygon : MonoBehaviour
{
    [SerializeField] private bool destroyMesh;
    [SerializeField] private bool createRederer;
    [SerializeField] private bool assignToParticleSystem;

    private void OnEnable()
    {
        PolygonCollider2D polyCollider = gameObject.GetComponent<PolygonCollider2D>();

        if (polyCollider != null)
        {
            // Uzyskanie pozycji wierzchołków
            Vector3[] vertices = new Vector3[polyCollider.GetTotalPointCount()];
            List<int> triangles = new List<int>();

            int vertexOffset = 0;

            // Przetwarzanie wszystkich ścieżek PolygonCollider2D
            for (int pathIndex = 0; pathIndex < polyCollider.pathCount; pathIndex++)
            {
                Vector2[] path = polyCollider.GetPath(pathIndex);

                // Przekształcenie lokalnych punktów ścieżki na globalne
                for (int i = 0; i < path.Length; i++)
                {
                    // GetPath returns points without the collider offset, so the offset is added
                    // here to line the mesh up with the collider in the object's local space.
                    path[i] += polyCollider.offset;
                }

                // Triangulacja punktów
                Triangulator triangulator = new Triangulator(path);
                // The triangulator returns indices into this path's own point array, starting at
                // zero.
                int[] triangleIndices = triangulator.Triangulate();

                // Dodawanie trójkątów do listy, korygując indeksy w zależności od offsetu
                for (int i = 0; i < triangleIndices.Length; i++)
                {
                    // Shifting by vertexOffset maps the indices onto this path's slice. With paths
                    // of 4 and 5 points, index 0 of the second path becomes vertex 4.
                    triangles.Add(triangleIndices[i] + vertexOffset); // Dodajemy offset dla bieżącej ścieżki
                }

                // Dodanie wierzchołków do tablicy, uwzględniając offset pathu
                for (int i = 0; i < path.Length; i++)
                {
                    vertices[i + vertexOffset] = new Vector3(path[i].x, path[i].y, 0);
                }

                // Must be advanced after both the index and vertex loops, which both rely on the
                // current path's start.
                vertexOffset += path.Length; // Zwiększ offset dla wierzchołków w następnej ścieżce
            }

            // Tworzenie nowego Mesh
            Mesh generatedMesh = new Mesh();
            generatedMesh.vertices = vertices;
            generatedMesh.triangles = triangles.ToArray(); // Konwersja List<int> na tablicę
            generatedMesh.RecalculateNormals();
            generatedMesh.RecalculateBounds();

            // Dodanie komponentów MeshRenderer i MeshFilter
            if (createRederer && gameObject.GetComponent<MeshRenderer>() == null)
            {
                gameObject.AddComponent<MeshRenderer>();
            }

            // The MeshFilter is added whenever it is missing, regardless of createRederer; only
            // the renderer is optional.
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();

            if (meshFilter == null)
            {
                meshFilter = gameObject.AddComponent<MeshFilter>();
            }

            // Each enable builds and assigns a fresh mesh.
            meshFilter.mesh = generatedMesh;


            if (assignToParticleSystem)
            {
                ParticleSystem ps = GetComponent<ParticleSystem>();

                if (ps != null)
                {
                        var shape = ps.shape;
                        // Only a shape already set to Mesh receives the new mesh. The shape module
                        // is a struct that writes through to the ParticleSystem, so assigning to
                        // the local copy is enough.
                        if (shape.shapeType == ParticleSystemShapeType.Mesh)
                        {
                            shape.mesh = generatedMesh;
                        }
                }
            }

            Debug.Log("Utworzono nowy mesh z PolygonCollider2D: " + gameObject.name);
        }

    }
}
