/*
 * Builds and fades sprites. FadeSpriteToColor is a static coroutine that any MonoBehaviour can run
 * to tween a SpriteRenderer's color over 0.5 seconds. generateGlowTexture turns the parent
 * PolygonCollider2D into a 512 by 512 sprite in which pixels inside the collider get alpha from
 * their distance to its edge. That distance comes from minDistanceToPolygonColliderEdge, which
 * keeps the smallest result of minDistanceToPolygonEdge over all paths, and each side is measured
 * by clamping the point onto it with ClosestPointToLine.
 */
using UnityEngine;
using System.Collections;


public class Glow : MonoBehaviour {

    private SpriteRenderer renderer;


    private void Start()
    {
        renderer = GetComponent<SpriteRenderer>();
    }   

    public static IEnumerator FadeSpriteToColor(SpriteRenderer spriteRenderer, bool visible, Color color, MonoBehaviour requester, float delay = 0f)
    {       
        // A disabled renderer is switched on fully transparent, so the tween starts from clear
        // instead of from the color it had while hidden.
        if (spriteRenderer.enabled == false)
        {
            spriteRenderer.enabled = true;
            spriteRenderer.color = Color.clear;
        }

        Color targetColor = color;
        if (visible)
        {           
            if(spriteRenderer.color.a == 0)
            {
                targetColor.a = 0;
                spriteRenderer.color = targetColor;
            }
        }
        else
        {           
            // Hiding keeps the current RGB and tweens only the alpha down to zero.
            targetColor = spriteRenderer.color;
            targetColor.a = 0;
        }       

        // The tween runs on requester, and yielding on that coroutine makes any caller that yields
        // on this one wait until the tween ends.
        yield return requester.StartCoroutine(iTweenUI.ChangeSpriteColorToColor(spriteRenderer, targetColor, 0.5f, requester, delay));
    }
	
    private void generateGlowTexture() {

        PolygonCollider2D polygonCollider = GetComponentInParent<PolygonCollider2D>();


        //textureGenerationParameters
        int textureWidth = 512;
        int textureHeight = 512; 
        float pixelsPerUnit = 50f;

        float distanceFromColliderEdgeToFadeBegining = 1f;
        //first variable is both x and y value, it is for position in texture coordinate system
        Texture2D texture = new Texture2D(textureWidth, textureHeight);
        texture.filterMode = FilterMode.Point;
        texture.wrapMode = TextureWrapMode.Clamp;

        Color colorAdded = Color.clear;
        Color colorStarting = Color.white;
        colorStarting.a = 0.5f;

        //poinitis x and y in below calculations are points in texture coordinate system
        for (int x = 0; x < textureWidth; x++)
            for (int y = 0; y < textureHeight; y++)
            {

                // Maps pixel coordinates to local units around the texture center: x = 0 gives
                // -256/50 = -5.12 and x = 256 gives 0. The texture therefore spans 10.24 units,
                // which matches the sprite built below at 50 pixels per unit with a centered
                // pivot.
                Vector2 polygonColliderRelativePoint = new Vector2((x-textureWidth/2)/pixelsPerUnit, (y-textureHeight/2)/pixelsPerUnit);
                Vector2 globalPoint = transform.TransformPoint(polygonColliderRelativePoint);

                if (polygonCollider.OverlapPoint(globalPoint))
                {
                    Color pixelColor = colorStarting;

                    if(distanceFromColliderEdgeToFadeBegining > 0)
                    {
                        float colliderDistance = minDistanceToPolygonColliderEdge(polygonCollider, polygonColliderRelativePoint);
                        if(colliderDistance < distanceFromColliderEdgeToFadeBegining)
                        {                            
                            // Alpha grows toward the edge. With the 0.5 starting alpha and a
                            // 1-unit band, distance 0 gives 0.5 and distance 0.25 gives 0.375,
                            // while pixels 1 unit or more inside get 0.
                            pixelColor.a = (colorStarting.a*(distanceFromColliderEdgeToFadeBegining - colliderDistance)/distanceFromColliderEdgeToFadeBegining);
                        }
                        else 
                        {
                            pixelColor.a = 0;
                        }
                    }
                   
                    texture.SetPixel(x, y, pixelColor);
                }
                else {
                    texture.SetPixel(x, y, colorAdded);
                }
            }

        texture.Apply();


        Sprite textureSprite = Sprite.Create(texture, new Rect(Vector2.zero, new Vector2(textureWidth, textureHeight)), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        renderer.sprite = textureSprite;
    }


    private static float minDistanceToPolygonColliderEdge(PolygonCollider2D polygon, Vector2 testPoint)
    {
        // Needs at least one path; each path is measured and the smallest distance is kept.
        float minimalDistance = minDistanceToPolygonEdge(polygon.GetPath(0), testPoint);
        for (int i = 1; i < polygon.pathCount; i++)
        {
            float curDistance = minDistanceToPolygonEdge(polygon.GetPath(i), testPoint);
            if(curDistance < minimalDistance)
            {
                minimalDistance = curDistance;
            }
        }
        return minimalDistance;
    }

    private static float minDistanceToPolygonEdge(Vector2[] polygonPoints, Vector2 testPoint)
    {
        // Begins with the closing side from the last point back to the first, then takes each
        // consecutive pair, so every side of the closed polygon is measured. The array must hold
        // at least one point.
        float minimalDistance = Vector2.Distance(testPoint, ClosestPointToLine(polygonPoints[0], polygonPoints[polygonPoints.Length-1], testPoint));
        for (int i = 0; i < (polygonPoints.Length - 1); i++)
        {
            float curDistance = Vector2.Distance(testPoint, ClosestPointToLine(polygonPoints[i], polygonPoints[i+1], testPoint));
            if (curDistance < minimalDistance)
            {
                minimalDistance = curDistance;
            }
        }
        return minimalDistance;
    }


    public static Vector2 ClosestPointToLine(Vector2 _lineStartPoint, Vector2 _lineEndPoint, Vector2 _testPoint)
    {
        Vector2 testToStart = _testPoint - _lineStartPoint;
        Vector2 lineStartToEndNormalized = (_lineEndPoint - _lineStartPoint).normalized;
        float lineLength = Vector2.Distance(_lineStartPoint, _lineEndPoint);
        float dotProduct = Vector2.Dot(lineStartToEndNormalized, testToStart);
        Vector2 lineClosestPoint; 

        // Projects the test point onto the segment and clamps it to the ends. For start (0,0), end
        // (4,0) and test (1,3) the dot is 1, giving (1,0). Test (-2,1) gives the start, and test
        // (6,1) gives the end.
        if (dotProduct <= 0)
        {
            lineClosestPoint = _lineStartPoint;
        }
        else if (dotProduct >= lineLength)
        {
            lineClosestPoint = _lineEndPoint;
        }
        else
        {
            Vector2 startToClosestLine = lineStartToEndNormalized * dotProduct;
            lineClosestPoint = _lineStartPoint + startToClosestLine;
        }
        return lineClosestPoint;

    }

}
