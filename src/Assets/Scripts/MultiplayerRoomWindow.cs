/*
 * Drives the lobby screen for one online room. It shows the room's settings, a fixed five-row
 * player list and a status line, and offers play, join (pick a colour) and abandon actions.
 * OnEnable subscribes to MultiplayerHelper and SessionManager events, fills the controls once and
 * starts a coroutine that polls MultiplayerHelper every 0.65 seconds to refresh the players and
 * buttons. The polling loop marks the local player ready as soon as a colour is assigned, so
 * taking a colour is what readies the player. When the connection is lost the loop ends and either
 * leaves the window or, during a session renewal, waits for OnRenewSessionnResult to restart it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerRoomWindow : MultiplayerWindowTemplate
{
	[SerializeField]
	private MainMenuWindowTemplate openRoomsWindow;
	[SerializeField]
	protected GameObject playerListElementPrefab;
	[SerializeField]
	protected Text roomNameLabel;
	[SerializeField]
	protected Button abandonButton;
	[SerializeField]
	protected Button playButton;
	[SerializeField]
	protected Button joinButton;
	[SerializeField]
	protected Localize gameStatusLabelLocalization;
	[SerializeField]
	protected LayoutGroup playersListContainer;
	[SerializeField]
	protected Image mapIcon;
	[SerializeField]
	protected Text mapNameLabel;
	[SerializeField]
	protected Text playersAmountLabel;
	[SerializeField]
	protected Text roundsAmountLabel;
	[SerializeField]
	protected Localize syncStateLocalization;
	[SerializeField]
	protected Image goodTokensIcon;
	[SerializeField]
	protected Image threeGamesSetIcon;
	[SerializeField]
	protected Image mountainsIcon;
	[SerializeField]
	protected Image passwordProtectionIcon;

	/// <summary>
	/// Set true when the polling coroutine starts and false once it finds the player no longer
	/// connected in a room; the while loop rereads it on every pass.
	/// </summary>
	private bool refreshingWindowLoopActive = false;

	private const string confirmLeaveRoomLocalizationKey = "ConfirmLeaveRoomKey";
	private const string abandonLocalizationKey = "AbandonKey";
	private const string notStartedGameLocalizationKey = "NotStartedGameKey";
	private const string minimumNumberOfPlayersIsNeededLocalizationKey = "MinimumNumberOfPlayersIsNeeded";
	private const string allPlayersMustBeReadyLocalizationKey = "AllPlayersMustBeReady";
	private const string startGameWhenYouAreReadyLocalizationKey = "StartGameWhenYouAreReady";
	private const string allYourFriendsHaveLeftYouKey = "allYourFriendsHaveLeftYou";

	/// <summary>
	/// Row components for the player list. refreshPlayersList creates them lazily and never removes
	/// them, and OnSelectPlayer matches clicks against them by reference.
	/// </summary>
	private List<MultiplayerPlayerListElement> players = new List<MultiplayerPlayerListElement>();

	protected void Awake()
	{
		base.Awake();

		// Each button is wired only if it is assigned, so a missing button does not stop Awake.
		if(abandonButton != null)
		{
			abandonButton.onClick.AddListener(() => { OnAbandonButtonClicked(); });
		}
		if(playButton != null)
		{
			playButton.onClick.AddListener(() => { OnPlayButtonClicked(); });
		}
		if(joinButton != null)
		{
			joinButton.onClick.AddListener(() => { OnJoinButtonClicked(); });
		}
	}

	protected void Start()
	{
		base.Start();
	}

	protected void OnEnable()
	{
		base.OnEnable();
		// Back navigation from this window returns to the open rooms list.
		previousWindow = openRoomsWindow;
		MultiplayerHelper.Instance.OnOtherPlayerJoined += new MultiplayerHelper.OnOtherPlayerJoinedHanlder(OnOtherPlayerJoined);
		MultiplayerHelper.Instance.OnOtherPlayerLeft += new MultiplayerHelper.OnOtherPlayerLeftHanlder(OnOtherPlayerLeft);
		MultiplayerHelper.Instance.OnGameStarted += new MultiplayerHelper.OnGameStartedHandler(OnGameStarted);
		SessionManager.Instance.OnRenewSessionnResult += new SessionManager.OnRenewSessionnResultHandler(OnRenewSessionnResult);

		// Room settings are filled once here, because the polling loop refreshes only the
		// player-related controls and the buttons.
		refreshRoomDetailsControls();
		updateButtonsAndGameStatus();
		StartCoroutine(refreshingWindowLoop());
		MultiplayerHelper.Instance.SetLocalPlayerReadyToPlayIfGameWasRestarted();
	}

	protected void OnDisable()
	{
		base.OnDisable();
		// Each unsubscribe is skipped when the singleton is already gone. Removing a newly built
		// delegate still detaches the handler because delegates compare equal by target and
		// method.
		if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
		{
			MultiplayerHelper.Instance.OnOtherPlayerJoined -= new MultiplayerHelper.OnOtherPlayerJoinedHanlder(OnOtherPlayerJoined);
			MultiplayerHelper.Instance.OnOtherPlayerLeft -= new MultiplayerHelper.OnOtherPlayerLeftHanlder(OnOtherPlayerLeft);
			MultiplayerHelper.Instance.OnGameStarted -= new MultiplayerHelper.OnGameStartedHandler(OnGameStarted);
		}

		if (SessionManager.IsInstanceActive)
		{
			SessionManager.Instance.OnRenewSessionnResult -= new SessionManager.OnRenewSessionnResultHandler(OnRenewSessionnResult);
		}
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// A player who is already ready leaves at once via LeaveRoom(false). Otherwise a confirmation
	/// popup is shown, and a confirmed answer leaves via LeaveRoom(true) in
	/// OnCloseAbandonConfirmationPopupWindow.
	/// </summary>
	protected override void OnBackButtonClicked()
	{
		if (MultiplayerHelper.Instance.IsLocalPlayerReadyToPlay())
		{
			bool instantOperation = MultiplayerHelper.Instance.LeaveRoom(false);
			ShowLoadingOrInternetConnectionProblemPopUp(instantOperation);
		}
		else
		{
			string question = Localization.Get(confirmLeaveRoomLocalizationKey);
			PopUpWindowWithMessage.Instance.Show(question, Localization.Get(abandonLocalizationKey), OnCloseAbandonConfirmationPopupWindow);
		}
	}

	private void OnOtherPlayerJoined(object sender, string roomName, int amountOfPlayersInRoom)
	{
		refreshPlayerRelatedControls();
	}

	private void OnOtherPlayerLeft(object sender, string roomName, int amountOfPlayersInRoom)
	{
		refreshPlayerRelatedControls();
		// Checked after the refresh, so the player list already reflects the departure when the
		// popup appears.
		if(MultiplayerHelper.Instance.IsOnlyPlayerInClosedRoom())
		{
			PopUpWindowWithMessage.Instance.Show(Localization.Get(allYourFriendsHaveLeftYouKey));
		}
	}

	private void OnGameStarted(object sender)
	{
		// The started game is counted in stored preferences before the multiplayer game scene is
		// loaded.
		GlobalPrefs.IncreaseStartedGamesCounter();
		SceneLoader.Instance.LoadMultiplayerGame(true);
	}

	/// <summary>
	/// Called by the polling loop when the player is no longer connected in a room and no session
	/// renewal is running.
	/// </summary>
	private void OnRoomLeft()
	{
		CloseLoadingPopUpWindow();
		BackToPreviousWindow();
	}

	/// <summary>
	/// On success the buttons are refreshed and the polling loop, which stopped when the connection
	/// dropped, is started again. On failure the player is sent back to the main menu.
	/// </summary>
	private void OnRenewSessionnResult(object sender, bool success, string errorMessage)
	{
		CloseLoadingPopUpWindow();
		if (success)
		{
			updateButtonsAndGameStatus();
			StartCoroutine(refreshingWindowLoop());
		}
		else
		{
			ShowInternetConnectionProblemPopUp();
			backToMainMenu();
		}
	}

	/// <summary>
	/// A disconnection first tries to renew the session. If RenewSession returns true, a loading
	/// popup waits for OnRenewSessionnResult; otherwise the base class handles the disconnect.
	/// </summary>
	protected override void OnUserDisconnected(object sender)
	{
		if (SessionManager.Instance.RenewSession(true))
		{
			ShowLoadingPopUpWindow();
		}
		else
		{
			base.OnUserDisconnected(sender);
		}
	}

	private void OnCloseAbandonConfirmationPopupWindow(bool userconfirmedAction)
	{
		if (userconfirmedAction)
		{
			bool instantOperation = MultiplayerHelper.Instance.LeaveRoom(true);
			ShowLoadingOrInternetConnectionProblemPopUp(instantOperation);
		}
	}

	protected void OnSetReadyClicked()
	{
		MultiplayerHelper.Instance.SetLocalPlayerReadyToPlay();
	}

	/// <summary>
	/// Skips the colour picker when exactly one colour is free. Example: flags [false, true, false,
	/// false] give freeColorsAmount 1 and freeColorIndex 1, so colour index 1 is taken directly.
	/// With zero, two or more free colours the picker is shown instead.
	/// </summary>
	protected void OnJoinButtonClicked()
	{
		List<bool> availableFlags = getColorsAvailableFlags();

		int freeColorsAmount = 0;
		int freeColorIndex = -1;
		for (int i = 0; i < availableFlags.Count; ++i)
		{
			if (availableFlags[i])
			{
				freeColorsAmount++;
				freeColorIndex = i;
			}
		}
		if (freeColorsAmount == 1 && freeColorIndex != -1)
		{
			PlayerColor preferedColor = PlayerInfo.GetPlayerColorFromIndex(freeColorIndex);
			MultiplayerHelper.Instance.TakePlayerColorForLocalPlayer(preferedColor);
		}
		else
		{
			ColorSelectionPopUp.Instance.Show(availableFlags, OnPlayerColorSelectionConfirmed);
		}
	}

	protected void OnAbandonButtonClicked()
	{
		string question = Localization.Get(confirmLeaveRoomLocalizationKey);
		PopUpWindowWithMessage.Instance.Show(question, Localization.Get(abandonLocalizationKey), OnCloseAbandonConfirmationPopupWindow);
	}

	protected void OnPlayButtonClicked()
	{
		if (!MultiplayerHelper.Instance.StartGame(true))
		{
			Debug.Log("Game not started! Did everyone get ready? Are you the owner of the room?");
			ShowInternetConnectionProblemPopUp();
		}
		else
		{
			ShowLoadingPopUpWindow();
		}
	}

	/// <summary>
	/// Each pass checks the connection first. If the player is out of the room, the loop stops and,
	/// unless a session renewal is running (its result handler restarts the loop), leaves the
	/// window via OnRoomLeft.
	/// </summary>
	private IEnumerator refreshingWindowLoop()
	{
		refreshingWindowLoopActive = true;
		while(refreshingWindowLoopActive)
		{
			if(!MultiplayerHelper.Instance.IsConnectedAndInRoom)
			{
				refreshingWindowLoopActive = false;
				if(!SessionManager.Instance.IsSessionRenewing)
				{
					OnRoomLeft();
				}
				yield break;
			}
			refreshPlayerRelatedControls();
			updateButtonsAndGameStatus();
			var localPlayerInfo = MultiplayerHelper.Instance.GetMultiplayerPlayerInfoOfLocalPlayer();
			// A player who holds a colour but is not yet ready is marked ready. Taking a colour
			// through the join button or the picker therefore readies the player on the next pass.
			if (localPlayerInfo.PlayerColor != PlayerColor.NotAssigned && !localPlayerInfo.Ready)
			{
				MultiplayerHelper.Instance.SetLocalPlayerReadyToPlay();
			}
			yield return new WaitForSeconds(0.65f);
		}
	}

	/// <summary>
	/// Only a click on the local player's own row opens the colour picker, and only before that
	/// player is ready; clicks on other rows do nothing.
	/// </summary>
	protected void OnSelectPlayer(PlayerListElement sender)
	{
		for(int i = 0; i < players.Count; ++i)
		{
			if(object.ReferenceEquals(players[i], sender))
			{
				if(players[i].PlayerInfo.IsLocal && !MultiplayerHelper.Instance.IsLocalPlayerReadyToPlay())
				{
					List<bool> availableFlags = getColorsAvailableFlags();
					ColorSelectionPopUp.Instance.Show(availableFlags, OnPlayerColorSelectionConfirmed);
				}
				break;
			}
		}
	}

	protected void OnPlayerColorSelectionConfirmed(bool actionConfirmed, PlayerColor selectedPlayerColor)
	{
		if (actionConfirmed)
		{
			MultiplayerHelper.Instance.TakePlayerColorForLocalPlayer(selectedPlayerColor);
		}
	}

	/// <summary>
	/// Copies the helper's per-colour availability array into the list form that
	/// ColorSelectionPopUp.Show takes. The list indices are later turned into colours with
	/// PlayerInfo.GetPlayerColorFromIndex.
	/// </summary>
	protected List<bool> getColorsAvailableFlags()
	{
		bool[] isPlayerColorFree = MultiplayerHelper.Instance.GetAvailablePlayerColorsFlagsArray(null);
		List<bool> availableFlags = new List<bool>();
		for(int i = 0; i < isPlayerColorFree.Length; ++i)
		{
			availableFlags.Add(isPlayerColorFree[i]);
		}

		return availableFlags;
	}

	/// <summary>
	/// Picks the status key in priority order. A started game keeps the not-started default. If the
	/// game cannot start, the first matching reason wins: alone in a closed room, fewer than two
	/// players, then someone not ready. An owner who can start sees the start prompt instead.
	/// </summary>
	protected void updateButtonsAndGameStatus()
	{
		string gameStatusLabelKey = notStartedGameLocalizationKey;
		bool canGameBeStarted = MultiplayerHelper.Instance.CanGameBeStarted();
		if(MultiplayerHelper.Instance.IsGameStarted())
		{
		}
		else if(!canGameBeStarted)
		{
			int amountOfPlayersInRoom = MultiplayerHelper.Instance.GetAmountOfPlayerInRoom();
			if(MultiplayerHelper.Instance.IsOnlyPlayerInClosedRoom())
			{
				gameStatusLabelKey = allYourFriendsHaveLeftYouKey;
			}
			else if(amountOfPlayersInRoom < 2)
			{
				gameStatusLabelKey = minimumNumberOfPlayersIsNeededLocalizationKey;
			}
			else if(!MultiplayerHelper.Instance.AreAllPlayersReadyToPlay())
			{
				gameStatusLabelKey = allPlayersMustBeReadyLocalizationKey;
			}
			else
			{
				// Reached only when CanGameBeStarted is false but none of the known reasons apply;
				// the label keeps the not-started key.
				Debug.LogError("Nie opisany przypadek braku możlwiości rozpoczęcia gry online");
			}
		}
			
		// The owner always sees play, enabled only when the game can start, plus abandon.
		// Non-owners never see play.
		if (MultiplayerHelper.Instance.IsLocalPlayerRoomOwner())
		{
			playButton.gameObject.SetActive(true);
			playButton.interactable = canGameBeStarted;
			joinButton.gameObject.SetActive(false);
			abandonButton.gameObject.SetActive(true);

			if (canGameBeStarted)
			{
				gameStatusLabelKey = startGameWhenYouAreReadyLocalizationKey;
			}
		}
		else
		{
			playButton.gameObject.SetActive(false);
			// Join stays visible until the local player is ready, and abandon is shown exactly
			// when join is hidden. activeSelf is read after SetActive, so it reflects the state
			// just set.
			joinButton.gameObject.SetActive(!MultiplayerHelper.Instance.IsLocalPlayerReadyToPlay());
			abandonButton.gameObject.SetActive(!joinButton.gameObject.activeSelf);
		}

		gameStatusLabelLocalization.SetKey(gameStatusLabelKey);
	}

	protected void refreshRoomDetailsControls()
	{
		roomNameLabel.text = MultiplayerHelper.Instance.GetDisplayNameOfCurrentGame();

		// Only the first map number of the current game is shown, so the list must hold at least
		// one entry.
		MapData mapData = GlobalConsts.GetMapData(MultiplayerHelper.Instance.GetMapsNumbersOfCurrentGame()[0]);
		mapIcon.sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(mapData.MapIconSpriteName);
		mapNameLabel.text = mapData.MapName;

		syncStateLocalization.SetKey(MultiplayerHelper.Instance.IsSyncGame() ? "Synchronous" : "Asynchronous" );
		
		goodTokensIcon.gameObject.SetActive(MultiplayerHelper.Instance.HasCurrentRoomGoodTokensOn());
		threeGamesSetIcon.gameObject.SetActive(MultiplayerHelper.Instance.HasCurrentRoomThreeGamesSetOn());
		mountainsIcon.gameObject.SetActive(MultiplayerHelper.Instance.HasCurrentRoomMountainsOn());
		// A non-empty password marks the room as password protected.
		passwordProtectionIcon.gameObject.SetActive(!string.IsNullOrEmpty(MultiplayerHelper.Instance.GetPasswordOfCurrentGame()));
	}

	protected void refreshPlayerRelatedControls()
	{
		List<MultiplayerHelper.MultiplayerPlayerInfo> playersInfoList = MultiplayerHelper.Instance.GetMultiplayerPlayersInfoList();
		playersAmountLabel.text = playersInfoList.Count.ToString();
		// The rounds label follows the current player count.
		roundsAmountLabel.text = GameState.GetRoundsAmountForPlayersNumber(playersInfoList.Count).ToString();
		refreshPlayersList(playersInfoList);
	}

	/// <summary>
	/// Always keeps five rows. A missing row is instantiated when i reaches players.Count, and rows
	/// past the player data get a blank MultiplayerPlayerInfo. Example: with three players on the
	/// first call, rows 0 to 4 are created and rows 3 and 4 are blanked. Player entries beyond the
	/// fifth are not shown.
	/// </summary>
	protected void refreshPlayersList(List<MultiplayerHelper.MultiplayerPlayerInfo> playersInfoList)
	{
		for(int i = 0; i < 5; ++i)
		{
			if(i == players.Count)
			{
				GameObject newListElementGameObject = Instantiate(playerListElementPrefab, playersListContainer.transform, false);
				players.Add(newListElementGameObject.GetComponent<MultiplayerPlayerListElement>());
			}
			if(i < playersInfoList.Count)
			{
				players[i].SetPlayerInfo(playersInfoList[i]);
			}
			else
			{
				players[i].SetPlayerInfo(new MultiplayerHelper.MultiplayerPlayerInfo());
			}
		}
	}
}
