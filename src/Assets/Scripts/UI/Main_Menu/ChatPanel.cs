using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chat of the online windows: the room's chat while the player is in a room, the global chat otherwise.
/// While the message list is collapsed, new messages of others pop up briefly and count as unread.
/// </summary>
public class ChatPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject messagesPanel;
    [SerializeField]
    private RectTransform messagesContainer;
    [SerializeField]
    private ChatMessageView chatMessageViewPrefab;
    [SerializeField]
    private InputField messageInputField;
    [SerializeField]
    private Button sendButton;
    [SerializeField]
    private Button toggleMessagesButton;
    [SerializeField]
    private Text channelNameLabel;
    [SerializeField]
    private Text unreadMessagesLabel;
    [SerializeField]
    private NewChatMessagePopUp newChatMessagePopUp;

    private readonly List<ChatMessageView> messageViews = new List<ChatMessageView>();
    private bool roomChannel;
    private int unreadMessagesAmount;
    private long lastMessageTime;
    private bool subscribedToMultiplayerHelper;

    private void Awake()
    {
        if (sendButton != null)
        {
            sendButton.onClick.AddListener(OnSendButtonClicked);
        }
        if (toggleMessagesButton != null)
        {
            toggleMessagesButton.onClick.AddListener(OnToggleMessagesButtonClicked);
        }
    }

    private void OnEnable()
    {
        // The multiplayer helper is not created for the chat: it exists once the player goes online.
        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            subscribeToMultiplayerHelper();
        }
    }

    private void OnDisable()
    {
        if (subscribedToMultiplayerHelper && MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnRoomChatMessageArrived -= OnRoomChatMessageArrived;
            MultiplayerHelper.Instance.OnGlobalChatMessagesArrived -= OnGlobalChatMessagesArrived;
            MultiplayerHelper.Instance.OnGlobalChatHistoryArrived -= OnGlobalChatHistoryArrived;
        }
        subscribedToMultiplayerHelper = false;
    }

    /// <summary>
    /// Picks the channel (room or global) and shows its history; sending is possible only on an available channel.
    /// </summary>
    public void CheckChatChannelIsAvailable()
    {
        subscribeToMultiplayerHelper();
        roomChannel = MultiplayerHelper.Instance.IsConnectedAndInRoom;

        List<ChatMessageInfo> history;
        bool channelAvailable = roomChannel ? MultiplayerHelper.Instance.GetRoomChatHistory(out history)
                                            : MultiplayerHelper.Instance.GetGlobalChatHistory(out history);

        if (channelNameLabel != null)
        {
            channelNameLabel.text = Localization.Get(roomChannel ? "RoomChatKey" : "GlobalChatKey");
        }
        if (messageInputField != null)
        {
            messageInputField.interactable = channelAvailable;
        }
        if (sendButton != null)
        {
            sendButton.interactable = channelAvailable;
        }

        showHistory(history);

        unreadMessagesAmount = 0;
        if (roomChannel)
        {
            long lastSeenTime = MultiplayerHelper.Instance.GetRoomChatLastSeenMessageByLocalPlayerTimestamp();
            for (int i = 0; i < history.Count; i++)
            {
                if (history[i].Time > lastSeenTime && !history[i].IsSenderLocal)
                {
                    unreadMessagesAmount++;
                }
            }
        }
        if (isMessagesPanelOpen())
        {
            markAllMessagesAsSeen();
        }
        refreshUnreadMessagesLabel();
    }

    private void subscribeToMultiplayerHelper()
    {
        if (!subscribedToMultiplayerHelper)
        {
            MultiplayerHelper.Instance.OnRoomChatMessageArrived += OnRoomChatMessageArrived;
            MultiplayerHelper.Instance.OnGlobalChatMessagesArrived += OnGlobalChatMessagesArrived;
            MultiplayerHelper.Instance.OnGlobalChatHistoryArrived += OnGlobalChatHistoryArrived;
            subscribedToMultiplayerHelper = true;
        }
    }

    private void OnSendButtonClicked()
    {
        if (messageInputField == null || string.IsNullOrEmpty(messageInputField.text.Trim()))
        {
            return;
        }

        string message = messageInputField.text.Trim();
        bool sent = roomChannel ? MultiplayerHelper.Instance.SendRoomChatMessage(message)
                                : MultiplayerHelper.Instance.SendMessageToGlobalChat(message);
        if (sent)
        {
            messageInputField.text = string.Empty;
        }
    }

    private void OnToggleMessagesButtonClicked()
    {
        if (messagesPanel != null)
        {
            messagesPanel.SetActive(!messagesPanel.activeSelf);
            if (isMessagesPanelOpen())
            {
                markAllMessagesAsSeen();
            }
        }
    }

    private void OnRoomChatMessageArrived(object sender, ChatMessageInfo messageInfo)
    {
        if (roomChannel)
        {
            addMessage(messageInfo);
        }
    }

    private void OnGlobalChatMessagesArrived(object sender, ChatMessageInfo[] messagesInfo)
    {
        if (!roomChannel && messagesInfo != null)
        {
            for (int i = 0; i < messagesInfo.Length; i++)
            {
                if (messagesInfo[i] != null)
                {
                    addMessage(messagesInfo[i]);
                }
            }
        }
    }

    private void OnGlobalChatHistoryArrived(object sender)
    {
        if (!roomChannel)
        {
            CheckChatChannelIsAvailable();
        }
    }

    private void showHistory(List<ChatMessageInfo> history)
    {
        for (int i = 0; i < messageViews.Count; i++)
        {
            if (messageViews[i] != null)
            {
                Destroy(messageViews[i].gameObject);
            }
        }
        messageViews.Clear();
        lastMessageTime = 0;

        for (int i = 0; i < history.Count; i++)
        {
            createMessageView(history[i]);
        }
    }

    private void addMessage(ChatMessageInfo messageInfo)
    {
        createMessageView(messageInfo);

        if (isMessagesPanelOpen())
        {
            markAllMessagesAsSeen();
        }
        else if (!messageInfo.IsSenderLocal)
        {
            unreadMessagesAmount++;
            refreshUnreadMessagesLabel();
            if (newChatMessagePopUp != null)
            {
                newChatMessagePopUp.ShowMessage(messageInfo);
            }
        }
    }

    private void createMessageView(ChatMessageInfo messageInfo)
    {
        if (messageInfo.Time > lastMessageTime)
        {
            lastMessageTime = messageInfo.Time;
        }

        if (chatMessageViewPrefab != null && messagesContainer != null)
        {
            ChatMessageView messageView = Instantiate(chatMessageViewPrefab, messagesContainer, false);
            messageView.gameObject.SetActive(true);
            messageView.Setup(messageInfo);
            messageViews.Add(messageView);
        }
    }

    private bool isMessagesPanelOpen()
    {
        return messagesPanel == null || messagesPanel.activeSelf;
    }

    private void markAllMessagesAsSeen()
    {
        unreadMessagesAmount = 0;
        refreshUnreadMessagesLabel();
        if (roomChannel && lastMessageTime > 0)
        {
            MultiplayerHelper.Instance.SetRoomChatLastSeenMessageByLocalPlayerTimestamp(lastMessageTime);
        }
    }

    private void refreshUnreadMessagesLabel()
    {
        if (unreadMessagesLabel != null)
        {
            unreadMessagesLabel.gameObject.SetActive(unreadMessagesAmount > 0);
            unreadMessagesLabel.text = unreadMessagesAmount.ToString();
        }
    }
}
