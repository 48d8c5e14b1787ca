/*
 * Fills the area of a PolygonCollider2D on this object or a parent with particle objects. Start
 * scales the counts for mobile and samples a regular grid over maxBounds. It keeps the points that
 * fall inside the collider and, with prewarm set, spawns maxParticels prefab copies at random kept
 * points. The kept points stay in legalCordsList, so GetRandomLegalParticlePosition can hand out
 * new positions jittered around them.
 */
using UnityEngine;
using System.Collections.Generic;

public class PolygonParticleEmiter : MonoBehaviour {
    [SerializeField] private Rect maxBounds;
    [SerializeField] private GameObject particlePrefab;
    [SerializeField] float gridSpaceBetweenElements = 0.07f;
    [SerializeField,Range(0,1f)] float howManyPercentStayOnMobile =  0.8f;
    [SerializeField] float particelsPerSecond = 50;
    [SerializeField] int maxParticels = 500;
    [SerializeField] bool prewarm = true;

    List<Vector2> legalCordsList = new List<Vector2>();

    private void Start() {
        if (particlePrefab == null) {
            Debug.LogError("Prefab particla musi być ustawiony.");
            DestroyObject(gameObject);
            return;
        }

        if (PlatformVerifier.IsCurrentPlatformAnyAndroidPlatform())
        {
            particelsPerSecond *= howManyPercentStayOnMobile;
            // With the defaults, Mathf.RoundToInt(500 × 0.8) gives 400 particles, and 50 per
            // second becomes 40.
            maxParticels = Mathf.RoundToInt(maxParticels * howManyPercentStayOnMobile);
        }

        generateLegalCordsList();

        // With no collider, or no grid point inside it, no particles are spawned.
        if (prewarm && legalCordsList.Count > 0)
        {
            for (int i = 0; i < maxParticels; i++)
            {
                GameObject newParticleElement = Instantiate(particlePrefab, transform);

                Vector2 positon = legalCordsList[UnityEngine.Random.Range(0, legalCordsList.Count)];
                newParticleElement.transform.localPosition = positon;

                AnimatedBoardDecoration animator = newParticleElement.GetComponent<AnimatedBoardDecoration>();
                // Each particle is linked back to this emitter so it can ask for new positions.
                animator.ParentEmiter = this;

                // Only even indices, about half the particles, jump to a random moment of their
                // animation; the rest start from the beginning.
                if (i % 2 == 0)
                {
                    animator.InstantlyPlayFromRandomMoment();
                }
            }
        }
    }

    private void Update() {

    }

    /// <summary>
    /// Points are stored in this object's local space but tested in world space, because
    /// OverlapPoint takes world coordinates. Example: a 1 × 1 bounds with the default 0.07 step
    /// gives 15 × 15 = 225 candidates before the collider test.
    /// </summary>
    private void generateLegalCordsList() {

        PolygonCollider2D polygonCollider = GetComponentInParent<PolygonCollider2D>();

        if (polygonCollider != null) {

            // When no collider is found, the list keeps whatever it held before.
            legalCordsList.Clear();


            for (float x = maxBounds.min.x; x < maxBounds.max.x; x += gridSpaceBetweenElements) {
                for (float y = maxBounds.min.y; y < maxBounds.max.y; y += gridSpaceBetweenElements) {
                    Vector2 localPoint = new Vector2(x, y);

                    // Konwersja punktu lokalnie na globalny
                    Vector2 worldPoint = transform.TransformPoint(localPoint);

                    // Sprawdzenie, czy punkt globalny mieści się w PolygonCollider2D
                    if (polygonCollider.OverlapPoint(worldPoint)) {
                        // Dodanie punktu lokalnego do listy legalnych pozycji
                        legalCordsList.Add(localPoint);
                    }
                }
            }
        }
    }

    public Vector2 GetRandomLegalParticlePosition() {
        Vector2 legalCords = Vector2.zero;
        if(legalCordsList.Count>0) {
            // Losowanie punktu z listy legalCordsList
            legalCords = legalCordsList[Random.Range(0, legalCordsList.Count)];

            // The jitter is up to half a grid step each way (±0.035 with the default step),
            // spreading points across the cell around the sample. An empty list returns
            // Vector2.zero.
            legalCords.x += Random.Range(-0.5f,0.5f)*gridSpaceBetweenElements;
            legalCords.y += Random.Range(-0.5f,0.5f)*gridSpaceBetweenElements;
        }
        return legalCords;
    }
}
