/*
 * Drives a two-tab window that lists the player's saved games and the open rooms, keeps both lists
 * in sync with MultiplayerHelper, and turns clicks in either list into a join, password, abandon
 * or purchase flow. OnEnable subscribes to helper and purchase events, requests the saved rooms
 * list and starts a once-per-second coroutine that redraws the lists; OnDisable stops that loop
 * and removes the subscriptions. Every redraw goes through updateDisplayingLists, which applies
 * the filter panel and decides which empty-state controls are visible. Selecting a room fills
 * lastSelectedRoom and lastSelectedRoomIsFromSavedGamesList, and joinToRoom records
 * abandonRequest. OnJoinedToRoom reads all three once the helper reports the join, and then either
 * surrenders and leaves, loads the game scene, or opens the room window.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerOpenAndSavedRoomsWindow : MultiplayerWindowTemplate
{
    // klasa łącząca utworzone okna multiplayerowe z listem utworzonych/dolączonych pokoi, odpowiedzialna za 
    // utworzenie zakładek oraz grupowanie odpowiednich obiektów

    protected enum RoomsList
    {
        /// <summary>
        /// SavedGames is the initial tab value, and it is also the tab picked on the first visit
        /// when the saved games panel displays any room.
        /// </summary>
        SavedGames,
        OpenRooms,
    }

    // object references: 
    [SerializeField]
    protected MainMenuWindowTemplate mapsSelectionWindow = null;
    /// <summary>
    /// Window opened after joining an open room, or a saved game that has not been started or whose
    /// restart this player requested.
    /// </summary>
    [SerializeField]
    protected MultiplayerRoomWindow roomWindow = null;

    [SerializeField]
    protected Button savedGamesTabButton = null;
    [SerializeField]
    protected Button openRoomsTabButton = null;
    /// <summary>
    /// Both count labels show the unfiltered list sizes, because updateDisplayingLists sets them
    /// before applying filters.
    /// </summary>
    [SerializeField]
    protected Text amountOfSavedGamesLabel = null;
    [SerializeField]
    protected Text amountOfOpenRoomsLabel = null;
    [SerializeField]
    protected Button searchPanelVisibleToggleButton = null;
    [SerializeField]
    protected FilterRoomsPanel filterRoomsPanel = null;

    /// <summary>
    /// Only one of the two panels is active at a time, set by switchToRoomsList; only the saved
    /// games panel is wired to raise abandon requests.
    /// </summary>
    [SerializeField]
    protected MultiplayerRoomsListPanel savedGamesPanel = null;
    [SerializeField]
    protected MultiplayerRoomsListPanel openRoomsPanel = null;


    [SerializeField]
    protected Sprite selectedTabSprite = null;
    [SerializeField]
    protected Sprite normalTabSprite = null;
    /// <summary>
    /// Empty-state group: the label shows when the current tab's filtered list is empty, together
    /// with the show-all button when filters are on, or the create-room button when they are off.
    /// </summary>
    [SerializeField]
    protected Text noRoomsFoundLabel = null;
    [SerializeField]
    protected Button showAllRoomsButton = null;
    [SerializeField]
    protected Button createRoomButton = null;

    // internal variables:
    private RoomsList currentRoomsList = RoomsList.SavedGames;
    /// <summary>
    /// Set by OnRoomSelected and OnAbandonRoomSelected. OnJoinedToRoom reads it to choose between
    /// the saved-game path, which checks for a restart or a started game, and the open-room path.
    /// </summary>
    private bool lastSelectedRoomIsFromSavedGamesList = false;
    /// <summary>
    /// A non-null value is what OnJoinedToRoom treats as a join the user started here.
    /// OnPasswordPopUpClosed and OnAbandonConfirmationWindowClosed read it after their pop-ups
    /// close, so it must be set before those pop-ups are shown.
    /// </summary>
    private RoomGameInfo lastSelectedRoom = null;
    /// <summary>
    /// Overwritten on every joinToRoom call. While true, the next OnJoinedToRoom leaves the room
    /// instead of entering it.
    /// </summary>
    private bool abandonRequest = false;

    /// <summary>
    /// Cleared in OnDisable so refreshingPanelLoop ends at its next check.
    /// </summary>
    private bool refreshingListLoopActive = false; // True tylko w trakcie odświeżania list pokoi

    /// <summary>
    /// Stays false until the first games list arrives. It gates the loading pop-up in OnEnable and
    /// the one-time automatic tab choice in OnGamesListRecived.
    /// </summary>
    private bool windowWasVisited = false;

    // unity funcitons:
    protected new void Awake()
    {
        base.Awake();

        // setup ui:

        if (savedGamesTabButton != null)
        {
            // Each lambda captures its own tab value, so one handler serves both tab buttons.
            savedGamesTabButton.onClick.AddListener(() => { OnRoomListTabClicked(RoomsList.SavedGames); });
        }
        if (openRoomsTabButton != null)
        {
            openRoomsTabButton.onClick.AddListener(() => { OnRoomListTabClicked(RoomsList.OpenRooms); });
        }
        if (searchPanelVisibleToggleButton != null)
        {
            searchPanelVisibleToggleButton.onClick.AddListener(() => { OnSearchVisibleToggleClicked(); });
        }
        if (showAllRoomsButton != null)
        {
            showAllRoomsButton.onClick.AddListener(() => { OnShowAllRoomsClicked(); });
        }
        if (createRoomButton != null)
        {
            // The empty-state create-room button takes the same path as the confirm button, which
            // leads to the maps selection window.
            createRoomButton.onClick.AddListener(() => { OnConfirmButtonClicked(); });
        }


        // setup room lists:
        savedGamesPanel.OnRoomSelected += OnRoomSelected;
        // Unlike the optional buttons above, the two list panels and the filter panel are used
        // without null checks, so they must be assigned. Abandon is subscribed only on the saved
        // games panel.
        savedGamesPanel.OnRoomAbandonSelected += OnAbandonRoomSelected;
        savedGamesPanel.OnBuyMapClicked += OnBuyMapClicked;
        savedGamesPanel.OnBuyMountainsClicked += OnBuyMountainsClicked;
        openRoomsPanel.OnRoomSelected += OnRoomSelected;
        openRoomsPanel.OnBuyMapClicked += OnBuyMapClicked;
        openRoomsPanel.OnBuyMountainsClicked += OnBuyMountainsClicked;

        // setup filter rooms panel:
        filterRoomsPanel.OnFilterStateHasChanged += OnFilterPanelStateHasChanged;

        confirmationByEnterOn = false;

    }

    protected new void Start()
    {
        base.Start();
    }

    protected new void OnEnable()
    {
        base.OnEnable();

        // Each subscription here is removed in OnDisable, so these handlers run only while the
        // window is enabled.
        MultiplayerHelper.Instance.OnGamesListRecived += OnGamesListRecived;
        MultiplayerHelper.Instance.OnJoined += OnJoinedToRoom;
        MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed += OnJoinedError;

        Purchaser.Instance.OnAnyPurchaseSucces += OnAnyPurchaseSucces;

        // The returned flag feeds the first-visit pop-up below. OnGamesListRecived handles the
        // list and closes the pop-up.
        bool waitingForRequest = MultiplayerHelper.Instance.RefreashSavedRoomsList();

        previousWindow = null;

        // Later visits show no pop-up; the lists are redrawn by the loop.
        if (!windowWasVisited)
        {
            ShowLoadingOrInternetConnectionProblemPopUp(waitingForRequest);
        }


        // Runs until OnDisable clears refreshingListLoopActive.
        StartCoroutine(refreshingPanelLoop());
    }

    protected override void OnUserDisconnected(object sender)
    {
        Debug.Log("OnUserDisconnected - OpenAndSavedRoomsWindow");

        // If the session can be renewed, a loading pop-up is shown during the reconnect; otherwise
        // the base class handles the disconnect.
        if (SessionManager.Instance.RenewSession())
        {
            ShowLoadingPopUpWindow();
        }
        else
        {
            base.OnUserDisconnected(sender);
        }
    }

    protected new void OnDisable()
    {
        base.OnDisable();

        refreshingListLoopActive = false;

        // The Purchaser unsubscription sits inside this guard too, so it is skipped whenever the
        // helper instance is no longer active.
        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnGamesListRecived -= OnGamesListRecived;
            MultiplayerHelper.Instance.OnJoined -= OnJoinedToRoom;
            MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed -= OnJoinedError;

            Purchaser.Instance.OnAnyPurchaseSucces -= OnAnyPurchaseSucces;
        }
    }


    // event handlers:
    protected virtual void OnGamesListRecived(object sender, System.Collections.Generic.List<RoomGameInfo> savedGamesList, System.Collections.Generic.List<RoomGameInfo> openRoomsList)
    {
        updateDisplayingLists(savedGamesList, openRoomsList); // should be used only after MultiplayerHelper.Instance.RefreashSavedRoomsList()


        // The first list to arrive after opening picks the starting tab: saved games if that panel
        // displays at least one room, otherwise open rooms.
        if (!windowWasVisited)
        {
            windowWasVisited = true;

            if (savedGamesPanel.DisplayingRoomsCount > 0)
            {
                switchToRoomsList(RoomsList.SavedGames);
            }
            else
            {
                switchToRoomsList(RoomsList.OpenRooms);
            }
        }

        CloseLoadingPopUpWindow();
    }

    public virtual void OnJoinedToRoom(object sender, string roomID, int playerInRoomCount)
    {
        Debug.Log("OnJoinedToRoom");

        // Abandon path: the join only serves to leave a saved game, and success records whether a
        // LeaveRoom call reported success.
        if (abandonRequest)
        {
            bool success = false;

            if (MultiplayerHelper.Instance.IsGameStarted())
            {
                // try to surrender, then leave room:
                ComplexGameInfo complexGameInfo = GameDataManager.LoadGameFromFormatedString(MultiplayerHelper.Instance.GetRemoteLog());
                // Rebuilds the game state from the room's remote log so the local player's
                // surrender can be checked and recorded before leaving.
                ComplexGameInfo.SetupGameFromGameInfo(complexGameInfo);

                GameState gameState = GameState.GameStateInstance;
                int localPlayerInGameID = MultiplayerHelper.Instance.GetLocalPlayerInGameId();

                // The player already surrendered, or both the current game and the whole set have
                // ended: leave without surrendering again.
                if (gameState.Players[localPlayerInGameID].Surrendered || (gameState.IsCurrentGameEnded && gameState.IsSetOfGamesEnded))
                {
                    success = MultiplayerHelper.Instance.LeaveRoom(true);
                }
                else if (gameState.MarkPlayerAsSurrendered(localPlayerInGameID))
                {
                    // Leaves only after both the local game state and the helper accept the
                    // surrender; if either refuses, success stays false and the fallback below
                    // runs.
                    if (MultiplayerHelper.Instance.MarkLocalPlayerAsSurrendered())
                    {
                        success = MultiplayerHelper.Instance.LeaveRoom(true);
                    }
                }

                // The state built from the log is cleared on every outcome of this branch.
                GameState.CleanInstance();
            }
            else
            {
                // initialize room leave
                success = MultiplayerHelper.Instance.LeaveRoom(true);
            }

            // Fallback: LeaveRoom(false) is tried only while still connected and in the room. If
            // that also fails, the loading pop-up is swapped for the pop-up shown with a false
            // flag.
            if (!success)
            {
                if (MultiplayerHelper.Instance.IsConnectedAndInRoom)
                {
                    success = MultiplayerHelper.Instance.LeaveRoom(false);
                }

                if (!success)
                {
                    CloseLoadingPopUpWindow();
                    ShowLoadingOrInternetConnectionProblemPopUp(success);
                }
            }
        }
        else
        {
            CloseLoadingPopUpWindow();

            if (lastSelectedRoom != null) // jeżeli dołączyliśmy sami
            {
                // Saved games: after a restart, the player who asked for it goes to the room
                // window and the other player loads the game scene. Without a restart, a started
                // game loads the scene and an unstarted one opens the room window.
                if (lastSelectedRoomIsFromSavedGamesList)
                {
                    bool gameIsRestarted = MultiplayerHelper.Instance.HasGameBeenRestarted();

                    Debug.Log("Game is restarted: " + gameIsRestarted);
                    Debug.Log("Actor requested for restart: " + lastSelectedRoom.ActorRequestedRestart);

                    bool actorRequestedForRestart = lastSelectedRoom.ActorRequestedRestart;

                    if (gameIsRestarted)
                    {
                        if (!actorRequestedForRestart)
                        {
                            SceneLoader.Instance.LoadMultiplayerGame();
                        }
                        else
                        {
                            switchToWindow(roomWindow);
                        }
                    }
                    else
                    {
                        if (MultiplayerHelper.Instance.IsGameStarted())
                        {
                            SceneLoader.Instance.LoadMultiplayerGame();
                        }
                        else
                        {
                            switchToWindow(roomWindow);
                        }
                    }
                }
                else // if opened room
                {
                    switchToWindow(roomWindow);
                }
            }
        }
    }

    /// <summary>
    /// Public wrapper that opens the room window through switchToWindow.
    /// </summary>
    public void SwitchToRoomWindow()
    {
        switchToWindow(roomWindow);
    }

    protected virtual void OnJoinedError(object sender, string message)
    {
        CloseLoadingPopUpWindow();
        ShowOperationFailedPopUpWithServerErrorMessage(message);
    }

    protected void OnRoomListTabClicked(RoomsList selectedRoomsList)
    {
        switchToRoomsList(selectedRoomsList);
    }

    protected void OnSearchVisibleToggleClicked()
    {
        // Hiding the panel also clears its filters and redraws, so the lists are not left narrowed
        // by a panel that is no longer visible.
        if(filterRoomsPanel.gameObject.activeSelf)
        {
            filterRoomsPanel.ClearAllFillters();
            refreshLists();
        }

        filterRoomsPanel.gameObject.SetActive(!filterRoomsPanel.gameObject.activeSelf);
    }

    protected void OnShowAllRoomsClicked()
    {
        cleanAllFilters();
    }

    /// <summary>
    /// The element type decides the path. Saved game elements join directly. Open rooms join
    /// directly when they have no password, or go through the password pop-up first. An element of
    /// neither type is logged and the selection is dropped.
    /// </summary>
    protected virtual void OnRoomSelected(RoomListElement roomListElement)
    {
        SavedRoomListElement savedElement = roomListElement as SavedRoomListElement;
        OpenRoomListElement openElement = roomListElement as OpenRoomListElement;

        if (savedElement != null)
        {
            lastSelectedRoomIsFromSavedGamesList = true;
        }
        else if (openElement != null)
        {
            lastSelectedRoomIsFromSavedGamesList = false;
        }
        else
        {
            Debug.LogError("Nieznany typ obiektu - nie wiadomo do jakiego pokoju się łączyć.");
            roomListElement = null;
            lastSelectedRoom = null;
        }

        if (roomListElement != null)
        {
            lastSelectedRoom = roomListElement.RoomGameInfo;

            if (lastSelectedRoomIsFromSavedGamesList || (string.IsNullOrEmpty(lastSelectedRoom.Password)))
            {
                joinToRoom(lastSelectedRoom.RoomName);
            }
            else
            {
                // The join continues in OnPasswordPopUpClosed, which compares the entered text
                // with lastSelectedRoom.Password.
                InputPopUpWindow.Instance.Show(InputField.ContentType.Password, Localization.Get("PasswordKey"), OnPasswordPopUpClosed);
            }
        }
    }

    protected virtual void OnAbandonRoomSelected(RoomListElement roomListElement)
    {
        SavedRoomListElement savedElement = roomListElement as SavedRoomListElement;

        if (savedElement != null)
        {
            lastSelectedRoomIsFromSavedGamesList = true;
            lastSelectedRoom = roomListElement.RoomGameInfo;

            // On confirmation, OnAbandonConfirmationWindowClosed joins with abandonRequest set, so
            // OnJoinedToRoom leaves the room instead of entering it.
            PopUpWindowWithMessage.Instance.Show(Localization.Get("ConfirmLeaveRoomKey"), string.Empty, OnAbandonConfirmationWindowClosed);
        }
        else
        {
            Debug.LogError("Nieznany typ obiektu - nie wiadomo do jakiego pokoju się łączyć.");
            roomListElement = null;
            lastSelectedRoom = null;
        }
    }

    protected void OnAbandonConfirmationWindowClosed(bool userConfirmedAction)
    {
        if (userConfirmedAction)
        {
            joinToRoom(lastSelectedRoom.RoomName, true);
        }
        else
        {
            // Cancelling drops the selection.
            lastSelectedRoom = null;
        }
    }

    private void OnPasswordPopUpClosed(bool actionConfirmed, string password)
    {
        if (actionConfirmed)
        {
            // Ordinal, case-sensitive comparison made on the client against the password stored in
            // the room info. A cancelled pop-up does nothing.
            if (string.Equals(lastSelectedRoom.Password, password))
            {
                joinToRoom(lastSelectedRoom.RoomName);
            }
            else
            {
                ShowOperationFailedPopUpWithServerErrorMessage(Localization.Get("PasswordNotMatchKey"));
            }
        }
    }

    protected void OnFilterPanelStateHasChanged(FilterRoomsPanel sender)
    {
        refreshLists();
    }

    protected override void OnConfirmButtonClicked()
    {
        // przejscie do okna mapsSelectionWindow:
        base.OnConfirmButtonClicked();

        switchToWindow(mapsSelectionWindow);
    }

    protected void OnBuyMapClicked(int mapNumber)
    {
        BuyMap(mapNumber);
    }

    protected void OnBuyMountainsClicked()
    {
        BuyMountainsExpansion();
    }

    protected void OnAnyPurchaseSucces(Purchaser sender)
    {
        // Redraws both lists from the helper's current data after any purchase.
        refreshLists();
    }

    // custom functions:
    protected virtual void joinToRoom(string roomID, bool abandonRequest = false)
    {
        // Stored on every call, so a normal join after an abandon resets it to false.
        this.abandonRequest = abandonRequest;

        bool waitingForRequest = MultiplayerHelper.Instance.JoinToRoom(roomID);

        ShowLoadingOrInternetConnectionProblemPopUp(waitingForRequest);
    }

    protected void switchToRoomsList(RoomsList roomsList)
    {
        Color normalColor = Color.white;
        Color inactiveColor = new Color(0.7058824f, 0.7058824f, 0.7058824f);

        // Both colour blocks are copied from the saved games tab button. The first gets white and
        // the second the dimmed colour as its normal colour, and the switch gives the white block
        // to the selected tab. For example, with OpenRooms the saved tab receives the dimmed block
        // and the open tab the white one.
        ColorBlock savedGamesColorBlock = savedGamesTabButton.colors;
        ColorBlock openRoomsColorBlock = savedGamesTabButton.colors;
        savedGamesColorBlock.normalColor = normalColor;
        openRoomsColorBlock.normalColor = inactiveColor;



        currentRoomsList = roomsList;
        
        savedGamesPanel.gameObject.SetActive(currentRoomsList == RoomsList.SavedGames);
        openRoomsPanel.gameObject.SetActive(currentRoomsList == RoomsList.OpenRooms);

        switch(currentRoomsList)
        {
            case RoomsList.SavedGames:
                savedGamesTabButton.targetGraphic.GetComponent<Image>().sprite = selectedTabSprite;
                openRoomsTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;

                savedGamesTabButton.colors = savedGamesColorBlock;
                openRoomsTabButton.colors = openRoomsColorBlock;
                break;
            case RoomsList.OpenRooms:
                savedGamesTabButton.targetGraphic.GetComponent<Image>().sprite = normalTabSprite;
                openRoomsTabButton.targetGraphic.GetComponent<Image>().sprite = selectedTabSprite;

                savedGamesTabButton.colors = openRoomsColorBlock;
                openRoomsTabButton.colors = savedGamesColorBlock;
                break;
        }

        // Redraws so the empty-state controls match the tab now shown.
        refreshLists();
    }

    private System.Collections.IEnumerator refreshingPanelLoop()
    {
        refreshingListLoopActive = true;
        // The counter starts at 0, so the first pass already requests a refresh (0 becomes -1,
        // then is reset to 10). After that, a request goes out every 10 passes while the local
        // redraw runs on every pass.
        int openSavedGamesRefreshCounter = 0;

        while (refreshingListLoopActive)
        {
            // While the helper reports that the client cannot join, both the request and the
            // redraw are skipped and the counter is paused.
            if (MultiplayerHelper.Instance.IsLocalClientAbleToJoinRoom)
            {
                openSavedGamesRefreshCounter--;

                if (openSavedGamesRefreshCounter <= 0)
                {
                    openSavedGamesRefreshCounter = 10;
                    MultiplayerHelper.Instance.RefreashOpenSavedRoomsList();
                }

                refreshLists();
            }

            // WaitForSeconds uses scaled time, so the interval follows Time.timeScale.
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Redraws from the lists the helper returns now; unlike refreshingPanelLoop, it asks the
    /// helper for no refresh.
    /// </summary>
    private void refreshLists()
    {
        System.Collections.Generic.List<RoomGameInfo> savedGamesList = MultiplayerHelper.Instance.GetSavedGamesInfo();
        System.Collections.Generic.List<RoomGameInfo> openRoomsList = MultiplayerHelper.Instance.GetOpenRoomsList();

        updateDisplayingLists(savedGamesList, openRoomsList);
    }

    private void updateDisplayingLists(System.Collections.Generic.List<RoomGameInfo> savedGamesList, System.Collections.Generic.List<RoomGameInfo> openRoomsList)
    {
        bool isAnyFilterOn = filterRoomsPanel.IsAnyFilterOn;

        // The limit check uses the unfiltered saved count. At GamesForPlayerLimit or more, both
        // create buttons are disabled and open rooms are drawn with selectable false. For example,
        // with a limit of 5 and 5 saved games, both buttons turn non-interactive.
        bool isSavedGamesListFull = savedGamesList.Count >= MultiplayerHelper.GamesForPlayerLimit;

        confirmButton.interactable = !isSavedGamesListFull;
        createRoomButton.interactable = !isSavedGamesListFull;


        amountOfSavedGamesLabel.text = savedGamesList.Count.ToString();
        amountOfOpenRoomsLabel.text = openRoomsList.Count.ToString();

        if (isAnyFilterOn)
        {
            savedGamesList = filterRoomsPanel.FilterRoomsList(savedGamesList);
            openRoomsList = filterRoomsPanel.FilterRoomsList(openRoomsList);
        }

        // Saved games stay selectable even when the limit is reached.
        savedGamesPanel.UpdateDisplayingList(savedGamesList, isAnyFilterOn, true);
        openRoomsPanel.UpdateDisplayingList(openRoomsList, isAnyFilterOn, !isSavedGamesListFull);

        // The empty-state check uses the filtered list of the current tab. With filters on it
        // offers show-all; without filters it offers room creation.
        if ((currentRoomsList == RoomsList.OpenRooms && openRoomsList.Count == 0) ||
            (currentRoomsList == RoomsList.SavedGames && savedGamesList.Count == 0))
        {
            noRoomsFoundLabel.gameObject.SetActive(true);
            showAllRoomsButton.gameObject.SetActive(isAnyFilterOn);
            createRoomButton.gameObject.SetActive(!isAnyFilterOn);
        }
        else
        {
            noRoomsFoundLabel.gameObject.SetActive(false);
            showAllRoomsButton.gameObject.SetActive(false);
            createRoomButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets the filters without hiding the filter panel.
    /// </summary>
    private void cleanAllFilters()
    {
        filterRoomsPanel.ClearAllFillters();
        refreshLists();
    }
}
