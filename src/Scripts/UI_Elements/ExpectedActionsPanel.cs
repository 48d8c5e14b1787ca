using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The actions the current player still has to play this turn, the first one being played now.
/// It offers to skip the current action and, on sea maps, to add a ship to the card's movement.
/// </summary>
public class ExpectedActionsPanel : EdgePinedPanel
{
    public delegate void OnExpectedActionsPanelOptionSelectedHandler();

    public event OnExpectedActionsPanelOptionSelectedHandler OnAddShipOptionSelected;
    public event OnExpectedActionsPanelOptionSelectedHandler OnSkipActionSelected;

    [SerializeField]
    private Image playerColorImage;
    [SerializeField]
    private RectTransform actionsContainer;
    [SerializeField]
    private Text actionLabelPrefab;
    [SerializeField]
    private Button addShipButton;
    [SerializeField]
    private Button skipActionButton;

    private List<Text> actionLabels = new List<Text>();

    private const int addShipCost = 1;

    protected override void Awake()
    {
        base.Awake();

        addShipButton.onClick.AddListener(OnAddShipButtonClicked);
        skipActionButton.onClick.AddListener(OnSkipActionButtonClicked);
    }

    protected override void Start()
    {
        base.Start();
        setPanelPosition(false);
    }

    public void SetupWindow(List<ActionInfo> expectedActions, PlayerColor color, bool interactable)
    {
        playerColorImage.color = GlobalConsts.GetColorFromPlayerColor(color);

        for (int i = 0; i < expectedActions.Count; i++)
        {
            if (actionLabels.Count == i)
            {
                actionLabels.Add(Instantiate(actionLabelPrefab, actionsContainer, false));
            }

            actionLabels[i].text = string.Format("{0} x{1}", expectedActions[i].ActionType, expectedActions[i].Amount);
        }

        for (int i = actionLabels.Count - 1; i >= expectedActions.Count; i--)
        {
            Destroy(actionLabels[i].gameObject);
            actionLabels.RemoveAt(i);
        }

        addShipButton.gameObject.SetActive(canCurrentPlayerAddShip(expectedActions));
        addShipButton.interactable = interactable;
        skipActionButton.interactable = interactable;
    }

    public void ShowAndSetupWindow(List<ActionInfo> expectedActions, PlayerColor color, bool interactable)
    {
        SetupWindow(expectedActions, color, interactable);

        if (!IsVisbile)
        {
            startPanelVisibleAnimation(true);
        }
    }

    public void CloseWindow()
    {
        if (IsVisbile)
        {
            startPanelVisibleAnimation(false);
        }
    }

    // On sea maps a ship (for a coin, once a turn) turns the card's land movement into a movement over water.
    private static bool canCurrentPlayerAddShip(List<ActionInfo> expectedActions)
    {
        GameState gameState = GameState.GameStateInstance;
        PlayerInfo player = gameState.CurrentPlayer;

        return gameState.SeaMapRulesApplied
            && !player.PlayerUsedAddShipToRegularMovementAction
            && player.Money >= addShipCost
            && ActionInfo.IncludesActionType(ActionType.MoveArmies, expectedActions);
    }

    private void OnAddShipButtonClicked()
    {
        if (OnAddShipOptionSelected != null)
        {
            OnAddShipOptionSelected();
        }
    }

    private void OnSkipActionButtonClicked()
    {
        if (OnSkipActionSelected != null)
        {
            OnSkipActionSelected();
        }
    }
}
