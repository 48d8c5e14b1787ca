/*
 * Warps a UI graphic's mesh to fake a perspective tilt. Rotation is stored folded into -90..90
 * degrees per axis. On each mesh rebuild the vertices are read and a single quad is split into
 * eight triangles, giving the warp interior points. Each vertex is then shifted in proportion to
 * its position and the rotation. Both the Mesh overload and the VertexHelper overload route
 * through ModifyVertices.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PerspectiveImageEffect : BaseMeshEffect {
    private RectTransform rectTransform;
    private const float maxAngle = 90;
    private Vector2 rotation = Vector2.zero;
    public Vector2 Rotation {
        get { return rotation; }
        set {
            rotation = value;
            // Both axes are folded on every set, so the getter never returns angles outside
            // -90..90.
            rotation.x= getValidAngle(rotation.x);
            rotation.y = getValidAngle(rotation.y);
        }
    }

    /// <summary>
    /// Folds an angle into -90..90 while keeping its sign. For example, 350 is at least 270 and
    /// becomes -10; 200 becomes 20; and -100 gives abs 100, then -80, then 80 after the sign is
    /// restored.
    /// </summary>
    float getValidAngle(float angle) {
        float validAngle = Mathf.Abs(angle);
        validAngle %= 360;

        if (validAngle > maxAngle && validAngle < 270) {
            validAngle -= 180;
        } else if (validAngle >= 270) {
            validAngle -= 360;
        }

        validAngle *= Mathf.Sign(angle);

        return validAngle;
    }

    void Start() {
        base.Start();
        rectTransform = GetComponent<RectTransform>();
    }

    public override void ModifyMesh(Mesh mesh) {
        if (!(IsActive())) 
            return; 
        
        List<UIVertex> verts = new List<UIVertex>(); 
        // The incoming mesh is read into a triangle list and rebuilt by a new VertexHelper,
        // because the list can grow during tessellation.
        using (VertexHelper helper = new VertexHelper(mesh)) 
        { 
            helper.GetUIVertexStream(verts); 
        } 

        ModifyVertices(verts); 
        
        using (VertexHelper helper = new VertexHelper()) 
        { 
            helper.AddUIVertexTriangleStream(verts); 
            helper.FillMesh(mesh); 
        }
    }

    public override void ModifyMesh(VertexHelper vertexHelper) {
        if (!IsActive())
            return;

        List<UIVertex> verts = new List<UIVertex>();
        vertexHelper.GetUIVertexStream(verts);

        ModifyVertices(verts);

        // Cleared before refilling so the original triangles are replaced, not duplicated.
        vertexHelper.Clear();
        vertexHelper.AddUIVertexTriangleStream(verts);
    }

    void ModifyVertices(List<UIVertex> verts) {
        if (verts.Count == 0)
            return;

        UIVertex centerBottomLeft, centerTopRight;
        // Corners are taken before tessellation; the midpoints added next lie between them and do
        // not change the extents.
        getBottomLeftAndTopRightVerts(verts, out centerBottomLeft, out centerTopRight);

        // Only a six-vertex stream, the two triangles of a simple quad, is split; other meshes are
        // warped as they are.
        tesselate(verts);

        // These are half extents, so with a centred pivot p.x / width and p.y / height run from -1
        // to 1.
        float width = (centerTopRight.position.x - centerBottomLeft.position.x)/2.0f;
        float height = (centerTopRight.position.y - centerBottomLeft.position.y)/2.0f;

        float perspectiveX =0.1f;
        float perspectiveY =0.1f;

        for (int i = 0; i < verts.Count; i++) {
            UIVertex v = verts[i];
            Vector3 p= verts[i].position;

            // Example: with half-width 50, half-height 30, rotation.x 45 and rotation.y 0, the
            // top-right vertex (50, 30) moves to x = 50 + 50 × 0.5 × 0.1 × 1 = 52.5, and the
            // bottom-right vertex (50, -30) moves to 47.5, widening the top edge. The next line
            // uses the already shifted x.
            p.x +=  p.x * rotation.x/maxAngle*perspectiveX* p.y/ height;
            p.y +=  p.y * rotation.y/maxAngle *perspectiveY* p.x / width;

            v.position=p;

            verts[i] = v;
        }
    }

    /// <summary>
    /// Keeps each vertex whose x and y are both at or below (or at or above) the current pick; for
    /// a quad this ends on its minimum and maximum corners.
    /// </summary>
    void getBottomLeftAndTopRightVerts(List<UIVertex> verts, out UIVertex bottomLeft, out UIVertex topRight) {
        bottomLeft = verts[0];
        topRight = verts[0];

        for (int i = 1; i < verts.Count; i++) {
            UIVertex vert = verts[i];

            if (vert.position.x <= bottomLeft.position.x && verts[i].position.y <= bottomLeft.position.y)
                bottomLeft = verts[i];

            if (vert.position.x >= topRight.position.x && verts[i].position.y >= topRight.position.y)
                topRight = verts[i];
        }
    }

    void tesselate(List<UIVertex> verts) {
        if (verts.Count == 6) {
            List<UIVertex> newVerts = new List<UIVertex>();
            // Each triangle (a, b, c) becomes four: a-ab-ac, ab-b-bc, ab-bc-ac and ac-bc-c, where
            // ab, ac and bc are edge midpoints. Six vertices become 24.
            for (int i = 0; i < verts.Count; i += 3) {
                UIVertex v1 = lerpVertex(verts[i], verts[i + 1], 0.5f);
                UIVertex v2 = lerpVertex(verts[i], verts[i + 2], 0.5f);
                UIVertex v3 = lerpVertex(verts[i + 1], verts[i + 2], 0.5f);
                newVerts.Add(verts[i]);
                newVerts.Add(v1);
                newVerts.Add(v2);
                newVerts.Add(v1);
                newVerts.Add(verts[i + 1]);
                newVerts.Add(v3);
                newVerts.Add(v1);
                newVerts.Add(v3);
                newVerts.Add(v2);
                newVerts.Add(v2);
                newVerts.Add(v3);
                newVerts.Add(verts[i + 2]);
            }
            verts.Clear();
            verts.AddRange(newVerts);
        }
    }

    /// <summary>
    /// Interpolates position, normal, colour, tangent and the first two UV sets so that midpoints
    /// match the texture and tint along their edge.
    /// </summary>
    UIVertex lerpVertex(UIVertex from, UIVertex to, float t) {
        return new UIVertex() {
            position = Vector3.Lerp(from.position, to.position, t),
            normal = Vector3.Lerp(from.normal, to.normal, t),
            color = Color32.Lerp(from.color, to.color, t),
            tangent = Vector4.Lerp(from.tangent, to.tangent, t),
            uv0 = Vector2.Lerp(from.uv0, to.uv0, t),
            uv1 = Vector2.Lerp(from.uv1, to.uv1, t)
        };
    }
}
