/*
 * Sets the music volume of the AudioSource from GlobalPrefs and follows later volume changes. It
 * also applies the 60 FPS preference to vSync and the target frame rate, once at Awake and again
 * on each change.
 */
using UnityEngine;

public class MusicOnOff : MonoBehaviour 
{
	private AudioSource audioSource;

	private void Awake()
	{
		audioSource = GetComponent<AudioSource>();

		if (audioSource != null)
		{
			audioSource.mute = false;
			audioSource.volume = GlobalPrefs.MusicVolume;
		}

		GlobalPrefs.OnMusicOnPrefsChanged += OnMusicOnPrefsChanged;
        GlobalPrefs.OnForce60FPSPrefsChanged += OnForce60FPSChanged;

        OnForce60FPSChanged(GlobalPrefs.Force60FPS);
	}

	private void OnMusicOnPrefsChanged(float volume)
	{
		if (audioSource != null)
		{
			audioSource.volume = volume;
		}
	}

    private void OnForce60FPSChanged(bool force60FPS)
    {
        // Example: on a 60 Hz display, a vSyncCount of 1 waits one refresh per frame, giving 60
        // fps. A count of 2 waits two, giving 30, matching the targetFrameRate set below.
        QualitySettings.vSyncCount = force60FPS ? 1 : 2;
        Application.targetFrameRate = force60FPS ? 60 : 30;
        Debug.Log("QualitySettings.vSyncCount = " + QualitySettings.vSyncCount);
        Debug.Log("Application.targetFrameRate = " + Application.targetFrameRate);
    }

	private void OnDestroy()
	{
		// Both subscriptions to the static preference events are removed so the destroyed
		// component is not called again.
		GlobalPrefs.OnMusicOnPrefsChanged -= OnMusicOnPrefsChanged;
		GlobalPrefs.OnForce60FPSPrefsChanged -= OnForce60FPSChanged;
	}
}
