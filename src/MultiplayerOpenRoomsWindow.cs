/*
 * Shows open rooms on top of MultiplayerRoomsListWindow and turns a selected element into a join,
 * asking for the room password first when one is set. On enable it forgets the last selection,
 * clears the search key and subscribes to purchases, so the existing elements refresh after a buy;
 * OnDisable removes that subscription. UpdateDisplayingList extends the base redraw with a count
 * label and the empty-state controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerOpenRoomsWindow : MultiplayerRoomsListWindow
{
    // object references: 
    [SerializeField]
    private MainMenuWindowTemplate mapsSelectionWindow = null;
    [SerializeField]
    private Text noRoomsFoundLabel = null;
    [SerializeField]
    private Button showAllRoomsButton = null;
    [SerializeField]
    private GameObject createRoomPointerGameObject = null;


    // internal variables:
    private bool refreshingListLoopActive = false;

    /// <summary>
    /// Set in OnListElementSelected and read again by OnPasswordPopUpClose after the pop-up
    /// returns.
    /// </summary>
    private OpenRoomListElement lastSelectedRoom = null;

    /// <summary>
    /// Holds the text confirmed in the search pop-up; cancelling or cleanAllFilters resets it to
    /// empty.
    /// </summary>
    private string searchKey = string.Empty;

    #region unity functions
    protected new void Awake()
    {
        base.Awake();
    }

    protected new void Start()
    {
        base.Start();
    }

    protected new void OnEnable()
    {
        base.OnEnable();

        lastSelectedRoom = null;

        cleanAllFilters();

        Purchaser.Instance.OnAnyPurchaseSucces += OnAnyPurchaseSucces;

    }

    protected new void OnDisable()
    {
        base.OnDisable();

        Purchaser.Instance.OnAnyPurchaseSucces -= OnAnyPurchaseSucces;
        refreshingListLoopActive = false;
    }

    protected new void OnDestroy()
    {
        base.OnDestroy();
    }
    #endregion

    #region eventHandlers

    private void OnAnyPurchaseSucces(Purchaser sender)
    {
        refreshListElements();
    }

    /// <summary>
    /// Refreshes each element already held in rooms in place, rather than rebuilding the list.
    /// </summary>
    private void refreshListElements()
    {
        for (int i = 0; i < rooms.Count; i++)
        {
            rooms[i].Refresh();
        }
    }
    #endregion

    protected override void OnListElementSelected(RoomListElement sender)
    {
        // get password if exists
        lastSelectedRoom = sender as OpenRoomListElement;

        if (string.IsNullOrEmpty(lastSelectedRoom.Password))
        {
            // start nowe okno/połączenie z pokojem
            joinToRoom(sender.RoomID);
        }
        else
        {
            // spytaj o hasło i sprawdź dopiero potem
            InputPopUpWindow.Instance.Show(InputField.ContentType.Password, Localization.Get("PasswordKey"), OnPasswordPopUpClose);
        }
    }

    public void OnCreateRoomButtonClicked()
    {
        switchToWindow(mapsSelectionWindow);
    }

    public void OnSearchRoomButtonClicked()
    {
        InputPopUpWindow.Instance.Show(InputField.ContentType.Standard, "...", OnSearchPopUpClose);
    }

    public void OnShowAllRoomsClicked()
    {
        cleanAllFilters();
    }

    protected override void joinToRoom(string roomID)
    {
        bool waitingForRequest = MultiplayerHelper.Instance.JoinToRoom(roomID);
        // Passes the helper's pending-request flag to ShowLoadingOrInternetConnectionProblemPopUp.
        ShowLoadingOrInternetConnectionProblemPopUp(waitingForRequest);
    }

    // clojours and completions:
    private void OnPasswordPopUpClose(bool actionConfirmed, string password)
    {
        if (actionConfirmed) // sprawdź hasło
        {
            if (string.Equals(lastSelectedRoom.Password, password)) // start nowe okno/połączenie z pokojem
            {
                joinToRoom(lastSelectedRoom.RoomID);
            }
            else // wyświetl komunikat
            {
                ShowOperationFailedPopUpWithServerErrorMessage(Localization.Get("PasswordNotMatchKey"));
            }
        }
    }

    private void OnSearchPopUpClose(bool actionConfirmed, string confirmedSearchKey)
    {
        // Cancelling clears the key instead of keeping the previous search.
        searchKey = (actionConfirmed) ? confirmedSearchKey : string.Empty;
    }

    public override void UpdateDisplayingList(List<RoomGameInfo> currentList, bool isAnyFiltrOn, bool selectable)
    {
        base.UpdateDisplayingList(currentList, isAnyFiltrOn, selectable);

        // The label and empty state use currentList as passed in. With 0 rooms and a filter on,
        // the no-rooms label and the show-all button appear; with 0 rooms and no filter, only the
        // label appears.
        listElementsCountLabel.text = Localization.Get("OpenRoomsKey") + " " + currentList.Count;

        bool listIsEmpty = currentList.Count == 0;

        noRoomsFoundLabel.gameObject.SetActive(listIsEmpty);
        showAllRoomsButton.gameObject.SetActive(listIsEmpty && isAnyFiltrOn);
    }

    private void cleanAllFilters()
    {
        searchKey = string.Empty;
    }
}
