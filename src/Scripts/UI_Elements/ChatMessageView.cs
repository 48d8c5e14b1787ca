/*
 * Fills one chat row from a message: texts, left or right alignment depending on whether the
 * sender is local, and a player-coloured icon and faint background tint. Update keeps the message
 * area tall enough for its wrapped text. RefreshTimeLabel rewrites the time text and can be called
 * again later to keep it current.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatMessageView : MonoBehaviour
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Image senderIconImage;
    [SerializeField]
    private Text senderNameLabel;
    [SerializeField]
    private Text messageLabel;
    [SerializeField]
    private Text sentTimeLabel;
    [SerializeField]
    private LayoutElement messageLabelLayoutElement;
    [SerializeField]
    private LayoutGroup messageLabelLayoutGroup;
    [SerializeField]
    private LayoutGroup headerContentLayoutGroup;
    private long sentTime;

    public void Setup(ChatMessageInfo messageInfo)
    {
        senderNameLabel.text = messageInfo.SenderName;
        messageLabel.text = messageInfo.Message;

        TextAnchor textAlignment = TextAnchor.MiddleLeft;

        // SetAsFirstSibling moves a child to index 0, so the later call wins: local messages end
        // up ordered time then name, others icon then name, which the layout group shows in that
        // order.
        senderNameLabel.transform.SetAsFirstSibling();

        if (messageInfo.IsSenderLocal)
        {
            textAlignment = TextAnchor.MiddleRight;
            sentTimeLabel.transform.SetAsFirstSibling();
        }
        else
        {
            senderIconImage.transform.SetAsFirstSibling();
        }

        if (messageInfo.SenderColor != PlayerColor.NoColor)
        {
            senderIconImage.sprite = GlobalConsts.GetPlayerIconSpriteFromPlayerColor(messageInfo.SenderColor);
            background.enabled = true;  

            Color backgroundColor = GlobalConsts.GetColorFromPlayerColor(messageInfo.SenderColor);
            // Alpha works out to about 0.039, so the player colour shows only as a faint tint.
            backgroundColor.a = 0.01960784f * 2f;
            background.color = backgroundColor;

            senderIconImage.gameObject.SetActive(true);
        }
        else
        {
            background.enabled = false;
            senderIconImage.gameObject.SetActive(false);
        }

        headerContentLayoutGroup.childAlignment = textAlignment;
        messageLabel.alignment = textAlignment;

        sentTime = messageInfo.Time;
        // A time of zero or less hides the label, and RefreshTimeLabel skips inactive labels, so
        // no text is written for them.
        sentTimeLabel.gameObject.SetActive(sentTime > 0);
        RefreshTimeLabel();
    }

    private void Update()
    {
        // Recomputed every frame because preferredHeight changes with the text and the width; for
        // example, padding 10 and 10 with text 42 gives a minimum of 62.
        messageLabelLayoutElement.minHeight = messageLabelLayoutGroup.padding.bottom + messageLabelLayoutGroup.padding.top + messageLabel.preferredHeight;
    }

    public void RefreshTimeLabel()
    {
        if (sentTimeLabel.gameObject.activeInHierarchy)
        {
            string timeString = GlobalConsts.GetTimeLeftString(sentTime);

            sentTimeLabel.text = timeString;
        }
    }
}
