using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;
using static GameScreen;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Online play as the game joins it: the host's scenes, the local player ("Anna") logged in through the login window and
// clicking through the windows, MultiplayerHelper and GameplayController talking to the Photon server stand-in started
// on a free loopback port. MultiplayerHelper is one per process, so the other players are bare PhotonGameClients (and a
// second PhotonChatClient) serviced between frames, sending what MultiplayerHelper would send.
public class OnlineTests : IDisposable
{
    /// <summary>
    /// These are paths of objects under the canvas. A "#2" suffix addresses the second object with
    /// the same name, as used for the map list and the open rooms list.
    /// </summary>
    const string RoomsWindow = "Canvas/Multiplayer Rooms Window/";
    const string OpenRooms = RoomsWindow + "Open Rooms Panel/listContainerTransform/Open Room List Element(Clone)";
    const string NewRoom = "Canvas/Multiplayer New Room Settings Window/";
    const string RoomWindow = "Canvas/Multiplayer Room Window/";
    const string Chat = "Canvas/Chat Panel/";

    /// <summary>
    /// Started on port 0 so it takes a free port. The port it returns goes into PHOTON_SERVER
    /// before GameScreen.Start, so the game connects to it.
    /// </summary>
    readonly PhotonServer.Server server = new PhotonServer.Server();
    readonly List<PhotonGameClient> others = new List<PhotonGameClient>();

    // The game started from the host's build list (the launch scene hands over to the main menu), in English.
    public OnlineTests()
    {
        PlayerLoop.Reset();
        Games.UseNewDataFolder();
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + server.Start(0));
        GameScreen.CaptureErrors();
        try
        {
            GlobalPrefs.Language = Language.English;
            GameScreen.Start();
            RunUntil(() => Shows("Canvas/Main Menu/onlineGameButton"));
        }
        catch
        {
            // xUnit never calls Dispose when the constructor throws, so the server, captured
            // errors and loop are released here.
            Dispose();
            throw;
        }
    }

    public void Dispose()
    {
        // The other clients are disconnected before the server stops.
        foreach (PhotonGameClient other in others)
        {
            other.Disconnect();
        }
        PlayerLoop.Reset();
        server.Stop();
        // Cleared so the next test does not start as a multiplayer game.
        NewGameData.Instance.MultiplayerGame = false;
        GameScreen.RestoreErrors();
    }

    #region frames, screen and players

    // Frames until the condition holds; the other players' clients are serviced between frames.
    void RunUntil(Func<bool> condition)
    {
        GameScreen.RunUntil(condition, 20, ServiceOthers);
    }

    void Click(string path)
    {
        GameScreen.Click(path, ServiceOthers);
    }

    void ServiceOthers()
    {
        foreach (PhotonGameClient other in others)
        {
            other.Service();
        }
    }

    // A player with an account logs in through the login window (the password field submits) and lands in the rooms window.
    void LogIn()
    {
        bool registered = false;
        // Registration is asynchronous and must finish before the login window can use the
        // account. A registration error fails the test.
        PlayFabClientAPI.RegisterPlayFabUser(new RegisterPlayFabUserRequest { Username = "anna", Email = "anna@example.com", Password = "secret1", DisplayName = "Anna" },
            result => registered = true, error => Assert.True(false, error.ErrorMessage));
        RunUntil(() => registered);
        Click("Canvas/Main Menu/onlineGameButton");
        // The privacy box is only offered to a player who has not yet agreed.
        if (!GlobalPrefs.PrivacyPolicy)
        {
            Click("Canvas/Multiplayer Login Window/agreeToPrivacyPolicy");
        }
        TypeInto("Canvas/Multiplayer Login Window/usernameInput", "anna");
        TypeInto("Canvas/Multiplayer Login Window/passwordInput", "secret1");
        // Both must hold: the helper is ready to join rooms, and the rooms window is on screen.
        RunUntil(() => MultiplayerHelper.Instance.IsLocalClientAbleToJoinRoom && Shows(RoomsWindow + "openRoomsTabButton"));
    }

    // A room made through the windows: maps window, then the new room settings (name, password, time limit).
    void CreateRoomInTheWindows(string name, string password)
    {
        Click(RoomsWindow + "confirmButton");
        Click("Canvas/Maps Window/Game Settings Panel/goodsTokensToggle");
        // "#2" picks the second map element, which lists as map 2.
        Click("Canvas/Maps Window/mapsPicker/elementsContainer/Map List Element(Clone)#2/mapButton");
        Click("Canvas/Maps Window/confirmButton");
        // The dropdown is set through the text command; its reply starts with "set".
        Assert.StartsWith("set", TextScreen.Execute("type " + NewRoom + "timeLimitForMoveDropdown 1"));
        Click(NewRoom + "passwordToggle");
        TypeInto(NewRoom + "passwordInput", password);
        TypeInto(NewRoom + "roomNameInput", name);
        Click(NewRoom + "confirmButton");
        RunUntil(() => TextAt(RoomWindow + "roomNameLabel") == name);
    }

    // Another player's client, in the lobby.
    PhotonGameClient Player(string userId, string nickName)
    {
        PhotonGameClient client = new PhotonGameClient();
        client.AuthValues = new AuthenticationValues(userId);
        client.NickName = nickName;
        others.Add(client);
        Assert.True(client.ConnectToRegionMaster("eu"));
        RunUntil(() => client.State == ClientState.JoinedLobby);
        return client;
    }

    // Another player's room with the properties MultiplayerHelper.CreateRoom sets.
    void CreateRoom(PhotonGameClient client, string roomName, string displayName, int map, bool threeGamesSet, string password, byte maxPlayers = 5)
    {
        // PlayerTtl int.MaxValue keeps a player who left with OpLeaveRoom(true) in the room as
        // inactive, which is how saved games stay listed. EmptyRoomTtl is in milliseconds.
        // PublishUserId lets the others see user IDs.
        RoomOptions options = new RoomOptions { MaxPlayers = maxPlayers, PlayerTtl = int.MaxValue, EmptyRoomTtl = 60000, CheckUserOnJoin = true, PublishUserId = true };
        // Keys match what MultiplayerHelper reads. pc0 to pc4 give one entry per player slot, all
        // zero in a new room.
        options.CustomRoomProperties = new Hashtable { { "n", displayName }, { "m", map }, { "vgt", false }, { "vtgs", threeGamesSet }, { "vme", false }, { "stt", 0f } };
        for (int i = 0; i < 5; i++)
        {
            options.CustomRoomProperties["pc" + i] = 0;
        }
        // Only these keys reach the lobby's room list. The pc entries are seen only inside the
        // room.
        options.CustomRoomPropertiesForLobby = new[] { "n", "m", "vgt", "vtgs", "vme", "stt" };
        if (password != null)
        {
            options.CustomRoomProperties["p"] = password;
            // With a password, "p" is also published to the lobby, so the joiner can read it from
            // the room list.
            options.CustomRoomPropertiesForLobby = new[] { "p", "n", "m", "vgt", "vtgs", "vme", "stt" };
        }
        Assert.True(client.OpCreateRoom(roomName, options, null));
        RunUntil(() => client.State == ClientState.Joined);
    }

    PhotonGameClient JoinTheOnlyRoom(PhotonGameClient client)
    {
        // This only works with exactly one room listed.
        RunUntil(() => client.RoomInfoList.Count == 1);
        Assert.True(client.OpJoinRoom(new List<string>(client.RoomInfoList.Keys)[0]));
        RunUntil(() => client.State == ClientState.Joined);
        return client;
    }

    // A move as MultiplayerHelper sends it: the room properties first, then the event to the others.
    static void Send(PhotonGameClient client, byte eventCode, object content, Hashtable roomProperties = null)
    {
        if (roomProperties != null)
        {
            Assert.True(client.OpSetCustomPropertiesOfRoom(roomProperties));
        }
        // Others only: the sender never receives its own move.
        Assert.True(client.OpRaiseEvent(eventCode, content, true, new RaiseEventOptions { Receivers = ReceiverGroup.Others }));
    }

    // The path of the first button on the screen whose path starts with one of the prefixes.
    static string FirstButton(params string[] prefixes)
    {
        foreach (string line in TextScreen.Render().Split('\n'))
        {
            foreach (string prefix in prefixes)
            {
                // Rendered lines read "[button] path" with an optional quoted label. 9 is the
                // length of "[button] ", and the path ends before the space and quote.
                if (line.StartsWith("[button] " + prefix, StringComparison.Ordinal))
                {
                    int end = line.IndexOf(" \"", StringComparison.Ordinal);
                    return end < 0 ? line.Substring(9) : line.Substring(9, end - 9);
                }
            }
        }
        // The whole screen goes into the message so a missing button can be located.
        throw new InvalidOperationException("no button " + prefixes[0] + " on the screen:\n" + TextScreen.Render());
    }

    static List<EventData> Events(PhotonGameClient client)
    {
        List<EventData> events = new List<EventData>();
        // Only events arriving after this subscription are collected, so it must be made before
        // the action that raises them.
        client.OnCustomEvent += (sender, photonEvent) => events.Add(photonEvent);
        return events;
    }

    static EventData Last(List<EventData> events, byte code)
    {
        // Null while no event with that code has arrived.
        return events.FindLast(e => e.Code == code);
    }

    #endregion

    [Fact]
    public void RoomMadeInTheWindowsIsListedAndJoined()
    {
        LogIn();
        CreateRoomInTheWindows("Anna's table", "pw");
        RunUntil(() => TextAt(RoomWindow + "playersListContainer/Multiplayer Player List Element(Clone)/playerStatusLabelLocalization") == "Ready");

        PhotonGameClient bob = Player("bob-id", "Bob");
        RunUntil(() => bob.RoomInfoList.Count == 1);
        RoomGameInfo listed = new RoomGameInfo();
        foreach (RoomInfo info in bob.RoomInfoList.Values)
        {
            // Only one room is listed, so listed ends up holding Anna's room.
            listed.SetupFromPhotonRoomInfo(info, true);
        }
        Assert.Equal("Anna's table", listed.DisplayRoomName);
        Assert.Equal(2, listed.MapNumber);
        Assert.True(listed.GoodTokens);
        Assert.False(listed.ThreeGamesSet);
        Assert.True(listed.SynchronousGame);
        Assert.Equal("pw", listed.Password);
        Assert.Equal(1, listed.PlayersCount);

        Assert.True(bob.OpJoinRoom(listed.RoomName));
        RunUntil(() => TextAt(RoomWindow + "playersAmountLabel") == "2");
        Assert.Equal("Bob", TextAt(RoomWindow + "playersListContainer/Multiplayer Player List Element(Clone)#2/playerNameLabel"));
        Assert.Equal(2, bob.LocalPlayer.ID);
        Assert.Equal("Anna", bob.CurrentRoom.Players[1].NickName);
        // Anna, actor 1, has taken slot pc0 and set r1, the ready flag for actor 1.
        Assert.Equal(1, bob.CurrentRoom.CustomProperties["pc0"]);
        Assert.Equal(true, bob.CurrentRoom.CustomProperties["r1"]);
    }

    [Fact]
    public void EightSavedGamesLeaveNoWayToCreateARoom()
    {
        LogIn();
        // Eight games that Anna made on another device and left for later.
        PhotonGameClient annaElsewhere = Player(PlayFabIntegration.PlayFabIntegrationInstance.PlayfabId, "Anna");
        for (int i = 0; i < 8; i++)
        {
            CreateRoom(annaElsewhere, "saved-" + i, "Game " + i, 1, false, null);
            Assert.True(annaElsewhere.OpLeaveRoom(true));
            RunUntil(() => annaElsewhere.State == ClientState.JoinedLobby);
        }
        // Leaving and reopening the rooms window refreshes the saved games count.
        Click(RoomsWindow + "backButton");
        Click("Canvas/Main Menu/onlineGameButton");
        RunUntil(() => TextAt(RoomsWindow + "amountOfSavedGamesLabel") == "8");
        Click(RoomsWindow + "openRoomsTabButton");
        RunUntil(() => Listed(RoomsWindow + "createRoomButton"));
        Assert.False(Shows(RoomsWindow + "confirmButton"));
        Assert.False(Shows(RoomsWindow + "createRoomButton"));
    }

    [Fact]
    public void OpenRoomsAreFilteredAndTheRightPasswordLetsIn()
    {
        // The rooms exist before Anna logs in, so both are in the lobby list she receives.
        PhotonGameClient bob = Player("bob-id", "Bob");
        CreateRoom(bob, "bob-room", "Bob's table", 3, true, "secret");
        PhotonGameClient carl = Player("carl-id", "Carl");
        CreateRoom(carl, "carl-room", "Carl's game", 1, false, null);
        LogIn();
        Click(RoomsWindow + "openRoomsTabButton");
        RunUntil(() => TextAt(RoomsWindow + "amountOfOpenRoomsLabel") == "2");

        TypeInto(RoomsWindow + "filterRoomsPanel/searchByNameInput", "carl");
        // When the filter leaves one row, the second row stops showing.
        RunUntil(() => !Shows(OpenRooms + "#2/headerLabel"));
        Assert.Equal("Carl's game", TextAt(OpenRooms + "/headerLabel"));
        // The name filter is cleared first, so only the three-games-set filter applies next.
        TypeInto(RoomsWindow + "filterRoomsPanel/searchByNameInput", "");
        Click(RoomsWindow + "filterRoomsPanel/threeGamesSetButton");
        RunUntil(() => !Shows(OpenRooms + "#2/headerLabel"));
        Assert.Equal("Bob's table", TextAt(OpenRooms + "/headerLabel"));

        Click(OpenRooms + "/selectButton");
        TypeInto("Canvas/Input Pop Up Window/inputField", "secret");
        RunUntil(() => TextAt(RoomWindow + "roomNameLabel") == "Bob's table");
        RunUntil(() => bob.CurrentRoom.PlayerCount == 2);
        Assert.Equal("Anna", bob.CurrentRoom.Players[2].NickName);
    }

    [Fact]
    public void TurnsReachTheOtherPlayer()
    {
        LogIn();
        CreateRoomInTheWindows("Anna's table", "pw");
        PhotonGameClient bob = JoinTheOnlyRoom(Player("bob-id", "Bob"));
        // This compare-and-set takes slot pc1 only if it is still 0. Bob then sets r2, his ready
        // flag as actor 2.
        Assert.True(bob.OpSetCustomPropertiesOfRoom(new Hashtable { { "pc1", 2 } }, new Hashtable { { "pc1", 0 } }));
        Assert.True(bob.OpSetCustomPropertiesOfRoom(new Hashtable { { "r2", true } }));
        List<EventData> bobGot = Events(bob);
        Click(RoomWindow + "playButton");
        RunUntil(() => Last(bobGot, MultiplayerHelper.CustomGameEventCode.GameStarts) != null);

        // The bid: Anna's reaches Bob with the saved game, Bob's reaches Anna's game, the master client ends it.
        GameState game = GameState.GameStateInstance;
        int annaId = MultiplayerHelper.Instance.GetLocalPlayerInGameId();
        // The room properties map actor 2 to Bob's in-game ID.
        int bobId = (int)bob.CurrentRoom.CustomProperties["i2"];
        Assert.Equal(GamePhase.Bid, (GamePhase)bob.CurrentRoom.CustomProperties["gp"]);
        Click("Canvas/Bid And Order Panel/Bid Control Panel/confirmButton");
        RunUntil(() => Last(bobGot, MultiplayerHelper.CustomGameEventCode.MoveBid) != null);
        // In Photon event data, 245 is the content and 254 the sender's actor number. Anna, actor
        // 1, bids 0.
        Assert.Equal(0, Last(bobGot, MultiplayerHelper.CustomGameEventCode.MoveBid)[245]);
        Assert.Equal(1, Last(bobGot, MultiplayerHelper.CustomGameEventCode.MoveBid)[254]);
        // "l" holds the zipped saved game, which must load back.
        Assert.NotNull(GameDataManager.LoadGameFromFormatedString(StringZipper.Unzip((byte[])bob.CurrentRoom.CustomProperties["l"])));

        Send(bob, MultiplayerHelper.CustomGameEventCode.MoveBid, 1);
        RunUntil(() => Last(bobGot, MultiplayerHelper.CustomGameEventCode.EndBid) != null);
        // Bob's bid of 1 beats Anna's 0, and EndBid carries the winner's ID.
        Assert.Equal(1, game.GetBidLevelOfPlayer(bobId));
        Assert.Equal(bobId, Last(bobGot, MultiplayerHelper.CustomGameEventCode.EndBid)[245]);

        // Bob, the winner, starts and takes the free card: Anna's game replays his turn and hands it to her. (Bob's client
        // saves only whose turn it is with each move; a full client saves the whole game too.)
        Send(bob, MultiplayerHelper.CustomGameEventCode.SelectFirstPlayer, bobId, new Hashtable { { "t", 2 } });
        RunUntil(() => game.GamePhase == GamePhase.Action && game.CurrentPlayer.ID == bobId);
        int bobMoney = game.Players[bobId].Money;
        ComplexPlayerTurnInfo bobTurn = new ComplexPlayerTurnInfo(bobId, 0, 0, false, false, -1, new List<MoveInfo>());
        Send(bob, MultiplayerHelper.CustomGameEventCode.MoveCompleteTurn, GameDataManager.ConvertPlayerTurnInfoToFormatedString(bobTurn), new Hashtable { { "t", 1 } });
        RunUntil(() => game.CurrentPlayer.ID == annaId);
        // Bob's turn has no moves, so replaying it must leave his money unchanged.
        Assert.Equal(bobMoney, game.Players[bobId].Money);
        Assert.Equal(bobId, game.LastCompletedTurn.PlayerId);
        Assert.True(MultiplayerHelper.Instance.IsLocalPlayerTurn());

        // Anna takes the free card, skips its actions and ends her turn: it reaches Bob, and the turn is his again.
        Click("Canvas/Cards Panel/Small Cards Panel/cardsContainer/Small Card Slot/Small Card View(Clone)");
        // The card's buttons sit under one of two set names, so the first match is clicked.
        Click(FirstButton("Canvas/Cards Panel/Big Card View(Clone)/Actions Set", "Canvas/Cards Panel/Big Card View(Clone)/Main Actions Set"));
        EndTheTurn();
        RunUntil(() => Last(bobGot, MultiplayerHelper.CustomGameEventCode.MoveCompleteTurn) != null);
        ComplexPlayerTurnInfo annaTurn = GameDataManager.GetPlayerTurnInfoFromFormatedString((string)Last(bobGot, MultiplayerHelper.CustomGameEventCode.MoveCompleteTurn)[245]);
        Assert.Equal(annaId, annaTurn.PlayerId);
        Assert.Equal(0, annaTurn.SelectedActionCardId);
        // Her turn passes play back: "t" is 2 again and "tn" names Bob.
        Assert.Equal(2, bob.CurrentRoom.CustomProperties["t"]);
        Assert.Equal("Bob", bob.CurrentRoom.CustomProperties["tn"]);
    }

    [Fact]
    public void ChatReachesTheOtherPlayers()
    {
        LogIn();
        // The global chat: another player's own chat client.
        List<ChatMessageInfo> bobGlobal = new List<ChatMessageInfo>();
        PhotonChatClient bobChat = PhotonChatClient.CreatePhotonChatClient("bob-id", "token", message => { }, () => true);
        bobChat.OnGlobalChatMessagesArrived += (sender, messages) => bobGlobal.AddRange(messages);
        TypeInto(Chat + "messageInputField", "Hello everyone");
        // Sent once Anna's chat client is in the channel; until then the text stays and she sends again.
        RunUntil(() =>
        {
            if (!Shows(Chat + "messageInputField \"\""))
            {
                TextScreen.Execute("click " + Chat + "sendButton");
            }
            return bobGlobal.Count == 1;
        });
        Assert.Equal("Anna", bobGlobal[0].SenderName);
        Assert.Equal("Hello everyone", bobGlobal[0].Message);
        // Messages older than the last one kept go into the history in time order.
        long sent = bobGlobal[0].Time;
        // The channel history is handed to Bob's client directly. Both messages are older than
        // Anna's, and Dora's is the oldest.
        bobChat.OnGetMessages("GlobalChannel", new[] { "carl-id", "dora-id" }, new object[] {
            new Hashtable { { PhotonChatClient.NicknameKey, "Carl" }, { PhotonChatClient.MessageKey, "Before" }, { PhotonChatClient.TimeKey, sent - 1000 } },
            new Hashtable { { PhotonChatClient.NicknameKey, "Dora" }, { PhotonChatClient.MessageKey, "First" }, { PhotonChatClient.TimeKey, sent - 2000 } } });
        ChatMessageInfo[] globalHistory;
        bobChat.GetGlobalChatHistory(out globalHistory);
        Assert.Equal(new[] { "First", "Before", "Hello everyone" }, Array.ConvertAll(globalHistory, m => m.Message));

        // The room chat: sent to all in the room, kept in the room by the master client.
        CreateRoomInTheWindows("Anna's table", "pw");
        PhotonGameClient bob = JoinTheOnlyRoom(Player("bob-id", "Bob"));
        List<EventData> bobGot = Events(bob);
        List<ChatMessageInfo> annaGot = new List<ChatMessageInfo>();
        MultiplayerHelper.Instance.OnRoomChatMessageArrived += (sender, message) => annaGot.Add(message);
        Assert.True(MultiplayerHelper.Instance.SendRoomChatMessage("Hi Bob"));
        RunUntil(() => Last(bobGot, MultiplayerHelper.CustomGameEventCode.ChatMsg) != null && annaGot.Count == 1);
        Assert.Equal("Hi Bob", Last(bobGot, MultiplayerHelper.CustomGameEventCode.ChatMsg)[245]);
        Assert.True(annaGot[0].IsSenderLocal);

        // Sent to All, so Bob gets his own message as well. The wait also covers "c1", which
        // appears once the master client has stored it.
        Assert.True(bob.OpRaiseEvent(MultiplayerHelper.CustomGameEventCode.ChatMsg, "Hi Anna", true, new RaiseEventOptions { Receivers = ReceiverGroup.All }));
        RunUntil(() => annaGot.Count == 2 && bob.CurrentRoom.CustomProperties.ContainsKey("c1"));
        Assert.Equal("Bob", annaGot[1].SenderName);
        Assert.Equal("Hi Anna", annaGot[1].Message);
        Assert.False(annaGot[1].IsSenderLocal);
        List<ChatMessageInfo> history;
        Assert.True(MultiplayerHelper.Instance.GetRoomChatHistory(out history));
        Assert.Equal(new[] { "Hi Bob", "Hi Anna" }, history.ConvertAll(m => m.Message));
    }

    [Fact]
    public void FullRoomRefusesToJoin()
    {
        PhotonGameClient bob = Player("bob-id", "Bob");
        // Two seats. Carl takes the second, so Anna finds the room full.
        CreateRoom(bob, "bob-room", "Bob's table", 3, false, null, 2);
        PhotonGameClient carl = Player("carl-id", "Carl");
        Assert.True(carl.OpJoinRoom("bob-room"));
        RunUntil(() => carl.State == ClientState.Joined);
        LogIn();
        // Full rooms are left out of the open rooms list.
        Assert.Empty(MultiplayerHelper.Instance.GetOpenRoomsList());

        // Joining by name skips the list, so the refusal has to come back from the server.
        Assert.True(MultiplayerHelper.Instance.JoinToRoom("bob-room"));
        RunUntil(() => Shows(PopUp + "MessageLabel"));
        Assert.Contains(Localization.Get("GameFullKey"), TextAt(PopUp + "MessageLabel"));
        Assert.False(MultiplayerHelper.Instance.IsConnectedAndInRoom);
        Assert.Equal(2, bob.CurrentRoom.PlayerCount);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        PhotonGameClient bob = Player("bob-id", "Bob");
        CreateRoom(bob, "bob-room", "Bob's table", 3, false, "secret");
        LogIn();
        Click(RoomsWindow + "openRoomsTabButton");
        Click(OpenRooms + "/selectButton");
        TypeInto("Canvas/Input Pop Up Window/inputField", "wrong");
        RunUntil(() => Shows(PopUp + "MessageLabel"));
        Assert.Contains(Localization.Get("PasswordNotMatchKey"), TextAt(PopUp + "MessageLabel"));
        // One more second shows that no late join follows the refusal.
        PlayerLoop.RunFor(1f);
        Assert.False(MultiplayerHelper.Instance.IsConnectedAndInRoom);
        Assert.Equal(1, bob.CurrentRoom.PlayerCount);
    }

    [Fact]
    public void RoomGoneRefusesToJoin()
    {
        PhotonGameClient carl = Player("carl-id", "Carl");
        CreateRoom(carl, "carl-room", "Carl's game", 1, false, null);
        LogIn();
        Click(RoomsWindow + "openRoomsTabButton");
        RunUntil(() => TextAt(OpenRooms + "/headerLabel") == "Carl's game");

        // Carl leaves for good and the room ends, a moment after Anna saw it listed.
        Assert.True(carl.OpLeaveRoom(false));
        RunUntil(() => carl.State == ClientState.JoinedLobby);
        Assert.True(MultiplayerHelper.Instance.JoinToRoom("carl-room"));
        RunUntil(() => Shows(PopUp + "MessageLabel"));
        Assert.Contains(Localization.Get("GameDoesNotExistKey"), TextAt(PopUp + "MessageLabel"));
        Assert.False(MultiplayerHelper.Instance.IsConnectedAndInRoom);
    }
}
