/*
 * End-to-end tests of the Sorat game scene, game id 4, driven through its UI and checked against
 * the server. Open logs in from the Lobby. WaitOpen reads the countdown through Stage.Seconds on
 * the timer text and waits until the symbols take bets, reloading the scene when the reel of an
 * ending draw keeps them locked. Submit stakes whatever chip is selected on each symbol, submits,
 * and answers the barcode from the reprint list, which Claim and the cancel test reuse. The tests
 * cover the lock at the draw's end, chip and limit rules, submit and print, the reel result and
 * claims, reprint, cancel, account totals, and leaving the scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SoratGameTests
{
    /// <summary>
    /// Prefix of every object path under the manager root.
    /// </summary>
    const string M = "SoratManager/";
    const string Timer = M + "timerText";
    /// <summary>
    /// Path of the claim popup text used for every answer that is not a win.
    /// </summary>
    const string ClaimText = "PopupInfo/DrawCliam/ClaimMessage";

    /// <summary>Logs in and opens the game from its Lobby button.</summary>
    static void Open()
    {
        Stage.OpenFromLobby("sorat1", "btnSoratGame", "SoratGame");
        // Also waits for a countdown of 0 or more, so that Stage.Seconds reads a number.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != "" && Stage.Seconds(Timer) >= 0), "no draw shown");
    }

    /// <summary>
    /// True only when all three hold: enough seconds on the countdown, the game started, and the
    /// first symbol taking bets.
    /// </summary>
    static bool IsOpen(int atLeast) => Stage.Seconds(Timer) >= atLeast && SoratManager.sm.isGameStart && SoratManager.sm.playButtons[0].interactable;

    /// <summary>Waits until the countdown shows at least the given seconds and the symbols take bets. A draw's end runs the
    /// reel for 8.5 s and the symbols stay locked meanwhile, past the next draw's lock point at 16 s draws; so when this
    /// draw is past it, this waits for the reel and reloads the scene as focus in does.</summary>
    static void WaitOpen(int atLeast = 13)
    {
        // A 1 s check first avoids the reload when betting is already open.
        if (!Driver.WaitFor(() => IsOpen(atLeast), 1))
        {
            // Reloading after isWheelRun is set puts the reload after the draw's end rather than
            // before it.
            Assert.True(Driver.WaitFor(() => SoratManager.sm.isWheelRun, Stage.DrawSeconds + 5), "no draw end");
            Runtime.Broadcast("OnApplicationFocus", true);
            Runtime.Step();
        }
        Assert.True(Driver.WaitFor(() => IsOpen(atLeast), Stage.DrawSeconds + 5), "betting did not open");
    }

    static string UrId => PlayerPrefs.GetString("ur_id");

    static int ServerPoint() => Stage.Point("sorat1");

    /// <summary>
    /// Name of the sprite on the Image under the given path.
    /// </summary>
    static string Sprite(string path) => Driver.Find(M + path).GetComponent<Image>().sprite.name;

    /// <summary>Bets the selected chip on each symbol given and submits the ticket; answers its barcode.</summary>
    static string Submit(params int[] symbols)
    {
        // Each symbol number clicks symbolN once with the selected chip; a repeated number stakes
        // it again.
        foreach (int s in symbols) Driver.Click(M + "symbol" + s);
        Driver.Find(M + "betInfoText").GetComponent<TMPro.TMP_Text>().text = ""; // not the previous ticket's answer
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Bet Submit Success"), Driver.Text(M + "betInfoText"));
        // Same reprint query as the server holds for game 4; the first entry is taken as the
        // ticket just submitted.
        var tickets = JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "4"), ("ur_id", UrId), ("slote_id", ""), ("option", "reprint")));
        return (string)tickets[0]["bar_code"];
    }

    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        Open();
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        // At least 12 s leave time for the draw-time checks and the restart below before the lock.
        WaitOpen(12);
        // The server's current draw must match the shown draw id and draw time.
        var draw = JObject.Parse(Stage.Post("getDrawTime", ("gm_id", "4")));
        Assert.Equal((string)draw["slote_id"], Driver.Text(M + "gameIdText"));
        Assert.Equal((string)draw["draw_time"], Driver.Text(M + "drawTimeText"));
        // the shell restarts the game when the connection is back; a draw-time request lost then is asked again
        var sm = SoratManager.sm;
        // A closed API during the stop and start makes the draw-time request fail; after the
        // default URL is restored, it must be asked again within 3 s.
        sm.variables.baseUrl = Stage.ClosedApi;
        sm.gameStop();
        sm.gameStart();
        sm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => sm.playButtons[0].interactable, 3), "the draw time was not asked again");

        int before = Stage.Seconds(Timer);
        Driver.Click(M + "symbol1");
        Assert.Equal("10", Driver.Text(M + "symbol1/playValueText"));
        // After 1.2 s, the countdown text must have fallen by at least one second.
        Driver.Wait(1.2f);
        Assert.True(Stage.Seconds(Timer) < before);

        // After the lock message, the unsent stake is cleared and the symbols stay locked.
        Assert.True(Stage.Shows(M + "betInfoText", "No More Bet Please", Stage.DrawSeconds));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "symbol1/playValueText") == ""), "the unsent board stays");
        Assert.False(SoratManager.sm.playButtons[1].interactable);
        int slot = int.Parse(Driver.Text(M + "gameIdText"));
        // The next draw shows more than 11 s, and its id is the previous one plus one: 1041
        // becomes 1042.
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) > 11, Stage.DrawSeconds + 5), "no next draw");
        Assert.True(Stage.Shows(M + "gameIdText", (slot + 1).ToString()));
        // the countdown's end asks the result of the draw that ended, not of the one the socket has already moved on to
        Assert.False(Driver.WaitFor(() => SoratManager.sm.wWWForm.fields.Any(f => f.Key == "slote_id" && f.Value == (slot + 1).ToString()), 3),
            "the open draw's result was asked");
    }

    [Fact]
    public void ChipsSelectAndBetsFollowTheBoard()
    {
        Open();
        WaitOpen(12);
        var sm = SoratManager.sm;
        int point = sm.point;
        Driver.Click(M + "chip50");
        // One frame lets the chip lights update before they are checked.
        Runtime.Step();
        Assert.Equal(50, sm.selectedValue);
        Assert.True(Driver.Find(M + "chip50/light").activeSelf);
        Assert.False(Driver.Find(M + "chip10/light").activeSelf);

        // Two 50 clicks and one flagged click leave a 50 stake; with 50 more on symbol 1, the
        // total is 100.
        Driver.Click(M + "symbol2");
        Driver.Click(M + "symbol2");
        Driver.Click(M + "symbol2", true);
        Driver.Click(M + "symbol1");
        Assert.Equal("50", Driver.Text(M + "symbol2/playValueText"));
        Assert.Equal("50", Driver.Text(M + "symbol1/playValueText"));
        Assert.Equal("100", Driver.Text(M + "totalPlayText"));
        // The local balance is charged as stakes are placed, and reset gives all of it back.
        Assert.Equal(point - 100, sm.point);

        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "symbol2/playValueText"));
        Assert.Equal(point, sm.point);
    }

    /// <summary>The rules of SrNumButtons: a chip comes off only a stake that holds it, a number takes at most 5000,
    /// and a chip needs the balance to cover it.</summary>
    [Fact]
    public void NumbersKeepTheLimitAndTheBalance()
    {
        Open();
        WaitOpen(12);
        var sm = SoratManager.sm;
        int point = sm.point;
        // The first click uses the default 10 chip.
        Driver.Click(M + "symbol1");
        Driver.Click(M + "chip50");
        // The flagged click with the 50 chip cannot take 50 off a 10 stake, so the stake and the
        // balance stay as they were.
        Driver.Click(M + "symbol1", true);
        Assert.Equal("10", Driver.Text(M + "symbol1/playValueText"));
        Assert.Equal(point - 10, sm.point);

        Driver.Click(M + "chip1000");
        // Five 1000 chips reach the 5000 limit; the sixth is refused, so the balance is down 5010,
        // which is 10 plus 5000.
        for (int i = 0; i < 5; i++) Driver.Click(M + "symbol2");
        Assert.Equal("5000", Driver.Text(M + "symbol2/playValueText"));
        Driver.Click(M + "symbol2");
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "symbol2/playValueText"));
        Assert.Equal(point - 5010, sm.point);

        // With 900 left, a 1000 chip is refused, but a 500 chip fits: symbol 1 goes from 10 to 510
        // and the balance from 900 to 400.
        sm.point = 900;
        Driver.Click(M + "symbol1");
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));
        Assert.Equal("10", Driver.Text(M + "symbol1/playValueText"));
        Driver.Click(M + "chip500");
        Driver.Click(M + "symbol1");
        Assert.Equal("510", Driver.Text(M + "symbol1/playValueText"));
        Assert.Equal(400, sm.point);
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        Stage.SetPrint(true);
        Open();
        // 16 s leave room for the failed attempt and the submit before the lock.
        WaitOpen(16);
        var sm = SoratManager.sm;
        sm.variables.baseUrl = Stage.ClosedApi; // the submit fails at network level
        Driver.Click(M + "symbol1");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        sm.variables.baseUrl = new Variables().baseUrl;
        // After the network failure, print and betting open again in the same draw.
        Assert.True(Driver.WaitFor(() => sm.btnPrint.interactable && sm.playButtons[0].interactable && sm.isGameStart), "betting did not reopen");
        int balance = ServerPoint();
        int printed = Stage.Prints().Length;
        // With the 50 chip, symbol 1 once and symbol 2 twice make 50 plus 100, the 150 on the
        // ticket.
        Driver.Click(M + "chip50");
        string barcode = Submit(1, 2, 2);
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME ID : SORAT GAME", ticket);
        Assert.Contains("Total Point :  150", ticket);
        Assert.Contains("Bold: 1\n", ticket);
        Assert.Contains("Bold: 100\n", ticket);
        Assert.Contains("image", ticket);
        Assert.Contains(barcode, ticket);
        // The server charged the 150, and the game stays in its scene with the new balance.
        Assert.Equal(balance - 150, ServerPoint());
        Assert.True(Stage.InScene("SoratGame"));
        Assert.True(Stage.Shows(M + "balanceText", (balance - 150).ToString()));

        // printing off: no ticket; no connectivity; no bets
        Stage.SetPrint(false);
        // With printing off, no new file may appear within 0.5 s of the submit.
        WaitOpen(14);
        Submit(1);
        Driver.Wait(0.5f);
        Assert.Equal(printed + 1, Stage.Prints().Length);
        Driver.Click(M + "symbol2");
        Stage.Offline(true);
        try
        {
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"));
        }
        finally { Stage.Offline(false); }
        // The failed offline submit leaves the print button usable.
        Assert.True(SoratManager.sm.btnPrint.interactable);
        // After reset, the board is empty, so the submit is refused with a prompt to play.
        Driver.Click(M + "btnReset");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));

        // With 0 to 9 s left, the draw is locked, and the submit gets the timer-over answer; the
        // next open draw takes a ticket again.
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) >= 0 && Stage.Seconds(Timer) <= 9, Stage.DrawSeconds + 5));
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Timer Over"));
        WaitOpen();
        Submit(1);
    }

    [Fact]
    public void DrawEndShowsTheReelResultAndWinThenClaims()
    {
        Stage.SetPrint(false);
        Open();
        // 14 s leave time for three submits in one draw.
        WaitOpen(14);
        // With the default chip each ticket is 10 per symbol: one on symbol 1, one on symbol 2,
        // and one on both.
        string one = Submit(1);
        string two = Submit(2);
        string both = Submit(1, 2);
        string slot = Driver.Text(M + "gameIdText");
        Assert.Equal("Waiting For Result", Claim(one, ClaimText));
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", ClaimText));

        // While the reel spins, the scroll image shows and the final result box is hidden.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "resScollImage").activeSelf && !Driver.Find(M + "FinalResBox").activeSelf,
            Stage.DrawSeconds + 5), "the reel did not spin");
        // The newest result is read while the reel runs, taken as the draw that just ended.
        var result = JArray.Parse(Stage.Post("getResults", ("gm_id", "4"), ("record", "1")))[0];
        string winner = (string)result["result_no"], ex = (string)result["ex"];
        // An empty ex means a multiplier of 1; the exImage sprite and the lower-cased resType text
        // both carry it, for example "ex-2" and "2x".
        int mult = ex == "" ? 1 : int.Parse(ex);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "FinalResBox").activeSelf, 12), "the reel did not stop");
        Assert.False(Driver.Find(M + "resScollImage").activeSelf);
        Assert.Equal(winner, Driver.Text(M + "res"));
        Assert.Equal("sorat-" + winner, Sprite("resImg"));
        Assert.Equal("symbol-" + winner, Sprite("resImage"));
        Assert.Equal("number-" + winner, Sprite("numImage"));
        Assert.Equal("ex-" + mult, Sprite("exImage"));
        Assert.Equal(mult + "x", Driver.Text(M + "resType").ToLowerInvariant());
        Assert.True(Stage.Shows(M + "resultContainer/ResBox(Clone)/drawTime", (string)result["date_g"]));
        Assert.Equal("symbol-" + winner, Sprite("resultContainer/ResBox(Clone)/resImage"));
        // the user's win in the draw: two winning tickets of 10 points here, each paying 10 x 2 symbols x the multiplier,
        // and any other ticket of this user in the same draw
        string win = (string)JObject.Parse(Stage.Post("checkWin", ("ur_id", UrId), ("gm_id", "4"), ("slote_id", slot)))["code"];
        // The server's win for the user in this draw must be at least 40 times the multiplier, and
        // the total win text must show it.
        Assert.True(int.Parse(win) >= 40 * mult);
        Assert.True(Stage.Shows(M + "totalWinText", win), Driver.Text(M + "totalWinText"));

        // Symbol 1 winning makes the first ticket the winner, otherwise the second.
        string won = winner == "1" ? one : two, lost = winner == "1" ? two : one;
        int balance = ServerPoint();
        // The single-symbol winner pays 20 times the multiplier: with multiplier 3 the popup reads
        // "Wining Point : 60", and the balance grows by the same.
        Assert.Equal("Wining Point : " + 20 * mult, Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20 * mult).ToString()));
        // A repeat claim is refused, and the losing ticket gets the better-luck answer.
        Assert.Equal("Barcode Already Claimed", Claim(won, ClaimText));
        Assert.Equal("Better luck Next time..", Claim(lost, ClaimText));
        Stage.FieldsOnce(SoratManager.sm.wWWForm);

        // claim all pays the ticket on both symbols (and any other unclaimed win of this user here)
        balance = ServerPoint();
        // Claim all pays at least the both-symbols ticket, resets the total win text, and leaves
        // that ticket marked as claimed.
        Driver.Click(M + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        Assert.True(ServerPoint() >= balance + 20 * mult);
        Assert.True(Stage.Shows(M + "balanceText", ServerPoint().ToString()));
        Assert.Equal("Barcode Already Claimed", Claim(both, ClaimText));
    }

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        Stage.SetPrint(false);
        Open();
        WaitOpen();
        // Submitted with printing off, so the only new file below is the reprint.
        string barcode = Submit(2);
        Stage.SetPrint(true);
        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Driver.Click(Dialog + "/btnClose");
        // 0.2 s lets the closed dialog be destroyed before the lookup.
        Driver.Wait(0.2f);
        Assert.Null(Driver.Find(Dialog));

        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        // One frame passes before the row's print button is clicked.
        Runtime.Step();
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/resultContainer/ReprintRow(Clone)/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains(barcode, ticket);
        Assert.Contains("SORAT GAME", ticket);
    }

    [Fact]
    public void CancelGivesThePointsBack()
    {
        Stage.SetPrint(false);
        Open();
        WaitOpen();
        // Two clicks on symbol 1 with the default chip make one 20-point ticket.
        string barcode = Submit(1, 1);
        int balance = ServerPoint();
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        // The 20 points come back, the first row no longer shows the cancelled barcode, and a
        // claim of that barcode reports the cancel.
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20).ToString()));
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") != barcode), "the list did not refresh");
        Assert.Equal("Ticket Cancel", Claim(barcode, ClaimText));
    }

    [Fact]
    public void AccountInfoShowsTotalsAndPrintsThem()
    {
        Stage.SetPrint(true);
        Open();
        Driver.Click(M + "btnAccountInfo");
        const string Dialog = M + "DialogHolder/AccountDialogBox(Clone)";
        Driver.Click(Dialog + "/btnSearch");
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "4"), ("ur_id", UrId), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        // Both the play total and the win total must match the server's answer for today.
        Assert.Equal((string)totals["total_win"], Driver.Text(Dialog + "/totalWinText"));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        // The totals ticket carries the game's title and the server's sales total.
        Assert.Contains("Titli Sorat", ticket);
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
    }

    [Fact]
    public void LeavingTheGame()
    {
        Open();
        WaitOpen(12);
        Driver.Click(M + "symbol1");
        // Losing focus clears the unsent stake and the total.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "symbol1/playValueText"));
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        var manager = SoratManager.sm;
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        // Unity compares a destroyed object as equal to null, so this proves the scene was
        // reloaded.
        Assert.True(manager == null, "focus in did not reload the scene");
        Runtime.Step();

        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));

        Stage.PlayFromLobby("btnSoratGame", "SoratGame");
        // A login of the same account from another device id must end this session.
        Stage.Post("authenticateUser", ("userid", "sorat1"), ("password", "pass1"), ("device_id", "another-device"));
        Assert.True(Stage.InScene("Login"), "a login elsewhere did not end this session");

        // a blocked user's saved login is sent to Login at the game's user refresh
        new LocalStorage().saveUsers(JsonUtility.FromJson<PlayerModel>(Stage.Post("getUserByUserid", ("userid", "blocked1"))));
        Stage.Load("SoratGame");
        Assert.True(Stage.InScene("Login"), "a blocked user stayed in the game");
    }
}
