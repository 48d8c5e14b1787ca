/*
 * One row in the local player list. Its properties for type, colour and name push values into the
 * row's labels and images. Its buttons cycle the player type, ask for character selection or
 * remove the row. Each change is reported through events, and on removal listeners are notified
 * before the row destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerListElement : MonoBehaviour
{
    [SerializeField]
    protected InputField playerNameInput;

    [SerializeField]
    protected Button removePlayerButton;

    [SerializeField]
    private Button playerTypeIncreaseButton;

    [SerializeField]
    private Button playerTypeDecreaseButton;

    [SerializeField]
    private Button playerCharacterButton;

    [SerializeField]
    protected Text playerTypeLabel;

    [SerializeField]
    protected Image playerCharacterIconImage;

    [SerializeField]
    protected PlayerAvatar playerAvatar;

    [SerializeField]
    protected Image playerCharacterBackgroundFrameImage;

    [SerializeField]
    protected Image playerCrestIconImage;

    [SerializeField]
    protected Image playerAIIconBackgroundImage;

    [SerializeField]
    protected Image playerAIIconImage;

    [SerializeField]
    protected Image nameBackgroundImage;

    protected PlayerType playerType;

    protected PlayerColor playerColor;

    public PlayerType PlayerType
    {
        get
        {
            return playerType;
        }

        set
        {
            // Both the AI background and the AI icon are updated only when the background image is
            // assigned; the background is shown for any non-human type.
            if (playerAIIconBackgroundImage != null)
            {
                playerAIIconBackgroundImage.gameObject.SetActive(value != PlayerType.Human);

                playerAIIconImage.sprite = GlobalConsts.GetAIIconForPlayerType(value);
            }

            if (playerTypeLabel != null)
            {
                playerTypeLabel.text = GlobalConsts.GetPlayerTypeName(value);
            }

            // The event fires on every assignment, even when the value is unchanged. It fires
            // after the visuals and the field are updated, so handlers read the new type.
            playerType = value;

            if (OnPlayerTypeChanged != null)
            {
                OnPlayerTypeChanged(this);
            }
        }
    }

    public PlayerColor PlayerColor
    {
        get
        {
            return playerColor;
        }

        set
        {
            Color color = GlobalConsts.GetColorFromPlayerColor(value);

            // Every visual update here depends on the icon image being assigned, but the colour is
            // stored regardless. The static icon is hidden once the avatar holds a colour, and the
            // AI icon takes GetContentColorForPlayerColorAsBackground's colour so it sits on the
            // tinted background.
            if (playerCharacterIconImage != null)
            {
                playerCharacterIconImage.sprite = GlobalConsts.GetActivePlayerSptiteFromPlayerColor(value);
                playerAvatar.SetPlayerColor(value);

                bool hasAvatar = !(playerAvatar.PlayerColor == global::PlayerColor.NoColor);
                playerCharacterIconImage.enabled = !hasAvatar;

                playerCrestIconImage.sprite = GlobalConsts.GetCrestIconSptiteFromPlayerColor(value);
                playerCharacterBackgroundFrameImage.color = color;
                nameBackgroundImage.color = color;
                playerAIIconBackgroundImage.color = color;
                playerAIIconImage.color = GlobalConsts.GetContentColorForPlayerColorAsBackground(value);
            }

            playerColor = value;
        }
    }

    public string PlayerName
    {
        get
        {
            return playerNameInput.text;
        }

        set
        {
            playerNameInput.text = value;
        }
    }

    public delegate void OnRemovePlayerHandler(PlayerListElement sender);
    public event OnRemovePlayerHandler OnRemovePlayer;

    public delegate void OnSelectPlayerHandler(PlayerListElement sender);
    public event OnSelectPlayerHandler OnSelectPlayer;

    public delegate void OnPlayerTypeChangedHandler(PlayerListElement sender);
    public event OnPlayerTypeChangedHandler OnPlayerTypeChanged;

    // Use this for initialization
    private void Awake()
    {
        // Each button is optional; a missing one leaves that action unavailable.
        if (playerTypeIncreaseButton != null)
        {
            playerTypeIncreaseButton.onClick.AddListener(() => OnChangePlayerTypeButtonClicked(true));
        }

        if (playerTypeDecreaseButton != null)
        {
            playerTypeDecreaseButton.onClick.AddListener(() => OnChangePlayerTypeButtonClicked(false));
        }

        if (playerCharacterButton != null)
        {
            playerCharacterButton.onClick.AddListener(() => OnPlayerIconButtonClicked());
        }

        if (removePlayerButton != null)
        {
            removePlayerButton.onClick.AddListener(() => OnPlayerRemoveButtonClicked());
        }

        if (playerNameInput != null && playerNameInput.textComponent != null)
        {
            // Long names wrap onto new lines instead of running past the field horizontally.
            playerNameInput.textComponent.horizontalOverflow = HorizontalWrapMode.Wrap;
        }
    }

    private void OnPlayerRemoveButtonClicked()
    {
        // Listeners are told first, while the row still exists; Destroy then removes the
        // GameObject at the end of the frame.
        if (OnRemovePlayer != null)
        {
            OnRemovePlayer(this);
        }

        Destroy(gameObject);
    }

    private void OnPlayerIconButtonClicked()
    {
        if (OnSelectPlayer != null)
        {
            OnSelectPlayer(this);
        }
    }
    
    private void OnChangePlayerTypeButtonClicked(bool increase)
    {
        // Cycling example: increasing past the last value before Count wraps to Human, and
        // decreasing below Human wraps to AIHard. The result is assigned through the PlayerType
        // property, so the labels update and OnPlayerTypeChanged fires.
        PlayerType playerType = this.playerType;

        if (increase)
        {
            playerType++;

            if (playerType >= PlayerType.Count)
            {
                playerType = PlayerType.Human;
            }
        }
        else
        {
            playerType--;

            if (playerType < PlayerType.Human)
            {
                playerType = PlayerType.AIHard;
            }
        }

        this.PlayerType = playerType;
    }
}
