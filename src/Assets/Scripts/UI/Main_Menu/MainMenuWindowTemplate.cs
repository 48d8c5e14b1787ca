/*
 * Base behaviour for main-menu windows. It wires the optional restore, settings, back and confirm
 * buttons, maps Escape and Return to Back and Confirm, and moves between windows through the
 * MainMenuNavigator found on the main camera. Each window keeps previousWindow so Back returns
 * there, or to the main menu when it is null. ShowWindow and HideWindow fade a window's
 * CanvasGroup and switch its interactivity and GameObject around the fade. The purchase helpers
 * show the loading pop-up and call Purchaser; OnPurchaseResult closes the pop-up and shows any
 * result text.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class MainMenuWindowTemplate : MonoBehaviour
{
	[SerializeField]
	protected Button restoreInAppsButton = null;
	[SerializeField]
	protected Button settingsButton = null;
	[SerializeField]
	protected Button backButton = null;
	[SerializeField]
	protected Button confirmButton = null;
	[SerializeField]
	protected MainMenuWindowTemplate settingsWindow = null;

	protected MainMenuWindowTemplate previousWindow;
	protected CanvasGroup windowCanvasGroup = null;
	protected MainMenuNavigator mainMenuNavigator = null;

	/// <summary>
	/// Subclasses can set this to false to stop Return from pressing the confirm button.
	/// </summary>
	protected bool confirmationByEnterOn = true;

	//---- Awake, Start, Update, OnDestroy itp. ---
	protected void Awake()
	{
		windowCanvasGroup = GetComponent<CanvasGroup>();
		mainMenuNavigator = Camera.main.GetComponent<MainMenuNavigator>();

		// Every button is optional, and a button left unassigned simply gets no listener.
		if (!object.ReferenceEquals(restoreInAppsButton, null))
		{
			restoreInAppsButton.onClick.AddListener(delegate ()
			{
				OnRestoreInAppsButtonClicked();
			});
		}
		if (!object.ReferenceEquals(backButton, null))
		{
			backButton.onClick.AddListener(delegate ()
			{
				OnBackButtonClicked();
			});
		}
		if (!object.ReferenceEquals(settingsButton, null))
		{
			settingsButton.onClick.AddListener(delegate ()
			{
				OnSettingsButtonClicked();
			});
			// The settings button is hidden when no settings window is assigned, since
			// OnSettingsButtonClicked would have nowhere to go.
			settingsButton.gameObject.SetActive(settingsWindow != null);
		}

		if (!object.ReferenceEquals(confirmButton, null))
		{
			confirmButton.onClick.AddListener(delegate ()
			{
				OnConfirmButtonClicked();
			});
		}
	}

	protected void Start()
	{

	}

	protected void OnEnable()
	{
		AnalyticsHelper.LogMainMenuWindowEnterEvent(gameObject.name);

		// This is re-evaluated on every enable. The restore button shows only when Purchaser
		// exists and reports the restore option as available.
		if (!object.ReferenceEquals(restoreInAppsButton, null))
		{
			bool restoreOptionEnabled = false;
			if (Purchaser.Instance != null)
			{
				restoreOptionEnabled = Purchaser.Instance.IsRestoreOptionAvailable();
			}
			restoreInAppsButton.gameObject.SetActive(restoreOptionEnabled);
		}
	}

	protected void Update()
	{
		// While the loading pop-up is visible, Escape and Return are ignored entirely.
		if (!LoadingPopUpWindow.Instance.IsVisbile)
		{
			// Only the first visible pop-up is considered, checked in this order: message, input,
			// then colour selection.
			PopUpWindow visiblePopUpWindow = null;
			if (PopUpWindowWithMessage.Instance.IsVisbile)
			{
				visiblePopUpWindow = PopUpWindowWithMessage.Instance;
			}
			else if (InputPopUpWindow.Instance.IsVisbile)
			{
				visiblePopUpWindow = InputPopUpWindow.Instance;
			}
			else if (ColorSelectionPopUp.Instance.IsVisbile)
			{
				visiblePopUpWindow = ColorSelectionPopUp.Instance;
			}

			InputField currentInput = null;
			// The selected InputField is looked up only when no pop-up is open. With a pop-up
			// open, currentInput stays null.
			if (object.ReferenceEquals(visiblePopUpWindow, null))
			{
				GameObject currentGameObject = EventSystem.current.currentSelectedGameObject;
				if (currentGameObject != null)
				{
					currentInput = currentGameObject.GetComponent<InputField>();
				}
			}

			// Escape closes the open pop-up. With no pop-up open, it deselects a focused input
			// field, and only when nothing is being typed into does it press Back.
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				if (object.ReferenceEquals(visiblePopUpWindow, null))
				{
					if (object.ReferenceEquals(currentInput, null))
					{
						forceToClickOnButton(backButton);
					}
					else
					{
						EventSystem.current.SetSelectedGameObject(null);
					}
				}
				else
				{
					visiblePopUpWindow.Close();
				}
			}
			else if (confirmationByEnterOn && object.ReferenceEquals(visiblePopUpWindow, null) && object.ReferenceEquals(currentInput, null))
			{
				// Return presses Confirm only when no pop-up is open and no input field is
				// selected, so Enter inside a field is left to the field.
				if (Input.GetKeyDown(KeyCode.Return))
				{
					forceToClickOnButton(confirmButton);
				}
			}
		}
	}

	protected void OnDisable()
	{

	}

	protected void OnDestroy()
	{

	}
	//----------------------- logika -------------------
	public void SetPreviousWindow(MainMenuWindowTemplate previousWindow)
	{
		this.previousWindow = previousWindow;
	}

	protected void switchToWindow(MainMenuWindowTemplate targetWindow)
	{
		// Because previousWindow is cleared here, Back from this window leads to the main menu if
		// the window is shown again, unless SetPreviousWindow is called in between.
		if (object.ReferenceEquals(previousWindow, targetWindow))
		{
			//przełączmy na okno z którego poprzednio przyszliśmy
			previousWindow = null;
		}

		// Without a MainMenuNavigator on the main camera, every navigation call here does nothing.
		if (mainMenuNavigator != null)
		{
			mainMenuNavigator.SwitchFromWindowToWindow(this, targetWindow);
		}
	}

	protected void BackToPreviousWindow()
	{
		if (previousWindow == null)
		{
			backToMainMenu();
		}
		else
		{
			backToWindow(previousWindow);
		}
	}

	protected void backToWindow(MainMenuWindowTemplate targetWindow)
	{
		if (mainMenuNavigator != null)
		{
			mainMenuNavigator.BackFromWindowToWindow(this, targetWindow);
		}
	}

	protected void backToMainMenu()
	{
		if (mainMenuNavigator != null)
		{
			mainMenuNavigator.BackToMainMenuFromWindow(this);
		}
	}

	/// <summary>
	/// Interaction is cut before the fade starts, so clicks during the fade are ignored. The
	/// GameObject is deactivated only after the fade, which runs as a coroutine on the window
	/// itself.
	/// </summary>
	public static IEnumerator HideWindow(MainMenuWindowTemplate windowToHide)
	{
		if (windowToHide != null)
		{
			windowToHide.windowCanvasGroup.interactable = false;
			windowToHide.windowCanvasGroup.blocksRaycasts = false;
			yield return windowToHide.StartCoroutine(iTweenUI.FadeOutCanvasGroup(windowToHide.windowCanvasGroup, AnimationsConsts.MainMenuWindowFadeAnimationDuration, windowToHide, iTween.EaseType.linear));
			windowToHide.gameObject.SetActive(false);
		}
	}

	public static IEnumerator ShowWindow(MainMenuWindowTemplate windowToShow)
	{
		if (windowToShow != null)
		{
			// The GameObject is activated first, because the fade coroutine is started on this
			// window.
			windowToShow.gameObject.SetActive(true);
			windowToShow.windowCanvasGroup.interactable = true;
			windowToShow.windowCanvasGroup.blocksRaycasts = true;
			yield return windowToShow.StartCoroutine(iTweenUI.FadeInCanvasGroup(windowToShow.windowCanvasGroup, AnimationsConsts.MainMenuWindowFadeAnimationDuration, windowToShow, iTween.EaseType.linear));
		}
	}

	protected void OnRestoreInAppsButtonClicked()
	{
		// A restore starts only if the option is still available at click time, and the loading
		// pop-up is closed whatever bool the restore reports.
		if (Purchaser.Instance.IsRestoreOptionAvailable())
		{
			System.Action<bool> callback = delegate (bool result)
			{
				LoadingPopUpWindow.Instance.Close();
			};
			LoadingPopUpWindow.Instance.Show();
			Purchaser.Instance.RestorePurchases(callback);
		}
	}

	protected void OnSettingsButtonClicked()
	{
		if (settingsWindow != null)
		{
			switchToWindow(settingsWindow);
		}
	}

	protected virtual void OnConfirmButtonClicked()
	{

	}

	protected virtual void OnBackButtonClicked()
	{
		BackToPreviousWindow();
	}

	protected void BuyMap(int mapNumber)
	{
		// The loading pop-up stays visible until Purchaser calls OnPurchaseResult.
		LoadingPopUpWindow.Instance.Show();
		Purchaser.Instance.BuyMap(mapNumber, OnPurchaseResult);
	}

	protected void BuyMountainsExpansion()
	{
		LoadingPopUpWindow.Instance.Show();
		Purchaser.Instance.BuyMountainsExpansion(OnPurchaseResult);
	}

	protected void BuyAllMapsPack()
	{
		LoadingPopUpWindow.Instance.Show();
		Purchaser.Instance.BuyAllMapsPack(OnPurchaseResult);
	}

	protected void OnPurchaseResult(PurchaseResult purchaseResult, string resultDescription)
	{
		LoadingPopUpWindow.Instance.Close();
		// A message pop-up appears only when the result carries a non-empty description.
		if (!string.IsNullOrEmpty(resultDescription))
		{
			PopUpWindowWithMessage.Instance.Show(resultDescription, null, null);
		}
	}

	protected IEnumerator autofocusOnInputField(InputField inputField)
	{
		// Selection is deferred to the end of the current frame and happens only on standalone
		// platforms.
		yield return new WaitForEndOfFrame();

		if (PlatformVerifier.IsStandalonePlatform())
		{
			inputField.Select();
		}
	}

	protected void forceToClickOnButton(Button button)
	{
		if (button != null)
		{
			// A button that is not interactable is left alone, so a disabled confirm button also
			// ignores Return. The click is simulated with a PointerEventData built without an
			// event system.
			if (button.interactable)
			{
				PointerEventData eventData = new PointerEventData(null);
				button.OnPointerClick(eventData);
			}
		}
	}
}
