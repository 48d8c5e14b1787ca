/*
 * Fades between the full-size and the miniature troop look as the main camera zooms, by setting
 * the alpha of two shared materials, which changes every renderer that uses them. Update reruns
 * the adjustment only when the orthographic size differs from the cached one.
 */
using UnityEngine;

public class TroopsMaterialsAdjuster : MonoBehaviour {

	[SerializeField]
	private Material troopsMaterial;

	[SerializeField]
	private Material troopsMiniatureMaterial;

	private float cameraSize;

	private void Awake()
	{
    }

    private void Update()
    {
        if (Camera.main.orthographicSize != cameraSize)
        {
            adjustMaterials();
        }
    }

	private void adjustMaterials()
	{
        cameraSize = Camera.main.orthographicSize;

		Color troopsColor = Color.white;
        Color troopsMiniatureColor = Color.white;
		
        troopsColor.a = 1.0f;
        troopsMiniatureColor.a = 0.15f;

		if (cameraSize >= 11.0f)
        {
            if (cameraSize >= 16.0f)
            {
                troopsColor.a = 0.15f;
                troopsMiniatureColor.a = 1.0f;
            }
            else
            {
                // Between sizes 11 and 16 the two alphas blend linearly; at size 13.5, k1 is 0.6
                // and k2 is 0.5, giving a troop alpha of 0.575 and a miniature alpha of 0.66.
                float k1 = (cameraSize - 10.5f) / 5.0f;
                float k2 = (cameraSize - 11.0f) / 5.0f;

                troopsColor.a = 0.15f + (0.85f * (1.0f - k2));
                troopsMiniatureColor.a = 0.15f + (0.85f * k1);
            }
        }

        troopsMaterial.color = troopsColor;
        troopsMiniatureMaterial.color = troopsMiniatureColor;
    }
}
