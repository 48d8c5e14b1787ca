/*
 * Map-selection window that builds one MapListElement per map inside a HorizontalPicker. It orders
 * the entries as bought maps, then the all-maps bundle, then unbought maps. Confirming a bought
 * map stores it in NewGameData and opens either the multiplayer room settings or the players
 * window; confirming an unbought map starts a purchase instead. While enabled, it listens for
 * purchases, disconnects and session renewal. A successful purchase refreshes and reorders the
 * list while the picker stays on the same entry. The confirm button is interactable only while the
 * picker's current element is a bought map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapsWindow : MainMenuWindowTemplate
{
	[SerializeField]
	private GameObject mapListElementPrefab = null;
	[SerializeField]
	private GameSettingsPanel gameSettingsPanel = null;
	[SerializeField]
	private MainMenuWindowTemplate playersWindow = null;
	[SerializeField]
	private MainMenuWindowTemplate multiplayerNewRoomSettings = null;

	[SerializeField]
	private RectTransform mapsListContainerTransform = null;

	[SerializeField]
	private HorizontalPicker mapsPicker = null;
	[SerializeField]
	private PurchasableListElement allExpansionsBundleListElement = null;

	private List<MapListElement> maps = new List<MapListElement>();

	/// <summary>
	/// This hides the base method and calls it first, so the shared buttons are wired before the
	/// map list is built.
	/// </summary>
	protected new void Awake()
	{
		base.Awake();
		if (mapsPicker != null)
		{
			mapsPicker.OnCurrentElementChanged += OnCurrentElementChanged;
			// The list is built once, and only when a picker is assigned.
			if (maps.Count == 0)
			{
				fillMapList();
			}
		}
		if (allExpansionsBundleListElement != null)
		{
			allExpansionsBundleListElement.Setup(GlobalConsts.GetAllMapsPackInAppID(), Purchaser.Instance.HowManyPercentMapBundleIsCheaper());
			allExpansionsBundleListElement.OnBuyClicked += OnBuyMapsInAppsBundleButtonClicked;
		}

		if (gameSettingsPanel != null)
		{
			gameSettingsPanel.OnLockedMountainsExpansionButtonClickedEvent += OnBuyMountainsExpansionButtonClicked;
			gameSettingsPanel.OnBuyMountainsExpansionButtonClickedEvent += OnBuyMountainsExpansionButtonClicked;
		}
	}

	private void OnCurrentElementChanged(int newCurrentElement)
	{
		refreshConfirmButton();
	}

	protected new void Start()
	{
		base.Start();
		//zaznaczajmy ostatnio wybrany element.
		int preferedMapNumber = GlobalPrefs.MapPreferred;
		// If no map matches the preferred number, the picker keeps whatever element it started on.
		for (int i = 0; i < maps.Count; i++)
		{
			if (maps[i].MapNumber == preferedMapNumber)
			{
				mapsPicker.SwitchPickerToElement(maps[i].transform as RectTransform, false);
				break;
			}
		}
	}

	protected new void OnEnable()
	{
		base.OnEnable();

		// On every enable, the list container is moved back to y = 0.
		Vector2 mapsListContainerPosition = mapsListContainerTransform.anchoredPosition;
		mapsListContainerPosition.y = 0f;
		mapsListContainerTransform.anchoredPosition = mapsListContainerPosition;

		refreshMapListElements();
		rearrangeDisplayOrderMapList();

		// These subscriptions are removed in OnDisable, so the events reach this window only while
		// it is enabled.
		Purchaser.Instance.OnAnyPurchaseSucces += OnAnyPurchaseSucces;
		MultiplayerHelper.Instance.OnUserDisconnected += OnUserDisconnected;
		SessionManager.Instance.OnRenewSessionnResult += OnRenewSessionnResult;
	}

	private void OnUserDisconnected(object sender)
	{
		// Disconnects matter only when the game being set up is multiplayer. If renewal starts,
		// the loading pop-up waits for OnRenewSessionnResult; otherwise a connection error is
		// shown and the window returns to the main menu.
		if (NewGameData.Instance.MultiplayerGame)
		{
			Debug.Log("OnUserDisconnected - MapsWindow");
			if (SessionManager.Instance.RenewSession(false))
			{
				showLoadingPopUpWindow();
			}
			else
			{
				showInternetConnectionProblemPopUp();
				backToMainMenu();
			}
		}
	}

	private void OnRenewSessionnResult(object sender, bool success, string errorMessage)
	{
		closeLoadingPopUpWindow();
		if (!success)
		{
			showOperationFailedPopUpWithServerErrorMessage(errorMessage);
		}
	}

	private void showOperationFailedPopUpWithServerErrorMessage(string errorMessage)
	{
		// The server's text follows the localized prefix after one space.
		string popUpMessage = Localization.Get("MessageFromServerKey") + " " + errorMessage;
		PopUpWindowWithMessage.Instance.Show(popUpMessage, Localization.Get("OperationFailedKey"), null);
	}

	private void closeLoadingPopUpWindow()
	{
		LoadingPopUpWindow.Instance.Close();
	}

	private void showLoadingPopUpWindow()
	{
		LoadingPopUpWindow.Instance.Show();
	}

	private void showInternetConnectionProblemPopUp()
	{
		PopUpWindowWithMessage.Instance.Show(Localization.Get("CouldNotConnectKey"), Localization.Get("OperationFailedKey"), null);
	}

	protected new void OnDisable()
	{
		base.OnDisable();
		Purchaser.Instance.OnAnyPurchaseSucces -= OnAnyPurchaseSucces;
		MultiplayerHelper.Instance.OnUserDisconnected -= OnUserDisconnected;
		SessionManager.Instance.OnRenewSessionnResult -= OnRenewSessionnResult;
	}

	protected new void OnDestroy()
	{
		base.OnDestroy();
	}

	//------ functions ----------
	private void fillMapList()
	{
		// Map numbers start at 1: with MapsCount 3, indices 0, 1 and 2 get maps 1, 2 and 3.
		for (int i = 0; i < GlobalConsts.MapsCount; i++)
		{
			GameObject mapListElementAsGO = GameObject.Instantiate(mapListElementPrefab, mapsListContainerTransform, false);
			maps.Add(mapListElementAsGO.GetComponent<MapListElement>());
			maps[i].Setup(i + 1);
			maps[i].OnMapClicked += OnMapClicked;
			maps[i].OnBuyMapClicked += OnBuyMapClicked;
			mapsPicker.AddElement(maps[i].GetComponent<RectTransform>());
		}
	}

	private void refreshMapListElements()
	{
		// The bundle's previous visibility is read from its active state. The bundle is added to
		// or removed from the picker only when profitability has changed since then, so it is
		// never added twice.
		bool bundleButtonEarlier = allExpansionsBundleListElement.gameObject.activeSelf;
		bool bundleButtonActiveNow = Purchaser.Instance.IsMapBundleProfitable();

		for (int i = 0; i < maps.Count; i++)
		{
			maps[i].Refresh();
		}

		if (bundleButtonEarlier != bundleButtonActiveNow)
		{
			allExpansionsBundleListElement.gameObject.SetActive(bundleButtonActiveNow);
			if (bundleButtonActiveNow)
			{
				mapsPicker.AddElement(allExpansionsBundleListElement.transform as RectTransform);
			}
			else
			{
				mapsPicker.RemoveElement(allExpansionsBundleListElement.transform as RectTransform, false);
			}
		}

		if (bundleButtonActiveNow)
		{
			allExpansionsBundleListElement.Refresh(Purchaser.Instance.HowManyPercentMapBundleIsCheaper());
		}
	}

	/// <summary>
	/// Each SetAsLastSibling moves an element to the end. Done in this order, it leaves bought maps
	/// first in their list order, then the bundle, then unbought maps, and the picker then
	/// repositions its entries from that sibling order.
	/// </summary>
	private void rearrangeDisplayOrderMapList()
	{
		List<MapListElement> availableMaps = new List<MapListElement>();
		List<MapListElement> boughtMaps = new List<MapListElement>();

		for (int i = 0; i < maps.Count; i++)
		{
			if (GlobalConsts.IsMapBought(maps[i].MapNumber))
			{
				boughtMaps.Add(maps[i]);
			}
			else
			{
				availableMaps.Add(maps[i]);
			}
		}

		for (int i = 0; i < boughtMaps.Count; i++)
		{
			boughtMaps[i].transform.SetAsLastSibling();
		}

		if (allExpansionsBundleListElement != null)
		{
			allExpansionsBundleListElement.transform.SetAsLastSibling();
		}

		for (int i = 0; i < availableMaps.Count; i++)
		{
			availableMaps[i].transform.SetAsLastSibling();
		}

		mapsPicker.RearrangePositionsOnSiblingBasis();
	}

	//zaznaczono mapę i wciśnięto confirm button
	protected override void OnConfirmButtonClicked()
	{
		base.OnConfirmButtonClicked();
		// Confirm acts on the picker's current element, not on the last entry the player clicked.
		OnMapSelected(mapsPicker.CurrentElement.GetComponent<MapListElement>());
	}

	//wciśnięto w content elementu mapy (guzik.)
	private void OnMapClicked(MapListElement mapListElement)
	{
		// A click on an entry that is not current only moves the picker to it. A click on the
		// current entry acts like Confirm, which still does nothing when the button is not
		// interactable.
		if (object.ReferenceEquals(mapsPicker.CurrentElement, mapListElement.transform))
		{
			//jeśli to aktualnie wybrany element mapPickera to wciśnijmy OK
			forceToClickOnButton(confirmButton);
		}
		else
		{
			//w przeciwnym razie zmieńmy wybór mappickera na ten wybrany przez gracza
			mapsPicker.SwitchPickerToElement(mapListElement.GetComponent<RectTransform>(), true);
		}
	}

	//wciśnięto w zaznaczoną mapę
	private void OnMapSelected(MapListElement mapListElement)
	{
		// A bought map proceeds to the next window, while an unbought one starts the purchase flow
		// from the base class.
		if (GlobalConsts.IsMapBought(mapListElement.MapNumber))
		{
			//wybrany zostaje: mapa
			Debug.Log("Użytkownik wybrał mapę: " + mapListElement.MapNumber);
			NewGameData.Instance.MapNumber = mapListElement.MapNumber;
			if (NewGameData.Instance.MultiplayerGame)
			{
				switchToWindow(multiplayerNewRoomSettings);
			}
			else
			{
				switchToWindow(playersWindow);
			}
		}
		else
		{
			BuyMap(mapListElement.MapNumber);
		}
	}

	//wciśnięto guzik zakupu mapy lub guzik lock w elemencie mapy.
	private void OnBuyMapClicked(MapListElement mapListElement)
	{
		// Nothing happens for a map that is already bought.
		if (!GlobalConsts.IsMapBought(mapListElement.MapNumber))
		{
			BuyMap(mapListElement.MapNumber);
		}
	}

	//wciśnięto guzik zakupu lub zablokowaną opcję expansion mountains
	private void OnBuyMountainsExpansionButtonClicked()
	{
		// If the expansion is already bought, the panel's mountains controls are refreshed instead
		// of starting a purchase.
		if (!GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID()))
		{
			BuyMountainsExpansion();
		}
		else
		{
			gameSettingsPanel.RefreshMountainsControls();
		}
	}

	//wciśnięto guzik zakupu pakietu wszystkich map
	private void OnBuyMapsInAppsBundleButtonClicked(PurchasableListElement sender)
	{
		BuyAllMapsPack();
	}

	//udano się cokolwiek na mapę lub expansion mountains

	private void OnAnyPurchaseSucces(Purchaser sender)
	{
		// The current element is saved before reordering and selected again afterwards, so the
		// picker stays on the same entry even though positions change.
		RectTransform currentMapTransfrom = mapsPicker.CurrentElement;

		refreshMapListElements();
		rearrangeDisplayOrderMapList();

		mapsPicker.SwitchPickerToElement(currentMapTransfrom, true);

		refreshConfirmButton();
	}

	private void refreshConfirmButton()
	{
		bool interactable = false;
		// Only a map entry can enable Confirm. Any other element, such as the bundle entry, has no
		// MapListElement and leaves the button disabled.
		MapListElement currentMapListElement = mapsPicker.CurrentElement.GetComponent<MapListElement>();
		if (currentMapListElement != null)
		{
			interactable = GlobalConsts.IsMapBought(currentMapListElement.MapNumber);
		}
		confirmButton.interactable = interactable;
	}
}
