/*
 * Drives the HorseRace scene through its UI as user horse1 and checks what it shows against the
 * game server's own answers. Small helpers wrap the scene paths. Bet clicks horse buttons with the
 * selected chip. Submit presses print and waits until the server's newest reprint barcode changes,
 * then returns it. Claim types a barcode and checks the answering popup. WaitReload waits for
 * HorseRaceManager.hrm to be replaced. Every test that bets first waits for the countdown with
 * WaitOpen, and each ticket is identified only through the server's reprint list, so Bet, Submit
 * and Claim must run in that order.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The HorseRace scene's jobs, as user horse1 opens it from the Lobby (socket events and polling both live).</summary>
public class HorseRaceTests
{
    /// <summary>
    /// Every scene path is rooted at the HorseRaceManager object; Timer and Info are the two texts
    /// most checks poll.
    /// </summary>
    const string M = "HorseRaceManager/";
    const string Timer = M + "timerText";
    const string Info = M + "betInfoText";
    // Animator bools of HorseRaceAnimation, by result - 1 ("Tree" is the code's spelling)
    static readonly string[] Horses = { "One", "Two", "Tree", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve" };

    static void Open() => Stage.OpenFromLobby("horse1", "btnHorseRaceGame", "HorseRace");
    static void WaitOpen() => Stage.WaitOpen(Timer, 14);
    /// <summary>
    /// Horse 1's button alone stands for the whole board: it is expected off after the lock at ten
    /// seconds and back on after a submit's reload.
    /// </summary>
    static bool Enabled() => Driver.Find(M + "horse1").GetComponent<Button>().interactable;
    /// <summary>
    /// int.Parse throws on an empty or non-numeric text instead of returning a value.
    /// </summary>
    static int Balance() => int.Parse(Driver.Text(M + "balanceText"));
    static int ServerPoint() => Stage.Point("horse1");
    /// <summary>
    /// Takes bar_code from the first entry of the server's reprint list. An empty array makes
    /// FirstOrDefault null, and the ?. and ?? turn that into "", so before any ticket exists the
    /// result is "" rather than an exception. Submit relies on the newest ticket being listed
    /// first.
    /// </summary>
    static string NewestBarcode() =>
        (string)JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "6"), ("ur_id", "10"), ("slote_id", ""), ("option", "reprint"))).FirstOrDefault()?["bar_code"] ?? "";
    /// <summary>
    /// Only the x scale is read; the popup checks treat 0.99 or more as fully grown.
    /// </summary>
    static float Scale(string path) => Driver.Find(path).transform.localScale.x;

    /// <summary>
    /// Each number is one click with the selected chip, so a repeated number stacks another chip:
    /// with chip 10, Bet(1, 2) puts 10 on each of horses 1 and 2.
    /// </summary>
    static void Bet(params int[] horses)
    {
        foreach (int h in horses) Driver.Click(M + "horse" + h);
    }

    static string Submit()
    {
        // Read before printing, so the waits can tell a new ticket from whatever was already
        // newest.
        string before = NewestBarcode();
        Driver.Find(Info).GetComponent<TMPro.TMP_Text>().text = ""; // not the previous ticket's answer
        Driver.Click(M + "btnPrint");
        // with printing on the scene reloads at once, often before the success text can be seen
        Assert.True(Driver.WaitFor(() => Driver.Text(Info) == "Bet Submit Success" || NewestBarcode() != before), "submit: " + Driver.Text(Info));
        // The success text can pass the first wait alone, so the server's new ticket is still
        // required here.
        Assert.True(Driver.WaitFor(() => NewestBarcode() != before), "the server holds no new ticket");
        // the server may hold the ticket a frame before the player has its answer and turns print back on
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "btnPrint").GetComponent<Button>().interactable), "print stays off");
        // Read again after the waits; this is the barcode that later Claim calls use.
        return NewestBarcode();
    }

    /// <summary>
    /// A winning claim answers in WinBoxInfo/winMessage and the other answers in
    /// DrawCliam/ClaimMessage, so the caller passes the popup path along with the text it expects.
    /// </summary>
    static void Claim(string barcode, string path, string expected)
    {
        Driver.Type(M + "claimBox/barcodeInput", barcode);
        Driver.Click(M + "claimBox/btnClaim");
        Assert.True(Stage.Shows(M + path, expected), barcode + ": expected " + expected + ", saw " + Driver.Text(M + path));
    }

    static void WaitReload(HorseRaceManager old)
    {
        // old must be captured before the action that reloads. Unity's overloaded == makes a
        // destroyed object equal null, so the first half holds once the old scene is gone and the
        // second once hrm is set again. The wait allows 10 seconds, and one Runtime.Step follows
        // before the caller reads the new scene.
        Assert.True(Driver.WaitFor(() => old == null && HorseRaceManager.hrm != null, 10), "the scene did not reload");
        Runtime.Step();
    }

    [Fact]
    public void OpensWithBalanceDrawAndCountdownThenLocksAtTen()
    {
        Open();
        // Polled rather than read once, since the scene's balance must come to equal the server's
        // point for horse1.
        Assert.True(Driver.WaitFor(() => Balance() == ServerPoint()), "balance " + Balance());
        WaitOpen();
        // Asked after WaitOpen, so the slot and draw time compared belong to the draw the scene
        // shows.
        var draw = JObject.Parse(Stage.Post("getDrawTime", ("gm_id", "6")));
        string slot = Driver.Text(M + "gameIdText");
        Assert.Equal((string)draw["slote_id"], slot);
        Assert.True(Stage.Shows(M + "drawTimeText", (string)draw["draw_time"]), "draw time " + Driver.Text(M + "drawTimeText"));
        // s is the countdown before the bet; the check below needs the timer to fall under it
        // within 3 seconds.
        int s = Stage.Seconds(Timer);
        Driver.Click(M + "chip10");
        Bet(1);
        Assert.Equal("10", Driver.Text(M + "horse1/playValueText"));
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) < s, 3), "the countdown does not run");

        // the lock: message, board cleared and disabled, submit refused
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) <= 10, Stage.DrawSeconds));
        Assert.True(Stage.Shows(Info, "No More Bet Please"));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "horse1/playValueText") == ""));
        Assert.False(Enabled());
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(Info, "Sorry Timer Over"));

        // 00:00: the next draw's countdown
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != slot && Stage.Seconds(Timer) >= 13, Stage.DrawSeconds), "no next draw");
    }

    [Fact]
    public void ChipsBetsLimitsResetRandomPicksAndAll()
    {
        Open();
        WaitOpen();
        Driver.Click(M + "chip50");
        // The step comes before the scales are read. The selected chip is expected at 1.2 and the
        // others at 1, to 3 decimal places.
        Runtime.Step();
        Assert.Equal(1.2f, Driver.Find(M + "chip50/chip").transform.localScale.x, 3);
        Assert.Equal(1f, Driver.Find(M + "chip10/chip").transform.localScale.x, 3);
        Bet(1, 1);
        // The extra true argument takes one chip back off: 50 + 50 - 50 leaves 50, as the next two
        // checks expect.
        Driver.Click(M + "horse1", true);
        Assert.Equal("50", Driver.Text(M + "horse1/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));

        Driver.Click(M + "chip1000");
        // Six 1000 clicks on horse 2: the sixth is refused with Bet Limit Over and the horse keeps
        // 5000.
        Bet(2, 2, 2, 2, 2, 2);
        Assert.Equal("Bet Limit Over", Driver.Text(Info));
        Assert.Equal("5000", Driver.Text(M + "horse2/playValueText"));
        // Adds 1000 to each other horse, up to five times, and stops at the first Insufficient
        // Balance; if the balance outlasts all 50 clicks, the check after the loop fails.
        for (int h = 3; h <= 12 && Driver.Text(Info) != "Insufficient Balance"; h++)
            for (int k = 0; k < 5 && Driver.Text(Info) != "Insufficient Balance"; k++) Bet(h);
        Assert.Equal("Insufficient Balance", Driver.Text(Info));

        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "horse2/playValueText"));

        // random picks place the chip on 2, 4, 8 and 10 distinct horses; all on every horse
        Driver.Click(M + "chip10");
        // Each random button starts from a reset board. The horses holding exactly 10 must number
        // n, and the total must be 10 × n: btnEight gives 8 horses and 80.
        foreach (var (button, n) in new[] { ("btnTwo", 2), ("btnFour", 4), ("btnEight", 8), ("btnTen", 10) })
        {
            Driver.Click(M + "btnReset");
            Driver.Click(M + button);
            Assert.Equal(n, Enumerable.Range(1, 12).Count(h => Driver.Text(M + "horse" + h + "/playValueText") == "10"));
            Assert.Equal((10 * n).ToString(), Driver.Text(M + "totalPlayText"));
        }
        Driver.Click(M + "btnReset");
        Driver.Click(M + "allButton/btnAll");
        Assert.All(Enumerable.Range(1, 12), h => Assert.Equal("10", Driver.Text(M + "horse" + h + "/playValueText")));
        Assert.Equal("120", Driver.Text(M + "totalPlayText"));
    }

    [Fact]
    public void SubmitPrintsTheTicketOrNotAndRefusesAnEmptyBoard()
    {
        Open();
        WaitOpen();
        // Printing on, so the submit writes a ticket file that Stage.Prints can count.
        Stage.SetPrint(true);
        // Taken before betting, so the later checks measure this ticket alone: 100 points off and
        // exactly one more file.
        int before = ServerPoint(), prints = Stage.Prints().Length;
        string slot = Driver.Text(M + "gameIdText"), drawTime = Driver.Text(M + "drawTimeText");
        // Captured before submitting, because a printed submit reloads the scene and WaitReload
        // needs the old manager.
        var scene = HorseRaceManager.hrm;
        Driver.Click(M + "chip50");
        Bet(1, 2);
        string barcode = Submit();
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == prints + 1), "no ticket printed");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        // The printed ticket must carry the game name, the slot, the draw time, the total of two
        // 50 chips (100), each horse and its 50 on Bold lines, an image, and the returned barcode.
        foreach (var line in new[] { "GAME ID : HORSE RACE", "GAME ID :  " + slot, drawTime, "Total Point :  100", "Bold: 1\n", "Bold: 2\n", "Bold: 50\n", "image Texture2D", "Bold: " + barcode })
            Assert.Contains(line, ticket);
        WaitReload(scene);
        Assert.True(Driver.WaitFor(() => Balance() == before - 100 && Enabled()), "balance " + Balance());

        // printing off: the ticket is held, nothing printed
        Stage.SetPrint(false);
        Bet(3);
        Submit();
        // One second for a print that must not come; the file count must stay at prints + 1.
        Driver.Wait(1);
        Assert.Equal(prints + 1, Stage.Prints().Length);

        // the connectivity page fails: the no-internet popup, closed by its OK
        Bet(3);
        // Offline is undone in finally, so a failing assertion does not leave later steps without
        // the network.
        Stage.Offline(true);
        try
        {
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(Info, "Sorry No Internet Connection.."));
        }
        finally { Stage.Offline(false); }
        // The popup is checked after going back online, and it closes through its OK button.
        Assert.True(Driver.Find(M + "InternetPopupInfo").activeSelf);
        Driver.Click(M + "InternetPopupInfo/NetPopup/btnOk");
        Assert.True(Driver.WaitFor(() => !Driver.Find(M + "InternetPopupInfo").activeSelf), "the popup stayed");

        // On an empty board print is refused with Please Play Game.
        Driver.Click(M + "btnReset");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(Info, "Please Play Game"));
        WaitOpen();
        Bet(3);
        Submit();
        // each request posts a form of its own fields only
        Stage.FieldsOnce(HorseRaceManager.hrm.wWWForm);
    }

    [Fact]
    public void DrawEndShowsTheRaceMultiplierAndWinThenClaimsAndReloads()
    {
        // open the game at a draw's start: a race of the draw before would reload the scene in the middle of this one's
        Stage.LogIn("horse1", "pass1");
        while (int.Parse((string)JObject.Parse(Stage.Post("getDrawTime", ("gm_id", "6")))["remain_sec"]) < Stage.DrawSeconds - 1) Driver.Wait(0.5f);
        Stage.PlayFromLobby("btnHorseRaceGame", "HorseRace");
        Stage.SetPrint(false);
        WaitOpen();
        // slot identifies this draw for the getRewinRes request, and drawTime finds it in the
        // results list at the end.
        string slot = Driver.Text(M + "gameIdText"), drawTime = Driver.Text(M + "drawTimeText");
        Driver.Click(M + "chip10");
        Bet(1, 2, 3, 4, 5, 6);
        // Three tickets of chip 10: horses 1–6, horses 7–12, and all twelve. Whichever horse wins,
        // exactly one of low and high wins, and so does all.
        string low = Submit();
        Bet(7, 8, 9, 10, 11, 12);
        string high = Submit();
        Driver.Click(M + "allButton/btnAll");
        string all = Submit();
        // Claimed before the draw ends, the low ticket is answered Waiting For Result.
        Claim(low, "PopupInfo/DrawCliam/ClaimMessage", "Waiting For Result");

        // the draw's end: the win of this draw (from the socket's result), as the server settled it
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != slot, Stage.DrawSeconds + 5), "the draw did not end");
        // The answer gives the winning horse in code and the multiplier in message; an empty
        // message counts as 1.
        var res = JObject.Parse(Stage.Post("getRewinRes", ("ur_id", "10"), ("gm_id", "6"), ("slote_id", slot)));
        int result = int.Parse((string)res["code"]);
        string ex = (string)res["message"];
        int mult = ex == "" ? 1 : int.Parse(ex);
        // Each winning 10-point stake pays 120 × mult, as the claim below expects, so the two
        // winning tickets give 2 × 10 × 12 × mult: 480 at mult 2.
        Assert.True(Stage.Shows(M + "totalWinText", (2 * 10 * 12 * mult).ToString()), "win " + Driver.Text(M + "totalWinText"));

        // the race: the winning horse's animation
        string box = M + "BullRaceBox(Clone)/";
        // Horses is indexed by result - 1, so result runs from 1 to 12; the wait allows 8 seconds
        // for the winner's animator bool.
        Assert.True(Driver.WaitFor(() => Driver.Find(box + "raceAnimator").GetComponent<Animator>().GetBool(Horses[result - 1]), 8), "no race for " + result);
        Assert.True(Driver.Find(box + "raceSecond").activeSelf);

        // claims while the race runs
        string win = result <= 6 ? low : high, lose = result <= 6 ? high : low;
        // Read just before the winning claim, so the balance check measures that claim alone: 120
        // × mult.
        int point = ServerPoint();
        Claim(win, "PopupInfo/WinBoxInfo/winMessage", "Wining Point : " + (120 * mult));
        Assert.True(Driver.WaitFor(() => Balance() == point + 120 * mult), "balance " + Balance());
        Claim(win, "PopupInfo/DrawCliam/ClaimMessage", "Barcode Already Claimed");
        Claim(lose, "PopupInfo/DrawCliam/ClaimMessage", "Better luck Next time..");
        Claim("12345678901234567", "PopupInfo/DrawCliam/ClaimMessage", "Invalid Barcode.. try another");
        // Claim all is taken as done once its popup is at full scale and totalWinText has dropped
        // to 0.
        Driver.Click(M + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => Scale(M + "PopupInfo/AllClaim") >= 0.99f && Driver.Text(M + "totalWinText") == "0"), "claim all");
        // claim all pays every unclaimed win of horse1 here, other tests' included
        Assert.True(Driver.WaitFor(() => Balance() == ServerPoint() && Balance() >= point + 240 * mult), "balance " + Balance());
        // all was paid by claim all, so claiming its barcode now answers Already Claimed.
        Claim(all, "PopupInfo/DrawCliam/ClaimMessage", "Barcode Already Claimed");

        // Captured before the result box, because the race's own reload follows it.
        var scene = HorseRaceManager.hrm;
        // the result box: the horse and the multiplier, then the reload the race makes
        Assert.True(Driver.WaitFor(() => Scale(box + "resBox") >= 0.99f, 25), "no result box");
        // The result sprite is named horse-N after the winning horse, and resEx shows the
        // multiplier with an x, such as 2x.
        Assert.Equal("horse-" + result, Driver.Find(box + "resImage").GetComponent<Image>().sprite.name);
        Assert.Equal(mult + "x", Driver.Text(box + "resEx"));
        WaitReload(scene);

        // the results list holds the draw near its top (the next 16 s draw has ended by the reload)
        var list = Driver.Find(M + "resultContainer").transform;
        // Only the first two rows are searched, since a later draw may already sit above this one;
        // Math.Min keeps the range within a shorter list.
        Assert.True(Driver.WaitFor(() => list.childCount > 0 && Enumerable.Range(0, Math.Min(2, list.childCount))
            .Any(i => list.GetChild(i).Find("drawTime").GetComponent<TMPro.TMP_Text>().text == drawTime
                   && list.GetChild(i).Find("Res").GetComponent<TMPro.TMP_Text>().text == result.ToString()
                   && list.GetChild(i).Find("exText").GetComponent<TMPro.TMP_Text>().text == mult + "x")), "the draw is not in the results");
    }

    [Fact]
    public void ReprintListsTicketsPrintsOneAndCloses()
    {
        Open();
        // Printing is off while betting, so the submit writes no file, then on for the reprint, so
        // only the reprint adds one.
        Stage.SetPrint(false);
        WaitOpen();
        Bet(4);
        string barcode = Submit();
        Stage.SetPrint(true);
        int prints = Stage.Prints().Length;
        // The first reprint row; the newly submitted ticket is expected there.
        string row = M + "DialogHolder/ReprintDialogBox(Clone)/resultContainer/ReprintRow(Clone)/";
        Driver.Click(M + "btnReprintInfo");
        Assert.True(Stage.Shows(row + "trasactionIDText", barcode), "no row for " + barcode);
        Runtime.Step(); // the row's Start wires its button
        // A reprint reloads the scene just as a printed submit does, so the manager is captured
        // first.
        var scene = HorseRaceManager.hrm;
        Driver.Click(row + "btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == prints + 1), "no reprint");
        Assert.Contains("Bold: " + barcode, File.ReadAllText(Stage.Prints().Last()));
        WaitReload(scene);

        Driver.Click(M + "btnReprintInfo");
        // After the reload the dialog must list a row again before it is closed.
        Assert.True(Driver.WaitFor(() => Driver.Find(row + "btnPrint") != null));
        Driver.Click(M + "DialogHolder/ReprintDialogBox(Clone)/btnClose");
        // Closing must remove the dialog clone, so the wait ends once Find returns null for its
        // path.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "DialogHolder/ReprintDialogBox(Clone)") == null));
    }

    [Fact]
    public void CancelGivesThePointsBackAndRefreshesTheList()
    {
        Open();
        Stage.SetPrint(false);
        WaitOpen();
        // Read before betting, so the two balance checks mean 100 taken and then 100 given back.
        int before = ServerPoint();
        Driver.Click(M + "chip100");
        Bet(5);
        string barcode = Submit();
        Assert.True(Driver.WaitFor(() => Balance() == before - 100), "balance " + Balance());
        string rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Driver.Click(M + "btnCancelInfo");
        Assert.True(Stage.Shows(rows + "/CancelPrintRow(Clone)/trasactionIDText", barcode), "no row for " + barcode);
        Runtime.Step(); // the row's Start wires its button
        Driver.Click(rows + "/CancelPrintRow(Clone)/btnCancel");
        Assert.True(Driver.WaitFor(() => Balance() == before), "balance " + Balance());
        // The cancelled barcode must no longer be the first row's.
        Assert.True(Driver.WaitFor(() => Driver.Text(rows + "/CancelPrintRow(Clone)/trasactionIDText") != barcode), "the list kept the ticket");
        Driver.Click(M + "DialogHolder/CancelDialogBox(Clone)/btnClose");
        // A cancelled barcode is answered Ticket Cancel when claimed, not as a loss.
        Claim(barcode, "PopupInfo/DrawCliam/ClaimMessage", "Ticket Cancel");
    }

    [Fact]
    public void AccountShowsAndPrintsTheTotals()
    {
        Open();
        Stage.SetPrint(true);
        // Day-month-year text with today at both ends, the same dates for the dialog's search and
        // the direct request.
        string today = DateTime.Now.ToString("dd-MM-yyyy");
        string box = M + "DialogHolder/AccountDialogBox(Clone)/";
        Driver.Click(M + "btnAccountInfo");
        Driver.Click(box + "btnSearch");
        // Asked straight from the server with the same dates, so the dialog's total can be
        // compared with it.
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "6"), ("ur_id", "10"), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(box + "totalPlayText", (string)totals["total_play"]), "total play " + Driver.Text(box + "totalPlayText"));
        int prints = Stage.Prints().Length;
        Driver.Click(box + "btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == prints + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Horse Race", ticket);
        // totals["total_play"] is a JToken; the concatenation uses its text.
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
        Driver.Click(box + "btnClose");
        // TrimEnd drops the trailing slash, so Find gets the dialog's own path.
        Assert.True(Driver.WaitFor(() => Driver.Find(box.TrimEnd('/')) == null));
    }

    [Fact]
    public void FocusCloseNewLoginAndBlockedUserLeaveTheGame()
    {
        Open();
        WaitOpen();
        Bet(3);
        Assert.Equal("10", Driver.Text(M + "horse3/playValueText"));
        // Losing focus must clear the board: horse 3 back to empty and the total to 0.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "horse3/playValueText"));
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        var scene = HorseRaceManager.hrm;
        // Regaining focus reloads the scene, hence the manager captured just before.
        Runtime.Broadcast("OnApplicationFocus", true);
        WaitReload(scene);

        // Close returns to the Lobby, and the step follows before the game is opened again.
        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));
        Runtime.Step();
        Stage.PlayFromLobby("btnHorseRaceGame", "HorseRace");
        // A login of horse1 with another device_id, posted directly, must send this session back
        // to Login.
        Stage.Post("authenticateUser", ("userid", "horse1"), ("password", "pass1"), ("device_id", "other-device"));
        Assert.True(Stage.InScene("Login"), "NewLogin did not log out");

        // a saved login of a user the server blocks
        new LocalStorage().saveUsers(JsonUtility.FromJson<PlayerModel>(Stage.Post("getUserByUserid", ("userid", "blocked1"))));
        Stage.Load("HorseRace");
        Assert.True(Stage.InScene("Login"), "the blocked user stayed");
    }
}
