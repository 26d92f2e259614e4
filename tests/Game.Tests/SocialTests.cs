/*
 * Drives a started map through PlayerCommands text commands and direct engine calls to check the
 * settings popup, player naming, Facebook login, friend life requests and the inbox. StartMap
 * stores the command runner in _cmd, which Do then uses, so every test calls StartMap before Do.
 * Tests that pass the same data folder to two StartMap calls, with a "quit" between them, check
 * what survives a restart; the others pass null. Facebook traffic is read back from
 * FacebookStandIn.SentRequests, counted before sending so earlier entries do not affect the
 * asserts.
 */
using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// From the start: the settings, the player's name, Facebook friends and life requests, the inbox.
public class SocialTests
{
    /// <summary>
    /// Friend ids compared with the "to" field of sent requests: Priya is the friend the Checkmark
    /// click picks, Jamie the sender the thank-you goes back to.
    /// </summary>
    private const string Jamie = "100000000000002", Priya = "100000000000003";

    /// <summary>
    /// Null until StartMap runs, so Do before StartMap throws a NullReferenceException.
    /// </summary>
    private PlayerCommands _cmd;

    private void StartMap(string dataDir = null)
    {
        _cmd = GameRun.StartMap(dataDir);
    }

    /// <summary>
    /// Commands run strictly in the order given, so a click placed after a wait finds what the wait
    /// let open.
    /// </summary>
    private void Do(params string[] commands)
    {
        foreach (string c in commands) _cmd.Run(c);
    }

    /// <summary>
    /// Tests compare the result with null to tell whether a popup of that type is still open.
    /// </summary>
    private static T Popup<T>() where T : PopupController { return UIManager.Instance.GetActivePopup<T>(); }

    private static PlayerPersistenceManager Player { get { return PlayerPersistenceManager.Instance; } }

    /// <summary>
    /// Only active and enabled labels count, so hidden texts drop out; the order is the hierarchy
    /// order, which the exact-array asserts depend on.
    /// </summary>
    private static string[] Texts(Component root)
    {
        return root.GetComponentsInChildren<TMPro.TMP_Text>().Where(t => t.isActiveAndEnabled).Select(t => t.text).ToArray();
    }

    /// <summary>
    /// First throws InvalidOperationException when no toggle has that name.
    /// </summary>
    private static Toggle Toggle(Component root, string name)
    {
        return root.GetComponentsInChildren<Toggle>().First(t => t.name == name);
    }

    private static string UserId { get { return GameManager.Instance.AuthManager.UserId; } }

    /// <summary>
    /// Presses the button under the map HUD's NewMailNotice, then runs the engine half a second so
    /// the inbox is active before it is looked up; with no notice shown the chain hits null and
    /// throws.
    /// </summary>
    private static InboxPopupController OpenInbox()
    {
        UIManager.Instance.MapHUD.GetComponentInChildren<NewMailNotice>().GetComponentInChildren<Button>().Press();
        Engine.Run(0.5f);
        return Popup<InboxPopupController>();
    }

    /// <summary>
    /// Leaves Facebook logged in and the settings closed; the "Disconnect" label shows the settings
    /// switched to the logged-in state.
    /// </summary>
    private void LogInWithFacebookFromTheSettings()
    {
        Do("click SettingsButton", "wait 0.5", "click FBBtnClicked", "wait 1");
        Assert.True(FB.IsLoggedIn);
        Assert.Contains("Disconnect", Texts(Popup<SettingsPopupController>()));
        Do("click Cancel", "wait 1");
    }

    [Fact]
    public void TheMusicSettingIsKeptAcrossARestartWithTheSameData()
    {
        // A GUID without dashes gives a new folder each run, so the second start reads only what
        // the first one saved.
        string dataDir = Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid().ToString("N"));
        StartMap(dataDir);
        Do("click SettingsButton", "wait 0.5");
        SettingsPopupController settings = Popup<SettingsPopupController>();
        // Version and user id are shown joined by a hyphen as one text.
        Assert.Contains(GameManager.Instance.ClientDisplayVersion + "-" + UserId, Texts(settings));
        Assert.True(Toggle(settings, "MusicToggle").isOn);
        Do("click MusicToggle");
        Assert.True(Player.MusicDisabled);
        Assert.True(AudioManager.Instance.GlobalMusicPlayer.GetComponent<AudioSource>().mute);
        Do("quit");

        // Same data folder: the music is already muted before settings open, so the saved choice
        // is applied at start, not by the popup.
        StartMap(dataDir);
        Assert.True(AudioManager.Instance.GlobalMusicPlayer.GetComponent<AudioSource>().mute);
        Do("click SettingsButton", "wait 0.5");
        settings = Popup<SettingsPopupController>();
        Assert.False(Toggle(settings, "MusicToggle").isOn);
        // The untouched sound toggle stays on, so music and sound are kept apart.
        Assert.True(Toggle(settings, "SoundToggle").isOn);
    }

    [Fact]
    public void ANameHoldingAListedBadWordIsRefusedAndACleanOneKept()
    {
        StartMap();
        Do("click SettingsButton", "wait 0.5", "click ChangeUserName", "wait 0.5");
        PlayerNameInputPopupController naming = Popup<PlayerNameInputPopupController>();

        // Spaces and underscores do not hide a word from the filter.
        Do("type InputField Big Sh_it", "click Confirm", "wait 0.5");
        // The refusal shows three ways: the popup stays open, the input text turns red and the
        // saved name stays empty.
        Assert.NotNull(Popup<PlayerNameInputPopupController>());
        Assert.Equal(Color.red, naming.GetComponentInChildren<TMPro.TMP_InputField>().textComponent.color);
        Assert.Equal("", Player.PlayerData.PlayerName);

        // The same still-open popup takes the second entry.
        Do("type InputField Alex R", "click Confirm", "wait 0.5");
        Assert.Null(Popup<PlayerNameInputPopupController>());
        Assert.Equal("Alex R", Player.PlayerData.PlayerName);
        // The accepted name reaches GameSparks/server.json under persistent data, written as
        // indented JSON with ": " spacing.
        Assert.Contains("\"PlayerName\": \"Alex R\"", File.ReadAllText(Path.Combine(Application.persistentDataPath, "GameSparks", "server.json")));
    }

    [Fact]
    public void FacebookLoginShowsTheFriendsInThePickerAndALifeRequestGoesToEachChosenFriendOnceADay()
    {
        StartMap();
        LogInWithFacebookFromTheSettings();
        int sent = FacebookStandIn.SentRequests.Count;
        Player.ConsumeLife();
        Do("click LivesButton", "wait 0.5", "click FbAskFriends", "wait 0.5");
        MultiFriendSelectorController picker = Popup<MultiFriendSelectorController>();
        // The friends who play the game; the others are only invitable.
        Assert.Equal(new[] { "Ask for Lives", "Jamie C", "Priya N" }, Texts(picker));

        // One new entry holding only Priya in "to" shows the click chose one friend and sent one
        // request.
        Do("click Checkmark", "click FbButton", "wait 1");
        Assert.Equal(sent + 1, FacebookStandIn.SentRequests.Count);
        Assert.Equal(new[] { Priya }, FacebookStandIn.SentRequests.Last()["to"].ToObject<string[]>());

        // Priya waits a day for the next one.
        Do("click FbAskFriends", "wait 0.5");
        Assert.Equal(new[] { "Ask for Lives", "Jamie C" }, Texts(Popup<MultiFriendSelectorController>()));
        Do("click Cancel", "wait 1");
        // Moves the player clock 86,400,000 ms (24 hours) ahead, so Priya's once-a-day limit has
        // passed.
        PlayerClockManager.UpdateTimestamp(PlayerClockManager.CurrentEpoch + (long)TimeSpan.FromHours(24).TotalMilliseconds);
        Do("click FbAskFriends", "wait 0.5");
        Assert.Equal(new[] { "Ask for Lives", "Jamie C", "Priya N" }, Texts(Popup<MultiFriendSelectorController>()));
    }

    [Fact]
    public void AMailTheServerHoldsIsAcceptedFromTheInboxAndItsRewardCounted()
    {
        StartMap();
        // Balance taken before accepting, so the +100 is measured from it.
        int coins = Player.HardCurrencyBalance;
        InboxPopupController inbox = OpenInbox();
        InboxMailComponent row = inbox.GetComponentInChildren<InboxMailComponent>();
        // Row texts in hierarchy order: button label, title, body.
        Assert.Equal(new[] { "Accept", "Welcome gift", "100 coins to start your town!" }, Texts(row));

        // The row's first button is its Accept button.
        row.GetComponentInChildren<Button>().Press();
        Engine.Run(1f);
        Assert.Equal(coins + 100, Player.HardCurrencyBalance);
        Assert.Contains((coins + 100).ToString(), Texts(UIManager.Instance.MapHUD));
        // Accepting removes the mail everywhere: from MailManager, from the inbox rows and the HUD
        // notice.
        Assert.Empty(GameManager.Instance.MailManager.Mail);
        Assert.Null(inbox.GetComponentInChildren<InboxMailComponent>());
        Assert.Null(UIManager.Instance.MapHUD.GetComponentInChildren<NewMailNotice>());
    }

    [Fact]
    public void AcceptingAllClaimsAFriendsLifeAndThanksTheSenderWithOne()
    {
        StartMap();
        LogInWithFacebookFromTheSettings();
        Player.ConsumeLife();
        // Half a second of engine time after spending the life, before the lives count is read.
        Engine.Run(0.5f);
        int lives = Player.CurrentLives;
        // The friend's life that the login fetched is listed at once, under the server's mail.
        InboxPopupController inbox = OpenInbox();
        // Index 1, since the server's welcome mail is row 0.
        Assert.Equal(new[] { "Accept", "Jamie Chen sent you a life!", "Here is a life for you!" }, Texts(inbox.GetComponentsInChildren<InboxMailComponent>()[1]));

        // Accept All takes both mails; the welcome gift gives coins, so the single extra life is
        // the friend's.
        Do("click AcceptAll", "wait 1");
        Assert.Equal(lives + 1, Player.CurrentLives);
        Assert.Empty(GameManager.Instance.MailManager.Mail);
        // The reply is the last request sent, addressed to Jamie alone.
        JObject reply = FacebookStandIn.SentRequests.Last();
        Assert.Equal(new[] { Jamie }, reply["to"].ToObject<string[]>());
        Assert.Equal("Thanks! Here is a life back for you!", (string)reply["message"]);
    }

    [Fact]
    public void AnAccountHoldingOtherProgressAsksFirstAndLogoutReturnsToTheDevicesPlayer()
    {
        string dataDir = Path.Combine(Path.GetTempPath(), "social-" + Guid.NewGuid().ToString("N"));
        StartMap(dataDir);
        LogInWithFacebookFromTheSettings();
        // The user id that belongs to the Facebook account.
        string linked = UserId;
        Do("quit");
        // Another device, with progress of its own and no Facebook session.
        FB.LogOut();
        // A different device id makes the next start sign in as another player; finally sets it
        // back to null.
        SystemInfo.deviceUniqueIdentifier = "another-device";
        try
        {
            StartMap(dataDir);
            string own = UserId;
            Assert.NotEqual(linked, own);
            // Gives this player progress of its own, so linking asks before replacing it.
            Player.PlayerData.MaxLevelId = 2;
            Do("click SettingsButton", "wait 0.5", "click FBBtnClicked", "wait 1");
            // Single throws unless the popup shows exactly one text; it names the linked account's
            // level 0.
            Assert.Contains("(level 0)", Texts(Popup<OverwritePlayerProgressController>()).Single());

            // Cancel keeps the device's player and leaves Facebook logged out.
            Do("click Cancel", "wait 1");
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(own, UserId);

            // Confirm switches to the linked account.
            Do("click FBBtnClicked", "wait 1", "click Confirm", "wait 1");
            Assert.True(FB.IsLoggedIn);
            Assert.Equal(linked, UserId);
            Assert.Contains("Disconnect", Texts(Popup<SettingsPopupController>()));

            // The same button now logs out and returns to the device's own player id.
            Do("click FBBtnClicked", "wait 1");
            Assert.False(FB.IsLoggedIn);
            Assert.Equal(own, UserId);
            Assert.Contains("Connect", Texts(Popup<SettingsPopupController>()));
        }
        finally
        {
            SystemInfo.deviceUniqueIdentifier = null;
        }
    }
}
