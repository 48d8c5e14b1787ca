/*
 * Connects to Photon Chat with custom authentication, subscribes to one global channel and keeps a
 * time-ordered cache of at most 100 global messages as Photon hashtables keyed by nickname, text
 * and time. A PhotonServicer pumps the chat client through the private service callback: fully on
 * the main thread, or acknowledgements only from a background thread. Live messages arrive in
 * OnGetMessages, are merged into the cache with duplicate removal and reported through
 * OnGlobalChatMessagesArrived. Older messages fetched from the server are merged in through
 * OnGetGlobalChatHistoryFromPlayFabServer. Archiving sent messages and requesting history go
 * through two delegates that only CreatePhotonChatClient assigns.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PhotonChatClient : MonoBehaviour, IChatClientListener
{
    public delegate void OnGlobalChatMessagesArrivedHandler(object sender, ChatMessageInfo[] messagesInfo);
    /// <summary>
    /// Receives each successfully published outgoing message, so it can be stored elsewhere.
    /// </summary>
    public delegate void ArchieveGlobalChatMessageOnServerDelegate(ExitGames.Client.Photon.Hashtable message);
    /// <summary>
    /// Starts a history request. Returning false makes getGlobalChatMessagesHistory retry after
    /// ServiceTimeInterval seconds.
    /// </summary>
    public delegate bool GetGlobalChatMessageHistoryFromServerDelegate();

    public event OnGlobalChatMessagesArrivedHandler OnGlobalChatMessagesArrived;

    ArchieveGlobalChatMessageOnServerDelegate archieveGlobalChatMessageDelegate;

    GetGlobalChatMessageHistoryFromServerDelegate getGlobalChatMessageHistoryFromServerDelegate;

    //Connect variables
    private PhotonServicer chatServicer;
    private ChatClient chatClient;
    /// <summary>
    /// Caps both the chat client's per-channel message cache and globalChatHistory. OnGetMessages
    /// trims the oldest entries beyond it.
    /// </summary>
    private const int MessagesCacheSizeLimit = 100;
    private const string globalChatChannelName = "GlobalChannel";
    private const string chatAppId = "YOUR_PHOTON_CHAT_APP_ID";

    //Global Chat variables
    private bool globalChatSubscribed = false;
    /// <summary>
    /// Kept oldest first by the TimeKey value. Every entry is read with unchecked casts of
    /// NicknameKey, MessageKey and TimeKey.
    /// </summary>
    private List<ExitGames.Client.Photon.Hashtable> globalChatHistory = new List<ExitGames.Client.Photon.Hashtable>();

    public static long GetNowTimeInMilliseconds()
    {
        return GlobalConsts.NowTimeInMilliseconds;
    }

    /// <summary>
    /// Keys of every message hashtable. PhotonGameClient uses the same keys when it rebuilds server
    /// history.
    /// </summary>
    public const string NicknameKey = "n";
    public const string MessageKey = "m";
    public const string TimeKey = "t";
    public bool IsConnected
    {
        get
        {
            // Counts both the name server and front-end states as connected, so this is true
            // before the global channel subscription completes.
            return this.chatClient != null && (this.chatClient.State == ChatState.ConnectedToNameServer || this.chatClient.State == ChatState.ConnectedToFrontEnd);
        }
    }

    /// <summary>
    /// Connecting starts immediately, so listener callbacks can begin as soon as the servicer
    /// created in ConnectChat pumps the client.
    /// </summary>
    public static PhotonChatClient CreatePhotonChatClient(string userId, string authToken, ArchieveGlobalChatMessageOnServerDelegate archieveGlobalChatMessageDelegate, GetGlobalChatMessageHistoryFromServerDelegate getGlobalChatMessageHistoryFromServerDelegate)
    {
        GameObject obj = new GameObject();
        obj.name = "PhotonChatClient";
        PhotonChatClient photonchatClient = obj.AddComponent<PhotonChatClient>();
        photonchatClient.archieveGlobalChatMessageDelegate = archieveGlobalChatMessageDelegate;
        photonchatClient.getGlobalChatMessageHistoryFromServerDelegate = getGlobalChatMessageHistoryFromServerDelegate;
        photonchatClient.ConnectChat(userId, authToken);
        return photonchatClient;
    }

    /// <summary>
    /// Disconnects before destroying, so the chat thread is stopped and the cached history cleared
    /// first.
    /// </summary>
    public static void DestoryPhotonChatClient(PhotonChatClient photonChatClient)
    {
        photonChatClient.DisconnectChat();
        Destroy(photonChatClient.gameObject);
    }

    void Start()
    {
        // Keeps the chat connection alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    public void ConnectChat(string userId, string authToken)
    {
        // Username and token travel as custom auth parameters. The servicer created below drives
        // the connection; if OnDisconnected destroys it, OnConnected creates a new one.
        chatClient = new ChatClient(this, ConnectionProtocol.Udp);

        AuthenticationValues values = new AuthenticationValues(userId);
        values.AuthType = CustomAuthenticationType.Custom;

        values.AddAuthParameter("username", userId);
        values.AddAuthParameter("token", authToken);

        chatClient.AuthValues = values;
        chatClient.MessageLimit = MessagesCacheSizeLimit;
        chatClient.Connect(chatAppId, "1.0.0", values);
        chatServicer = PhotonServicer.CreatePhotonServicer(service);
    }

    public void DisconnectChat()
    {
        if (chatClient != null)
        {
            chatClient.Disconnect();
            chatClient.StopThread();
            // Once the client is dropped, service() does nothing and IsConnected reports false.
            chatClient = null;
            globalChatHistory.Clear();
            globalChatSubscribed = false;
        }
    }

    public void SetBackgroundService(bool backgroundService)
    {
        if (chatServicer != null)
        {
            chatServicer.SetBackgroundService(backgroundService);
        }
    }

    /// <summary>
    /// Called by PhotonServicer. On the main-thread timer it runs the full Service(), so listener
    /// callbacks fire there. From the background thread it only sends acknowledgements, so no
    /// callbacks are dispatched off the main thread.
    /// </summary>
    private void service(bool backgroundCall = false)
    {
        if (chatClient != null)
        {
            if (backgroundCall)
            {
                chatClient.SendAcksOnly();
            }
            else
            {
                chatClient.Service();
            }
        }
    }

    //Implementacja IChatClientListener
    public void DebugReturn(DebugLevel level, string message)
    {
        Debug.Log("Chat debug: " + message);
    }

    public void OnDisconnected()
    {
        // Tears down the pumping servicer and resets the cache, so a reconnect starts with an
        // empty history and must subscribe again.
        PhotonServicer.DestroyPhotonServicer(chatServicer);
        chatServicer = null;
        globalChatHistory.Clear();
        globalChatSubscribed = false;
    }

    public void OnConnected()
    {
        if (chatServicer == null)
        {
            chatServicer = PhotonServicer.CreatePhotonServicer(service);
        }

        string[] channels = {
            globalChatChannelName
        };

        // History is cleared before the server fetch starts and before subscribing, so server
        // history and the live channel backlog both merge into an empty cache.
        globalChatHistory.Clear();
        StartCoroutine(getGlobalChatMessagesHistory());
        chatClient.Subscribe(channels, MessagesCacheSizeLimit);
    }

    public void OnChatStateChange(ChatState state)
    {

    }

    public void OnGetMessages(string channelName, string[] senders, object[] messages)
    {
        if (string.Equals(channelName, globalChatChannelName))
        {
            // Nothing happens when no one listens to OnGlobalChatMessagesArrived, not even the
            // history merge.
            if (OnGlobalChatMessagesArrived != null)
            {
                // Entries whose payload is not a Hashtable stay null in the array passed to
                // listeners. Only name, text and time are filled; IsSenderLocal and SenderColor
                // keep their defaults.
                ChatMessageInfo[] messagesInfo = new ChatMessageInfo[senders.Length];

                //Dekodowanie odebranych wiadomości i wyliczanie ich miejsca w historii czatu
                for (int i = 0; i < senders.Length; ++i)
                {
                    if (messages[i].GetType() == typeof(ExitGames.Client.Photon.Hashtable))
                    {
                        ExitGames.Client.Photon.Hashtable message = (ExitGames.Client.Photon.Hashtable)messages[i];

                        ChatMessageInfo chatInfo = new ChatMessageInfo();
                        chatInfo.SenderName = (string)message[NicknameKey];
                        chatInfo.Message = (string)message[MessageKey];
                        chatInfo.Time = (long)message[TimeKey];

                        messagesInfo[i] = chatInfo;

                        long lastHistoryMessageTime;

                        //Dalszy ciąg sprawdza czas wiadomości i dodaje ją do historii czatu
                        if (globalChatHistory.Count > 0)
                        {
                            lastHistoryMessageTime = (long)globalChatHistory[globalChatHistory.Count - 1][PhotonChatClient.TimeKey];
                        }
                        else
                        {
                            // With an empty history this makes the first message newer than the
                            // last, so it is appended.
                            lastHistoryMessageTime = chatInfo.Time - 1;
                        }

                        // A message newer than the last cached one is appended. Anything else is
                        // checked for a duplicate and placed by time. For example, time 90 against
                        // history times 80, 95 and 100 is inserted at index 1, the first entry
                        // whose time is not smaller.
                        if (chatInfo.Time > lastHistoryMessageTime)
                        {
                            globalChatHistory.Add(message);
                        }
                        else
                        {
                            // Duplicates match on sender and text only, anywhere in the history.
                            // So a message that is not newer than the last one is dropped if it
                            // repeats any cached sender and text, even with a different time.
                            bool sameMessageInHistoryFound = false;
                            int pushMessageBeforeOpponentsTime = -1;
                            for (int j = 0; j < globalChatHistory.Count; ++j)
                            {
                                string historyMessage = (string)globalChatHistory[j][PhotonChatClient.MessageKey];
                                string historyNick = (string)globalChatHistory[j][PhotonChatClient.NicknameKey];
                                long historyTime = (long)globalChatHistory[j][PhotonChatClient.TimeKey];

                                //Jeżeli w historii jest wiadomość o identycznej treści i autorze, to nie wrzucamy duplikatu do historii
                                if (string.Equals(chatInfo.SenderName, historyNick) && string.Equals(chatInfo.Message, historyMessage))
                                {
                                    sameMessageInHistoryFound = true;
                                    break;
                                }

                                //Jeżeli wiadomość nie jest duplikatem, to musimy ustalić miejsce, w którym zostanie wstawiona w historię
                                if (chatInfo.Time <= historyTime && pushMessageBeforeOpponentsTime < 0)
                                {
                                    pushMessageBeforeOpponentsTime = j;
                                }
                            }

                            if (!sameMessageInHistoryFound)
                            {
                                globalChatHistory.Insert(pushMessageBeforeOpponentsTime, message);
                            }
                        }
                    }
                }

                // Listeners get the whole batch after the merge. Trimming happens afterwards, so
                // during the callback the history can exceed the limit.
                OnGlobalChatMessagesArrived.Invoke(this, messagesInfo);

                //Ograniczenie rozmiaru listy messege
                while (globalChatHistory.Count > MessagesCacheSizeLimit)
                {
                    // Removes from the front, which is the oldest end.
                    globalChatHistory.RemoveAt(0);
                }
            }
        }
    }

    public void OnGetGlobalChatHistoryFromPlayFabServer(object sender, ExitGames.Client.Photon.Hashtable[] messages)
    {
        // Only history delivered with MultiplayerHelper.Instance as sender is merged; other
        // senders are ignored.
        if (sender == MultiplayerHelper.Instance)
        {
            // The server messages, expected in ascending time, are walked against the local entry
            // at the same index. An older server message is inserted at that index. A newer one,
            // or one equal in time, sender and text, ends the whole merge. For example, local
            // times 100 and 200 with server times 50 and 100: 50 is inserted at index 0. Index 1
            // then holds 100, and a matching duplicate stops the loop.
            long lastMessageTime = PhotonChatClient.GetNowTimeInMilliseconds();

            for (int i = 0; i < messages.Length; ++i)
            {
                long message_time = (long)messages[i][PhotonChatClient.TimeKey];

                bool jumpFromSearch = false;
                // When the history has no entry at index i, the previous comparison time is kept,
                // starting at now. So into an empty history every server message older than now is
                // inserted in order.
                if (globalChatHistory.Count > i)
                {
                    lastMessageTime = (long)globalChatHistory[i][PhotonChatClient.TimeKey];
                }

                if (message_time > lastMessageTime)
                {
                    jumpFromSearch = true;
                    break;
                }
                else if(message_time == lastMessageTime)
                {
                    //Sprawdzanie czy wiadomość nie jest duplikatem
                    string server_message_sender = (string)messages[i][PhotonChatClient.NicknameKey];
                    string local_message_sender = (string)globalChatHistory[i][PhotonChatClient.NicknameKey];

                    string server_message = (string)messages[i][PhotonChatClient.MessageKey];
                    string local_message = (string)globalChatHistory[i][PhotonChatClient.MessageKey];

                    if (string.Equals(server_message_sender, local_message_sender) && string.Equals(server_message,local_message))
                    {
                        jumpFromSearch = true;
                        break;
                    }
                }

                if (jumpFromSearch == false)
                {
                    globalChatHistory.Insert(i, messages[i]);
                }
            }

        }
    }

    /// <summary>
    /// Builds fresh ChatMessageInfo copies of the cache in stored order, oldest first.
    /// IsSenderLocal and SenderColor are left at their defaults.
    /// </summary>
    public void GetGlobalChatHistory(out ChatMessageInfo[] messages)
    {
        messages = new ChatMessageInfo[globalChatHistory.Count];

        for (int i = 0; i < globalChatHistory.Count; ++i)
        {
            ChatMessageInfo message = new ChatMessageInfo();
            message.Message = (string)globalChatHistory[i][MessageKey];
            message.SenderName = (string)globalChatHistory[i][NicknameKey];
            message.Time = (long)globalChatHistory[i][TimeKey];

            messages[i] = message;
        }
    }
    public void OnPrivateMessage(string sender, object message, string channelName)
    {

    }

    public void OnSubscribed(string[] channels, bool[] results)
    {
        for (int i = 0; i < channels.Length; ++i)
        {
            if (string.Equals(channels[i], globalChatChannelName))
            {
                // Records whether the global channel subscription succeeded.
                // SendMessageToGlobalChat refuses to publish until this is true.
                globalChatSubscribed = results[i];
                break;
            }
        }
    }

    public void OnUnsubscribed(string[] channels)
    {
        for (int i = 0; i < channels.Length; ++i)
        {
            if (string.Equals(channels[i], globalChatChannelName))
            {
                globalChatSubscribed = false;
                break;
            }
        }
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {

    }

    public bool SendMessageToGlobalChat(string message)
    {
        bool sendedSuccessfully = false;
        // Returns false without publishing when disconnected or not yet subscribed.
        if (chatClient != null && globalChatSubscribed)
        {
            ExitGames.Client.Photon.Hashtable messageToSend = new ExitGames.Client.Photon.Hashtable();
            // The sender name comes from the PlayFab display name and the time from the shared
            // millisecond clock, matching the keys read back in OnGetMessages.
            messageToSend[NicknameKey] = PlayFabIntegration.PlayFabIntegrationInstance.DisplayName;
            messageToSend[MessageKey] = message;
            messageToSend[TimeKey] = GetNowTimeInMilliseconds();

            sendedSuccessfully = chatClient.PublishMessage(globalChatChannelName, messageToSend);
            if (sendedSuccessfully)
            {
                // Only messages the client accepted for publishing reach the archive delegate,
                // which receives the same hashtable.
                archieveGlobalChatMessageDelegate(messageToSend);
            }
        }

        return sendedSuccessfully;
    }

    /// <summary>
    /// Waits out any session renewal, then calls the history delegate every ServiceTimeInterval
    /// seconds until it returns true.
    /// </summary>
    private IEnumerator getGlobalChatMessagesHistory()
    {
        //Wait till got new session if session should be renewed.
        yield return new WaitWhile(() => SessionManager.Instance.IsSessionRenewing);

        while (!getGlobalChatMessageHistoryFromServerDelegate())
        {
            yield return new WaitForSeconds(PhotonServicer.ServiceTimeInterval);
        }
    }

}
