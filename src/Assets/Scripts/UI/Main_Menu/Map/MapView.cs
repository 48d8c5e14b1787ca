/*
 * When the clouds-and-waves preference is on, loads the dust container prefab from Resources and
 * parents it at a fixed local offset; otherwise destroys the waves particle system's object.
 */
using UnityEngine;

public class MapView : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem wavesParticleSystem;

	private const string dustContainerPrefabPath = "Maps/Dust Container";
	private Vector3 dustContainerPosition = new Vector3(-1.5f, 0, 0);

	private void Awake()
	{
		if(GlobalPrefs.CloudsAndWavesOn)
		{
			GameObject dustsGameObject = Instantiate(Resources.Load<GameObject>(dustContainerPrefabPath));
			dustsGameObject.transform.parent = transform;
			dustsGameObject.transform.localPosition = dustContainerPosition;
		}
		else if(wavesParticleSystem != null)
		{
			DestroyObject(wavesParticleSystem.gameObject);
		}
	}
}
