/*
 * Opens a link only when the device reports network reachability: Android platforms use an in-app
 * web view popup and other platforms use the system handler. When offline, it shows a localized
 * failure message instead.
 */
using UnityEngine;

public class WebViewManager : MonoBehaviour
{
	public static void OpenURL(string url)
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (PlatformVerifier.IsCurrentPlatformAnyAndroidPlatform())
            {
                WebViewPopUpWindow.Instance.Show(url);
            }
            else
            {
                Application.OpenURL(url);
            }
        }
        else
        {
            string title = Localization.Get("OperationFailedKey");
            string description = Localization.Get("CouldNotConnectKey");
            PopUpWindowWithMessage.Instance.Show(description, title);
        }
	}
}
