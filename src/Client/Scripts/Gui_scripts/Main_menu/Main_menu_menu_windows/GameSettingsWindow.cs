/*
 * Copies the choices made on the game settings panel into the shared NewGameData instance and then
 * moves on to the players window. The panel's buy-expansion event is routed to the inherited
 * BuyMountainsExpansion.
 */
using UnityEngine;

public class GameSettingsWindow : MainMenuWindowTemplate {

	[SerializeField]
	private MainMenuWindowTemplate playersWindow;

	[SerializeField]
	private GameSettingsPanel gameSettingsPanel;
	
	// Use this for initialization
	protected void Awake () {

		base.Awake();
	}

	protected void Start()
	{
		base.Start();

		// The panel's buy button uses the same purchase call as the help window's buy button.
		gameSettingsPanel.OnBuyMountainsExpansionButtonClickedEvent += BuyMountainsExpansion;
	}

	protected void OnEnable()
	{
		base.OnEnable();
	} 

	protected void OnDisable()
	{
		base.OnDisable();
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}

	#region GUI EVENTS

	public void OnConfirmButtonClicked()
	{
		// All three values are written before the switch starts, so they are in NewGameData when
		// the players window opens.
		NewGameData.Instance.GoodTokens = gameSettingsPanel.GoodTokens;
		NewGameData.Instance.ThreeGamesSet = gameSettingsPanel.ThreeGamesSet;
		NewGameData.Instance.MountainsExpansionRules = gameSettingsPanel.MountainsExpansion;

		switchToWindow(playersWindow);
	}

	#endregion
}
