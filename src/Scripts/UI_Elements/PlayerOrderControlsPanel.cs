using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The control strip under the bid and order view: a label, decrease/increase buttons and a confirm button,
/// set up for one player (or for nobody).
/// </summary>
public class PlayerOrderControlsPanel : MonoBehaviour
{
    public delegate void OnControlsPanelButtonClickedHandler(object sender);

    public event OnControlsPanelButtonClickedHandler OnConfirmClicked;
    public event OnControlsPanelButtonClickedHandler OnIncreaseClicked;
    public event OnControlsPanelButtonClickedHandler OnDecreaseClicked;

    [SerializeField]
    protected Text playerLabel;
    [SerializeField]
    protected Button decreaseButton;
    [SerializeField]
    protected Button increaseButton;
    [SerializeField]
    protected Button confirmButton;

    protected PlayerInfo currentPlayer;
    protected bool interactable;

    public int CurrentPlayerID
    {
        // -1 when no player is set.
        get { return currentPlayer != null ? currentPlayer.ID : -1; }
    }

    private void Awake()
    {
        decreaseButton.onClick.AddListener(OnDecreaseButtonClicked);
        increaseButton.onClick.AddListener(OnIncreaseButtonClicked);
        confirmButton.onClick.AddListener(OnConfirmButtonClicked);
    }

    /// <summary>
    /// Sets the panel up for the player (null: nobody, the panel only informs).
    /// </summary>
    public virtual void SetupWithPlayer(PlayerInfo playerInfo, bool interactable)
    {
        currentPlayer = playerInfo;
        this.interactable = interactable;

        refreshLabelsAndButtons();
    }

    /// <summary>
    /// Listeners run first and labels and buttons are redrawn afterwards, so whatever the listeners
    /// changed is shown.
    /// </summary>
    protected virtual void OnIncreaseButtonClicked()
    {
        if (OnIncreaseClicked != null)
        {
            OnIncreaseClicked(this);
        }

        refreshLabelsAndButtons();
    }

    protected virtual void OnDecreaseButtonClicked()
    {
        if (OnDecreaseClicked != null)
        {
            OnDecreaseClicked(this);
        }

        refreshLabelsAndButtons();
    }

    private void OnConfirmButtonClicked()
    {
        if (OnConfirmClicked != null)
        {
            OnConfirmClicked(this);
        }
    }

    protected virtual void refreshLabelsAndButtons()
    {
        // A panel with no player keeps all three buttons disabled even when interactable is true.
        bool buttonsInteractable = currentPlayer != null && interactable;

        playerLabel.text = currentPlayer != null ? currentPlayer.Name : string.Empty;
        decreaseButton.interactable = buttonsInteractable;
        increaseButton.interactable = buttonsInteractable;
        confirmButton.interactable = buttonsInteractable;
    }
}
