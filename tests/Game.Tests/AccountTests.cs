using System;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static GameScreen;

// Accounts and purchases as a player reaches them: the game started from the host's scenes, its windows clicked and
// typed into through the text screen, PlayFab, Facebook and the store answered by their stand-ins, log-ins reaching the
// Photon server stand-in.
public class AccountTests : IDisposable
{
    const string Login = "Canvas/Multiplayer Login Window/";
    const string SignUpWindow = "Canvas/Multiplayer Sign Up Window/";
    const string Account = "Canvas/Multiplayer User Account Window/";
    const string Maps = "Canvas/Maps Window/";
    const string RoomsWindow = "Canvas/Multiplayer Rooms Window/";

    readonly PhotonServer.Server server = new PhotonServer.Server();

    public AccountTests()
    {
        PlayerLoop.Reset();
        // A fresh data folder per test keeps PlayerPrefs and purchases from leaking between tests;
        // xUnit builds a new instance for every test.
        Games.UseNewDataFolder();
        // The game connects to whatever port Start returns, read from PHOTON_SERVER.
        Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + server.Start(0));
        GameScreen.CaptureErrors();
        // Clears the store's paid marks so a MarkPaid from an earlier test cannot unlock anything
        // here.
        StandInStore.Reset();
        StartGame();
    }

    public void Dispose()
    {
        PlayerLoop.Reset();
        server.Stop();
        // Undoes the error capture begun in the constructor.
        GameScreen.RestoreErrors();
    }

    // A new run of the game: the host's build list, the launch scene (with the Purchaser) handing over to the main
    // menu, the language chosen on the first launch.
    void StartGame()
    {
        GameScreen.Start();
        // With an empty data folder this is a first launch, so the language window comes first.
        RunUntil(() => Shows("Canvas/Language Selection Window/confirmButton"));
        Click("Canvas/Language Selection Window/confirmButton");
        RunUntil(() => Shows("Canvas/Main Menu/onlineGameButton"));
    }

    #region screen helpers

    // The pop-up's message once it has shown; its confirm button closes it.
    static string PopUpMessage()
    {
        RunUntil(() => Shows(PopUp + "MessageLabel"));
        PlayerLoop.RunFor(0.5f);
        string message = TextAt(PopUp + "MessageLabel");
        Click(PopUp + "ConfirmButton");
        return message;
    }

    #endregion

    #region account steps

    void SignUp(string username, string email, string displayName, string password)
    {
        Click("Canvas/Main Menu/onlineGameButton");
        Click(Login + "signUpButton");
        // The toggle is clicked only while GlobalPrefs.PrivacyPolicy is false, so a second sign-up
        // in the same test does not click it again.
        if (!GlobalPrefs.PrivacyPolicy)
        {
            Click(SignUpWindow + "agreeToPrivacyPolicy");
        }
        TypeInto(SignUpWindow + "usernameInput", username);
        TypeInto(SignUpWindow + "emailInput", email);
        TypeInto(SignUpWindow + "displayNameInput", displayName);
        TypeInto(SignUpWindow + "passwordInput", password);
        // The confirmation field must hold the same password.
        TypeInto(SignUpWindow + "password2Input", password);
        Click(SignUpWindow + "confirmButton");
    }

    // From the rooms window: settings, manage account, sign out; back in the main menu.
    void SignOut()
    {
        Click(RoomsWindow + "settingsButton");
        Click("Canvas/Settings Window/manageAccountButton");
        Click(Account + "signOutButton");
        RunUntil(() => Shows("Canvas/Main Menu/onlineGameButton"));
        Assert.False(MultiplayerHelper.Instance.IsConnected);
    }

    // The login window's fields; the password field submits.
    void LogIn(string username, string password)
    {
        Click("Canvas/Main Menu/onlineGameButton");
        TypeInto(Login + "usernameInput", username);
        TypeInto(Login + "passwordInput", password);
    }

    #endregion

    [Fact]
    public void SignUpThenLogIn()
    {
        SignUp("alice", "alice@example.com", "Alice", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        Assert.True(MultiplayerHelper.Instance.IsConnected);
        SignOut();

        LogIn("alice", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        Assert.True(MultiplayerHelper.Instance.IsConnected);
        Click(RoomsWindow + "settingsButton");
        Click("Canvas/Settings Window/manageAccountButton");
        Assert.Equal("alice", TextAt(Account + "usernameLabel"));
        Assert.Equal("alice@example.com", TextAt(Account + "emailLabel"));
        Assert.Equal("Alice", MultiplayerHelper.Instance.DisplayName);

        // With auto-login on, the password is not kept as plain text, and the next start logs in by itself.
        Click(Account + "signOutButton");
        Click("Canvas/Main Menu/onlineGameButton");
        Click(Login + "autologinToggle");
        TypeInto(Login + "usernameInput", "alice");
        TypeInto(Login + "passwordInput", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        Assert.DoesNotContain("secret1", File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
        // The restart keeps the same data folder, so the saved auto-login settings apply.
        GameScreen.Restart(Application.persistentDataPath);
        // No typing here: the connection must come from auto-login alone.
        Click("Canvas/Main Menu/onlineGameButton");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        Assert.True(MultiplayerHelper.Instance.IsConnected);

        // A login window without the optional auto-login toggle logs in too.
        SignOut();
        GameObject.Find("Canvas").transform.Find("Multiplayer Login Window").GetComponent<MultiplayerLoginWindow>().Set("autologinToggle", null);
        LogIn("alice", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
    }

    [Fact]
    public void TakenUsernameIsRefused()
    {
        SignUp("alice", "alice@example.com", "Alice", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        SignOut();

        SignUp("alice", "other@example.com", "Other", "secret2");
        // The text is compared exactly, including the "Message from the server: " prefix.
        Assert.Equal("Message from the server: This username is already taken.", PopUpMessage());
        // After the refusal the sign-up window stays open and nothing is connected.
        Assert.True(Shows(SignUpWindow + "confirmButton"));
        Assert.False(MultiplayerHelper.Instance.IsConnected);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        SignUp("alice", "alice@example.com", "Alice", "secret1");
        RunUntil(() => Shows(RoomsWindow + "createRoomButton"));
        SignOut();

        // Differs from the real password only in letter case, so the check must be case-sensitive.
        LogIn("alice", "Secret1");
        Assert.Equal("Message from the server: Invalid username or password", PopUpMessage());
        Assert.True(Shows(Login + "confirmButton"));
        Assert.False(MultiplayerHelper.Instance.IsConnected);
    }

    [Fact]
    public void PurchasesAnsweredUnpaidLeaveTheMapsAndTheExpansionLocked()
    {
        Click("Canvas/Main Menu/newGameButton");
        // Returns the path of the list element whose label reads "Northern Seas"; button names are
        // appended to it.
        string map4 = ElementShowing("mapNameLabel", "Northern Seas");

        Click(map4 + "buyMapButton");
        Assert.Equal("Purchase Failed. Reson: PaymentDeclined", PopUpMessage());
        Click(Maps + "Game Settings Panel/lockedMountainsExpansionButton");
        Assert.Equal("Purchase Failed. Reson: PaymentDeclined", PopUpMessage());
        Click(Maps + "allExpansionsBundleListElement/buyButton");
        Assert.Equal("Purchase Failed. Reson: PaymentDeclined", PopUpMessage());

        // Every declined purchase, the single map and the bundle alike, leaves everything
        // unbought.
        Assert.False(GlobalConsts.IsMapBought(4));
        Assert.False(GlobalConsts.IsMapBought(7));
        Assert.False(GlobalConsts.IsBought(GlobalConsts.GetMountainsExpansionInAppID()));
        Assert.True(Shows(map4 + "lockButton"));
        Assert.True(Shows(Maps + "Game Settings Panel/lockedMountainsExpansionButton"));
        // The expansion toggle must be absent from the list, not merely hidden.
        Assert.False(Listed(Maps + "Game Settings Panel/mountainsExpansionToggle"));
    }

    [Fact]
    public void APurchaseTheTestMarksPaidUnlocksTheMap()
    {
        Click("Canvas/Main Menu/newGameButton");
        // Only map 4's product is marked paid, and it is marked before the click.
        StandInStore.MarkPaid(GlobalConsts.GetMapInAppID(4));

        Click(ElementShowing("mapNameLabel", "Northern Seas") + "buyMapButton");
        // The purchase completes over frames, so wait for it.
        RunUntil(() => GlobalConsts.IsMapBought(4));

        string map4 = ElementShowing("mapNameLabel", "Northern Seas");
        Assert.False(Listed(map4 + "lockButton"));
        Assert.False(Listed(map4 + "buyMapButton"));
        // A successful purchase shows no pop-up.
        Assert.False(Listed(PopUp + "MessageLabel"));
        Assert.False(GlobalConsts.IsMapBought(5));
        // Other maps stay locked.
        Assert.True(Shows(ElementShowing("mapNameLabel", "Highlands") + "lockButton"));
    }
}
