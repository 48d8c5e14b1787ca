using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A class that triangulations given points, in case of the game the points are forming a blocky shape. Holes are not possible, and anti-clock wise points will form back facing triangles that will disappear under some lighting conditions
/// </summary>
public class Triangulator
{
    private List<Vector2> m_points = new List<Vector2>();

    /// <summary>
    /// Constructor, copies list of points and stores them
    /// </summary>
    /// <param name="points">Points</param>
    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    /// <summary>
    /// The triangulation algorithm
    /// </summary>
    /// <returns>Triangles as indices in points list</returns>
    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        if (n < 3)
            return indices.ToArray();

        int[] V = new int[n];
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
                V[v] = v;
        }
        else
        {
            for (int v = 0; v < n; v++)
                V[v] = (n - 1) - v;
        }

        int nv = n;
        /*  remove nv-2 Vertices, creating 1 triangle every time */
        int count = 2 * nv;   /* error detection */

        int triangleCount = 0;
        int middle = nv - 1;

        while (nv > 2)
        {
            /* if we loop, it is probably a non-simple polygon */
            if (0 >= (count--))
            {
                //** Triangulate: ERROR - probable bad polygon!
                return indices.ToArray();
            }

            /* three consecutive vertices in current polygon, <u,v,w> */
            int u = middle;
            if (nv <= u)
                u = 0; /* previous */

            middle = u + 1;
            if (nv <= middle)
                middle = 0; /* new v */

            int w = middle + 1;
            if (nv <= w)
                w = 0; /* next */

            if (Snip(u, middle, w, nv, V))
            {
                int a, b, c, s, t;
                /* true names of the vertices */
                a = V[u]; b = V[middle]; c = V[w];
                /* output Triangle */
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                ++triangleCount;
                /* remove v from remaining polygon */
                for (s = middle, t = middle + 1; t < nv; s++, t++) { V[s] = V[t]; } nv--;
                /* resest error detection counter */
                count = 2 * nv;
            }
        }

        indices.Reverse();
        return indices.ToArray();
    }

    /// <summary>
    /// Calculates area of all points
    /// </summary>
    /// <returns>The area.</returns>
    private float Area()
    {
        int n = m_points.Count;
        float A = 0.0f;

        for (int p = n - 1, q = 0; q < n; p = q++)
        {
            Vector2 pval = m_points[p];
            Vector2 qval = m_points[q];
            A += pval.x * qval.y - qval.x * pval.y;
        }

        return (A * 0.5f);
    }

    /// <summary>
    /// Snips the specified points of triangles out of the given pool of points
    /// </summary>
    /// <returns><c>true</c>, if snip was successfull, <c>false</c> otherwise.</returns>
    /// <param name="u">index of the previous vertex</param>
    /// <param name="v">index of the middle vertex</param>
    /// <param name="w">index of the next vertex</param>
    /// <param name="n">number of remaining vertices</param>
    /// <param name="V">V</param>
    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
        Vector2 A = m_points[V[u]];
        Vector2 B = m_points[V[v]];
        Vector2 C = m_points[V[w]];

        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
        {
            return false;
        }

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
            {
                continue;
            }

            Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Determines if a point P inside of a triangle defined by A, B amd C.
    /// </summary>
    /// <returns><c>true</c> if this instance is inside triangle the specified A B C P; otherwise, <c>false</c>.</returns>
    /// <param name="A">A</param>
    /// <param name="B">B</param>
    /// <param name="C">C</param>
    /// <param name="P">P</param>
    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
        float ax, ay, bx, by, cx, cy, apx, apy, bpx, bpy, cpx, cpy;
        float cCROSSap, bCROSScp, aCROSSbp;

        ax = C.x - B.x; ay = C.y - B.y;
        bx = A.x - C.x; by = A.y - C.y;
        cx = B.x - A.x; cy = B.y - A.y;
        apx = P.x - A.x; apy = P.y - A.y;
        bpx = P.x - B.x; bpy = P.y - B.y;
        cpx = P.x - C.x; cpy = P.y - C.y;

        aCROSSbp = ax * bpy - ay * bpx;
        cCROSSap = cx * apy - cy * apx;
        bCROSScp = bx * cpy - by * cpx;

        return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }
}
