/*
 * Counts blog posts newer than a stored date and reports changes through OnUnreadNewsValueChanged.
 * CheckForNews starts a request to the WordPress posts endpoint, and WaitForRequest parses the
 * reply into UnreadNewsAmount and keeps the first post's date. MarkAllNewsAsRead zeroes the count
 * and writes that date to GlobalPrefs.LastNewsDate, so later queries leave those posts out.
 */
using UnityEngine;
using System.Collections;
using PlayFab.Json;

public class WordPressNewsChecker : MonoBehaviour 
{
    public delegate void OnUnreadNewsValueChangedHandler(WordPressNewsChecker sender, int unreadNewsAmount);
    public event OnUnreadNewsValueChangedHandler OnUnreadNewsValueChanged;

    /// <summary>
    /// Holds the first post's date from the latest successful reply. It is set only when that
    /// reply's count differed from UnreadNewsAmount and was above zero; otherwise it is empty.
    /// </summary>
    string downloadedLastNewsDate = string.Empty;

    public int UnreadNewsAmount { get; protected set; }

	void Start () 
	{
        UnreadNewsAmount = 0;
	}

    public bool CheckForNews()
    {
        bool loadingStarted = false;
        string uri = "http://news.example/blog/wp-json/wp/v2/posts";

        // With a stored date, only posts after it are requested; without one, the query has no
        // date filter.
        if (!string.IsNullOrEmpty(GlobalPrefs.LastNewsDate))
        {
            uri += "?after=" + GlobalPrefs.LastNewsDate;
        }
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW www = new WWW(uri);
            StartCoroutine(WaitForRequest(www));
            loadingStarted = true;
        }
        // False means no request was started because the device was offline.
        return loadingStarted;
    }

    public void MarkAllNewsAsRead()
    {
        if(UnreadNewsAmount > 0)
        {
            UnreadNewsAmount = 0;
            GlobalPrefs.LastNewsDate = downloadedLastNewsDate;
            if (OnUnreadNewsValueChanged != null)
            {
                OnUnreadNewsValueChanged(this, UnreadNewsAmount);
            }
        }
    }

    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        bool success = string.IsNullOrEmpty(www.error);
        string result = www.text;
        if (success)
        {
            JsonArray jsonArray = PlayFabSimpleJson.DeserializeObject<JsonArray>(result);
            int unreadNewsAmount = 0;
            downloadedLastNewsDate = string.Empty;
            if (!ReferenceEquals(jsonArray, null))
            {
                unreadNewsAmount = jsonArray.Count;
                if (unreadNewsAmount != UnreadNewsAmount && unreadNewsAmount > 0)
                {
                    JsonObject jsonObject = jsonArray[0] as JsonObject;
                    if (!ReferenceEquals(jsonObject, null))
                    {
                        object value;
                        jsonObject.TryGetValue("date", out value);
                        if (!string.IsNullOrEmpty(value as string))
                        {
                            downloadedLastNewsDate = value as string;
                        }
                    }
                }
            }
            Debug.Log(downloadedLastNewsDate);
            // On the first check there is no stored date yet, so the newest date is saved and the
            // count is forced to zero. Posts that already exist then are not counted as unread.
            if (string.IsNullOrEmpty(GlobalPrefs.LastNewsDate) && !string.IsNullOrEmpty(downloadedLastNewsDate))
            {
                GlobalPrefs.LastNewsDate = downloadedLastNewsDate;
                unreadNewsAmount = 0;
            }

            // Example: a date is stored, the reply holds 3 posts and UnreadNewsAmount is 0. The
            // first post's date is kept, the count becomes 3 and one event fires. Nothing is
            // applied when no date was read.
            if (unreadNewsAmount != UnreadNewsAmount && !string.IsNullOrEmpty(downloadedLastNewsDate))
            {
                UnreadNewsAmount = unreadNewsAmount;
                if(OnUnreadNewsValueChanged != null)
                {
                    OnUnreadNewsValueChanged(this, UnreadNewsAmount);
                }
            }   
        }
        else 
        {
            Debug.LogError("Błąd pobrania danych z wordpress: " + www.error);
        }
        www.Dispose();
    }
}
