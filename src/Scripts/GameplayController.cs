/*
 * Runs the gameplay scene of a turn-based board game: it waits for the shared GameState,
 * subscribes to the UI panels, board maps, regions and continents, the AI helper and, in online
 * games, the multiplayer and session singletons, then sends clicks, AI results and remote messages
 * through GameState and refreshes the views afterwards. A game goes through bidding (proceedBid,
 * OnBidAction, EndBid), choosing the first player, and the action phase, where a card is selected
 * and moves are made until EndPlayersTurn passes control on through proceedEndTurn. AI turns,
 * remote turns and replays all take the same path, proceedAIOrNotLocalPlayerTurn, which animates
 * one recorded turn. The proceedingOperation field tracks a multi-click action in progress or a
 * running replay; a replay blocks input, autosaves, network sends and the turn timer. When state
 * and incoming data disagree, reloadCurrentGame reloads the scene and sets a static flag that
 * survives the reload.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameplayController : MonoBehaviour {
	[SerializeField] AIHelper 
		aiHelper;
	[SerializeField] TutorialController
		tutorialController;
	[SerializeField] AchievementsManager
		achievementsManager;

	[SerializeField] MenuButton
		menuButton;
	[SerializeField] CurrentPlayerPanel 
		currentPlayerPanel;
	[SerializeField] PlayersPanel 
		playersPanel;
	[SerializeField] CardsPanel 
		cardsPanel;
	[SerializeField] ChoosePlayerPanel 
		choosePlayerPanel;
	[SerializeField] ChooseActionsPanel
		chooseActionsPanel;
	[SerializeField] ExpectedActionsPanel 
		expectedActionsPanel;
	[SerializeField] BidAndOrderPanel
		bidAndOrderPanel;
	[SerializeField] HintPanel 
		hintPanel;
	[SerializeField] EndBidWindow
		endBidWindow;
	[SerializeField] LastRoundNotificationPanel
		lastRoundNotificationPanel;
	[SerializeField] EndGamePanel
		endGamePanel;
	[SerializeField] Button
		undoMoveButton;
	[SerializeField] Button
		endTurnButton;
	[SerializeField] Button
		showResultsButton;
	[SerializeField] Animator
		showResultsGlowAnimator;
	[SerializeField] Animator
		endTurnButtonGlowAnimator;
	[SerializeField] MainCanvasManager 
		mainCanvasManager;
	[SerializeField] SelectionShade
		selectionShade;
	
	/// <summary>
	/// Null until the Start coroutine finds GameState.GameStateInstance, so handlers that can run
	/// earlier, such as Update, OnEndTurnClicked and the menu handlers, check it before use.
	/// </summary>
	GameState	gameState;

	/// <summary>
	/// Filled in Start in the same order as Board.GetRegions(); the selection, glow, refresh and
	/// animation checks all loop over this list.
	/// </summary>
	List<RegionView> regionsViews = new List<RegionView>();

	/// <summary>
	/// Set at the end of each region click that is handled while no pop-up covers the board. It is
	/// the source region of a two-click army move and the target region of a destroy action once a
	/// player has been chosen.
	/// </summary>
	Region lastClickedRegion;

	/// <summary>
	/// Delay in seconds between the animated steps of an AI, remote or replayed turn, and before an
	/// animated first-player choice.
	/// </summary>
	const float aiOrNotLocalPlayerBaseWaitTime = 0.85f;

	/// <summary>
	/// The multi-step interaction the local human is in the middle of. None means the next click
	/// starts a fresh action. ReplayMoves marks a running replay, which turns off input, autosaves,
	/// network sends and timers.
	/// </summary>
	enum ProceedingOperation{
		None,
		MoveArmiesAction,
		DestroyArmyAction,
		SelectingPlayerForSettlers,
		DecidingIfClaimBuilders,
		ReplayMoves //odtwarzanie ruchów po loadzie
	}
	ProceedingOperation proceedingOperation;

	/// <summary>
	/// Static so that it outlives the scene reload started by reloadCurrentGame. While it is true,
	/// Start skips the automatic replay of an online action phase, and
	/// proceedAIOrNotLocalPlayerTurn treats a rejected move as recoverable: it shows an error
	/// pop-up and ends the turn instead of reloading again. It is cleared when that pop-up closes
	/// and in loadMainMenu.
	/// </summary>
	static bool reloadedWithError = false;

	/// <summary>
	/// Raised while RestartGame or StartNewGameInSet rebuild the board, so the burst of
	/// owner-change events plays no conquer sounds and sets no glows one by one;
	/// refreshAllRegionsAndContinentsGlows then recomputes all of them at once.
	/// </summary>
	bool ignoreOwnerChangedEvents;

	public GameState GameState
    {
        get
        {
            return gameState;
		}
        private set
        {
            gameState = value;
        }
    }

	/// <summary>
	/// True when a chooser, message, surrender pop-up or presented card covers the board. In that
	/// case a region click only dismisses what is open, and the expected-actions panel is set up
	/// without interaction.
	/// </summary>
	public bool IsAnyPopUpActive
    {
		get
        {
			return choosePlayerPanel.IsVisbile
				|| chooseActionsPanel.IsWindowVisbile
				|| PopUpWindowWithMessage.Instance.IsVisbile
				|| PopUpWindowPlayerSurrender.Instance.IsVisbile
				|| cardsPanel.IsAnyCardPresented;
        }
    }

	public MainCanvasManager MainCanvasManager
    {
        get
        {
			return mainCanvasManager;
        }
    }

    /// <summary>
    /// The show-results button may be unassigned in the scene, so the listener is only added when
    /// the reference exists.
    /// </summary>
    void Awake() {
		if (showResultsButton != null) {
			showResultsButton.onClick.AddListener (()=>OnShowResultsClicked());
		}
	}

	/// <summary>
	/// Runs as a coroutine. Event subscriptions that do not need state come first; the code then
	/// waits at least one frame and polls until GameState.GameStateInstance exists, and only after
	/// that makes the state-dependent subscriptions and draws the initial board.
	/// </summary>
	System.Collections.IEnumerator Start() {
		aiHelper.OnAIPlayerTurnCalculationReady += OnAIOrNotLocalPlayerCompletedTurn;
		tutorialController.OnCloseTutorialMessagePopUpWindow += OnCloseTutorialMessagePopUpWindow;

		cardsPanel.OnCardSelected += OnCardSelected;
		cardsPanel.OnCardPresented += OnCardPresented;
		cardsPanel.OnExpansionCardPresented += OnExpansionCardPresented;
		cardsPanel.OnCardHide += OnCardHide;
		cardsPanel.OnExpansionCardSelected += OnExpansionCardSelected;

		choosePlayerPanel.OnPlayerSelected += OnPlayerSelected;

		expectedActionsPanel.OnAddShipOptionSelected += OnAddShipOptionSelected; 
		expectedActionsPanel.OnSkipActionSelected += OnSkipActionSelected;

		bidAndOrderPanel.OnBidLevelConfirmed += OnBidAction;
		bidAndOrderPanel.OnBidResultsConfirmed += OnCloseEndBidWindow;
		bidAndOrderPanel.OnSelectFirstPlayerConfirmed += OnSelectFirstPlayerConfirmed;

		endGamePanel.OnNextGameClicked += OnNextGameClicked;
		endGamePanel.OnRestartGameClicked += OnStartAgainClicked;
		endGamePanel.OnBackToMenuClicked += OnBackToMenuClicked;
		endGamePanel.OnEndGamePanelClosed += OnEndGamePanelClosed;

		currentPlayerPanel.OnPlayerIconClicked += OnPlayerIconClicked;

		menuButton.OnMenuButtonClicked += OnMenuButtonClicked;

		// The gameplay menu singleton may be missing; OnDestroy makes the same check before
		// removing these handlers.
		if(PopUpGameplayMenu.Instance!=null){
			PopUpGameplayMenu.Instance.OnBackToMenuClicked += OnBackToMenuClicked;
			PopUpGameplayMenu.Instance.OnRestartGameClicked += OnStartAgainClicked;
			PopUpGameplayMenu.Instance.OnSurrenderClicked += OnGiveUpClicked;
			PopUpGameplayMenu.Instance.OnReplayClicked += OnReplayClicked;
			PopUpGameplayMenu.Instance.OnHelpClicked += OnHelpClicked;
			PopUpGameplayMenu.Instance.OnSettingsClicked += OnSettingsClicked;
		}

		yield return new WaitForEndOfFrame ();

		// Each failed check waits one more end of frame; the loop ends only when the instance has
		// been found.
		while (gameState == null) {
			if (GameState.GameStateInstance != null) {
				gameState = GameState.GameStateInstance;
			} else {
				yield return new WaitForEndOfFrame ();
			}
		}

		GlobalPrefs.LastGameWasOnline = gameState.MultiplayerGame;

		cardsPanel.ExpansionCardsPanelVisible = gameState.MountainsBuildersSettlersGame;

		// Remote bids reuse OnBidAction and remote turns reuse OnAIOrNotLocalPlayerCompletedTurn,
		// so a player on another device is animated the same way as an AI player.
		if (gameState.MultiplayerGame) {
			MultiplayerHelper.Instance.OnOtherPlayerBid += OnBidAction;
			MultiplayerHelper.Instance.OnBidEnd += OnMultiplayerBidEnd;
			MultiplayerHelper.Instance.OnOtherPlayerCompletedTurn += OnAIOrNotLocalPlayerCompletedTurn;
			MultiplayerHelper.Instance.OnOtherPlayerSelectFirstPlayer += OnAIOrNotLocalPlayerSelectFirstPlayer;
			MultiplayerHelper.Instance.OnTurnTimeLimitReached += OnTurnTimeLimitReached;
            MultiplayerHelper.Instance.OnOtherPlayerJoined += OnOtherPlayerJoined;
            MultiplayerHelper.Instance.OnOtherPlayerLeft += OnOtherPlayerLeftRoom;
            MultiplayerHelper.Instance.OnOtherPlayerSurrender += OnPlayerSurrenderedInOnlineGame;
			MultiplayerHelper.Instance.OnUserDisconnected += OnUserDisconnected;

			SessionManager.Instance.OnRenewSessionnResult += OnRenewMultiplayerSessionnResult;
		}

		for (int i = 0; i < gameState.Board.Maps.Count; i++) {
			gameState.Board.Maps [i].OnMapClicked += OnMapClicked;
		}

		// For each region, the code caches its view, redraws it, hooks its click, owner and coin
		// events, and sets the initial glow and mountain marker from the current winning player,
		// where -1 means nobody.
		List<Region> boardRegions = gameState.Board.GetRegions ();
		for (int i = 0; i < boardRegions.Count; i++) {
			regionsViews.Add (boardRegions [i].GetComponent<RegionView> ());
			regionsViews [i].RefreshRegionView ();
			boardRegions [i].OnRegionClicked += OnRegionClicked;
			boardRegions [i].OnRegionOwnerHasChanged += OnRegionOwnerHasChanged;
			boardRegions [i].OnCoinsTakenInRegion += OnCoinsTakenInRegion;

			int playerOwnerIndex = regionsViews [i].RegionModel.GetWinningPlayerInRegion ();
			setupGlowOnRegion (regionsViews [i], playerOwnerIndex);
			setUpAdditionalPointMarkerColor (regionsViews [i], playerOwnerIndex);
		}

		List<Continent> boardContinents = gameState.Board.GetContinents ();
		for (int i = 0; i < boardContinents.Count; i++) {
			boardContinents [i].OnContinentOwnerHasChanged += OnContinentOwnerHasChanged;
			setupGlowOnContinent (boardContinents [i].ContinentView, boardContinents [i].GetWinningPlayerOnContinent ());
		}

		setCameraPositionToStartRegion ();
		menuButton.Refresh (false);

		// An online game loaded in the action phase is rolled back and replayed from the local
		// player's last activity, so the moves made by others are shown before play continues.
		// After an error reload, neither the replay nor any of the setup in the other branch runs
		// here.
		if (gameState.MultiplayerGame && gameState.GamePhase == GamePhase.Action) {
			if (!reloadedWithError) {
				playReplayFromLastMoveOfCurrentOrLocalPlayer ();
			}
		} else {
			setupUIForCurrentPlayer ();
			showOrHideLastRoundNotificationIfNeeded ();

			// Resumes the saved phase. Bid continues the auction. SelectPlayerToStartGame reopens
			// the first-player choice as if the bid-results window had just closed. Action asks
			// the AI for a turn when the current player is not human.
			switch (gameState.GamePhase) {
			case GamePhase.Bid:
				proceedBid ();
				break;
			case GamePhase.SelectPlayerToStartGame:
				OnCloseEndBidWindow (this);
				break;
			case GamePhase.Action:
				requestAIComplexTurnInfoIfCurrentPlayerIsAI ();
				break;
			}

			startMultiplayerTurnTimerIfNeeded ();
			// Short pause before the tutorial message or hint, so it appears after the scene has
			// settled.
			yield return new WaitForSeconds (0.4f);
			showTutorialMessageOrHintIfNeeded ();
		}

		// Zooms out only in round 1 during the bid phase; see canZoomOut.
		zoomOutIfNeeded ();
	}

	/// <summary>
	/// Handles Escape. On a local human's turn outside a replay, the first press cancels a
	/// half-done operation or closes a presented card; otherwise, including during replays and
	/// other players' turns, the key toggles the gameplay menu.
	/// </summary>
	void Update(){

		if (Input.GetKeyDown (KeyCode.Escape)) {
			if (proceedingOperation != ProceedingOperation.ReplayMoves && gameState!=null && isPlayerHumanAndLocal (gameState.CurrentPlayer.ID)) {
				if (proceedingOperation != ProceedingOperation.None || cardsPanel.IsAnyCardPresented) {
					abandonProceedingAction ();
					cardsPanel.HidePresentedCard (false);
					setupUIForCurrentPlayer ();
				} else {
					closePopUpGameplayMenuOrShowIfNotVisible ();
				}
			} else {
				closePopUpGameplayMenuOrShowIfNotVisible ();
			} 
		}
	}

	/// <summary>
	/// Removes the handlers that Start added to singletons which can outlive this object. The
	/// multiplayer and session handlers are removed only while the multiplayer helper instance is
	/// still active.
	/// </summary>
	void OnDestroy() {
		if (PopUpGameplayMenu.Instance != null) {
			PopUpGameplayMenu.Instance.OnBackToMenuClicked -= OnBackToMenuClicked;
			PopUpGameplayMenu.Instance.OnRestartGameClicked -= OnStartAgainClicked;
			PopUpGameplayMenu.Instance.OnSurrenderClicked -= OnGiveUpClicked;
			PopUpGameplayMenu.Instance.OnReplayClicked -= OnReplayClicked;
			PopUpGameplayMenu.Instance.OnHelpClicked -= OnHelpClicked;
			PopUpGameplayMenu.Instance.OnSettingsClicked -= OnSettingsClicked;
		}

		if (MultiplayerHelper.IsMultiplayerHelperInstanceActive) {
			MultiplayerHelper.Instance.OnOtherPlayerBid -= OnBidAction;
			MultiplayerHelper.Instance.OnBidEnd -= OnMultiplayerBidEnd;
			MultiplayerHelper.Instance.OnOtherPlayerCompletedTurn -= OnAIOrNotLocalPlayerCompletedTurn;
			MultiplayerHelper.Instance.OnOtherPlayerSelectFirstPlayer -= OnAIOrNotLocalPlayerSelectFirstPlayer;
			MultiplayerHelper.Instance.OnTurnTimeLimitReached -= OnTurnTimeLimitReached;
            MultiplayerHelper.Instance.OnOtherPlayerJoined -= OnOtherPlayerJoined;
            MultiplayerHelper.Instance.OnOtherPlayerLeft -= OnOtherPlayerLeftRoom;
            MultiplayerHelper.Instance.OnOtherPlayerSurrender -= OnPlayerSurrenderedInOnlineGame;
			MultiplayerHelper.Instance.OnUserDisconnected -= OnUserDisconnected;

			SessionManager.Instance.OnRenewSessionnResult -= OnRenewMultiplayerSessionnResult;
		}
	}

	/// <summary>
	/// Offline, being Human is enough, since several humans can share one device. Online, a human
	/// must also belong to this device. A human on another device therefore counts as not local,
	/// and that player's turns arrive and are animated like AI turns.
	/// </summary>
	bool isPlayerHumanAndLocal(int playerId){
		bool result = gameState.Players [playerId].PlayerType == PlayerType.Human;
		if (result && gameState.MultiplayerGame) {
			result = MultiplayerHelper.Instance.IsPlayerWithGivenGameIdLocal (playerId);
		}

		return result;
	}

	/// <summary>
	/// Central UI refresh, called after most state changes in this class. Controls are interactive
	/// only for a local human in the action phase and never during a replay. It refreshes the
	/// panels, the card selectability, the undo and end-turn buttons, the expected-actions panel
	/// and the region highlights, then the show-results button.
	/// </summary>
	void setupUIForCurrentPlayer(){
		
		bool buttonsInteractabilty = isPlayerHumanAndLocal (gameState.CurrentPlayer.ID) && gameState.GamePhase == GamePhase.Action;
		if (proceedingOperation == ProceedingOperation.ReplayMoves) {
			buttonsInteractabilty = false;
		}

		currentPlayerPanel.Refresh ();
		playersPanel.Refresh ();

		// Cards can be picked only when the state expects a card selection and the controls are
		// interactive.
		cardsPanel.Refresh(gameState.IsCardSelectionOperationExpected && buttonsInteractabilty, playersPanel);
		cardsPanel.SetSelectableCardsState (buttonsInteractabilty && gameState.IsCardSelectionOperationExpected, buttonsInteractabilty);

		refreshUndoAndEndTurnButtons (buttonsInteractabilty);

		if (gameState.IsAnyActionExpected) {
			PlayerColor currentPlayerColor = gameState.CurrentPlayer.PlayerColor;

			if (expectedActionsPanel.IsVisbile) {
				expectedActionsPanel.SetupWindow (gameState.GetExpectedActions (), currentPlayerColor, buttonsInteractabilty && !IsAnyPopUpActive );
			} else {
				expectedActionsPanel.ShowAndSetupWindow (gameState.GetExpectedActions (), currentPlayerColor,  buttonsInteractabilty && !IsAnyPopUpActive);
			}

			// Highlights are rebuilt only when nothing is in progress; during MoveArmiesAction the
			// neighbour highlight of the chosen source region must stay.
			if (proceedingOperation == ProceedingOperation.None) {
				deselectAllRegions ();

				if (isPlayerHumanAndLocal (gameState.CurrentPlayer.ID)) {
					selectRegionsForAction (gameState.GetExpectedActionInfo ().ActionType);
				}
			}

			// The builders decision is asked through a message pop-up. Setting
			// DecidingIfClaimBuilders first stops the next refresh from opening the pop-up again,
			// and lets abandonProceedingAction know it may close that pop-up.
			if (gameState.GetExpectedActionInfo ().ActionType == ActionType.DecideIfClaimBuilders 
				&& isPlayerHumanAndLocal(gameState.CurrentPlayer.ID) 
				&& proceedingOperation == ProceedingOperation.None) {
				
				proceedingOperation = ProceedingOperation.DecidingIfClaimBuilders;
				PopUpWindowWithMessage.Instance.Show(Localization.Get("DecideIfClaimBuilders"), string.Empty, OnUserDecideIfClaimBuildersCard);
			}

		} else {
			if (expectedActionsPanel.IsVisbile) {
				deselectAllRegions ();	
				expectedActionsPanel.CloseWindow ();
			}
		}

		refreshShowResultsButton();
	}

	/// <summary>
	/// The buttons are visible only in the action phase. Undo is enabled when there is a move to
	/// undo or a card has already been chosen; end turn is enabled only once no card selection is
	/// pending. Neither is enabled after the game ends. For example, at the start of a turn with no
	/// card chosen and no moves, both buttons are disabled.
	/// </summary>
	void refreshUndoAndEndTurnButtons(bool actionPhaseControlsInteractable){
		((RectTransform)undoMoveButton.transform).gameObject.SetActive (gameState.GamePhase == GamePhase.Action);
		((RectTransform)endTurnButton.transform.parent).gameObject.SetActive (gameState.GamePhase == GamePhase.Action);

		bool undoMoveButtonInteractiveStateBefore = undoMoveButton.interactable;
		bool endTurnButtonInteractiveStateBefore = endTurnButton.interactable;

		undoMoveButton.interactable = actionPhaseControlsInteractable && ( gameState.IsAnyMoveToUndo || !gameState.IsCardSelectionOperationExpected) && !gameState.IsCurrentGameEnded;
		endTurnButton.interactable = actionPhaseControlsInteractable && !gameState.IsCardSelectionOperationExpected && !gameState.IsCurrentGameEnded;

		// Shows the skip icon while more than one expected action remains, and the confirm icon
		// otherwise.
		endTurnButton.image.sprite = gameState.IsAnyActionExpected && gameState.NumberOfExpectedActions>1 ? QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("btn_skip")
																										  : QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName("btn_confirm");

		// Glows only when the turn can be ended and no action is left to do.
		endTurnButtonGlowAnimator.SetBool ("Glow On", endTurnButton.interactable && !gameState.IsAnyActionExpected);

		// When a button turns interactable, it is disabled and enabled again so the component runs
		// its enable logic and redraws its state.
		if (!undoMoveButtonInteractiveStateBefore && undoMoveButton.interactable) {
			undoMoveButton.enabled = false;
			undoMoveButton.enabled = true;
		}

		if (!endTurnButtonInteractiveStateBefore && endTurnButton.interactable) {
			endTurnButton.enabled = false;
			endTurnButton.enabled = true;
		}
	}

	/// <summary>
	/// The button appears once the current game has ended or from the second game of a set onward.
	/// Its glow is set only while the animator object is active, and it glows while an ended game's
	/// results panel is not open.
	/// </summary>
	void refreshShowResultsButton(){
		if(showResultsButton!=null && gameState!=null){
			((RectTransform)showResultsButton.transform).gameObject.SetActive(gameState.IsCurrentGameEnded || gameState.GameNumber>1);
			if(showResultsGlowAnimator!=null && ((RectTransform)showResultsGlowAnimator.transform).gameObject.activeInHierarchy){
				showResultsGlowAnimator.SetBool("Glow On", gameState.IsCurrentGameEnded && !endGamePanel.IsVisbile);
			}
		}
	}

	/// <summary>
	/// Returns true when the turn pop-up was shown. Callers then leave the hint to
	/// OnClosePlayerTurnPopUpWindow; on false they show the hint at once.
	/// </summary>
	bool showPlayerTurnPopUpIfPlayerIsHumanAndLocal(){
		bool result = false;

		if (proceedingOperation != ProceedingOperation.ReplayMoves && gameState != null && isPlayerHumanAndLocal(gameState.CurrentPlayer.ID)) {
			PopUpWindowPlayerTurn.Instance.Show (gameState.CurrentPlayer, OnClosePlayerTurnPopUpWindow);
			result = true;
		}

		return result;
	}

	/// <summary>
	/// The banner shows when RemainingRoundsAmount is 0 and the game has not ended; in every other
	/// case it is hidden.
	/// </summary>
	void showOrHideLastRoundNotificationIfNeeded(){
		if (gameState.RemainingRoundsAmount == 0 && !gameState.IsCurrentGameEnded) {
			lastRoundNotificationPanel.Show ();
		} else {
			lastRoundNotificationPanel.Hide ();
		}
	}

	/// <summary>
	/// Highlights the regions where the expected action can start, and fades the shade in only if
	/// at least one is highlighted. BuildCity and PlaceNewArmies highlight nothing when the
	/// player's city or troop stock is 0. DestroyArmies highlights any region holding troops of any
	/// player. Other action types highlight nothing, so the shade fades out.
	/// </summary>
	void selectRegionsForAction(ActionType actionType){
		int selectedRegionsAmount = 0;

		if (actionType == ActionType.BuildCity) {
			if(gameState.CurrentPlayer.AvailableCities>0){
				for (int i = 0; i < regionsViews.Count; i++) {
					if (regionsViews [i].RegionModel.CanPlayerBuildCityInRegion (gameState.CurrentPlayer.ID)) {
						regionsViews [i].SetSelectionState (true);
						selectedRegionsAmount += 1;
					}
				}
			}
		} else if (actionType == ActionType.MoveArmies || actionType == ActionType.MoveArmiesOverWater) {
			for (int i = 0; i < regionsViews.Count; i++) {
				if (regionsViews [i].RegionModel.CanPlayerMoveTroopsFromRegion (gameState.CurrentPlayer.ID, actionType == ActionType.MoveArmiesOverWater)) {
					regionsViews [i].SetSelectionState (true);
					selectedRegionsAmount += 1;
				}
			}
		} else if (actionType == ActionType.PlaceNewArmies) {
			if (gameState.CurrentPlayer.AvailableTroops > 0) {
				for (int i = 0; i < regionsViews.Count; i++) {
					if (regionsViews [i].RegionModel.CanPlayerRecruitInRegion (gameState.CurrentPlayer.ID, gameState.SettlersTargetPlayerId)) {
						regionsViews [i].SetSelectionState (true);
						selectedRegionsAmount += 1;
					}
				}
			}
		} else if (actionType == ActionType.DestroyArmies) {
			for (int i = 0; i < regionsViews.Count; i++) {
				List<int> playersInRegion = regionsViews [i].RegionModel.GetPlayersWithTroopsInRegion ();
				if (playersInRegion.Count > 0) {
					regionsViews [i].SetSelectionState(true);
					selectedRegionsAmount += 1;
				}
			}
		}

		if (selectedRegionsAmount > 0) {
			selectionShade.FadeIn ();
		} else {
			selectionShade.FadeOut ();
		}
	}

	/// <summary>
	/// Also stops the arrow animations that the first click of an army move started.
	/// </summary>
	void deselectAllRegions(){
		for (int i = 0; i < regionsViews.Count; i++) {
			regionsViews [i].SetSelectionState (false);
			regionsViews [i].StopArrowsAnimation ();
		}

		selectionShade.FadeOut ();
	}

	void refreshAllRegionsViews(){
		for (int i = 0; i < regionsViews.Count; i++) {
			regionsViews [i].RefreshRegionView ();
		}
	}

	/// <summary>
	/// Recomputes glows and mountain markers from the model instead of relying on owner-change
	/// events. Used after a board reset while those events are ignored, and at the start of a
	/// replay.
	/// </summary>
	void refreshAllRegionsAndContinentsGlows(){
		for (int i = 0; i < regionsViews.Count; i++) {
			int playerOwnerIndex = regionsViews [i].RegionModel.GetWinningPlayerInRegion ();
			setupGlowOnRegion (regionsViews[i], playerOwnerIndex);
			setUpAdditionalPointMarkerColor (regionsViews[i], playerOwnerIndex);
		}

		List<Continent> boardContinents = gameState.Board.GetContinents ();

		for (int i = 0; i < boardContinents.Count; i++) {
			setupGlowOnContinent (boardContinents[i].ContinentView, boardContinents[i].GetWinningPlayerOnContinent());
		}
	}

	/// <summary>
	/// Shared by the local bid panel and remote bids. It records the bid, then advances the
	/// auction, which can add AI bids and end the auction. The bid is forwarded to the network only
	/// when the bidder is on this device, so remote bids are not sent back. It is ignored outside
	/// the bid phase.
	/// </summary>
	void OnBidAction(object sender, int playerId, int bidLevel){
		if (gameState.GamePhase == GamePhase.Bid) {
			gameState.Bid (playerId, bidLevel);
			proceedBid ();
			if (gameState.MultiplayerGame) {
				if (MultiplayerHelper.Instance.IsPlayerWithGivenGameIdLocal (playerId)) {
					MultiplayerHelper.Instance.Bid (bidLevel);
				}
			}
		}
	}

	/// <summary>
	/// The end-of-bid message from the master client is handled in a coroutine, because it has to
	/// wait until all bids are known locally.
	/// </summary>
	void OnMultiplayerBidEnd(object sender, int winBidPlayerIndex){
		if (gameState.GamePhase == GamePhase.Bid) {
			StartCoroutine (proceedMultiplayerBidEnd (winBidPlayerIndex));
		}
	}

	/// <summary>
	/// A suggestedFirstPlayerId of -1 means no suggestion; a suggestion is passed on only when a
	/// local human won and no replay is running. For a non-human winner, the choice comes from
	/// aiHelper and is animated through OnAIOrNotLocalPlayerSelectFirstPlayer. A human winner on
	/// another device is handled when their network message arrives.
	/// </summary>
	void OnCloseEndBidWindow(object sender, int suggestedFirstPlayerId = -1){
		List <PlayerInfo> playersInGame = gameState.GetPlayersInGame ();
		bool userIsHumanAndWithoutTakingHisTurnWonBid = isPlayerHumanAndLocal (gameState.BidWinner.ID) && proceedingOperation != ProceedingOperation.ReplayMoves;	

		bidAndOrderPanel.PresentSelectFirstPlayer (playersInGame, gameState.BidWinner, userIsHumanAndWithoutTakingHisTurnWonBid ? suggestedFirstPlayerId : -1, userIsHumanAndWithoutTakingHisTurnWonBid);

		if (gameState.BidWinner.PlayerType != PlayerType.Human && proceedingOperation != ProceedingOperation.ReplayMoves) {
			int prefferedPlayerId = aiHelper.GetPreferredStartPlayer(gameState.BidWinner.ID);
			OnAIOrNotLocalPlayerSelectFirstPlayer (this, gameState.BidWinner.ID, prefferedPlayerId);
		}
	}

	/// <summary>
	/// During a replay, proceedReplay has already applied the choice, so the state is not changed
	/// again here. Otherwise the choice is applied, and only if GameState accepts it does the code
	/// refresh the UI, ask the AI, show the turn pop-up or a hint, send the choice and autosave.
	/// </summary>
	void OnSelectFirstPlayerConfirmed(object sender, int selectedPlayerID){
		bidAndOrderPanel.Hide ();

		if (proceedingOperation != ProceedingOperation.ReplayMoves && gameState.SelectPlayerToStartGameAfterBid (gameState.BidWinner.ID, selectedPlayerID)) {
			setupUIForCurrentPlayer ();
			requestAIComplexTurnInfoIfCurrentPlayerIsAI ();

			if (!showPlayerTurnPopUpIfPlayerIsHumanAndLocal ()) {
				showHintIfNeeded ();
			}

			if (gameState.MultiplayerGame) {
				// Only the device of the bid winner sends the choice to the other players.
				if (MultiplayerHelper.Instance.IsPlayerWithGivenGameIdLocal (gameState.BidWinner.ID)) {
					MultiplayerHelper.Instance.SelectFirstPlayer (selectedPlayerID);
				}
			}

			GameDataManager.MakeAutoSave (false);
		}

		startMultiplayerTurnTimerIfNeeded ();
		currentPlayerPanel.SwitchToPlayer (gameState.CurrentPlayer);
	}


	/// <summary>
	/// Completes a bid decided by the master client. After the wait, EndBid is given the announced
	/// winner; if the local result differs, the game is reloaded with the error flag so it syncs
	/// again from the saved online state.
	/// </summary>
	System.Collections.IEnumerator proceedMultiplayerBidEnd(int winBidPlayerIndex){
		//upewniam się że wszyscy odbili stan
		yield return new WaitUntil(()=>gameState.GetPlayersAmountThatNotBid()==0);

		int winBidLocalPlayerIndex = gameState.EndBid(winBidPlayerIndex);
		if (winBidPlayerIndex == winBidLocalPlayerIndex) {
			showBidResults ();
			setupUIForCurrentPlayer();
			startMultiplayerTurnTimerIfNeeded();
		} else {
			reloadCurrentGame(true);
		}
	}

	/// <summary>
	/// Runs after each bid. AI players bid at once. When nobody is left to bid, an offline game
	/// ends the auction locally; online, only the temporary or normal master client ends it and
	/// sends the result, and the other devices wait for OnMultiplayerBidEnd. EndBid(-1) leaves the
	/// choice of winner to the state, and a result of -1 shows no results. While bids are still
	/// missing, the first local human who has not bid gets the bid control.
	/// </summary>
	void proceedBid(){
		if (gameState.GamePhase == GamePhase.Bid) {
			proceedAIPlayersBid ();

			//Wybieram graczy nie spasowanych i nie spasownych z bidu
			List<PlayerInfo> playerInfosInBid = new List<PlayerInfo>();
			List<int> playerBidsInBid = new List<int>();
			for (int i = 0; i < gameState.Players.Length; i++) {
				if (!gameState.Players [i].Surrendered) {
					playerInfosInBid.Add (gameState.Players [i]);
					playerBidsInBid.Add (gameState.GetBidLevelOfPlayer (i));
				}
			}

			if (gameState.GetPlayersAmountThatNotBid () == 0) { //wszyscy zalicytowali, bid zakończony
				if (gameState.MultiplayerGame) {
                    if (MultiplayerHelper.Instance.IsLocalPlayerTemporaryOrNormalMasterClient()) {
						int winBidPlayerIndex = gameState.EndBid (-1);
						if (winBidPlayerIndex != -1) {
							showBidResults ();
							// The turn timer restarts only when the result was sent successfully.
							if (MultiplayerHelper.Instance.EndBid (winBidPlayerIndex)) {
								startMultiplayerTurnTimerIfNeeded ();
							}
						}
					} 
				} else {
					int winBidPlayerIndex = gameState.EndBid (-1);
					if (winBidPlayerIndex != -1) {
						showBidResults ();
					}
				}
			} else {
				//pozostaje licytacja
				List<PlayerInfo> playersThatNotBid = gameState.GetPlayersThatNotBid();
				bool showedBidControlPanelForHuman = false;

				// Only one local human gets the control at a time, in the order
				// GetPlayersThatNotBid returns; the next one gets it when proceedBid runs after
				// that bid.
				for (int i = 0; i < playersThatNotBid.Count; i++) {
					if (isPlayerHumanAndLocal (playersThatNotBid [i].ID)) {
						showedBidControlPanelForHuman = true;
						showBidControlPanelForPlayer (playersThatNotBid [i]);
						break;
					}
				}

				if (!showedBidControlPanelForHuman) {
					showBidControlPanelForPlayer (null);//pokazuje samo info na górze
				}
			}

			GameDataManager.MakeAutoSave (false);
			setupUIForCurrentPlayer();
		}
	}

	/// <summary>
	/// Players of any type other than Human bid here, with values from aiHelper.
	/// </summary>
	void proceedAIPlayersBid(){
		List<PlayerInfo> playersThatNotBid = gameState.GetPlayersThatNotBid();
		for (int i = 0; i < playersThatNotBid.Count; i++) {
			if (playersThatNotBid [i].PlayerType != PlayerType.Human) {
				int bidValue = aiHelper.GetBidValue (playersThatNotBid[i].ID);
				gameState.Bid (playersThatNotBid [i].ID, bidValue);
			}
		}
	}

	/// <summary>
	/// Waits the base delay, animates the selection for 1.15 s, then confirms through the same
	/// handler as a local click.
	/// </summary>
	System.Collections.IEnumerator proceedAIOrNotLocalPlayerSelectFirstPlayer(int playerID, int selectedPlayerID){
		yield return new WaitForSeconds (aiOrNotLocalPlayerBaseWaitTime);
		bidAndOrderPanel.SelectPlayerAsFirstWithAnimation (selectedPlayerID);
		yield return new WaitForSeconds (1.15f);

		OnSelectFirstPlayerConfirmed (this, selectedPlayerID);
	}

	/// <summary>
	/// If the time runs out on the local player's turn, the local player is surrendered. Otherwise
	/// only the master client acts, and only on players who are offline: in the bid phase, each
	/// player who has not yet bid; in the first-player and action phases, the current player.
	/// Players who are still online are not surrendered here.
	/// </summary>
	void OnTurnTimeLimitReached(object sender){
		if (gameState.MultiplayerGame && !gameState.IsCurrentGameEnded) {
			
			if (MultiplayerHelper.Instance.IsLocalPlayerTurn ()) {
				int localPlayerIdInGame = MultiplayerHelper.Instance.GetLocalPlayerInGameId ();
				proceedSurrender (localPlayerIdInGame, true);
            } else if (MultiplayerHelper.Instance.IsLocalPlayerTemporaryOrNormalMasterClient()) {
				if (gameState.GamePhase == GamePhase.Bid) {
					List <PlayerInfo> playersThatNotBid = gameState.GetPlayersThatNotBid ();
					for (int i = 0; i < playersThatNotBid.Count; i++) {
						if (!MultiplayerHelper.Instance.IsPlayerWithGivenGameIdOnLine (playersThatNotBid [i].ID)) {
							proceedSurrender (playersThatNotBid [i].ID, true);
						}
					}
				} else if (gameState.GamePhase == GamePhase.SelectPlayerToStartGame) {
					if (!MultiplayerHelper.Instance.IsPlayerWithGivenGameIdOnLine (gameState.CurrentPlayer.ID)) {
						proceedSurrender (gameState.CurrentPlayer.ID, true);
					}
				} else if (gameState.GamePhase == GamePhase.Action
					&& !MultiplayerHelper.Instance.IsPlayerWithGivenGameIdOnLine (gameState.CurrentPlayer.ID)) {
					proceedSurrender (gameState.CurrentPlayer.ID, true);
				}
			}
		}
	}

	/// <summary>
	/// Turn data for anyone other than the current player means the local state is out of sync, so
	/// the game reloads with the error flag.
	/// </summary>
	void OnAIOrNotLocalPlayerCompletedTurn(object sender, int playerId, ComplexPlayerTurnInfo playerTurnInfo){
		if (gameState.CurrentPlayer.ID == playerId) {
			StartCoroutine (proceedAIOrNotLocalPlayerTurn (playerId, playerTurnInfo));
			if (gameState.MultiplayerGame) {
				startMultiplayerTurnTimerIfNeeded ();
			}
		} else {
			reloadCurrentGame (true);
		}
	}

	/// <summary>
	/// Accepted only in the first-player phase and from the bid winner; anything else triggers a
	/// reload with the error flag.
	/// </summary>
	void OnAIOrNotLocalPlayerSelectFirstPlayer(object sender, int playerID, int selectedPlayerID){
		if (gameState.GamePhase == GamePhase.SelectPlayerToStartGame && gameState.BidWinner!=null && gameState.BidWinner.ID == playerID) {
			StartCoroutine (proceedAIOrNotLocalPlayerSelectFirstPlayer (playerID, selectedPlayerID));
			startMultiplayerTurnTimerIfNeeded ();
		} else {
			reloadCurrentGame(true);
		}
	}

	/// <summary>
	/// Sends nothing on; if GameState refuses the surrender, the game reloads with the error flag.
	/// </summary>
	void OnPlayerSurrenderedInOnlineGame(object sender, int playerId){
		if (!proceedSurrender (playerId, false)) {
			reloadCurrentGame (true);
		}
	}

    void OnOtherPlayerJoined(object sender, string roomName, int amountOfPlayersInRoom)
    {
        playersPanel.Refresh();
    }

    /// <summary>
    /// If the turn time has already run out when a player leaves, the timeout handling runs at
    /// once.
    /// </summary>
    void OnOtherPlayerLeftRoom(object sender, string roomName, int amountOfPlayersInRoom)
    {
        if (gameState.MultiplayerGame)
        {
            if(MultiplayerHelper.Instance.IsTurnTimeLimitReached())
            OnTurnTimeLimitReached(sender);
            playersPanel.Refresh();
        }
    }

	/// <summary>
	/// Tries to renew the session. While the renewal runs, a loading pop-up shows until
	/// OnRenewMultiplayerSessionnResult; if it cannot start, the connection-error pop-up is shown,
	/// and closing it returns to the main menu.
	/// </summary>
	void OnUserDisconnected(object sender){
		if (gameState != null && gameState.MultiplayerGame) {
			bool isSessionBeingRenewed = SessionManager.Instance.RenewSession (true);
			if (isSessionBeingRenewed) {
				LoadingPopUpWindow.Instance.Show ();
			} else {
				showConnectErrorPopUpWindow ();
			}
		}
	}

	void OnCloseConnectErrorPopUpWindow(bool userConfirmedAction){
		SceneLoader.Instance.LoadMainMenu (WindowToLoad.MainMenu);
	}

	/// <summary>
	/// While a tutorial message is waiting, the hint, last-round banner and menu refresh are
	/// skipped; OnCloseTutorialMessagePopUpWindow shows the hint later.
	/// </summary>
	void OnClosePlayerTurnPopUpWindow(bool userConfirmedAction){
		if (!tutorialController.CheckIfThereIsAnyMessageToShow ()) {
			showHintIfNeeded ();
			showOrHideLastRoundNotificationIfNeeded ();
			menuButton.Refresh (true);
		}
	}

	void OnCloseTutorialMessagePopUpWindow(){
		showHintIfNeeded ();
	}

	/// <summary>
	/// A successful renewal reloads the game without the error flag, so an online action phase is
	/// replayed again in Start.
	/// </summary>
	void OnRenewMultiplayerSessionnResult(object sender, bool success, string errorMessage){
		LoadingPopUpWindow.Instance.Close();
		if (success) {
			reloadCurrentGame ();
		} else {
			showConnectErrorPopUpWindow ();
		}
	}

	void showConnectErrorPopUpWindow(){
		PopUpWindowWithMessage.Instance.Show ("Connection Error", string.Empty, OnCloseConnectErrorPopUpWindow);
	}

	/// <summary>
	/// Runs only while reloadedWithError is set. It shows the error pop-up, where confirming opens
	/// the feedback window, waits one frame and then until the pop-up closes, clears the static
	/// flag, and marks each recorded move as NoAction so the caller's move loop stops at the first
	/// one.
	/// </summary>
	System.Collections.IEnumerator clearMoveDataAndShowPopUp(ComplexPlayerTurnInfo playerTurnInfo){
		PopUpWindowWithMessage.Instance.Show (Localization.Get("ReloadErrorMessage"), Localization.Get("ReloadErrorTitle"), OnErrorPopUpClosed);
		yield return 0;
		yield return new WaitWhile (()=>PopUpWindowWithMessage.Instance.IsVisbile);

		reloadedWithError = false;
		for (int i = 0; i < playerTurnInfo.DoneMoves.Count; i++) {
			playerTurnInfo.DoneMoves [i].ActionInfo.ActionType = ActionType.NoAction;
		}
	}

	/// <summary>
	/// Animates one complete turn from ComplexPlayerTurnInfo, whether it comes from the AI, the
	/// network or a replay log. It first shows the card and action set, then applies them through
	/// OnCardSelected. Next, for each move, it scrolls the camera, calls MakeMove, plays an
	/// animation, waits and refreshes. Finally it ends the turn through EndPlayersTurn and
	/// proceedEndTurn. A rejected step reloads the game with the error flag, unless that flag is
	/// already set.
	/// </summary>
	System.Collections.IEnumerator proceedAIOrNotLocalPlayerTurn(int playerId, ComplexPlayerTurnInfo playerTurnInfo){
		//jeśli aktualnie jest jakis gracz poddajacy rozgrywke, to poczekam. Żeby np animacja zdechnięcia się odtworzyła
		yield return new WaitWhile(() => PopUpWindowPlayerSurrender.Instance.IsVisbile);

		cardsPanel.ShowBigCard (playerTurnInfo.SelectedActionCardId, true);
		// The highlight lasts 1.85 s, the same time as the wait that follows.
		cardsPanel.HighlightSelectedAction (playerTurnInfo.SelectedActionSetId, playerTurnInfo.ShipUsed, 1.85f);
		yield return new WaitForSeconds (1.85f);
		cardsPanel.HidePresentedCard (true);

		//Select card here
		OnCardSelected (playerTurnInfo.SelectedActionCardId, playerTurnInfo.SelectedActionSetId, playerTurnInfo.ShipUsed);

		yield return new WaitForSeconds (aiOrNotLocalPlayerBaseWaitTime);

		// After the card is selected, the state must expect an action; if it does not, the card or
		// action set was rejected.
		bool playerTurnOk = gameState.IsAnyActionExpected;
		if (playerTurnOk == false && reloadedWithError) {
			yield return StartCoroutine (clearMoveDataAndShowPopUp (playerTurnInfo));
			playerTurnOk = true;
		}

		if (playerTurnOk) {
			for (int m = 0; m < playerTurnInfo.DoneMoves.Count; m++) {
				ActionType moveActionType = playerTurnInfo.DoneMoves [m].ActionInfo.ActionType;
				// NoAction ends the recorded moves; clearMoveDataAndShowPopUp writes the same
				// marker. AddShipToActions is skipped because OnCardSelected has already applied
				// the ship through its addShip flag.
				if (moveActionType == ActionType.NoAction) {
					break;
				} else if (moveActionType == ActionType.AddShipToActions) {
					continue;
				} else if (moveActionType == ActionType.BuildCity || moveActionType == ActionType.DestroyArmies || moveActionType == ActionType.PlaceNewArmies) {
					// Single-region actions scroll to the target; army moves also pass the source
					// region to the scroll.
					CameraScroll.CameraScrollInstance.StartScrollAnimationToRegion (playerTurnInfo.DoneMoves[m].ActionData.TargetRegion.RegionView, null);
				} else if (moveActionType == ActionType.MoveArmies || moveActionType == ActionType.MoveArmiesOverWater) {
					CameraScroll.CameraScrollInstance.StartScrollAnimationToRegion (playerTurnInfo.DoneMoves[m].ActionData.TargetRegion.RegionView, playerTurnInfo.DoneMoves[m].ActionData.SourceRegion.RegionView);
				}

				// The move is applied only after the scroll finishes, so the change happens in
				// view.
				yield return new WaitWhile (() => CameraScroll.CameraScrollInstance.State == CameraState.animating);

				playerTurnOk = gameState.MakeMove (playerTurnInfo.DoneMoves [m]);
				// With the error flag set, the code calls UndoLastMove, shows the error pop-up and
				// stops applying moves, but the turn is still ended below.
				if (playerTurnOk == false && reloadedWithError) {
					gameState.UndoLastMove ();
					yield return StartCoroutine (clearMoveDataAndShowPopUp (playerTurnInfo));
					playerTurnOk = true;
					break;
				}

				if (playerTurnOk) {
					switch (moveActionType) {
					case ActionType.BuildCity:
						playerTurnInfo.DoneMoves [m].ActionData.TargetRegion.RegionView.ShowBuildCityAnimation (playerTurnInfo.PlayerId);
						break;
					case ActionType.MoveArmies:
					case ActionType.MoveArmiesOverWater:
						playerTurnInfo.DoneMoves [m].ActionData.SourceRegion.RegionView.ShowMoveAnimation (playerTurnInfo.PlayerId, playerTurnInfo.DoneMoves [m]);
						// Moves between water neighbours get an extra 0.35 s after the move
						// animation.
						if (playerTurnInfo.DoneMoves [m].ActionData.TargetRegion.IsRegionWaterNeighbourOfRegion (playerTurnInfo.DoneMoves [m].ActionData.SourceRegion)) {
							yield return new WaitForSeconds (0.35f);
						}
						break;
					case ActionType.PlaceNewArmies:
						playerTurnInfo.DoneMoves [m].ActionData.TargetRegion.RegionView.ShowPlaceNewArmiesAnimation (playerTurnInfo.PlayerId, playerTurnInfo.DoneMoves [m], gameState.SettlersTargetPlayerId);
						break;
					case ActionType.DestroyArmies:
						playerTurnInfo.DoneMoves [m].ActionData.TargetRegion.RegionView.ShowDestroyArmiesAnimation (playerTurnInfo.DoneMoves [m].ActionData.TargetId);
						break;
					// The builders card is presented only when the recorded decision was to claim
					// it.
					case ActionType.DecideIfClaimBuilders:
						if (playerTurnInfo.DoneMoves [m].ActionData.Decision) {
							cardsPanel.ShowExpansionCard (ExpansionCardType.Builders);
							yield return new WaitForSeconds (1.85f);
							cardsPanel.HidePresentedCard (true);
						}
						break;
					case ActionType.AddSettlersToActions:
						cardsPanel.ShowExpansionCard (ExpansionCardType.Settlers);
						yield return new WaitForSeconds (1.85f);
						cardsPanel.HidePresentedCard (true);
						break;
					}
				} else {
					break;
				}

				// Each applied move is followed by the base delay, a full region redraw and a UI
				// refresh.
				yield return new WaitForSeconds (aiOrNotLocalPlayerBaseWaitTime);
				refreshAllRegionsViews ();
				setupUIForCurrentPlayer ();
			}
		}

		if (playerTurnOk) {
			// If EndPlayersTurn refuses, the turn counts as failed and the game reloads below.
			if (gameState.EndPlayersTurn (playerId)) {
				refreshAllRegionsViews ();
				proceedEndTurn ();
			} else {
				playerTurnOk = false;
			}
		} 

		if (playerTurnOk == false) {
			Debug.LogError ("Wystąpił bład przy przeprowadzaniu/odtwarzaniu ruchu gracza: " + playerId);
			reloadCurrentGame (true);
		}
	}

	/// <summary>
	/// Used by the cards panel for local clicks and by turn animation. If SelectCard refuses, only
	/// the UI is refreshed. The action set is applied only when the state asks for one, and a ship
	/// is added as a separate move.
	/// </summary>
	void OnCardSelected(int cardId, int actionSetId, bool addShip){
		if (gameState.SelectCard (gameState.CurrentPlayer.ID, cardId)) {

			if (gameState.IsActionsSetSelectionOperationExpected) {
				gameState.SelectActionsSet (gameState.CurrentPlayer.ID, actionSetId);
			}

			if (addShip) {
				OnAddShipOptionSelected ();
			}
		} 

		setupUIForCurrentPlayer ();
		showTutorialMessageOrHintIfNeeded ();
	}

	/// <summary>
	/// Presenting a card cancels a half-done board operation, so a move selection does not stay
	/// active behind the card.
	/// </summary>
	void OnCardPresented(int cardId){
		abandonProceedingAction ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	void OnExpansionCardPresented(ExpansionCardType expansionCardType){
		abandonProceedingAction ();
	}

	void OnCardHide(int cardId){
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// Accepts input only from a local human outside a replay. While a pop-up is active, a click
	/// just cancels the operation in progress or hides the presented card. Otherwise the expected
	/// action decides what happens. BuildCity and PlaceNewArmies take one click. An army move takes
	/// two: the first, on a region with movable troops, highlights its neighbours and enters
	/// MoveArmiesAction; the second tries the move from lastClickedRegion. DestroyArmies opens the
	/// player chooser. Some failed clicks produce an explanatory hint.
	/// </summary>
	void OnRegionClicked(Region region){

		if (proceedingOperation != ProceedingOperation.ReplayMoves && isPlayerHumanAndLocal (gameState.CurrentPlayer.ID)) {
			if (!IsAnyPopUpActive) {
				if (gameState.IsAnyActionExpected) {
					HintMessageType unoccupiedHintMessageType = HintMessageType.NoMessage;
					ActionInfo actionToProceed = gameState.GetExpectedActionInfo ();
					// The move is built with quantity 1 and the clicked region as target; for army
					// moves its source and target are overwritten below.
					MoveInfo moveToProceed = new MoveInfo (gameState.CurrentPlayer.ID, new ActionInfo (actionToProceed.ActionType, 1), new ActionData (region, null, gameState.CurrentPlayer.ID, false));

					if (actionToProceed.ActionType == ActionType.BuildCity || actionToProceed.ActionType == ActionType.PlaceNewArmies) {
						if (gameState.MakeMove (moveToProceed)) {
							if (actionToProceed.ActionType == ActionType.BuildCity) {
								moveToProceed.ActionData.TargetRegion.RegionView.ShowBuildCityAnimation (gameState.CurrentPlayer.ID);
							} else if (actionToProceed.ActionType == ActionType.PlaceNewArmies) {
								moveToProceed.ActionData.TargetRegion.RegionView.ShowPlaceNewArmiesAnimation (gameState.CurrentPlayer.ID, moveToProceed, gameState.SettlersTargetPlayerId);
							}
						} else if(actionToProceed.ActionType == ActionType.PlaceNewArmies && region.CanPlayerRecruitInRegion(gameState.CurrentPlayer.ID, gameState.SettlersTargetPlayerId) && gameState.CurrentPlayer.AvailableTroops==0) {
							unoccupiedHintMessageType = HintMessageType.MaxNumberOfTroops;
						} else if(actionToProceed.ActionType == ActionType.BuildCity && region.CanPlayerBuildCityInRegion(gameState.CurrentPlayer.ID) && gameState.CurrentPlayer.AvailableCities==0) {
							unoccupiedHintMessageType = HintMessageType.MaxNumberOfCities;
						} 
					} else if (actionToProceed.ActionType == ActionType.MoveArmies || actionToProceed.ActionType == ActionType.MoveArmiesOverWater) {
						if (proceedingOperation == ProceedingOperation.MoveArmiesAction) {
							moveToProceed.ActionData.SourceRegion = lastClickedRegion;
							moveToProceed.ActionData.TargetRegion = region;
							if (gameState.MakeMove (moveToProceed)) {
								moveToProceed.ActionData.SourceRegion.RegionView.ShowMoveAnimation (gameState.CurrentPlayer.ID, moveToProceed);
							}
							// Reset whether or not the move succeeded, so a second click on an
							// invalid region cancels the selection.
							proceedingOperation = ProceedingOperation.None;
						} else if (region.CanPlayerMoveTroopsFromRegion (gameState.CurrentPlayer.ID, actionToProceed.ActionType == ActionType.MoveArmiesOverWater)) {
							deselectAllRegions ();
							setSelectionNeighboursOfRegion (region, actionToProceed.ActionType == ActionType.MoveArmiesOverWater, true);
							setArrowAnimationsToNeighboursOfRegion (region, actionToProceed.ActionType == ActionType.MoveArmiesOverWater, gameState.CurrentPlayer.ID, gameState.CurrentPlayer.PlayerColor);
							FxSingleton.Instance.PlayFx (SoundType.SelectArmies);
							proceedingOperation = ProceedingOperation.MoveArmiesAction;
						} else if (region.MountainToken && region.GetNumberOfTroopsOfPlayerInRegion (gameState.CurrentPlayer.ID) == 1) {
							unoccupiedHintMessageType = HintMessageType.MoveArmiesOverMountains;
						}
					} else if (actionToProceed.ActionType == ActionType.DestroyArmies) {
						List<int> playersInRegion = region.GetPlayersWithTroopsInRegion ();
						if (playersInRegion.Count > 0) {
							choosePlayerPanel.ShowWindowAndSetupPlayersToChoose (playersInRegion, gameState.Players);
							proceedingOperation = ProceedingOperation.DestroyArmyAction;
						}
					}

					refreshAllRegionsViews ();
					showTutorialMessageOrHintIfNeeded (unoccupiedHintMessageType);
				}

				// Recorded for each click handled without a pop-up, even when no action is
				// expected.
				lastClickedRegion = region;
			} else {

				if (proceedingOperation != ProceedingOperation.None) {
					abandonProceedingAction ();
					showHintIfNeeded (HintMessageType.NoMessage, false);
				} else if (cardsPanel.IsAnyCardPresented) {
					cardsPanel.HidePresentedCard (false);
				}
			}
			setupUIForCurrentPlayer();
		}
	}

	/// <summary>
	/// A click on the map background cancels the current operation and closes a presented card.
	/// </summary>
	void OnMapClicked(Map clickedMap){
		if (proceedingOperation != ProceedingOperation.ReplayMoves && isPlayerHumanAndLocal (gameState.CurrentPlayer.ID)) {
			abandonProceedingAction ();
			cardsPanel.HidePresentedCard (false);
			setupUIForCurrentPlayer();
		}
	}

	/// <summary>
	/// The shade fades in only when selecting and at least one neighbour exists; otherwise it fades
	/// out.
	/// </summary>
	void setSelectionNeighboursOfRegion(Region region, bool waterNeighboursIncluded, bool selected){
		List<Region> neighbours = region.GetListOfNeighbours (waterNeighboursIncluded);
		for (int i = 0; i < neighbours.Count; i++) {
			neighbours [i].RegionView.SetSelectionState(selected);
		}

		if (selected && neighbours.Count > 0) { //selected
			selectionShade.FadeIn ();
		} else {
			selectionShade.FadeOut ();
		}
	}

	void setArrowAnimationsToNeighboursOfRegion(Region region, bool waterNeighboursIncluded, int playerID, PlayerColor playerColor){
		List<Region> neighbours = region.GetListOfNeighbours (waterNeighboursIncluded);
		region.RegionView.ShowArrowsAnimationToRegions (playerID, playerColor, neighbours);
	}

	void OnCoinsTakenInRegion(Region region){
		if (region != null) {
			region.RegionView.ShowCoinsExplosionAnimation ();
			FxSingleton.Instance.PlayFx (SoundType.CoinsChestExplosion);
		}
	}

	/// <summary>
	/// An owner of -1 turns the glow off. The conquer sound plays only when the new owner is the
	/// current player.
	/// </summary>
	void OnRegionOwnerHasChanged(Region region, int newOwnerId, int previousOwnerId){
		if (ignoreOwnerChangedEvents == false) {
			setupGlowOnRegion (region.RegionView, newOwnerId);
			setUpAdditionalPointMarkerColor (region.RegionView, newOwnerId);

			if (newOwnerId == gameState.CurrentPlayer.ID) {
				FxSingleton.Instance.PlayFx (SoundType.ConquerRegion);
			}
		}
	}

	/// <summary>
	/// ownerId indexes gameState.Players; -1 gives a disabled glow with white as the colour.
	/// </summary>
	void setupGlowOnRegion(RegionView regionView, int ownerId){
		Color colorToSet = Color.white;
		bool shouldEnableGlow = false;

		if (ownerId != -1) {
			shouldEnableGlow = true;
			colorToSet = GlobalConsts.GetColorFromPlayerColor (gameState.Players [ownerId].PlayerColor);
		}

		regionView.SetGlow (shouldEnableGlow, colorToSet);
	}

	/// <summary>
	/// Only mountain-token regions have the extra point marker. An owner of 0 or more gets that
	/// player's colour with a matching content colour for the icon; -1 resets the marker.
	/// </summary>
	void setUpAdditionalPointMarkerColor(RegionView regionView, int ownerId){
		if (regionView.RegionModel.MountainToken) {
			if (ownerId >= 0) { //a nie -1, czyli nikt nie zdobył punktu za kopalnie
				Color backgroundToSet = Color.white;
				Color iconColor = Color.black;
				if (ownerId != -1) {
					backgroundToSet = GlobalConsts.GetColorFromPlayerColor (gameState.Players [ownerId].PlayerColor);
					iconColor = GlobalConsts.GetContentColorForPlayerColorAsBackground (gameState.Players [ownerId].PlayerColor);
				}

				regionView.SetAdditionalPointMarkerColor (backgroundToSet, iconColor);
			} else {
				regionView.ResetAdditionalPointMarkerColor ();
			}
		}
	}

	void OnContinentOwnerHasChanged(Continent continent, int newOwnerId, int previousOwnerId){
		if (ignoreOwnerChangedEvents == false) {
			setupGlowOnContinent (continent.ContinentView, newOwnerId);

			if (newOwnerId == gameState.CurrentPlayer.ID) {
				FxSingleton.Instance.PlayFx (SoundType.ConquerContinent);
			}
		}
	}

	/// <summary>
	/// Same rule as regions: -1 turns the glow off, any other value uses that player's colour.
	/// </summary>
	void setupGlowOnContinent(ContinentView continentView, int ownerId){
		Color colorToSet = Color.white;
		bool shouldEnableGlow = false;

		if (ownerId != -1) {
			shouldEnableGlow = true;
			colorToSet = GlobalConsts.GetColorFromPlayerColor (gameState.Players [ownerId].PlayerColor);
		}

		continentView.SetGlow (shouldEnableGlow, colorToSet);
	}

	/// <summary>
	/// For a destroy action, the coroutine waits for the chooser to close before making the move.
	/// For settlers, the chosen player becomes the target of an add-settlers move. In any other
	/// operation the selection changes no state.
	/// </summary>
	void OnPlayerSelected(int playerId){
		if (proceedingOperation == ProceedingOperation.DestroyArmyAction) {
			StartCoroutine (proceedDestroyingArmies (playerId));
		} else if (proceedingOperation == ProceedingOperation.SelectingPlayerForSettlers) {
			proceedingOperation = ProceedingOperation.None;
			gameState.MakeMove (MoveInfo.GetAddSettlersMoveInfo (gameState.CurrentPlayer.ID, playerId));
		}
		showHintIfNeeded (HintMessageType.NoMessage, false);
		setupUIForCurrentPlayer();
	}

	/// <summary>
	/// If the move reported by FirstMoveToUndo is a builders decision, it is undone first so the
	/// decision can be made again. If the state then expects that decision, the card is claimed by
	/// answering true.
	/// </summary>
	void OnBuildersCardSelected(){
		MoveInfo firstMoveToUndo = gameState.FirstMoveToUndo;
		if (firstMoveToUndo != null && firstMoveToUndo.ActionInfo.ActionType == ActionType.DecideIfClaimBuilders) {
			gameState.UndoLastMove ();
		}

		ActionInfo actionToProceed = gameState.GetExpectedActionInfo();
		if (actionToProceed != null && actionToProceed.ActionType == ActionType.DecideIfClaimBuilders) {
			OnUserDecideIfClaimBuildersCard (true);
		}
	}

	/// <summary>
	/// Offers every player except the current one, listed by index in Players; the current player's
	/// ID is removed from that index list. For example, with 4 players and current ID 2, the
	/// chooser gets [0, 1, 3].
	/// </summary>
	void OnSettlersCardSelected(){
		proceedingOperation = ProceedingOperation.SelectingPlayerForSettlers;

		PlayerInfo[] allPlayers = gameState.Players;
		List<int> playerIndexesToShow = new List<int> ();
		for (int i = 0; i < allPlayers.Length; i++) {
			playerIndexesToShow.Add (i);
		}

		playerIndexesToShow.Remove (gameState.CurrentPlayer.ID);

		choosePlayerPanel.ShowWindowAndSetupPlayersToChoose (playerIndexesToShow, allPlayers);

		showHintIfNeeded (HintMessageType.NoMessage, false);

		setupUIForCurrentPlayer();
	}

	void OnExpansionCardSelected(ExpansionCardType expansionCardType){
		switch (expansionCardType) {
		case ExpansionCardType.Builders:
			OnBuildersCardSelected ();
			break;
		case ExpansionCardType.Settlers:
			OnSettlersCardSelected ();
			break;
		default:
			Debug.LogError ("Nieznany Typ karty");
			break;
		}

		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// Adds the ship as its own move, which can change the expected actions shown on the next
	/// refresh.
	/// </summary>
	void OnAddShipOptionSelected(){
		gameState.MakeMove (MoveInfo.GetAddShipToRegularMovementCardMoveInfo (gameState.CurrentPlayer.ID));
		setupUIForCurrentPlayer ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// Skips one expected action.
	/// </summary>
	void OnSkipActionSelected(){
		gameState.MakeMove (MoveInfo.GetSkipActionMoveInfo (gameState.CurrentPlayer.ID));
		setupUIForCurrentPlayer ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// On confirmation it closes any card, cancels the operation, skips one action, and ends the
	/// turn at once if no expected action is left.
	/// </summary>
	void OnUserSelectSkipConfirmationOption(bool userWantToSkip){
		if (userWantToSkip) {
			if (cardsPanel.IsAnyCardPresented) {
				cardsPanel.HidePresentedCard (false);
			}

			abandonProceedingAction ();
			OnSkipActionSelected ();
			if (!gameState.IsAnyActionExpected) {
				OnEndTurnClicked ();
			}
			setupUIForCurrentPlayer ();
		}
	}

	/// <summary>
	/// The answer is recorded only while the builders decision is still the expected action; the
	/// refresh and hint run in either case.
	/// </summary>
	void OnUserDecideIfClaimBuildersCard(bool userWantToClaimBuilders){
		if (gameState.GetExpectedActionInfo ().ActionType == ActionType.DecideIfClaimBuilders) {
			gameState.MakeMove (MoveInfo.GetDecideIfClaimBuildersCardMoveInfo (gameState.CurrentPlayer.ID, userWantToClaimBuilders));
			proceedingOperation = ProceedingOperation.None;
		}

		setupUIForCurrentPlayer ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// When actions are still expected, the user is asked to confirm skipping them. Otherwise, if
	/// the game is still running and EndPlayersTurn accepts, an offline game autosaves with true
	/// before proceedEndTurn makes its own autosave.
	/// </summary>
	public void OnEndTurnClicked(){
		if (gameState != null && isPlayerHumanAndLocal(gameState.CurrentPlayer.ID)) {
			if (gameState.IsAnyActionExpected) {
				PopUpWindowWithMessage.Instance.Show (Localization.Get ("SkipConfirm"), string.Empty, OnUserSelectSkipConfirmationOption);
			} else if (!gameState.IsCurrentGameEnded && gameState.EndPlayersTurn (gameState.CurrentPlayer.ID)) {
				if (!gameState.MultiplayerGame) {
					GameDataManager.MakeAutoSave (true);
				}
				proceedEndTurn ();
				tutorialController.HideCurrentMessage ();
				cardsPanel.HidePresentedCard (false);
			}
		}
	}

	/// <summary>
	/// Undoes the most specific thing, in this order: a half-done operation; the last move; the
	/// action-set selection, together with the card selection when that is also allowed; the card
	/// selection alone. A builders decision that gets undone takes one more move with it, and an
	/// undone ship triggers a recursive call, so the ship and the move before it go together. If
	/// region animations are running, the views are redrawn again once they finish.
	/// </summary>
	public void OnUndoMoveClicked(){
		if (gameState != null) {
			if (proceedingOperation != ProceedingOperation.None) {
				abandonProceedingAction ();
			} else if (gameState.IsAnyMoveToUndo) {
				if (gameState.UndoLastMove ()) {
					showLastCancelledActionMove ();

					if (gameState.LastCancelledMove.ActionInfo.ActionType == ActionType.DecideIfClaimBuilders) {
						if (gameState.UndoLastMove ()) {
							showLastCancelledActionMove ();
						}
					}
					else if (gameState.LastCancelledMove.ActionInfo.ActionType == ActionType.AddShipToActions) {
						OnUndoMoveClicked ();
					}
				}
			}  else if(gameState.CanPlayerUndoActionsSetSelection){
				gameState.UndoActionSetSelection ();

				if (gameState.CanPlayerUndoCardSelection) {
					gameState.UndoCardSelection ();
				}
			} else if (gameState.CanPlayerUndoCardSelection) {
				gameState.UndoCardSelection();
			}

			setupUIForCurrentPlayer ();
			refreshAllRegionsViews ();

			showHintIfNeeded (HintMessageType.NoMessage, false);
			if (isAnyRegionAnimating ()) {
				StartCoroutine (refreshRegionsAfterAnimations ());
			}
		}
	}

	/// <summary>
	/// Redraws the regions again once no region animation is running, because a redraw during an
	/// animation can be overtaken by it.
	/// </summary>
	System.Collections.IEnumerator refreshRegionsAfterAnimations(){
		yield return new WaitUntil (() => isAnyRegionAnimating () == false);
		refreshAllRegionsViews ();
	}

	/// <summary>
	/// Stops at the first region whose animation is running.
	/// </summary>
	bool isAnyRegionAnimating(){
		bool result = false;
		for (int i = 0; i < regionsViews.Count; i++) {
			result = regionsViews [i].isAnimationRunningInRegion ();
			if (result) {
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// Opens the panel with GameNumber-1. The set result is also shown while the current game is
	/// still running in a set of more than one game.
	/// </summary>
	public void OnShowResultsClicked(){
		if (gameState != null) {
			endGamePanel.PresentEndGamePanel (gameState.GameNumber-1);

			if (!gameState.IsCurrentGameEnded && gameState.GamesAmountInSet > 1) {
				endGamePanel.ShowSetResult ();
			}

			refreshShowResultsButton();
		}
	}

	/// <summary>
	/// Reopens the last hint if there is one; otherwise computes a hint with ignorePrefsSetting
	/// true, so it shows even when hints are turned off.
	/// </summary>
	void OnPlayerIconClicked(object sender){
		if (!gameState.IsCurrentGameEnded && !hintPanel.PresentHintWindowWithLastDisplayedHint ()) {
			showHintIfNeeded (HintMessageType.NoMessage, true);
		}
	}

	void OnMenuButtonClicked(MenuButton sender){
		showPopUpGameplayMenu ();
	}

	/// <summary>
	/// Online games return to the rooms window, offline games to the main menu.
	/// </summary>
	void OnBackToMenuClicked(object sender){
		if (gameState != null && gameState.MultiplayerGame) {
			loadMainMenu (WindowToLoad.MultiplayerRooms);
		} else {
			loadMainMenu (WindowToLoad.MainMenu);
		}
	}

	void OnEndGamePanelClosed(EndGamePanel sender){
		refreshShowResultsButton();
	}

	/// <summary>
	/// Online with the whole set over, a restart is requested and the room window loads, with an
	/// error pop-up if the request fails. Offline with the set over, the game restarts at once.
	/// Otherwise a confirmation is asked first; restartGame does nothing in online games.
	/// </summary>
	void OnStartAgainClicked(object sender){
		abandonProceedingAction ();

		if (gameState != null) {
			if(gameState.MultiplayerGame && gameState.IsCurrentGameEnded && gameState.IsSetOfGamesEnded){
				if (MultiplayerHelper.Instance.RequestStartAgainForLocalPlayer ()) {
					SceneLoader.Instance.LoadLastRoomWindow ();
				} else {
					showConnectErrorPopUpWindow ();
				}
			} else if(gameState.IsCurrentGameEnded && gameState.IsSetOfGamesEnded) {
				restartGame();
			} else {
				PopUpWindowWithMessage.Instance.Show (Localization.Get("StartAgainConfirm"), string.Empty, OnStartAgainPopUpConfirmationClose);
			}
		}
	}

	void OnStartAgainPopUpConfirmationClose(bool userConfirmedAction){
		if (userConfirmedAction) {
			restartGame ();
		}
	}

	/// <summary>
	/// Offline only. A started game is counted when the previous one had ended, and tutorial
	/// messages are reset unless all have been shown. Owner events are ignored during the reset,
	/// followed by a full redraw and glow refresh. The game then autosaves, bidding starts again
	/// and the camera moves back to the start region.
	/// </summary>
	void restartGame(){
		if(gameState!=null && !gameState.MultiplayerGame){
			if(gameState.IsCurrentGameEnded){
				GlobalPrefs.IncreaseStartedGamesCounter();
				AnalyticsHelper.LogStartGameEvent(gameState);
			}

			if (!tutorialController.AreAllTutorialMessagesShowed ()) {
				GlobalPrefs.SetAllTutorialMessagesAsNotShowed ();
			}

			ignoreOwnerChangedEvents = true;
			gameState.RestartGame();
			refreshAllRegionsViews();
			refreshAllRegionsAndContinentsGlows();
			ignoreOwnerChangedEvents = false;

			GameDataManager.MakeAutoSave(false);
		
			endGamePanel.HideEndPanelGame();
			cardsPanel.HidePresentedCard (false);
			proceedBid ();

			tutorialController.HideCurrentMessage ();
			showTutorialMessageOrHintIfNeeded ();
			setCameraPositionToStartRegion ();
			zoomOutIfNeeded ();
			menuButton.Refresh (false);
		}
	}

	/// <summary>
	/// Runs only between games of a set: the current game must be over and the set not. The board
	/// reset, autosave and restart of bidding follow the same order as restartGame.
	/// </summary>
	void OnNextGameClicked(object sender){
		if (gameState != null && gameState.IsCurrentGameEnded && !gameState.IsSetOfGamesEnded) {
			ignoreOwnerChangedEvents = true;
			gameState.StartNewGameInSet();
			deselectAllRegions ();
			refreshAllRegionsViews();
			refreshAllRegionsAndContinentsGlows();
			ignoreOwnerChangedEvents = false;

			GameDataManager.MakeAutoSave(false);

			endGamePanel.HideEndPanelGame();
			proceedBid ();
			startMultiplayerTurnTimerIfNeeded ();

			setCameraPositionToStartRegion ();
			zoomOutIfNeeded ();
		}
	}

	/// <summary>
	/// Cancels any operation and presented card before the confirmation appears.
	/// </summary>
	void OnGiveUpClicked(object sender){
		abandonProceedingAction ();
		cardsPanel.HidePresentedCard (false);

		if (gameState != null) {
			PopUpWindowWithMessage.Instance.Show (Localization.Get ("SurrenderConfirmation"), string.Empty, OnSurrenderPopUpConfirmationClose);
		}
	}

	/// <summary>
	/// Online, the local player surrenders. Offline, only a human current player can surrender; on
	/// an AI turn nothing happens.
	/// </summary>
	void OnSurrenderPopUpConfirmationClose(bool userConfirmedAction){
		if (userConfirmedAction) {
			int playerToSurrenderId = -1;

			if (gameState.MultiplayerGame) {
				playerToSurrenderId = MultiplayerHelper.Instance.GetLocalPlayerInGameId ();
			} else if (gameState.CurrentPlayer.PlayerType == PlayerType.Human) {
				playerToSurrenderId = gameState.CurrentPlayer.ID;
			}

			if (playerToSurrenderId != -1) {
				proceedSurrender (playerToSurrenderId, true);
			}
		}
	}

	/// <summary>
	/// After the surrender pop-up closes: online, the room is left if the local player has
	/// surrendered; offline, the main menu loads once no human player remains.
	/// </summary>
	void OnUserCloseSurrenderPopUp(bool confirmValue){
		if (gameState.MultiplayerGame) {
			int localPlayerID = MultiplayerHelper.Instance.GetLocalPlayerInGameId ();
			if (gameState.Players [localPlayerID].Surrendered) {
				loadMainMenu (WindowToLoad.MultiplayerRooms);
			}
		} else if (!gameState.IsAnyHumanPlayerInGame ()) {
			loadMainMenu ();
		}
	}

	void OnReplayClicked(object sender){
		playReplayFromLastMoveOfCurrentOrLocalPlayer ();
	}

	void OnHelpClicked(object sender){
		loadMainMenu (WindowToLoad.Help);
	}

	void OnSettingsClicked(object sender){
		loadMainMenu (WindowToLoad.Settings);
	}

	/// <summary>
	/// Marks the prompt as shown whichever button was pressed; confirming turns the instructor
	/// hints off.
	/// </summary>
	void OnCloseTuringOffHintsPromtWindowWithConfirmOptionHandler(bool userConfirmedAction){
		GlobalPrefs.TuringOffHintsPromtShowed = true;
		if (userConfirmedAction) {
			GlobalPrefs.GameInstructorMessagesEnabled = false;
		}
		showHintIfNeeded ();
	}

	/// <summary>
	/// Runs only in the action phase. It replays from the current player's last activity offline,
	/// or the local player's online. RevertGameStateToLastActivityOfPlayer rolls the state back and
	/// returns the logs to play; ReplayMoves is set before the UI refresh, so controls are already
	/// disabled.
	/// </summary>
	void playReplayFromLastMoveOfCurrentOrLocalPlayer(){
		if (gameState != null && gameState.GamePhase == GamePhase.Action) {
			int playerId = gameState.CurrentPlayer.ID;
			if (gameState.MultiplayerGame) {
				playerId = MultiplayerHelper.Instance.GetLocalPlayerInGameId ();
			}
				
			if (cardsPanel.IsAnyCardPresented) {
				cardsPanel.HidePresentedCard (false);
			}

			tutorialController.HideCurrentMessage ();
			List<GameStateLog> logsToReplay = gameState.RevertGameStateToLastActivityOfPlayer (playerId);
			proceedingOperation = ProceedingOperation.ReplayMoves;
			setupUIForCurrentPlayer ();
			refreshAllRegionsViews();
			StartCoroutine (proceedReplay (logsToReplay));
		}
	}

	/// <summary>
	/// Waits a frame, recomputes glows for the reverted board, then replays each log through the
	/// same handlers as live play and waits for each to finish. The first failure reloads the game
	/// with the error flag and stops the loop. Afterwards ReplayMoves is cleared, the UI refreshed,
	/// and the AI asked for a turn if it is the AI's move.
	/// </summary>
	System.Collections.IEnumerator proceedReplay(List<GameStateLog> logsToReplay){
		bool proceedingOK = false;
		yield return new WaitForEndOfFrame ();
		refreshAllRegionsAndContinentsGlows ();

		for (int i = 0; i < logsToReplay.Count; i++) {
			int playerID = logsToReplay [i].PlayerID;
			switch (logsToReplay [i].LogType) {
			case GameStateLogType.SelectPlayerToStartAfterBid:
				// Here the log's PlayerID is the chosen first player, not the one choosing.
				if (proceedingOK = gameState.SelectPlayerToStartGameAfterBid (gameState.BidWinner.ID, playerID)) {					
					yield return StartCoroutine (proceedAIOrNotLocalPlayerSelectFirstPlayer (gameState.BidWinner.ID, playerID));
				}
				break;
			case GameStateLogType.EndBid:
				// Ending the bid with the logged winner must return that same winner; a mismatch
				// counts as a failure.
				int winnerBidID = gameState.EndBid (playerID);
				proceedingOK = winnerBidID == playerID;
				if (proceedingOK) {
					showBidResults ();
					// The replay waits until the user confirms the bid results.
					yield return new WaitUntil (() => bidAndOrderPanel.BidResultConfirmedAsReaded);
				}
				break;
			case GameStateLogType.PlayerBid:
				proceedingOK = gameState.Bid (playerID, logsToReplay [i].BidValue);
				break;
			case GameStateLogType.PlayerSurrendered:
				proceedingOK = gameState.MarkPlayerAsSurrendered (playerID);
				if (proceedingOK) {
					PopUpWindowPlayerSurrender.Instance.Show(gameState.Players[playerID], null);
					yield return new WaitWhile (()=>PopUpWindowPlayerSurrender.Instance.IsVisbile);
				}
				break;
			case GameStateLogType.PlayerTurn:
				proceedingOK = true;
				yield return StartCoroutine (proceedAIOrNotLocalPlayerTurn (playerID, logsToReplay [i].PlayerTurnInfo));
                // Waits for the new-card animation started by proceedEndTurn before the next log.
                yield return new WaitWhile(() => cardsPanel.IsNewCardAnimationProceeding);
				break;
			default:
				Debug.LogError ("Nieznany typ loga");
				break;
			}

			if (proceedingOK == false) {
				Debug.LogError ("Wystapił błąd przy odtwarzaniu rozgrywki");
				reloadCurrentGame (true);
				break;
			}
		}

		proceedingOperation = ProceedingOperation.None;
		setupUIForCurrentPlayer ();
		requestAIComplexTurnInfoIfCurrentPlayerIsAI ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
	}

	/// <summary>
	/// Does nothing during a replay. It always closes the player chooser, but closes the message
	/// pop-up only when that pop-up is the builders decision, so other messages stay open.
	/// </summary>
	void abandonProceedingAction(){
		if (proceedingOperation != ProceedingOperation.ReplayMoves) {
			choosePlayerPanel.Close ();
			if (proceedingOperation == ProceedingOperation.DecidingIfClaimBuilders) {
				PopUpWindowWithMessage.Instance.Close ();
			}

			proceedingOperation = ProceedingOperation.None;
			showHintIfNeeded (HintMessageType.NoMessage, false);
		}
	}

	/// <summary>
	/// Called after EndPlayersTurn has accepted. Outside a replay it autosaves. If the finished
	/// turn was a local one in an online game, the turn is sent and the timer restarts when sending
	/// succeeds; in the other cases the AI is asked for a turn, and the request goes out only when
	/// the next player is not human. Achievements are checked for a local human's finished turn. At
	/// game end the results panel and sound follow; otherwise the turn pop-up, or a hint straight
	/// away.
	/// </summary>
	void proceedEndTurn(){
		cardsPanel.ShowNewCardAnimation();
		currentPlayerPanel.SwitchToPlayer (gameState.CurrentPlayer);

		deselectAllRegions ();
		setupUIForCurrentPlayer ();

		if (proceedingOperation != ProceedingOperation.ReplayMoves) {
			GameDataManager.MakeAutoSave (false);
			if (gameState.MultiplayerGame && MultiplayerHelper.Instance.IsPlayerWithGivenGameIdLocal (gameState.LastCompletedTurn.PlayerId)) {
				bool success = MultiplayerHelper.Instance.SendPlayerTurnInfo (gameState.LastCompletedTurn);
				if (success) {
					startMultiplayerTurnTimerIfNeeded ();
				}
			} else {
				requestAIComplexTurnInfoIfCurrentPlayerIsAI ();
			}
				
			if (isPlayerHumanAndLocal (gameState.LastCompletedTurn.PlayerId)) {
				achievementsManager.CheckOnHumanEndTurn ();
			}
		}

		if (gameState.IsCurrentGameEnded) {
			endGamePanel.PresentEndGamePanel (gameState.GameNumber-1);
			FxSingleton.Instance.PlayFx (SoundType.GameEnd);
			refreshShowResultsButton ();


			if (proceedingOperation != ProceedingOperation.ReplayMoves) {
				achievementsManager.CheckOnEndGame ();
			}
			showOrHideLastRoundNotificationIfNeeded ();
		} else if (!showPlayerTurnPopUpIfPlayerIsHumanAndLocal ()) {
			showHintIfNeeded ();
			showOrHideLastRoundNotificationIfNeeded ();
			menuButton.Refresh (true);
		}
	}

	/// <summary>
	/// Returns true only when GameState accepts the surrender and, if sending is asked for, the
	/// network call succeeds. The local player's surrender is sent as their own; the master client
	/// sends it for others. The UI refreshes even if sending fails, but the autosave and pop-ups
	/// follow only on success. In the bid phase, the auction continues, and the pop-up appears only
	/// when the surrendered player is the local one; in other phases, the timer restarts and the AI
	/// is asked if the surrendered player was the current one.
	/// </summary>
	bool proceedSurrender(int playerId, bool sendToOtherPlayersInOnlineGame){
		bool result = false;
		bool isCurrentPlayerSurrendered = gameState.CurrentPlayer.ID == playerId;

		if (gameState.MarkPlayerAsSurrendered (playerId)) {
			result = true;

			if (gameState.MultiplayerGame && sendToOtherPlayersInOnlineGame) {
				if (MultiplayerHelper.Instance.IsPlayerWithGivenGameIdLocal (playerId)) {
					result = MultiplayerHelper.Instance.MarkLocalPlayerAsSurrendered ();
                } else if (MultiplayerHelper.Instance.IsLocalPlayerTemporaryOrNormalMasterClient()) {
					result = MultiplayerHelper.Instance.MarkPlayerAsSurrendered (playerId);
				}
			}
			setupUIForCurrentPlayer ();

			if (result) {
				GameDataManager.MakeAutoSave (false);
				if (gameState.GamePhase == GamePhase.Bid) {
					proceedBid ();
					if (MultiplayerHelper.Instance.GetLocalPlayerInGameId () == playerId) {
						PopUpWindowPlayerSurrender.Instance.Show (gameState.Players [playerId], OnUserCloseSurrenderPopUp);
					}
				} else {
					PopUpWindowPlayerSurrender.Instance.Show (gameState.Players [playerId], OnUserCloseSurrenderPopUp);
					if (isCurrentPlayerSurrendered) {
						startMultiplayerTurnTimerIfNeeded ();
						requestAIComplexTurnInfoIfCurrentPlayerIsAI ();
					}
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Does nothing offline or during a replay.
	/// </summary>
	void startMultiplayerTurnTimerIfNeeded(bool forceStart = false){
		if (gameState.MultiplayerGame && proceedingOperation!=ProceedingOperation.ReplayMoves) {
			MultiplayerHelper.Instance.StartTurnTimer ();
		}
	}

	/// <summary>
	/// Only starts the calculation; the result arrives through OnAIPlayerTurnCalculationReady,
	/// which Start connects to OnAIOrNotLocalPlayerCompletedTurn.
	/// </summary>
	void requestAIComplexTurnInfoIfCurrentPlayerIsAI(){
		if (gameState.CurrentPlayer.PlayerType != PlayerType.Human && !gameState.IsCurrentGameEnded && gameState.GamePhase == GamePhase.Action) {
			aiHelper.RequestComplexPlayerTurnInfoForPlayer (gameState.CurrentPlayer.ID);
		}
	}

	/// <summary>
	/// Confirming the error pop-up opens the feedback window.
	/// </summary>
	void OnErrorPopUpClosed(bool userConfirmedAction){
		if (userConfirmedAction) {
			SceneLoader.Instance.LoadMainMenu (WindowToLoad.Feedback);
		}
	}

	/// <summary>
	/// The last argument tells the panel whether the single local human won the bid.
	/// </summary>
	void showBidResults(){
		List<PlayerInfo> playersInBid;
		List<int> bidValues;
		getPlayersInBidWithBidsLevels (out playersInBid, out bidValues);

		bidAndOrderPanel.PresentBidResults (playersInBid ,bidValues, gameState.BidWinner, onlyHumanPlayerWonBid (gameState.BidWinner));
		currentPlayerPanel.SwitchToPlayer (gameState.BidWinner);

		FxSingleton.Instance.PlayFx (SoundType.EndBid);
	}

	/// <summary>
	/// A null player shows the auction state as information only, with no interactive control.
	/// </summary>
	void showBidControlPanelForPlayer(PlayerInfo playerInfo){
		List<PlayerInfo> playersInBid;
		List<int> bidValues;
		getPlayersInBidWithBidsLevels (out playersInBid, out bidValues);

		bool interactable = false;
		if (playerInfo != null) {
			interactable = isPlayerHumanAndLocal (playerInfo.ID);
		}
		bidAndOrderPanel.PresentBidControl (playersInBid, bidValues, playerInfo, interactable, moreThanOneLocalHumanPlayer ());
		currentPlayerPanel.SwitchToPlayer (playerInfo);
	}

	/// <summary>
	/// Surrendered players are left out; the two lists are parallel, so index i of each describes
	/// the same player.
	/// </summary>
	void getPlayersInBidWithBidsLevels(out List<PlayerInfo> playersInBid, out List<int> bidValues){
	
		playersInBid = new List<PlayerInfo> ();
		bidValues = new List<int> ();

		for (int i = 0; i < gameState.Players.Length; i++) {
			if (!gameState.Players [i].Surrendered) {
				playersInBid.Add (gameState.Players [i]);
				bidValues.Add (gameState.GetBidLevelOfPlayer (i));
			}
		}
	}

	/// <summary>
	/// Offers to turn hints off only once: for a human current player, while hints are on, after at
	/// least 3 started games. Otherwise it shows the normal hint, unless a tutorial message is
	/// waiting.
	/// </summary>
	void showTutorialMessageOrHintIfNeeded(HintMessageType forcedHintMessageType = HintMessageType.NoMessage){
		if (!tutorialController.CheckIfThereIsAnyMessageToShow ()) {
			if (gameState!=null && gameState.CurrentPlayer.PlayerType == PlayerType.Human && GlobalPrefs.GameInstructorMessagesEnabled && !GlobalPrefs.TuringOffHintsPromtShowed && GlobalPrefs.AmountOfStartedGames >= 3) {
				PopUpWindowWithMessage.Instance.Show (Localization.Get ("TurnOffHintsPromt_Message"), Localization.Get ("TurnOffHintsPromt_Title"), OnCloseTuringOffHintsPromtWindowWithConfirmOptionHandler);
				GlobalPrefs.TuringOffHintsPromtShowed = true;
			} else {
				showHintIfNeeded (forcedHintMessageType);
			}
		}
	}

	/// <summary>
	/// A forced type is shown whatever the preferences say. Otherwise hints apply only to a local
	/// human in a running action phase outside a replay. The type is chosen in this order: the
	/// operation in progress; card selection, which gives ChooseAction once a card is presented;
	/// the expected action, replaced by MaxNumberOfTroops or MaxNumberOfCities when that stock is
	/// 0; EndTurn. When hints are off and not forced by ignorePrefsSetting, the panel closes and
	/// its history is cleared; for players who are not local it only closes.
	/// </summary>
	void showHintIfNeeded(HintMessageType forcedHintMessageType = HintMessageType.NoMessage, bool ignorePrefsSetting = false){

		if (forcedHintMessageType != HintMessageType.NoMessage) {
			hintPanel.PresentHintWindow (forcedHintMessageType);
		} else if (isPlayerHumanAndLocal (gameState.CurrentPlayer.ID) && gameState.GamePhase == GamePhase.Action 
			&& !gameState.IsCurrentGameEnded && proceedingOperation != ProceedingOperation.ReplayMoves) {
			HintMessageType unoccupiedHintMessageType = HintMessageType.NoMessage;

			if (proceedingOperation != ProceedingOperation.None) {
				if (proceedingOperation == ProceedingOperation.MoveArmiesAction) {
					unoccupiedHintMessageType = HintMessageType.MoveArmiesProceeding;
				} else if (proceedingOperation == ProceedingOperation.DestroyArmyAction) {
					unoccupiedHintMessageType = HintMessageType.DestroyArmiesProceeding;
				} else if (proceedingOperation == ProceedingOperation.SelectingPlayerForSettlers) {
					unoccupiedHintMessageType = HintMessageType.SelectingPlayerForSettlersProceeding;
				}
			} else if (gameState.IsCardSelectionOperationExpected) {
				if (cardsPanel.IsAnyCardPresented) {
					unoccupiedHintMessageType = HintMessageType.ChooseAction;
				} else {
					unoccupiedHintMessageType = HintMessageType.ChooseCard;	
				}
			} else if (gameState.IsAnyActionExpected) {
				ActionInfo actionToProceed = gameState.GetExpectedActionInfo ();
				unoccupiedHintMessageType = HintPanel.GetHintMessageTypeForActionType(actionToProceed.ActionType);
				if(actionToProceed.ActionType == ActionType.PlaceNewArmies && gameState.CurrentPlayer.AvailableTroops==0){
					unoccupiedHintMessageType = HintMessageType.MaxNumberOfTroops;
				} else if(actionToProceed.ActionType == ActionType.BuildCity && gameState.CurrentPlayer.AvailableCities==0) {
					unoccupiedHintMessageType = HintMessageType.MaxNumberOfCities;
				}
			} else {
				unoccupiedHintMessageType = HintMessageType.EndTurn;
			} 

			if (unoccupiedHintMessageType != HintMessageType.NoMessage && (GlobalPrefs.GameInstructorMessagesEnabled || ignorePrefsSetting)) {
				hintPanel.PresentHintWindow (unoccupiedHintMessageType);
			} else {
				hintPanel.CloseWindow ();
				hintPanel.clearHistory ();
			} 
		} else {
			hintPanel.CloseWindow ();
		}
	}

	/// <summary>
	/// For a city, the destroy animation plays. For an army move, source and target are swapped on
	/// the MoveInfo returned by LastCancelledMove itself, and the move animation plays from the old
	/// target back to the old source.
	/// </summary>
	void showLastCancelledActionMove(){
		MoveInfo lastCancelledMove = gameState.LastCancelledMove;
		if (lastCancelledMove != null) {
			if (lastCancelledMove.ActionInfo.ActionType == ActionType.BuildCity) {
				lastCancelledMove.ActionData.TargetRegion.RegionView.ShowDestroyCityAnimation (gameState.CurrentPlayer.ID);
			} else if (lastCancelledMove.ActionInfo.ActionType == ActionType.MoveArmies 
				|| lastCancelledMove.ActionInfo.ActionType == ActionType.MoveArmiesOverWater) {
				Region targetRegion = lastCancelledMove.ActionData.TargetRegion;
				lastCancelledMove.ActionData.TargetRegion = lastCancelledMove.ActionData.SourceRegion;
				lastCancelledMove.ActionData.SourceRegion = targetRegion;
				lastCancelledMove.ActionData.SourceRegion.RegionView.ShowMoveAnimation (gameState.CurrentPlayer.ID, lastCancelledMove);
			}
		}
	}

	/// <summary>
	/// The flag is set before the scene load so the next Start sees it. Online games reload the
	/// multiplayer game; offline games reload the last autosave.
	/// </summary>
	void reloadCurrentGame(bool withError = false){
		reloadedWithError = withError;

        if (gameState.MultiplayerGame)
        {
            SceneLoader.Instance.LoadMultiplayerGame(false);
        }
        else
        {
            SceneLoader.Instance.LoadAutosavedGame(false);
        }
	}

	/// <summary>
	/// Online, the room is left, passing whether the local player counts as surrendered: true once
	/// the set has ended, or when that player surrendered. The error flag is cleared so the next
	/// game starts normally.
	/// </summary>
	void loadMainMenu(WindowToLoad windowToLoad = WindowToLoad.MainMenu){
		if (gameState != null && gameState.MultiplayerGame) {
			bool isLocalPlayerSurrendered = gameState.IsSetOfGamesEnded;
			if (!isLocalPlayerSurrendered) {
				int localPlayerId = MultiplayerHelper.Instance.GetLocalPlayerInGameId ();
				isLocalPlayerSurrendered = gameState.Players [localPlayerId].Surrendered;
			}

			MultiplayerHelper.Instance.LeaveRoom (isLocalPlayerSurrendered);
		}

		reloadedWithError = false;

		SceneLoader.Instance.LoadMainMenu (windowToLoad);
	}

	void reloadMultiplayerRoom(){
		if (gameState != null && gameState.MultiplayerGame) {
            SceneLoader.Instance.LoadMainMenu(WindowToLoad.MainMenu); 
		}
	}

	/// <summary>
	/// Surrender is offered only in the action phase outside a replay, and replay only while the
	/// set is not over.
	/// </summary>
	void showPopUpGameplayMenu(){
		bool onLineGame = false;
		bool isPlayerCanSurrender = false;
		bool isReplayButtonActive = false;

		if (gameState != null) {
			onLineGame = gameState.MultiplayerGame;
			isPlayerCanSurrender = gameState.GamePhase == GamePhase.Action && proceedingOperation != ProceedingOperation.ReplayMoves;
			isReplayButtonActive = !gameState.IsSetOfGamesEnded;
		}

		PopUpGameplayMenu.Instance.Show (onLineGame, isPlayerCanSurrender, isReplayButtonActive);
	}

	void closePopUpGameplayMenuOrShowIfNotVisible(){
		if (PopUpGameplayMenu.Instance.IsVisbile) {
			PopUpGameplayMenu.Instance.Close ();
		} else {
			showPopUpGameplayMenu ();
		}
	}

	void zoomOutIfNeeded(){
		if (canZoomOut ()) {
			CameraScroll.CameraScrollInstance.StartZoomOut ();
		}
	}

	/// <summary>
	/// Applies only when canZoomOut holds; it jumps to the first region in the list marked as a
	/// start city.
	/// </summary>
	void setCameraPositionToStartRegion(){
		if (canZoomOut ()) {
			foreach (RegionView regionView in regionsViews) {
				if (regionView.RegionModel.IsStartCity) {
					CameraScroll.CameraScrollInstance.SetPositionToRegion (regionView);
					break;
				}
			}
		}
	}

	/// <summary>
	/// True only in round 1 during the bid phase.
	/// </summary>
	bool canZoomOut(){
		bool result = false;
		if(gameState != null && gameState.RoundNumber == 1 && gameState.GamePhase==GamePhase.Bid){
			result = true;
		} else {
			result = false;
		}

		return result;
	}

	/// <summary>
	/// True only when exactly one local human exists and that human won the bid.
	/// </summary>
	bool onlyHumanPlayerWonBid(PlayerInfo bidWinner){
		bool result = !moreThanOneLocalHumanPlayer () && isPlayerHumanAndLocal (bidWinner.ID);

		return result;
	}

	int localHumanPlayerCount(){
		int result = 0;
		PlayerInfo[] players = gameState.Players;
		for (int i = 0; i < players.Length; i++) {
			if (isPlayerHumanAndLocal (players [i].ID)) {
				result++;
			}
		}

		return result;
	}

	/// <summary>
	/// Two or more local humans means several people share this device.
	/// </summary>
	bool moreThanOneLocalHumanPlayer(){
		bool result = localHumanPlayerCount () >= 2;
		return result;
	}
               
	/// <summary>
	/// Waits until the chooser has closed, then builds a destroy move on lastClickedRegion with the
	/// chosen player as TargetId, and plays the animation for that player only if the move is
	/// accepted.
	/// </summary>
	System.Collections.IEnumerator proceedDestroyingArmies(int playerId){
		yield return new WaitUntil (() => choosePlayerPanel.IsVisbile == false);
		proceedingOperation = ProceedingOperation.None;

		MoveInfo moveToProceed = new MoveInfo (gameState.CurrentPlayer.ID, new ActionInfo (ActionType.DestroyArmies, 1), new ActionData (lastClickedRegion, null, playerId, false));
		if(gameState.MakeMove (moveToProceed)){
			moveToProceed.ActionData.TargetRegion.RegionView.ShowDestroyArmiesAnimation (moveToProceed.ActionData.TargetId);
		} 
		refreshAllRegionsViews ();
		showHintIfNeeded (HintMessageType.NoMessage, false);
		setupUIForCurrentPlayer();
	}
}
