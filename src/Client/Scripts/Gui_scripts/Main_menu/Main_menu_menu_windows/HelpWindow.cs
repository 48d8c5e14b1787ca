/*
 * Shows help pages in a scrollable panel and switches between them with tabs, whose sprite marks
 * the active one. Content is addressed by an index: -1 is the title view, 0 to helpContent.Count -
 * 1 are the help pages, and helpContent.Count is the feedback view, which hides the main scroll
 * panel. Each switch runs as a coroutine that fades out the current group and then fades in the
 * new one. Setting SwitchToFeedback before the window is enabled makes OnEnable open the feedback
 * view instead of the title. The mountains expansion buy button is hidden once that purchase is
 * recorded, and it is checked again after any purchase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HelpWindow : MainMenuWindowTemplate {

	#region window body
	[SerializeField]
	private List<Button> tabs = new List<Button>();

	[SerializeField]
	private List<CanvasGroup> helpContent = new List<CanvasGroup>();
	#endregion

	private MainCanvasManager mainCanvasManager;

	[SerializeField]
	private RectTransform mainContentWindowRectTransform;

	[SerializeField]
	private ScrollRect mainContentWindowScrollView;

	[SerializeField]
	private CanvasGroup mainContentWindowCanvasGroup;

	[SerializeField]
	private CanvasGroup titleContentCanvasGroup;

	[SerializeField]
	private CanvasGroup feedbackWindowCanvasGroup;

	[SerializeField]
	private Button playeTutorialButton;

	[SerializeField]
	private GameObject buyMountainsButtonContainer;

	[SerializeField]
	private Button buyMountainsButton;

	/// <summary>
	/// Index of the content now shown, in the same scheme as switchToContent. It is kept between
	/// enables, so reopening on the same index runs no transition.
	/// </summary>
	private int currentContentIndex = -1;

	private bool switchToFeedback;

	/// <summary>
	/// Write-only flag that the next OnEnable reads and then resets.
	/// </summary>
	public bool SwitchToFeedback
	{
		set
		{
			switchToFeedback = value;
		}
	}

	// Use this for initialization
	protected void Awake () {

		base.Awake ();

		mainCanvasManager = GetComponentInParent<MainCanvasManager>();

		if (tabs != null)
		{
			for (int i = 0; i < tabs.Count; ++i)
			{
				// Copied on each iteration so each lambda captures its own tab index rather than
				// the shared loop variable.
				int index = i;
				tabs[i].onClick.AddListener(() => OnTabClicked(index));
			}
		}

		if (playeTutorialButton != null)
		{
			playeTutorialButton.onClick.AddListener(() => OnPlayTutorialButtonClicked());
		}

		if (buyMountainsButton != null)
		{
			buyMountainsButton.onClick.AddListener(() => OnBuyMountainsButtonClicked());
		}
	}
	
	protected void Start () {
		base.Start ();
	}

	protected void OnEnable()
	{
		base.OnEnable();

		if (mainCanvasManager != null)
		{
			mainCanvasManager.OnMainCanvasReferenceResolutionChanged += OnMainCanvasReferenceResolutionChanged;
		}

		setMainContentWindowWidthAnchorBasedOnScreenRatio();

		// Clears the highlight from every tab, since -1 matches none of them.
		selectTab(-1);
		if (!switchToFeedback)
		{
			// Unanimated, so the title appears without a fade when the window opens.
			StartCoroutine(switchToContent(-1, false));
		}

		// Subscribed only while the window is enabled, paired with the removal in OnDisable.
		Purchaser.Instance.OnAnyPurchaseSucces += OnAnyPurchaseSucces;

		refreshInAppsControls();

		if (switchToFeedback)
		{
			// Reset first so the feedback request applies to this opening only.
			switchToFeedback = false;
			// Index 8 goes to both calls. switchToContent treats an index equal to
			// helpContent.Count as the feedback view.
			selectTab(8);
			StartCoroutine(switchToContent(8, true));
		}
	}

	protected void OnDisable()
	{
		base.OnDisable();

		if (mainCanvasManager != null)
		{
			mainCanvasManager.OnMainCanvasReferenceResolutionChanged -= OnMainCanvasReferenceResolutionChanged;
		}

		Purchaser.Instance.OnAnyPurchaseSucces -= OnAnyPurchaseSucces;
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}
	
	#region GUI EVENTS
	void OnMainCanvasReferenceResolutionChanged(MainCanvasManager sender)
	{
		setMainContentWindowWidthAnchorBasedOnScreenRatio();
	}

	private void setMainContentWindowWidthAnchorBasedOnScreenRatio()
	{

		// The screen's width ratio is compared with 4:3. Example: 1920x1080 gives about 1.778,
		// which is 0.444 above 4/3. A quarter of that, 0.111, is taken off 0.98, leaving the right
		// anchor at about 0.869. At 4:3 or narrower the anchor stays at 0.98.
		float screenRatio = (float)Screen.width / Screen.height;

		Vector2 anchorMax = mainContentWindowRectTransform.anchorMax;

		anchorMax.x = 0.98f;

		float defaultResolutionRatio = 4f / 3f;

		if (screenRatio > defaultResolutionRatio)
		{
			anchorMax.x -= (screenRatio - defaultResolutionRatio) / 4f;
		}

		mainContentWindowRectTransform.anchorMax = anchorMax;

		// The right offset is zeroed so the panel's right edge sits exactly on the new anchor.
		Vector2 anchoredPosition = mainContentWindowRectTransform.offsetMax;
		anchoredPosition.x = 0;

		mainContentWindowRectTransform.offsetMax = anchoredPosition;
	}

	private void selectTab(int index)
	{
		if (tabs != null)
		{
			Sprite activeTabSprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("slider_01");
			Sprite inactiveTabSprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("texbox_02");

			for (int i = 0; i < tabs.Count; ++i)
			{
				if (i == index)
				{
					tabs[i].image.sprite = activeTabSprite;
				}
				else
				{
					tabs[i].image.sprite = inactiveTabSprite;
				}
			}
		}
	}

	private IEnumerator switchToContent(int index, bool animated = true)
	{
		// Indices above helpContent.Count or below zero fall back to -1, the title view.
		// helpContent.Count itself is kept as the feedback view.
		if (index > helpContent.Count)
		{
			index = -1;
		}
		else if (index < 0)
		{
			index = -1;
		}

		if (currentContentIndex != index)
		{
			// Only the feedback view hides the scroll panel. Both the title and the help pages are
			// shown inside it.
			bool mainContentWindowVisible = !(index == helpContent.Count);

			CanvasGroup canvasGroupToHide = getCanvasGroupForIndex(currentContentIndex);
			CanvasGroup canvasGroupToShow = getCanvasGroupForIndex(index);

			if (!mainContentWindowVisible)
			{
				// Not awaited, so the panel fades out at the same time as the current group.
				StartCoroutine(hideCanvasGroup(mainContentWindowCanvasGroup, animated));
			}

			// Updated before the first yield, so a tab click during the fade is compared against
			// the new index.
			currentContentIndex = index;
			yield return StartCoroutine(hideCanvasGroup(canvasGroupToHide, animated));

			if (mainContentWindowVisible)
			{
				mainContentWindowScrollView.StopMovement();
				// Leftover scroll momentum is stopped, then the scroll view's content is swapped
				// to the group being shown and reset to anchored position zero.
				mainContentWindowScrollView.content = canvasGroupToShow.GetComponent<RectTransform>();
				mainContentWindowScrollView.content.anchoredPosition = Vector2.zero;

				StartCoroutine(showCanvasGroup(mainContentWindowCanvasGroup, animated));
			}

			// Waits for the new group's fade, so the coroutine ends only once the switch is
			// complete.
			yield return StartCoroutine(showCanvasGroup(canvasGroupToShow, animated));
		}
	}

	private CanvasGroup getCanvasGroupForIndex(int index)
	{
		// Any index that is neither the feedback index nor a valid page index, including -1,
		// yields the title group.
		CanvasGroup result = titleContentCanvasGroup;

		if (index == helpContent.Count)
		{
			result = feedbackWindowCanvasGroup;
		}
		else if (index >= 0 &&
				 index < helpContent.Count)
		{
			result = helpContent[index];
		}

		return result;
	}
	#endregion

	#region GUI EVENTS
	void OnTabClicked(int index)
	{
		selectTab(index);
		StartCoroutine(switchToContent(index, true));
	}

	private void OnPlayTutorialButtonClicked()
	{
		// Marks every tutorial message as not shown, resets the shared new-game data to defaults
		// and loads that game, then logs the tutorial start.
		GlobalPrefs.SetAllTutorialMessagesAsNotShowed();

		NewGameData currentGamedata = NewGameData.Instance;
		currentGamedata.SetupDefaultGameData();

		SceneLoader.Instance.LoadNewGame(currentGamedata);
		AnalyticsHelper.LogStartTutorialEvent();
	}

	private void OnBuyMountainsButtonClicked()
	{
		BuyMountainsExpansion();
	}

	#region InAPPS
	private void OnAnyPurchaseSucces(Purchaser sender)
	{
		refreshInAppsControls();
	}

	private void refreshInAppsControls()
	{
		if (buyMountainsButtonContainer != null)
		{
			// The container is active only while the expansion's in-app ID is not recorded as
			// bought.
			buyMountainsButtonContainer.SetActive(!GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID()));
		}
	}
	#endregion
	#endregion

	#region ANIMATIONS
	public IEnumerator hideCanvasGroup(CanvasGroup canvasGroup, bool animated = true)
	{
		if (canvasGroup != null)
		{
			// Input is cut off before the fade starts, so the group cannot be clicked while it
			// disappears.
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;

			if (animated)
			{
				yield return StartCoroutine(iTweenUI.FadeOutCanvasGroup(canvasGroup, 0.2f, this, iTween.EaseType.linear));
			}
			else
			{
				// Without animation the alpha is set at the end of the frame instead of fading
				// over 0.2 seconds.
				yield return new WaitForEndOfFrame();
				canvasGroup.alpha = 0f;
			}

			// Deactivated only after the fade or the alpha change has finished.
			canvasGroup.gameObject.SetActive(false);
		}
	}

	public IEnumerator showCanvasGroup(CanvasGroup canvasGroup, bool animated = true)
	{
		if (canvasGroup != null)
		{
			// Activated first so the group renders while it fades in.
			canvasGroup.gameObject.SetActive(true);

			canvasGroup.interactable = true;
			canvasGroup.blocksRaycasts = true;

			if (animated)
			{
				yield return StartCoroutine(iTweenUI.FadeInCanvasGroup(canvasGroup, 0.2f, this, iTween.EaseType.linear));
			}
			else
			{
				yield return new WaitForEndOfFrame();
				canvasGroup.alpha = 1f;
			}
		}
	}
	#endregion
}
