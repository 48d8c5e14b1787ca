/*
 * A clickable colour swatch. Setting PlayerColor stores the colour and updates the avatar or
 * fallback icon, the crest sprite and the frame tint. A click raises OnPlayerColorButtonClicked
 * with the stored colour. The button comes from the inspector or, if none is assigned, from the
 * same GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerColorButton : MonoBehaviour
{
    [SerializeField]
    protected Image playerCharacterIconImage;

    [SerializeField]
    protected PlayerAvatar playerAvatar;

    [SerializeField]
    protected Image playerCharacterBackgroundFrameImage;

    [SerializeField]
    protected Image playerCrestIconImage;

    [SerializeField]
    protected Button mainButton;

    private PlayerColor playerColor;


    public PlayerColor PlayerColor
    {
        get
        {
            return playerColor;
        }

        set
        {
            playerColor = value;

            // The icon and avatar are updated only when the icon image is assigned. If the avatar
            // reports NoColor after SetPlayerColor, the static sprite for the colour is loaded and
            // shown; otherwise the image is disabled, leaving the avatar visible.
            if (playerCharacterIconImage != null)
            {
                playerAvatar.SetPlayerColor(value);

                bool hasAvatar = !(playerAvatar.PlayerColor == global::PlayerColor.NoColor);

                if (!hasAvatar)
                {
                    playerCharacterIconImage.sprite = GlobalConsts.GetActivePlayerSptiteFromPlayerColor(value);
                }

                playerCharacterIconImage.enabled = !hasAvatar;
            }

            if (playerCrestIconImage != null)
            {
                playerCrestIconImage.sprite = GlobalConsts.GetCrestIconSptiteFromPlayerColor(value);
            }

            if (playerCharacterBackgroundFrameImage != null)
            {
                Color color = GlobalConsts.GetColorFromPlayerColor(value);
                playerCharacterBackgroundFrameImage.color = color;
            }
        }
    }

    public bool Interactable
    {
        get
        {
            // Reads false when no button is found, and the setter does nothing in that case.
            bool result = false;

            if (mainButton != null)
            {
                result = mainButton.interactable;
            }

            return result;
        }

        set
        {
            if (mainButton != null)
            {
                mainButton.interactable = value;
            }
        }
    }

    public delegate void OnPlayerColorButtonClickedHandler(PlayerColor playerColor);

    public event OnPlayerColorButtonClickedHandler OnPlayerColorButtonClicked;

    // Use this for initialization
    protected void Awake()
    {
        if (mainButton == null)
        {
            mainButton = GetComponent<Button>();
        }

        if (mainButton != null)
        {
            // The click passes the stored colour, so listeners receive whatever PlayerColor was
            // last assigned.
            mainButton.onClick.AddListener(() => OnClick());
        }
    }

    protected void OnClick()
    {
        if (OnPlayerColorButtonClicked != null)
        {
            OnPlayerColorButtonClicked.Invoke(playerColor);
        }
    }
}
