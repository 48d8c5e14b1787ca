/*
 * Persistent singleton that switches between the main menu and gameplay scenes behind a fading
 * loading overlay. Each transition coroutine runs in the same order: fade the overlay in with
 * input blocked, unload unused assets, load the target scene asynchronously, set up the freshly
 * loaded scene, then fade out and release input. New, autosaved and multiplayer games differ only
 * in how the game state is built once the gameplay scene has loaded. For the length of a load, the
 * multiplayer background service is set to true (unavailable), then back to false.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour 
{
	public static SceneLoader Instance
	{
		get
		{
			return CreateSceneLoaderIfNotExist();
		}
	}

	[SerializeField]
	private CanvasGroup loaderCanvasGroup;
	[SerializeField]
	private Localize loadingLabelLocalization;

	private static SceneLoader singletonInstance = null;
	private const string prefabPath = "Main Menu Prefabs/Scene Loader Canvas";
	private const string gameplaySceneName = "GamePlay";
	private const string mainMenuSceneName = "MainMenu";

	/// <summary>
	/// singletonInstance is set only in Awake, so the prefab at prefabPath must carry a
	/// SceneLoader. Instantiate runs that Awake synchronously, which fills the field before it is
	/// returned.
	/// </summary>
	public static SceneLoader CreateSceneLoaderIfNotExist()
	{
		if(singletonInstance == null)
		{
			GameObject sceneLoaderPrefab = Resources.Load<GameObject>(prefabPath);
			Instantiate(sceneLoaderPrefab);
		}

		return singletonInstance;
	}

	private void Awake()
	{
		// Only the first instance survives scene changes and logs app open and the platform; later
		// copies destroy themselves without logging.
		if(singletonInstance == null)
		{
			singletonInstance = this;

			DontDestroyOnLoad(gameObject);

			AnalyticsHelper.LogAppOpen();

			AnalyticsHelper.SetCurrentPlatform();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void LoadNewGame(NewGameData newGameData, UnityAction callbackOnGameLoad = null)
	{
		StartCoroutine(loadNewGame(newGameData, callbackOnGameLoad));
	}

	public void LoadAutosavedGame(bool formatedString = false)
	{
		StartCoroutine(loadAutosavedGame(formatedString));
	}

	public void LoadMultiplayerGame(bool firstLoad = false)
	{
		// Without an active helper that is connected and in a room, the call does nothing and
		// reports nothing.
		if(MultiplayerHelper.IsMultiplayerHelperInstanceActive && MultiplayerHelper.Instance.IsConnectedAndInRoom)
		{
			StartCoroutine(loadMultiplayerGame(firstLoad));
		}
	}

	public void LoadMainMenu(WindowToLoad windowToLoad = WindowToLoad.MainMenu)
	{
		// When the main menu is already active, the scene at build index 0 is loaded at once, with
		// no overlay, and windowToLoad is not applied.
		if(SceneManager.GetActiveScene().name.Equals(mainMenuSceneName))
		{
			SceneManager.LoadScene(0);
		}
		else
		{
			StartCoroutine(loadMainMenu(windowToLoad));
		}
	}

	public void LoadLastRoomWindow()
	{
		StartCoroutine(loadMainMenu(WindowToLoad.LastOpenedRoom));
	}

	private IEnumerator loadNewGame(NewGameData newGameData, UnityAction callbackOnGameLoad = null)
	{
		// Make service unavailable.
		if(MultiplayerHelper.IsMultiplayerHelperInstanceActive && MultiplayerHelper.Instance.IsConnected)
		{
			MultiplayerHelper.Instance.SetBackgroundService(true);
		}

		yield return StartCoroutine(showLoadingScreen());

		Resources.UnloadUnusedAssets();

		AsyncOperation loadSceneOperation = SceneManager.LoadSceneAsync(gameplaySceneName);

		yield return new WaitUntil(() => loadSceneOperation.isDone);

		// Built only after isDone, once the gameplay scene has finished loading. ThreeGamesSet
		// selects a set of 3 games instead of 1.
		Board board = Board.CreateBoard(newGameData.MapNumbers);
		GameState gameState = new GameState(newGameData.PlayersData, board, newGameData.GoodTokens, newGameData.ThreeGamesSet ? 3 : 1, newGameData.MountainsExpansionRules, newGameData.MultiplayerGame);

		// Make service available.
		if(MultiplayerHelper.IsMultiplayerHelperInstanceActive && MultiplayerHelper.Instance.IsConnected)
		{
			MultiplayerHelper.Instance.SetBackgroundService(false);
		}

		// The optional callback runs after the state exists and the background service is
		// restored, while the overlay still covers the screen.
		if(callbackOnGameLoad != null)
		{
			callbackOnGameLoad();
		}

		GlobalPrefs.IncreaseStartedGamesCounter();

		AnalyticsHelper.LogStartGameEvent(newGameData);

		yield return StartCoroutine(hideLoadingScreen());
	}

	private IEnumerator loadAutosavedGame(bool formatedString = false)
	{
		ComplexGameInfo autosavedGameInfo = GameDataManager.GetAutosaveGameData(formatedString);

		// With no autosave nothing happens: no overlay is shown and no analytics event is logged.
		if(autosavedGameInfo != null)
		{
			yield return StartCoroutine(loadGameplaySceneWithComplexGameInfo(autosavedGameInfo));

			AnalyticsHelper.LogLoadGameEvent(autosavedGameInfo.StartDataCopy);
		}
	}

	private IEnumerator loadMultiplayerGame(bool firstLoad = false)
	{
		MultiplayerHelper.Instance.SetBackgroundService(true);

		ComplexGameInfo remoteGameInfo = GameDataManager.LoadGameFromFormatedString(MultiplayerHelper.Instance.GetRemoteLog());

		yield return StartCoroutine(loadGameplaySceneWithComplexGameInfo(remoteGameInfo));

		MultiplayerHelper.Instance.SetBackgroundService(false);

		// firstLoad decides whether analytics count this as a started game or a loaded one.
		if(firstLoad)
		{
			AnalyticsHelper.LogStartGameEvent(remoteGameInfo.StartDataCopy);
		}
		else
		{
			AnalyticsHelper.LogLoadGameEvent(remoteGameInfo.StartDataCopy);
		}
	}

	private IEnumerator loadGameplaySceneWithComplexGameInfo(ComplexGameInfo complexGameInfo)
	{
		yield return StartCoroutine(showLoadingScreen());

		Resources.UnloadUnusedAssets();

		AsyncOperation loadSceneOperation = SceneManager.LoadSceneAsync(gameplaySceneName);

		yield return new WaitUntil(()=> loadSceneOperation.isDone);

		ComplexGameInfo.SetupGameFromGameInfo(complexGameInfo);
		yield return StartCoroutine(hideLoadingScreen());
	}

	private IEnumerator loadMainMenu(WindowToLoad windowToLoad = WindowToLoad.MainMenu)
	{
		yield return StartCoroutine(showLoadingScreen());

		Resources.UnloadUnusedAssets();

		AsyncOperation loadSceneOperation = SceneManager.LoadSceneAsync(mainMenuSceneName);

		yield return new WaitUntil(() => loadSceneOperation.isDone);

		// Expects the main camera of the menu scene to carry a MainMenuNavigator.
		// WindowToLoad.MainMenu has no case, so the navigator's default window stays.
		var mainMenuNavigator = Camera.main.GetComponent<MainMenuNavigator>();

		switch(windowToLoad)
		{
		case WindowToLoad.Settings:
			mainMenuNavigator.SwitchToSettings();
			break;

		case WindowToLoad.Help:
			mainMenuNavigator.SwitchToHelp();
			break;

		case WindowToLoad.MultiplayerRooms:
			mainMenuNavigator.SwitchToMultiplayerRooms();
			break;

		case WindowToLoad.Feedback:
			mainMenuNavigator.SwitchToFeedback();
			break;

		case WindowToLoad.LastOpenedRoom:
			mainMenuNavigator.SwitchToLastOpenedRoom();
			break;
		}

		// Only an explicit window switch adds the 0.4 s pause before the overlay fades out.
		if(windowToLoad != WindowToLoad.MainMenu)
		{
			yield return new WaitForSeconds(0.4f);
		}

		ScaleToFillParentCanvas backgroundFiller = FindObjectOfType<ScaleToFillParentCanvas>();
		// Unity's object truth test: when no ScaleToFillParentCanvas exists, the wait is skipped;
		// otherwise the overlay stays until its first fill is done.
		if(backgroundFiller)
		{
			yield return new WaitUntil(() => backgroundFiller.InitialFillIsDone);
		}

		yield return StartCoroutine(hideLoadingScreen());
	}

	private IEnumerator showLoadingScreen()
	{
		loadingLabelLocalization.SetKey("Loading");
		// Input is blocked before the fade starts, and hideLoadingScreen releases it only after
		// the fade-out, so nothing underneath can be clicked while the overlay is up.
		loaderCanvasGroup.blocksRaycasts = true;
		yield return StartCoroutine(iTweenUI.FadeInCanvasGroup(loaderCanvasGroup, 0.4f, this, iTween.EaseType.linear));
		// Waiting for the end of the frame lets the opaque overlay be drawn before the caller
		// starts the scene load.
		yield return new WaitForEndOfFrame();
	}

	private IEnumerator hideLoadingScreen()
	{
		yield return StartCoroutine(iTweenUI.FadeOutCanvasGroup(loaderCanvasGroup, 0.4f, this, iTween.EaseType.linear));
		yield return new WaitForEndOfFrame();
		loaderCanvasGroup.blocksRaycasts = false;
	}
}
