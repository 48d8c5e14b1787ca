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
    private ActionView actionViewPrefab;
    [SerializeField]
    private Button addShipButton;
    [SerializeField]
    private Button skipActionButton;

    private List<ActionView> actionViews = new List<ActionView>();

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
        // Shown as on the cards; the Builders decision is asked by its pop-up.
        List<ActionInfo> shownActions = expectedActions.FindAll(action => action.ActionType != ActionType.DecideIfClaimBuilders);

        for (int i = 0; i < shownActions.Count; i++)
        {
            if (actionViews.Count == i)
            {
                actionViews.Add(Instantiate(actionViewPrefab, actionsContainer, false));
            }

            actionViews[i].Setup(shownActions[i]);
        }

        for (int i = actionViews.Count - 1; i >= shownActions.Count; i--)
        {
            Destroy(actionViews[i].gameObject);
            actionViews.RemoveAt(i);
        }

        addShipButton.gameObject.SetActive(GameState.GameStateInstance.CanCurrentPlayerAddShip());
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
