/*
 * Drives the account scenes and cloud save end to end against an OWServer that each test instance
 * starts for itself. Tests load a scene, fill the example GUI's input fields and read its labels
 * through named-field wiring, press buttons by name or call handlers by type and method name. They
 * then run frames until a reply reaches the debug label or a save event fires. Replies travel over
 * real I/O, so Until polls frames in real time for up to 10 s and fails the test if the condition
 * never holds. Static storage events are subscribed for one check only and removed afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Facebook.Unity;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Accounts and cloud save (the account scenes, and the settings' cloud save and load) against the OW server stand-in each test starts.
/// </summary>
public class AccountTests : Game, IDisposable
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own server.
    /// </summary>
    readonly OWServer server = new OWServer(0);

    /// <summary>
    /// Filled on first use by Gui, after a scene has loaded; a test that never reads the GUI never
    /// sets it.
    /// </summary>
    ExampleGUI gui;

    /// <summary>
    /// Runs before every test: it ends any Facebook session an earlier test left open and points
    /// the settings asset's PHP folder URL at this test's server before any scene is loaded.
    /// </summary>
    public AccountTests()
    {
        FB.LogOut();
        Resources.Load<OWSettings>("OWSettings").phpFolderURL = server.Url;
    }

    /// <summary>
    /// Stops this test's server first, then ends the Facebook session, then hands on to the
    /// inherited Dispose.
    /// </summary>
    void IDisposable.Dispose()
    {
        server.Dispose();
        FB.LogOut();
        Dispose();
    }

    [Fact]
    public void LoginSceneCreatesLogsInAndChangesPasswordOnTheServer()
    {
        Load("Login", 0.1f);
        // Opens the create-user panel; creating the same account twice gives a success and then
        // the duplicate reply, and a name that is not a mail address is refused.
        Press("SignInButton");
        Type("createUser", "boxer@example.com");
        Type("createPass", "secret1");
        Assert.StartsWith("New user created", Reply("CreateButton"));
        Assert.StartsWith("Already exists", Reply("CreateButton"));
        Type("createUser", "boxer");
        Assert.StartsWith("Invalid user name", Reply("CreateButton"));

        // Back to the menu and into the log-in panel, where a wrong password is refused and the
        // forgot-password request reports a mail sent.
        Press("BackButton");
        Press("LogInButton");
        Type("loginUser", "boxer@example.com");
        Type("loginPass", "wrong");
        Assert.Equal("Invalid username/password.", Reply("EnterButton"));
        Assert.StartsWith("Check your mailbox", Reply("ForgotPasswordButton"));
        Type("loginPass", "secret1");
        // The right password logs in, records the account as the current user and shows the
        // logged-in and cloud-save panels.
        Assert.Equal("Login Successfull.", Reply("EnterButton"));
        Assert.Equal("boxer@example.com", OWLogin.Instance.UserID);
        Assert.True(Panel("loggedInPanel").activeSelf && Panel("cloudSavePanel").activeSelf);

        // A change request with a wrong old password is refused; with the right one the new
        // password replaces it, as the final log-in with secret3 shows.
        Press("ChangePasswordButton");
        Type("newPasswordUserName", "boxer@example.com");
        Type("lastPassword", "secret2");
        Type("newPassword", "secret3");
        Assert.Equal("Password not match.", Reply("RequestButton"));
        Type("lastPassword", "secret1");
        Assert.Equal("Password updated successfully.", Reply("RequestButton"));
        Press("BackButton");
        Press("LogInButton");
        Type("loginPass", "secret3");
        Assert.Equal("Login Successfull.", Reply("EnterButton"));
    }

    [Fact]
    public void SaveAndLoadUseTheLocalFileForGuestsAndTheServerOnceLogged()
    {
        Load("Login", 0.1f);
        // As a guest, with no user id yet, save writes savedata.dat in the save folder as XML, and
        // load reads the 120 back from it.
        Call("ExampleGUI", "OnClickNewData");
        Saved.currentMoney = 120;
        Call("ExampleGUI", "OnClickSave");
        Assert.Contains("<currentMoney>120</currentMoney>", File.ReadAllText(Path.Combine(SaveFolder, "savedata.dat")));
        Saved.currentMoney = 0;
        Call("ExampleGUI", "OnClickLoad");
        Assert.Equal(120, Saved.currentMoney);

        // With a user id set, the next load is awaited until money reads 0 before the server round
        // trip is checked.
        OWLogin.Instance.UserID = "boxer@example.com";
        Call("ExampleGUI", "OnClickLoad");
        Until(() => Saved.currentMoney == 0);
        Saved.currentMoney = 450;
        // A name with non-ASCII letters and angle brackets must come back unchanged after the save
        // and load through the server.
        Saved.playerCharacterName = "Ñandú <Kid>";
        SaveToCloudThenLoadOverNewData();
        Until(() => Saved.currentMoney == 450);
        Assert.Equal("Ñandú <Kid>", Saved.playerCharacterName);

        var log = new StringBuilder();
        // The share result only shows up in the log, so messages are collected while the share
        // runs.
        Application.LogCallback logged = (message, stack, type) => log.AppendLine(message);
        Application.logMessageReceived += logged;
        Press("FacebookButton");
        Assert.StartsWith("Facebook login successful", Text("debugText"));
        Assert.True(Panel("facebookConnectedPanel").activeSelf);
        Assert.Equal("Local Player", Text("userNameFB"));
        Assert.Equal(AccessToken.CurrentAccessToken.UserId, Text("idFB"));
        Press("ShareButton");
        // One more frame lets the share finish before the listener is removed.
        EngineHost.Frame();
        Application.logMessageReceived -= logged;
        Assert.Contains("photo uploaded", log.ToString());
        Assert.Contains("Screenshot shared on Facebook.", log.ToString());
    }

    [Fact]
    public void AFacebookOnlyUserSavesAndLoadsInTheCloud()
    {
        // Logged in through Facebook only, with no user id from the account form, cloud save and
        // load still round-trip the money.
        Load("Login", 0.1f);
        Press("FacebookButton");
        Call("ExampleGUI", "OnClickNewData");
        Saved.currentMoney = 77;
        SaveToCloudThenLoadOverNewData();
        Until(() => Saved.currentMoney == 77);
    }

    [Fact]
    public void SettingsCloudSaveAndLoadShowMessagesAndLoadReplacesTheSave()
    {
        Load("MainMenu", 2f);
        // Opens the settings screen; the extra second lets it finish showing before its buttons
        // are used.
        Call("UpperBarDecoration", "OnSettingsButtonClicked");
        EngineHost.Advance(1f);
        Saved.currentMoney = 300;
        // Cloud save stores 300; cloud load then replaces the local 5 with it and writes it to the
        // local save file as well.
        Assert.Equal("Cloud save OK", CloudMessage("OnCloudSaveButtonClicked").TitleText);
        Saved.currentMoney = 5;
        Assert.Equal("Cloud load OK", CloudMessage("OnCloudLoadButtonClicked").TitleText);
        Assert.Equal(300, Saved.currentMoney);
        Assert.Contains("<currentMoney>300</currentMoney>", File.ReadAllText(Path.Combine(SaveFolder, "savedata.dat")));
    }

    [Fact]
    public void CloudLoadFailsWithoutAGameOrWithADtdAndKeepsTheSave()
    {
        Load("MainMenu", 2f);
        Call("UpperBarDecoration", "OnSettingsButtonClicked");
        EngineHost.Advance(1f);
        Saved.currentMoney = 5;
        // Nothing has been saved in the cloud yet, so the first load fails and its caption ends
        // with the reason UserClosedUI.
        var message = CloudMessage("OnCloudLoadButtonClicked");
        Assert.Equal("Cloud load failed", message.TitleText);
        Assert.EndsWith("UserClosedUI", message.CaptionText);

        // An XML document whose money comes from a DTD entity, written straight into the saved
        // game named Save.
        var dtd = "<?xml version=\"1.0\"?><!DOCTYPE OWPersistentData [<!ENTITY money \"900\">]><OWPersistentData><currentMoney>&money;</currentMoney></OWPersistentData>";
        PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution("Save", DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime,
            (status, game) => PlayGamesPlatform.Instance.SavedGame.CommitUpdate(game, new SavedGameMetadataUpdate.Builder().Build(), Encoding.UTF8.GetBytes(dtd), (s, m) => { }));
        // Loading that document fails and the local money stays 5; the deserializer on its own
        // also refuses the DTD with InvalidOperationException.
        Assert.Equal("Cloud load failed", CloudMessage("OnCloudLoadButtonClicked").TitleText);
        Assert.Equal(5, Saved.currentMoney);
        Assert.Throws<InvalidOperationException>(() => OWSerializer.DeserializeXML(Encoding.UTF8.GetBytes(dtd), typeof(OWPersistentData)));
    }

    [Fact]
    public void WithTheServerDownEveryRequestCannotConnect()
    {
        Load("Login", 0.1f);
        // With the server gone, each of the four request handlers must report a send error.
        server.Dispose();
        Type("createUser", "boxer@example.com");
        foreach (var button in new[] { "OnClickCreateUserAction", "OnClickLogInAction", "OnClickPasswordRequestAction", "OnClickChangePasswordAction" })
        {
            // The label is cleared first so Until waits for this handler's reply, not the one left
            // by the previous handler.
            Text("debugText", "");
            Call("ExampleGUI", button);
            Until(() => Text("debugText") != "");
            Assert.StartsWith("Error trying to send request", Text("debugText"));
        }

        // Storage with a user id goes to the server too; save and load must each raise their error
        // event, two in all.
        OWLogin.Instance.UserID = "boxer@example.com";
        OWDataStorage.Instance.NewData();
        int errors = 0;
        Action onError = () => errors++;
        OWDataStorage.OnSaveDataError += onError;
        OWDataStorage.OnLoadDataError += onError;
        OWDataStorage.Instance.Save();
        OWDataStorage.Instance.Load();
        Until(() => errors == 2);
        // The events are static, so the handler is removed to keep it from counting in later
        // tests.
        OWDataStorage.OnSaveDataError -= onError;
        OWDataStorage.OnLoadDataError -= onError;
    }

    [Fact]
    public void OtherReplyTokensRaiseTheirEvents()
    {
        // Each PHP file in the folder holds one fixed reply token, and the settings URL is that
        // folder as a file URI; the trailing slash makes it a directory that file names resolve
        // under.
        var folder = Path.Combine(SaveFolder, "php");
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "OWCreateUser.php"), "ResultProblemSendingMail");
        File.WriteAllText(Path.Combine(folder, "OWLoginRequest.php"), "UserNotVerified");
        File.WriteAllText(Path.Combine(folder, "OWForgotPasswordRequest.php"), "MailSendingError");
        File.WriteAllText(Path.Combine(folder, "OWChangePassword.php"), "CantConnect");
        Resources.Load<OWSettings>("OWSettings").phpFolderURL = new Uri(folder + "/").AbsoluteUri;
        Load("Login", 0.1f);
        var replies = new[] { "OnClickCreateUserAction", "OnClickLogInAction", "OnClickPasswordRequestAction", "OnClickChangePasswordAction" }
            .Select(button => { Text("debugText", ""); Call("ExampleGUI", button); Until(() => Text("debugText") != ""); return Text("debugText"); }).ToArray();
        // Each token maps to its own message, and since none of them logs in, no user id is set.
        Assert.StartsWith("An error ocurrend sending mail", replies[0]);
        Assert.StartsWith("This account is not verified", replies[1]);
        Assert.Equal("Not has been posible to send mail.", replies[2]);
        Assert.StartsWith("Couldn´t connect Data Base", replies[3]);
        Assert.Null(OWLogin.Instance.UserID);
    }

    /// <summary>
    /// Calls a settings handler and returns the popup it opened, destroyed first so the next call's
    /// Newest finds only the new one; callers read its title and caption afterwards.
    /// </summary>
    MessageBoxPopup CloudMessage(string button)
    {
        Call("SettingsScreen", button);
        var popup = Newest<MessageBoxPopup>();
        Popup.Destroy(popup.gameObject);
        return popup;
    }

    // Frames run while a reply travels in real time, until the condition holds.
    static void SaveToCloudThenLoadOverNewData()
    {
        // Saves, waits for the static success event, then replaces the data with new data and
        // starts a load; the load is not awaited, so callers wait for the value they expect.
        var saved = false;
        Action onSaved = () => saved = true;
        OWDataStorage.OnSaveDataSuccess += onSaved;
        Call("ExampleGUI", "OnClickSave");
        Until(() => saved);
        OWDataStorage.OnSaveDataSuccess -= onSaved;
        Call("ExampleGUI", "OnClickNewData");
        Call("ExampleGUI", "OnClickLoad");
    }

    static void Until(Func<bool> done)
    {
        // Sleeps 5 ms between frames so network replies have time to arrive; after 10 s of real
        // time the last check fails the test.
        for (var clock = Stopwatch.StartNew(); !done() && clock.Elapsed.TotalSeconds < 10;)
        {
            EngineHost.Frame();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    string Reply(string button)
    {
        // Clearing first makes a repeated reply count: pressing CreateButton twice yields two
        // texts, and each press waits for its own.
        Text("debugText", "");
        Press(button);
        Until(() => Text("debugText") != "");
        return Text("debugText");
    }

    /// <summary>
    /// Takes the last active button with the name, so a name used on more than one panel resolves
    /// to one button, then runs a frame so the click is handled.
    /// </summary>
    static void Press(string name)
    {
        EngineHost.Press(UnityEngine.Object.FindObjectsOfType<Button>().Last(button => button.name == name && button.gameObject.activeInHierarchy).gameObject);
        EngineHost.Frame();
    }

    /// <summary>
    /// Looked up once per test, after the scene has loaded.
    /// </summary>
    ExampleGUI Gui => gui != null ? gui : gui = Newest<ExampleGUI>();

    GameObject Panel(string name) => Player.Wiring.Get<GameObject>(Gui, name);

    void Type(string field, string text) => Player.Wiring.Get<InputField>(Gui, field).text = text;

    /// <summary>
    /// Reads a label, first writing text into it when text is not null; passing an empty string
    /// clears it.
    /// </summary>
    string Text(string field, string text = null)
    {
        var label = Player.Wiring.Get<Text>(Gui, field);
        if (text != null) label.text = text;
        return label.text;
    }
}
