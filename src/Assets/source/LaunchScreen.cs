/*
 * Counts the launch, turns off costly visual settings on a first launch with little memory, then
 * waits out the splash screen before asking the scene loader for the main menu.
 */
using System.Collections;
using UnityEngine;

public class LaunchScreen : MonoBehaviour
{
    /// <summary>
    /// Static, so loading this scene again in the same run does not count a second launch.
    /// </summary>
    private static bool launchCounterIncreased = false;

    private IEnumerator Start()
    {
        if (!launchCounterIncreased)
        {
            GlobalPrefs.IncreaseLaunchCounter();
            launchCounterIncreased = true;
        }

		if (GlobalPrefs.IsFirstLaunch)
		{
            Debug.Log("SystemInfo.systemMemorySize: " + SystemInfo.systemMemorySize);
			if (SystemInfo.systemMemorySize < 800)
			{
				GlobalPrefs.TroopsAnimationOn = false;
				GlobalPrefs.CloudsAndWavesOn = false;
				GlobalPrefs.Force60FPS = false;
			}
		}

        yield return new WaitWhile(() => Application.isShowingSplashScreen);

        yield return new WaitForEndOfFrame();

        SceneLoader.Instance.LoadMainMenu(WindowToLoad.MainMenu);
    }
}
