/*
 * Wraps the Facebook Unity SDK in one persistent component. Awake initializes the SDK when the
 * platform supports it, and a session that is already logged in triggers profile requests at once.
 * LogIn asks for read permissions and reports back through OnUserLoggedToFacebook. After a
 * successful login, two separate Graph API calls fetch the first name and the email; each stores
 * its value in a property and raises its own event, in no fixed order. Share opens a feed dialog
 * and only logs its outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FacebookHelper : MonoBehaviour
{
	public delegate void OnUserLoggedToFacebookHandler(object sender, bool success, string accesToken, string errorMessage);
	public event OnUserLoggedToFacebookHandler OnUserLoggedToFacebook;
	public delegate void OnUserFirstNameRecivedHandler(object sender, string firstName);
	public event OnUserFirstNameRecivedHandler OnUserFirstNameRecived;
	public delegate void OnUserEmailRecivedHandler(object sender, string email);
	public event OnUserEmailRecivedHandler OnUserEmailRecived;

	private static FacebookHelper facebookHelperInstance = null;

	/// <summary>
	/// Lazily creates the singleton. AddComponent on the new active GameObject runs Awake at once,
	/// while the static field is still null, so Awake adopts the component, initializes the SDK and
	/// marks it DontDestroyOnLoad before the getter returns it.
	/// </summary>
	public static FacebookHelper FacebookHelperInstance
	{
		get
		{
			if(facebookHelperInstance == null)
			{
				GameObject singletonContainer = new GameObject();
				singletonContainer.name = "FacebookHelper";
				facebookHelperInstance = singletonContainer.AddComponent<FacebookHelper>();
			}

			return facebookHelperInstance;
		}
	}

	public string AccesToken
	{
		get
		{
			string currentAccesToken = null;
			
			if(Facebook.Unity.AccessToken.CurrentAccessToken != null)
			{
				currentAccesToken = Facebook.Unity.AccessToken.CurrentAccessToken.TokenString;
			}

			return currentAccesToken;
		}
	}

	public string FirstName { get; private set; }

	public string Email { get; private set; }
	
	public bool IsFacebookFeatureAvailable
	{
		get
		{
			// When this is false, LogIn and Share return false without calling the SDK, and Awake
			// skips FB.Init.
			bool isAvailable = (Facebook.Unity.Constants.CurrentPlatform != Facebook.Unity.FacebookUnityPlatform.None);
			return isAvailable;
		}
	}

	public bool IsLoggedIn
	{
		get
		{
			return Facebook.Unity.FB.IsLoggedIn;
		}
	}

	private void Awake()
	{
		// Any later FacebookHelper destroys its own GameObject, so the first instance keeps
		// receiving SDK callbacks.
		if(facebookHelperInstance == null || facebookHelperInstance == this)
		{
			facebookHelperInstance = this;

			FirstName = null;
			Email = null;

			if(IsFacebookFeatureAvailable)
			{
				Facebook.Unity.FB.Init(facebookInit, OnHide);
			}

			DontDestroyOnLoad(gameObject);
		}
		else if(facebookHelperInstance != this)
		{
			Destroy(gameObject);
		}
	}

	private void facebookInit()
	{
		if(Facebook.Unity.FB.IsLoggedIn)
		{
			Debug.Log("User is logged to facebook already");

			// The two fields are requested separately, so the first name still arrives when the
			// optional email permission was not granted.
			Facebook.Unity.FB.API("/me?fields=first_name", Facebook.Unity.HttpMethod.GET, OnUsernameRecived);
			Facebook.Unity.FB.API("/me?fields=email", Facebook.Unity.HttpMethod.GET, OnEmailRecived);
		}
	}

	private void OnHide(bool isGameShown)
	{
	}

	public bool LogIn()
	{
		// True means only that the login dialog was requested, and the outcome arrives later in
		// authCallBack. False is returned when the feature is unavailable or a user is already
		// logged in; no event is raised then.
		bool isLoginRequested = false;

		if(IsFacebookFeatureAvailable && !Facebook.Unity.FB.IsLoggedIn)
		{
			List<string> requestedPremissions = new List<string>();

			requestedPremissions.Add("public_profile"); // Take first name only. This premission is granted by default.
			requestedPremissions.Add("email"); // Take e-mail also. E-mail is optional. So, this should never be set to be required premission.

			Facebook.Unity.FB.LogInWithReadPermissions(requestedPremissions, authCallBack);

			isLoginRequested = true;
		}

		return isLoginRequested;
	}

	public void LogOut()
	{
		if(IsLoggedIn)
		{
			Facebook.Unity.FB.LogOut();
		}
	}

	public bool Share(string linkName, string linkCaption, string linkDescription, string linkURL, string pictureURL)
	{
		bool isShareRequested = false;

		if(IsFacebookFeatureAvailable)
		{
			// new Uri throws for a null or malformed linkURL or pictureURL before any request is
			// made. True means the dialog was requested, not that sharing succeeded.
			Facebook.Unity.FB.FeedShare(string.Empty, new Uri(linkURL), linkName, linkCaption, linkDescription, new Uri(pictureURL), string.Empty, shareCallBack);
			isShareRequested = true;
		}

		return isShareRequested;
	}

	private void authCallBack(Facebook.Unity.IResult result)
	{
		bool success = false;
		string errorMessage = null;

		// An empty error with no logged-in user is treated as a cancelled dialog, so subscribers
		// get success false with a fixed message instead of a null error.
		if(string.IsNullOrEmpty(result.Error))
		{
			success = Facebook.Unity.FB.IsLoggedIn;

			if(success)
			{
				Debug.Log("User is logged to facebook");

				Facebook.Unity.FB.API("/me?fields=first_name", Facebook.Unity.HttpMethod.GET, OnUsernameRecived);
				Facebook.Unity.FB.API("/me?fields=email", Facebook.Unity.HttpMethod.GET, OnEmailRecived);
			}
			else
			{
				Debug.Log("User is NOT logged to facebook after logging try. Probably user canceled operation.");
				errorMessage = "Operation failure: User has canceled log-in request.";
			}
		}
		else
		{
			errorMessage = result.Error;

			Debug.Log("Error during logging to facebook: " + errorMessage);
		}

		// Raised for every outcome, including failures. On success it fires before the name and
		// email responses arrive, so FirstName and Email may still be null at this point.
		if(OnUserLoggedToFacebook != null)
		{
			OnUserLoggedToFacebook(this, success, AccesToken, errorMessage);
		}
	}

	private void shareCallBack(Facebook.Unity.IShareResult result)
	{
		string errorMessage = null;
		
		if(string.IsNullOrEmpty(result.Error))
		{
			Debug.Log("Share success.");
		}
		else
		{
			errorMessage = result.Error;
			
			Debug.Log("Error during shareing content to facebook: " + errorMessage);
		}
	}

	private void OnUsernameRecived(Facebook.Unity.IResult result)
	{
		if (string.IsNullOrEmpty(result.Error))
		{
			FirstName = (string)result.ResultDictionary["first_name"];

			Debug.Log("Facebook Username recived: " + FirstName);
			
			if(OnUserFirstNameRecived != null)
			{
				OnUserFirstNameRecived(this, FirstName);
			}
		}
		else
		{
			Debug.Log("Request username Error: " + result.Error);
		}
	}

	private void OnEmailRecived(Facebook.Unity.IResult result)
	{
		if (string.IsNullOrEmpty(result.Error))
		{
			object emailResult;
			
			// Email may be missing because the permission is optional, so TryGetValue is used and
			// no event is raised when it is absent; the first-name handler indexes the dictionary
			// directly.
			if(result.ResultDictionary.TryGetValue("email", out emailResult))
			{
				Email = (string)emailResult;
				
				Debug.Log("Facebook User email: " + Email);
				
				if(OnUserEmailRecived != null)
				{
					OnUserEmailRecived(this, Email);
				}
			}
			else
			{
				Debug.Log("User has no email, or not grant email premission to this app.");
			}
		}
		else
		{
			Debug.Log("Request username Error: " + result.Error);
		}
	}
}
