// Stand-in for PlayFabPushNotifications (the device push-registration component PlayFabIntegration adds): the device registers at once.
using UnityEngine;

public class PlayFabPushNotifications : MonoBehaviour
{
    public bool IsRegisteredForPushNotifications { get; private set; }

    public static bool IsPushNotificationsSystemEnabledOnCurrentPlatform()
    {
        return true;
    }

    public bool RegisterForPush()
    {
        if (!IsRegisteredForPushNotifications)
        {
            IsRegisteredForPushNotifications = true;
            Debug.Log("Push notifications: device registered");
        }
        return true;
    }

    public void UnregisterForPush()
    {
        if (IsRegisteredForPushNotifications)
        {
            IsRegisteredForPushNotifications = false;
            Debug.Log("Push notifications: device unregistered");
        }
    }
}
