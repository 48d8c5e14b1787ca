/*
 * Calls a service callback at a shared interval: normally from a main-thread coroutine, and from a
 * dedicated thread while background servicing is on. The coroutine skips its call while that
 * thread is alive, so only one of the two drives the callback at a time. CreatePhotonServicer
 * makes and starts a servicer. DestroyPhotonServicer stops it by clearing the running flag that
 * both loops check.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class PhotonServicer : MonoBehaviour {
    public delegate void ServiceMethod(bool backgroundCall = false);

    /// <summary>
    /// Static, so every servicer shares this interval, and both loops read it again on each pass.
    /// </summary>
    static float serviceTimeInterval = 0.1f;
    const float minServiceTimeInterval = 0.05f;

    ServiceMethod serviceTargetMethod;
    Thread serviceThread;
    bool serviceRunning;

    //Static Method

    public static PhotonServicer CreatePhotonServicer(ServiceMethod serviceTargetMethod)
    {
        GameObject obj = new GameObject();
        obj.name = "PhotonServicerObject";
        PhotonServicer result = obj.AddComponent<PhotonServicer>();
        result.serviceTargetMethod = serviceTargetMethod;
        result.startService();
        return result;
    }

    public static void DestroyPhotonServicer(PhotonServicer photonServicer)
    {
        if (photonServicer != null)
        {
            // Clearing the flag ends the coroutine and the background thread loop at their next
            // check.
            photonServicer.serviceRunning = false;
            photonServicer.serviceTargetMethod = null;
            Destroy(photonServicer.gameObject);
            photonServicer = null;
        }
    }

    public static float ServiceTimeInterval
    {
        get
        {
            return PhotonServicer.serviceTimeInterval;
        }
        set
        {
            PhotonServicer.serviceTimeInterval = value;
            // Clamped to the minimum: setting 0.01 stores 0.05.
            if (PhotonServicer.serviceTimeInterval < PhotonServicer.minServiceTimeInterval)
            {
                PhotonServicer.serviceTimeInterval = PhotonServicer.minServiceTimeInterval;
            }
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void SetBackgroundService(bool backgroundService)
    {
        // Ignored before start and after destroy. Turning background service on twice starts only
        // one thread.
        if (serviceRunning)
        {
            if (backgroundService && serviceThread == null)
            {
                this.serviceThread = new Thread(mainServiceBackgroundThread);
                this.serviceThread.Start();
            }
            else if (!backgroundService && serviceThread != null)
            {
                this.serviceThread.Abort();
                this.serviceThread = null;
            }
        }
    }

    private void startService()
    {
        if (!serviceRunning)
        {
            serviceRunning = true;
            StartCoroutine(service());
        }
    }

    private IEnumerator service()
    {
        while (serviceRunning)
        {
            yield return new WaitForSeconds(serviceTimeInterval);

            if(serviceThread == null || !serviceThread.IsAlive)
            {
                if(serviceTargetMethod != null)
                {
                    serviceTargetMethod(false);
                }
            }
        }
    }

    private void mainServiceBackgroundThread()
    {
        while (serviceRunning)
        {
            // The interval in milliseconds, 100 at the default 0.1 seconds.
            int sleepTime = (int)(serviceTimeInterval * 1000);
            Thread.Sleep(sleepTime);

            // Copied to a local, so DestroyPhotonServicer nulling the field between the check and
            // the call cannot cause a null invocation.
            ServiceMethod target = serviceTargetMethod;
            if (target != null)
            {
                target(true);
            }
        }
    }

    private void OnDestroy()
    {
        // Aborts a still-running background thread, so it does not outlive the component.
        if (this.serviceThread != null && this.serviceThread.IsAlive)
        {
            this.serviceThread.Abort();
            this.serviceThread = null;
        }
        this.serviceRunning = false;
    }
}
