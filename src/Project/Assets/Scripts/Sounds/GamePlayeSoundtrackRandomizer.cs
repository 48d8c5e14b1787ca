/*
 * Picks a random clip from the serialized list on Awake and starts playback. Without an
 * AudioSource it logs an error and removes itself. With a null or empty list it plays whatever
 * clip the AudioSource already had.
 */
using System.Collections.Generic;
using UnityEngine;

public class GamePlayeSoundtrackRandomizer : MonoBehaviour 
{
	[SerializeField]
	List<AudioClip> clips = null;

	AudioSource audioSource;

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();

		if (object.ReferenceEquals(audioSource, null))
		{
			Debug.LogError("Nie znaleziono komponentu AudioSource");
			Destroy(this);
			return;
		}

		if ((clips != null) && (clips.Count > 0))
		{
			// The upper bound is exclusive, so every index from 0 to Count-1 can be chosen.
			audioSource.clip = clips[Random.Range(0, clips.Count)];	
		}

		audioSource.Play();
	}
}
