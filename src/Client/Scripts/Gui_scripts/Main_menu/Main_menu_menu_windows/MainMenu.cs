/*
 * Runs the main menu screen: each button is wired to a handler that opens another window through
 * the navigator, loads a game or opens an external page. Two badges are kept up to date. One is
 * the unread-news count reported by the news checker. The other is a sale badge computed from
 * cross-promotion info, applied when the menu is enabled and again whenever new info is
 * downloaded. Escape, or the exit button where shown, asks for confirmation before quitting.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MainMenuWindowTemplate {

	#region INSPECTOR_PROPERTIES
	[SerializeField]
	private MultiplayerLoginWindow multiplayerLoginWindow;

	[SerializeField]
	private MainMenuWindowTemplate newGameWindow;

	[SerializeField]
	private MainMenuWindowTemplate helpWindow;

	[SerializeField]
	private MainMenuWindowTemplate achievementsWindow;

	[SerializeField]
	private MainMenuWindowTemplate multiplayerSavedRoomsWindow;

	[SerializeField]
	private MainMenuWindowTemplate creditsWindow;

	[SerializeField]
	private MainMenuWindowTemplate promotionWindow;

	[SerializeField]
	private WordPressNewsChecker wordPressNewsChecker;
	[SerializeField]
	private CanvasGroup newsBagdeCanvasGroup;
	[SerializeField]
	private Text newsBadgeLabel;

	[SerializeField]
	private Image otherAppsSaleBadge;

	[SerializeField]
	private Button newGameButton;

	[SerializeField]
	private Button onlineGameButton;

	[SerializeField]
	private Button continueGameButton;

	[SerializeField]
	private Button newsGameButton;
	
	[SerializeField]
	private Button helpButton;

	[SerializeField]
	private Button achievementsButton;

	[SerializeField]
	private Button facebookButton;
	[SerializeField]
	private Button twitterButton;

	[SerializeField]
	private Button creditsButton;
	
	[SerializeField]
	private Button crossPromotionButton;

	[SerializeField]
	private Button exitButton;
	#endregion


	// Use this for initialization
	protected void Awake () {
		
		base.Awake();

		// Subscribed before the check starts, so a change reported during CheckForNews reaches the
		// handler.
		wordPressNewsChecker.OnUnreadNewsValueChanged += OnUnreadNewsValueChanged;
		wordPressNewsChecker.CheckForNews();

		if (newGameButton != null)
		{
			newGameButton.onClick.AddListener(() => OnNewGameButtonClicked());
		}

		if (onlineGameButton != null)
		{
			onlineGameButton.onClick.AddListener(() => OnOnlineGameButtonClicked());
		}
		
		if (continueGameButton != null)
		{
			continueGameButton.onClick.AddListener(() => OnContinueButtonClicked());
		}
		
		if (newsGameButton != null)
		{
			newsGameButton.onClick.AddListener(() => OnNewsButtonClicked());
		}
		
		if (helpButton != null)
		{
			helpButton.onClick.AddListener(() => OnHelpButtonClicked());
		}
		
		if (achievementsButton != null)
		{
			achievementsButton.onClick.AddListener(() => OnAchievementsButtonClicked());
		}
		
		if (facebookButton != null)
		{
			facebookButton.onClick.AddListener(() => OnFacebookButtonClicked());
		}
		
		if (twitterButton != null)
		{
			twitterButton.onClick.AddListener(() => OnTwitterButtonClicked());
		}
		
		if (creditsButton != null)
		{
			creditsButton.onClick.AddListener(() => OnCreditsButtonClicked());
		}

		if (crossPromotionButton != null)
		{
			crossPromotionButton.onClick.AddListener(() => OnCrossPromotionButtonClicked());
		}

		if (exitButton != null)
		{
			exitButton.onClick.AddListener(() => OnExitButtonClicked());

			// The exit button is shown only on standalone and Android platforms.
			bool exitButtonsIsActive = PlatformVerifier.IsStandalonePlatform() || PlatformVerifier.IsCurrentPlatformAnyAndroidPlatform();
			exitButton.gameObject.SetActive(exitButtonsIsActive);
		}
	}

	protected void OnEnable()
	{
		base.OnEnable();

		// Paired with the removal in OnDisable, so downloads are handled only while the menu is
		// enabled.
		CrosspromotionManager.Instance.OnCrosspromotionInfoDownloaded += OnCrossPromotionInfoDownloaded;

		// The chat panel is hidden whenever the main menu is enabled.
		mainMenuNavigator.SetChatVisible(false);

		// When there is no game to continue, the continue button is both disabled and hidden.
		bool anyGameToContinue = GameDataManager.IsAnyGameToContinue();

		continueGameButton.interactable = anyGameToContinue;
		continueGameButton.gameObject.SetActive(anyGameToContinue);

		updateNewsBadge();

		// Applies the info already held, so info downloaded while the menu was disabled still sets
		// the badge.
		OnCrossPromotionInfoDownloaded(CrosspromotionManager.Instance.GetCurrentPromotionInfo());
	}

	protected void OnDisable()
	{
		base.OnDisable();

		CrosspromotionManager.Instance.OnCrosspromotionInfoDownloaded -= OnCrossPromotionInfoDownloaded;
	}

	private void OnCrossPromotionInfoDownloaded(PromotionInfoList promotionInfo)
	{
		Debug.Log("Set image!");
		if (otherAppsSaleBadge != null && promotionInfo != null)
		{
			// The badge shows if any promotion is not Regular, and the label uses the highest such
			// type by enum order. Example: for Regular, A and B, with B greater than A, the badge
			// shows with B's key. With only Regular entries the badge is hidden and the key for
			// Regular is still set.
			bool isBadgeVisible = false;
			CrossPromoType crossPromoType = CrossPromoType.Regular;

			for (int i = 0; i < promotionInfo.PromotionsList.Count; ++i)
			{
				if (promotionInfo.PromotionsList[i].CrossPromoType != CrossPromoType.Regular)
				{
					isBadgeVisible = true;

					if (promotionInfo.PromotionsList[i].CrossPromoType > crossPromoType)
					{
						crossPromoType = promotionInfo.PromotionsList[i].CrossPromoType;
					}
				}
			}

			otherAppsSaleBadge.gameObject.SetActive(isBadgeVisible);
			Localize labelLocalizeComponent = otherAppsSaleBadge.GetComponentInChildren<Localize>();

			if (labelLocalizeComponent != null)
			{
				labelLocalizeComponent.SetKey(PromotionInfo.GetLocalizationKeyForCrossPromoType(crossPromoType));
			}
		}
	}

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{ 
		// Escape opens the same exit confirmation as the exit button. On Android the back key is
		// reported as Escape.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			showExitConfirmationPopUp();
		}
	}

	#region GUI_EVENTS
	void OnCrossPromotionButtonClicked()
	{
		mainMenuNavigator.SwitchFromMainMenuToWindow(promotionWindow);
	}

	void OnOnlineGameButtonClicked()
	{
		// The multiplayer flag is set before either window opens.
		NewGameData.Instance.MultiplayerGame = true;
		if (MultiplayerHelper.Instance.IsConnected)
		{
			mainMenuNavigator.SwitchFromMainMenuToWindow(multiplayerSavedRoomsWindow);
		}
		else
		{
			// Without a connection the login window opens first and is given the saved rooms
			// window as its target after login.
			multiplayerLoginWindow.TargetWindowAfterLogin = multiplayerSavedRoomsWindow;
			mainMenuNavigator.SwitchFromMainMenuToWindow(multiplayerLoginWindow);
		}
	}

	void OnNewGameButtonClicked()
	{
		// Clears the multiplayer flag, which an earlier online choice may have set.
		NewGameData.Instance.MultiplayerGame = false;

		mainMenuNavigator.SwitchFromMainMenuToWindow(newGameWindow);
	}

	void OnContinueButtonClicked()
	{
		SceneLoader.Instance.LoadAutosavedGame(false);
	}

	void OnHelpButtonClicked()
	{
		mainMenuNavigator.SwitchFromMainMenuToWindow(helpWindow);
	}

	void OnOptionsButtonClicked()
	{
		mainMenuNavigator.SwitchFromMainMenuToWindow(settingsWindow);
	}

	void OnNewsButtonClicked()
	{
		WebViewManager.OpenURL("http://examplestudio.example/digital/blog/");
		// Opens the news page in the web view, then marks every news item as read.
		wordPressNewsChecker.MarkAllNewsAsRead();
	}

	void OnAchievementsButtonClicked()
	{
		mainMenuNavigator.SwitchFromMainMenuToWindow(achievementsWindow);
	}

	void OnFacebookButtonClicked()
	{
		Application.OpenURL("https://www.facebook.com/examplestudio");
	}

	void OnTwitterButtonClicked()
	{
		Application.OpenURL("https://twitter.com/examplestudio");
	}

	void OnCreditsButtonClicked()
	{
		mainMenuNavigator.SwitchFromMainMenuToWindow(creditsWindow);
	}

	private void OnUnreadNewsValueChanged(WordPressNewsChecker sender, int unreadNewsAmount)
	{
		updateNewsBadge();
	}

	void OnExitButtonClicked()
	{
		showExitConfirmationPopUp();
	}

	private void showExitConfirmationPopUp()
	{
		PopUpWindowWithMessage.Instance.Show(Localization.Get("ExitGameConfirm"),Localization.Get("ExitTxt"),OnCloseWindowWithConfirmOptionHandler);
	}

	private void OnCloseWindowWithConfirmOptionHandler(bool exitConfirmed)
	{
		// Quits only when the player confirms; declining does nothing here.
		if (exitConfirmed)
		{
			Application.Quit();
		}
	}

	private void updateNewsBadge()
	{
		float newsBagdeNormalizedAlpha = 0f;

		// The badge is fully visible only when there is unread news and this is not the first
		// launch. Otherwise it is transparent, but the count label is still updated.
		if (wordPressNewsChecker.UnreadNewsAmount > 0 && !GlobalPrefs.IsFirstLaunch)
		{
			newsBagdeNormalizedAlpha = 1f;
		}

		newsBagdeCanvasGroup.alpha = newsBagdeNormalizedAlpha;

		newsBadgeLabel.text = wordPressNewsChecker.UnreadNewsAmount.ToString();
	}
	#endregion
}
