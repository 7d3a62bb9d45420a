/*
 * Checks the Lobby as a user sees it: welcome text and balance, game flags, settings kept in
 * PlayerPrefs, password change, account totals and printing, session ends, close and minimize.
 * Post sends forms straight to the address in HTTP_PROXY, the way a second client would, and Api
 * prefixes the game's web service path. Tests use them to set flags, buy a ticket, log in from
 * elsewhere or restore a password. The flag and password tests put the server back in finally
 * blocks, so later tests find the same data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LobbyTests
{
    const string Settings = "Lobby/settingInfo/settingInfoBox";
    const string Pass = "Lobby/DialogHolder/changePassDialog(Clone)";
    const string Account = "Lobby/DialogHolder/accountInfo(Clone)";

    /// <summary>A form posted straight to the server stand-in (as another client would), its answer.</summary>
    static string Post(string path, Dictionary<string, string> form)
    {
        // If HTTP_PROXY is unset, new Uri(null) throws ArgumentNullException before any request is
        // made.
        using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("HTTP_PROXY")) };
        // Result blocks until the answer arrives; the status code is not checked, so an error page
        // comes back as text like any other answer.
        var r = http.PostAsync(path, new FormUrlEncodedContent(form)).Result;
        return r.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// The path ends with a slash: Api("getDrawTime", ...) posts to
    /// /Api/WebServiceModule/getDrawTime/.
    /// </summary>
    static string Api(string endpoint, Dictionary<string, string> form) => Post("/Api/WebServiceModule/" + endpoint + "/", form);

    static string Sprite(string path) => Driver.Find(path).GetComponent<Image>().sprite.name;

    static bool Active(string path) => Driver.Find(path).activeInHierarchy;

    /// <summary>
    /// The file names in GAME_PRINT_DIR joined by commas, so two calls compare equal when no file
    /// was added or removed in between.
    /// </summary>
    static string Printed()
    {
        string dir = Environment.GetEnvironmentVariable("GAME_PRINT_DIR");
        return string.Join(",", Directory.GetFiles(dir));
    }

    [Fact]
    public void LobbyShowsUserMessageAndPrinter()
    {
        Stage.LogIn("lobby1", "pass1");
        Assert.True(Stage.Shows("Lobby/lobbyMessageText", "Welcome! Draws run all day. Good luck."));
        Assert.Equal("10000", Driver.Text("Lobby/balanceText"));
        Assert.Equal("lobby1", Driver.Text("Lobby/useridText"));
        Assert.Equal("Ticket Printer", Driver.Text("Lobby/printerNameText"));
        // the login check every 3 s posts a form of its own fields alone
        Driver.Wait(3.5f);
        Stage.FieldsOnce(Lobby.lm.wWWForm);
    }

    [Fact]
    public void GameFlaggedNoOpensComingSoon()
    {
        Stage.Start();
        Post("/stand-in/set", new() { ["flag"] = "bullRace", ["play"] = "no" });
        try
        {
            Stage.LogIn("lobby1", "pass1");
            // the flags' answer is in (every flag starts "no" in the code)
            Assert.True(Driver.WaitFor(() => Lobby.lm.SoratGameInfo == "yes"));
            Driver.Click("Lobby/btnBullRace");
            Driver.Wait(0.5f);
            // Half a second after the click the scene must still be Lobby, with the coming soon
            // box at full scale.
            Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
            Assert.True(Active("Lobby/comingSoonInfo/comingSoonInfoBox"));
            Assert.Equal(1, Driver.Find("Lobby/comingSoonInfo/comingSoonInfoBox").transform.localScale.x);
            Driver.Click("Lobby/comingSoonInfo/comingSoonInfoBox/btnClose");
            Assert.True(Driver.WaitFor(() => !Active("Lobby/comingSoonInfo"), 2));
        }
        finally { Post("/stand-in/set", new() { ["flag"] = "bullRace", ["play"] = "yes" }); }
    }

    [Fact]
    public void SettingsTogglesKeepTheirStateAndSoundFollowsIt()
    {
        Stage.LogIn("lobby1", "pass1");
        // Both settings start as no, so each toggle below must turn its image to on.
        PlayerPrefs.SetString("sound", "no");
        PlayerPrefs.SetString("print", "no");
        Driver.Click("Lobby/btnSettings");
        Driver.Wait(0.5f);
        Assert.True(Active(Settings));
        Assert.Equal("off", Sprite(Settings + "/imgSoundOption"));
        Driver.Click(Settings + "/btnSoundOption");
        Driver.Click(Settings + "/btnTicketPrintOption");
        Assert.Equal("on", Sprite(Settings + "/imgSoundOption"));
        Assert.Equal("on", Sprite(Settings + "/imgTicketPrintOption"));
        Driver.Click(Settings + "/btnClose");
        Assert.True(Driver.WaitFor(() => !Active("Lobby/settingInfo"), 2));

        // a restart of the player reads the saved settings
        PlayerPrefs.Reload();
        Stage.Load("Lobby");
        // Stopped first, so isPlaying after the click shows that the tap itself played lobby-tap.
        var audio = SoundManager.sm.audioSource;
        audio.Stop();
        Driver.Click("Lobby/btnSettings");
        Assert.True(audio.isPlaying);
        Assert.Equal("lobby-tap", audio.clip.name);
        Driver.Wait(0.5f);
        Assert.Equal("on", Sprite(Settings + "/imgSoundOption"));
        Assert.Equal("on", Sprite(Settings + "/imgTicketPrintOption"));

        // sound off: taps play nothing
        Driver.Click(Settings + "/btnSoundOption");
        Assert.Equal("off", Sprite(Settings + "/imgSoundOption"));
        // Stopped again, so a false isPlaying after the close means the tap made no sound.
        audio.Stop();
        Driver.Click(Settings + "/btnClose");
        Assert.False(audio.isPlaying);
        Assert.True(Driver.WaitFor(() => !Active("Lobby/settingInfo"), 2));
    }

    [Fact]
    public void ChangePasswordChecks()
    {
        Stage.LogIn("lobby1", "pass1");
        Driver.Click("Lobby/btnChangePassword");
        Runtime.Step();
        // Try fills all three boxes and presses change, so each case below differs in one field
        // and the label must name it.
        void Try(string oldP, string newP, string confirm, string expected)
        {
            Driver.Type(Pass + "/oldPassword", oldP);
            Driver.Type(Pass + "/newPassword", newP);
            Driver.Type(Pass + "/confirmPassword", confirm);
            Driver.Click(Pass + "/btnChangePassword");
            Assert.Equal(expected, Driver.Text(Pass + "/lblMessage"));
        }
        Try("", "n", "n", "Old Password Required !");
        Try("pass1", "", "n", "New Password Required !");
        Try("pass1", "n", "", "Confirm Password Required !");
        Try("pass1", "n", "m", "New Password & Confirm Password Not Match!");
        Try("wrong", "n", "n", "Old Password Password Not Match!");
        // a request that fails at network level says so and lets the user try again
        Driver.Find(Pass).GetComponent<ChangePassword>().variables.baseUrl = Stage.ClosedApi;
        Driver.Type(Pass + "/oldPassword", "pass1");
        Driver.Click(Pass + "/btnChangePassword");
        Assert.True(Stage.Shows(Pass + "/lblMessage", "Change Password Failed !"));
        Assert.True(Driver.Find(Pass + "/btnChangePassword").GetComponent<Button>().interactable);
        Driver.Click(Pass + "/btnClose");
        Runtime.Step();
        Assert.Null(Driver.Find(Pass));
    }

    [Fact]
    public void ChangedPasswordAloneLogsIn()
    {
        // lobby2's password changes here; the finally sets it back to pass1 so later logins of
        // lobby2 still work.
        Stage.LogIn("lobby2", "pass1");
        try
        {
            Driver.Click("Lobby/btnChangePassword");
            Runtime.Step();
            Driver.Type(Pass + "/oldPassword", "pass1");
            Driver.Type(Pass + "/newPassword", "fresh7");
            Driver.Type(Pass + "/confirmPassword", "fresh7");
            Driver.Click(Pass + "/btnChangePassword");
            Assert.True(Stage.Shows(Pass + "/lblMessage", "Change Password Successfully Changed !"));

            Stage.Load("Login");
            Runtime.Step();
            Driver.Type("LoginManager/userid", "lobby2");
            Driver.Type("LoginManager/password", "pass1");
            Driver.Click("LoginManager/btnLogin");
            // The old password must now fail, and only fresh7 logs in.
            Assert.True(Stage.Shows("LoginManager/message", "Login Failed"));
            Stage.LogIn("lobby2", "fresh7");
        }
        finally { Api("changePassword", new() { ["ur_id"] = "6", ["password"] = "pass1" }); }
    }

    [Fact]
    public void AccountInfoTotalsPrintAndClose()
    {
        Stage.LogIn("lobby2", "pass1");
        // a ticket of 40 points, bought as a game would
        string code = "";
        // Up to three tries; each reads the current slot again before posting, and the loop stops
        // at the first success.
        for (int i = 0; i < 3 && code != "success"; i++)
        {
            string slot = (string)JObject.Parse(Api("getDrawTime", new() { ["gm_id"] = "3" }))["slote_id"];
            // playData is a JSON array of one bet: this user's ur_id from PlayerPrefs, gm_id 3,
            // the slot, pred_game 1 and 40 points.
            string bet = $"[{{\"ur_id\":\"{PlayerPrefs.GetString("ur_id")}\",\"gm_id\":\"3\",\"slote_id\":\"{slot}\",\"pred_game\":\"1\",\"point\":\"40\"}}]";
            code = (string)JObject.Parse(Api("playGameNows", new() { ["playData"] = bet }))["code"];
        }
        Assert.Equal("success", code);

        Driver.Click("Lobby/btnAccountInfo");
        Runtime.Step();
        // Searching from yesterday to today takes in the 40-point ticket: 40 played, 0 won, 40 in
        // total.
        Driver.Type(Account + "/dateFroms", DateTime.Today.AddDays(-1).ToString("dd-MM-yyyy"));
        Driver.Type(Account + "/dateTos", DateTime.Today.ToString("dd-MM-yyyy"));
        Driver.Click(Account + "/btnSearch");
        Assert.True(Stage.Shows(Account + "/totalPlayText", "40"));
        Assert.Equal("0", Driver.Text(Account + "/totalWinText"));
        Assert.Equal("40", Driver.Text(Account + "/totalText"));
        // a second search posts its own dates alone
        Driver.Type(Account + "/dateFroms", DateTime.Today.ToString("dd-MM-yyyy"));
        Driver.Click(Account + "/btnSearch");
        Driver.Wait(0.5f);
        Stage.FieldsOnce(Driver.Find(Account).GetComponent<AccountInfo>().wWWForm);

        // With print set to no, the folder listing must stay the same.
        PlayerPrefs.SetString("print", "no");
        string before = Printed();
        Driver.Click(Account + "/btnPrint");
        Assert.Equal(before, Printed());

        PlayerPrefs.SetString("print", "yes");
        Driver.Click(Account + "/btnPrint");
        var added = Directory.GetFiles(Environment.GetEnvironmentVariable("GAME_PRINT_DIR"));
        // The new file is the one whose name is missing from the earlier listing; before is a
        // comma-joined string, so Contains matches names as text.
        string ticket = Array.Find(added, f => !before.Contains(f));
        Assert.NotNull(ticket);
        Assert.Contains("Sales Point :  40", File.ReadAllText(ticket));

        Driver.Click(Account + "/btnClose");
        Runtime.Step();
        Assert.Null(Driver.Find(Account));
    }

    [Fact]
    public void SessionEndsOnAnotherDeviceAndForBlockedUser()
    {
        Stage.LogIn("lobby1", "pass1");
        // A login of lobby1 on another device, posted directly, must send this player to Login
        // within 6 seconds.
        Api("authenticateUser", new() { ["userid"] = "lobby1", ["password"] = "pass1", ["device_id"] = "another-device" });
        Assert.True(Stage.InScene("Login", 6), "the lobby stayed after a login on another device");

        // a saved login of a user the server blocks
        PlayerPrefs.SetString("userid", "blocked1");
        Stage.Load("Lobby");
        Assert.True(Stage.InScene("Login", 2), "the lobby stayed for a blocked user");
    }

    [Fact]
    public void CloseEndsThePlayer()
    {
        Stage.LogIn("lobby1", "pass1");
        Driver.Click("Lobby/btnClose");
        Assert.True(Runtime.QuitRequested);
        // Reset, so later tests do not see this quit.
        Runtime.QuitRequested = false;
    }

    /// <summary>
    /// Win32 calls: GetActiveWindow gives the calling thread's active window, and IsIconic tells
    /// whether a window is minimized.
    /// </summary>
    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();

    [DllImport("user32.dll")]
    static extern bool IsIconic(IntPtr handle);

    [Fact]
    public void MinimizeMinimizesTheWindowAndKeepsTheLobby()
    {
        Stage.LogIn("lobby1", "pass1");
        Assert.False(IsIconic(GetActiveWindow()));
        Driver.Click("Lobby/btnMinimize");
        Assert.True(IsIconic(GetActiveWindow()));
        // After a short wait, minimizing must neither have requested a quit nor left the Lobby.
        Driver.Wait(0.3f);
        Assert.False(Runtime.QuitRequested);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
    }
}
