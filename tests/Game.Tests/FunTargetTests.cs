/*
 * Drives the Fun Target scene through its UI and checks each step against the server and the
 * printed ticket files: the countdown and lock, chips and stake limits, submit and print, the spin
 * and claims, reprint, cancel, account totals and leaving. OpenGame enters from the lobby and
 * WaitOpen waits for betting with enough seconds left. Bet clicks numbers with the selected chip.
 * Submit bets, waits for the scene reload that follows a ticket, and reads that ticket's barcode
 * back from the server. GoldenChakriManager.gcm is replaced on each reload, so a reference taken
 * before a submit or a focus change no longer points at the live manager. Waits on the live draw
 * are sized in multiples of Stage.DrawSeconds.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FunTargetTests
{
    /// <summary>
    /// Root path of the manager object; every UI path in these tests is built by appending a child
    /// path to it.
    /// </summary>
    const string M = "GoldenChakriManager/";
    const string Timer = M + "timerText";
    /// <summary>
    /// The countdown value at which betting locks. WaitOpen adds a margin on top of it so a test
    /// still has time to bet, e.g. the default 15 + 3 = 18 seconds.
    /// </summary>
    const int Lock = 15;

    /// <summary>The seconds the countdown shows ("25", "09"), or -1.</summary>
    static int Seconds() => int.TryParse(Driver.Text(Timer), out int s) ? s : -1;

    /// <summary>
    /// gcm is checked first so the lambda does not throw while no manager is set; betting counts as
    /// open when the first play button accepts clicks.
    /// </summary>
    static bool Open() => GoldenChakriManager.gcm != null && GoldenChakriManager.gcm.playButtons[0].interactable;

    static void OpenGame()
    {
        Stage.OpenFromLobby("golden1", "btnGoldenChakriGame", "FunTarget");
        // The draw counts as shown once the draw id has text and the timer parses as a number.
        // Seconds answers -1 for anything else.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != "" && Seconds() >= 0), "no draw shown");
    }

    /// <summary>Waits until betting is open with at least the given seconds on the countdown.</summary>
    static void WaitOpen(int atLeast = Lock + 3) =>
        Assert.True(Driver.WaitFor(() => Open() && Seconds() >= atLeast, Stage.DrawSeconds * 2 + 5), "betting did not open");

    /// <summary>
    /// Each click places one chip of the currently selected value, so repeating a number stacks it:
    /// with the 5 chip, Bet(3, 3) leaves 10 on 3.
    /// </summary>
    static void Bet(params int[] numbers)
    {
        foreach (int n in numbers) Driver.Click(M + "num" + n);
    }

    /// <summary>Bets the selected chip on each number given and submits the ticket; answers its barcode.</summary>
    static string Submit(params int[] numbers)
    {
        // Fails at once if the board has already locked, before any click is made.
        Assert.True(Driver.WaitFor(Open), "betting closed");
        // Kept so the reload can be detected. Once the scene reloads, Unity's equality makes this
        // destroyed object compare equal to null, while gcm points to the new one.
        var manager = GoldenChakriManager.gcm;
        Bet(numbers);
        Driver.Click(M + "btnBet");
        Assert.True(Stage.Shows(M + "betInfoText", "Bet Submit Success"), Driver.Text(M + "betInfoText"));
        // the printed ticket reloads the scene
        Assert.True(Driver.WaitFor(() => manager == null && GoldenChakriManager.gcm != null && Driver.Text(M + "gameIdText") != ""), "no reload after the ticket");
        // Asks the server for the user's reprintable tickets in game 8 and takes the first entry
        // as the ticket just submitted. Claims, reprint and cancel are checked against this
        // barcode.
        var tickets = JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "8"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("slote_id", ""), ("option", "reprint")));
        return (string)tickets[0]["bar_code"];
    }

    /// <summary>The user's balance on the server.</summary>
    static int ServerPoint() => Stage.Point("golden1");

    /// <summary>
    /// Passes this scene's path prefix along with the popup path whose text the test expects back.
    /// </summary>
    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        OpenGame();
        // The balance shown on entry must equal the point value saved in PlayerPrefs.
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        WaitOpen();
        string slot = Driver.Text(M + "gameIdText");
        // The countdown is recorded, and 1.2 seconds later it must have fallen, so the timer runs
        // while a bet is placed. The default chip is 5, so one click shows 5.
        int before = Seconds();
        Bet(3);
        Assert.Equal("5", Driver.Text(M + "num3/playValueText"));
        Driver.Wait(1.2f);
        Assert.True(Seconds() < before);

        // Waits up to one draw for the lock. By then the timer shows at most 16, so the lock
        // happened at or just after Lock.
        Assert.True(Driver.WaitFor(() => !Open(), Stage.DrawSeconds), "betting did not lock");
        Assert.True(Seconds() <= Lock + 1);
        Assert.True(GoldenChakriManager.gcm.lightAnimator.GetBool("lightOn"));
        // The bet that was never submitted is cleared some time after the lock, with the timer at
        // 11 or less by then.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "num3/playValueText") == ""), "the unsent board stays");
        Assert.True(Seconds() <= 11);
        // The next draw is recognised by betting reopening with the timer above 16. Its id is the
        // previous one plus one, e.g. 1041 after 1040.
        Assert.True(Driver.WaitFor(() => Open() && Seconds() > Lock + 1, Stage.DrawSeconds + 5), "no next draw");
        Assert.Equal((int.Parse(slot) + 1).ToString(), Driver.Text(M + "gameIdText"));
    }

    [Fact]
    public void ChipsAndBetsFollowTheBalanceAndLimits()
    {
        OpenGame();
        WaitOpen(Lock + 2);
        var gcm = GoldenChakriManager.gcm;
        int point = gcm.point;
        // The 5 chip starts selected, as its glow shows. Selecting 50 moves the glow.
        Assert.True(Driver.Find(M + "chip5/glow").activeSelf);
        Driver.Click(M + "chip50");
        Assert.True(Driver.Find(M + "chip50/glow").activeSelf);
        Assert.False(Driver.Find(M + "chip5/glow").activeSelf);

        // With the 50 chip, two clicks on 2 place 100, and the click with true takes one chip off,
        // leaving 50. The manager's point drops by the stake as soon as it is placed, before any
        // submit.
        Bet(2, 2);
        Driver.Click(M + "num2", true);
        Assert.Equal("50", Driver.Text(M + "num2/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));
        Assert.Equal(point - 50, gcm.point);

        Driver.Click(M + "chip1000");
        // Five 1000 chips reach the per-number limit of 5000. A sixth is refused with Bet Limit
        // Over, and the stake stays 5000.
        Bet(3, 3, 3, 3, 3);
        Bet(3);
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "num3/playValueText"));
        // Spends the balance in 1000 chips, up to five per number, and stops once less than 1000
        // remains. The test expects that to happen before 9 is filled, so the bet on 0 is refused
        // for balance and places nothing.
        for (int n = 4; n <= 9 && gcm.point >= 1000; n++)
            for (int k = 0; k < 5 && gcm.point >= 1000; k++) Bet(n);
        Bet(0);
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));
        Assert.Equal("", Driver.Text(M + "num0/playValueText"));

        // Clearing removes every unsent stake and restores the point value it had before the first
        // chip.
        Driver.Click(M + "btnClearIn");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "num3/playValueText"));
        Assert.Equal(point, gcm.point);
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        OpenGame();
        // Balance and print count are taken before any bet so the checks below can compare against
        // them. Lock + 4 leaves a few more seconds for the offline attempt and the submit.
        int balance = int.Parse(Driver.Text(M + "balanceText"));
        int printed = Stage.Prints().Length;
        WaitOpen(Lock + 4);

        // With the connection cut, submit fails with the slow-connection message. The finally
        // restores the connection even if that assert fails.
        Stage.Offline(true);
        try
        {
            Bet(1, 8);
            Driver.Click(M + "btnBet");
            Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        }
        finally { Stage.Offline(false); }
        // A failed submit keeps the board: 8 still holds its 5 and the bet button stays enabled.
        // The Submit with no numbers below therefore sends this same board of 1 and 8.
        Assert.Equal("5", Driver.Text(M + "num8/playValueText"));
        Assert.True(GoldenChakriManager.gcm.btnBet.interactable);

        string barcode = Submit();
        // Exactly one new file must appear among the prints. Its text holds the game name, the
        // total of two 5 stakes, one line per number and the barcode the server reports.
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME NAME : FUN TARGET", ticket);
        Assert.Contains("Total Point :  10", ticket);
        Assert.Contains("Bold: 1\n", ticket);
        Assert.Contains("Bold: 8\n", ticket);
        Assert.Contains("image", ticket);
        Assert.Contains(barcode, ticket);
        // The shown balance falls by the ticket's total of 10.
        Assert.True(Stage.Shows(M + "balanceText", (balance - 10).ToString()));

        Assert.True(Driver.WaitFor(Open), "betting closed");
        Driver.Click(M + "btnBet");
        // Submitting an empty board is refused with Please Play Game.
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));
        Submit(1);
        // each request posts a form of its own fields only
        Stage.FieldsOnce(GoldenChakriManager.gcm.wWWForm);
    }

    [Fact]
    public void DrawEndSpinsToTheResultShowsTheWinAndClaims()
    {
        OpenGame();
        WaitOpen(Lock + 4);
        // Three tickets at the 5 chip: low covers 0 to 4, high 5 to 9, and all every number.
        // Whichever number wins is on exactly two tickets: all, and one of low or high.
        string low = Submit(0, 1, 2, 3, 4);
        string high = Submit(5, 6, 7, 8, 9);
        string all = Submit(0, 1, 2, 3, 4, 5, 6, 7, 8, 9);
        // Before the draw ends a valid ticket is only waiting, and a 17-digit barcode the server
        // never issued is reported invalid.
        Assert.Equal("Waiting For Result", Claim(low, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", "PopupInfo/DrawCliam/ClaimMessage"));

        // the result panel slides in and out
        var panel = Driver.Find(M + "resultShowObj").transform;
        // The panel sits at x 349 when shown and 651 when closed, and each move must finish within
        // 2 seconds.
        Driver.Click(M + "btnShowResult");
        Assert.True(Driver.WaitFor(() => panel.localPosition.x == 349f, 2), "the result panel did not show");
        Driver.Click(M + "btnCloseResult");
        Assert.True(Driver.WaitFor(() => panel.localPosition.x == 651f, 2), "the result panel did not close");

        var wheel = Driver.Find(M + "SpinWheelAnim");
        Assert.True(Driver.WaitFor(() => wheel.activeSelf, Stage.DrawSeconds + 5), "no spin");
        // The server's latest result gives the drawn number and its ex multiplier text, which is
        // empty for a plain draw.
        var result = JArray.Parse(Stage.Post("getResults", ("gm_id", "8"), ("record", "1")))[0];
        int r = int.Parse((string)result["result_no"]);
        string ex = (string)result["ex"];
        // Animator bool names indexed by result number. The spinning wheel must have the drawn
        // number's flag set.
        string[] flags = { "zero", "one", "two", "tree", "four", "five", "six", "seven", "eight", "nine" };
        Assert.True(wheel.GetComponent<Animator>().GetBool(flags[r]));
        Assert.True(Driver.Find(M + "ArrowAnim").activeSelf);
        // An ex of 2 or 4 shows the ex icon; any other value shows the normal one.
        Assert.Equal(ex == "2" || ex == "4" ? "exIcon" : "normalIcon", Driver.Find(M + "CenterIconImage").GetComponent<Image>().sprite.name);
        // Ten numbers share the circle at 36 degrees each, so result 3 leaves the runner at 108
        // degrees, compared to one decimal place.
        Assert.Equal(36f * r, Driver.Find(M + "SpinWheelRunner").transform.eulerAngles.z, 1);

        var number = Driver.Find(M + "numberImage" + r).GetComponent<Image>();
        // The winning number's image must turn green within 10 seconds, and it must turn back to
        // red within 8 seconds once the lists update.
        Assert.True(Driver.WaitFor(() => number.sprite.name == "greenNumber", 10), "the result number does not blink");
        // A plain draw pays once; otherwise ex is the multiplier. Each of the two winning tickets
        // holds 5 on the number and pays 50 × mult, so the total is 100 × mult, e.g. 300 when ex
        // is 3.
        int mult = ex == "" ? 1 : int.Parse(ex);
        Assert.True(Stage.Shows(M + "totalWinText", (100 * mult).ToString(), 5));
        // The wheel hides, and each result list gains a row with the number. The second list's row
        // also shows ex followed by X, e.g. 2X, or just X for a plain draw.
        Assert.True(Driver.WaitFor(() => !wheel.activeSelf
            && Driver.Text(M + "resultContainer/ResBox(Clone)/predNoText") == r.ToString()
            && Driver.Text(M + "resultContainer2/ResBox2(Clone)/predNoText") == r.ToString()
            && Driver.Text(M + "resultContainer2/ResBox2(Clone)/exTypeText") == ex + "X", 5), "the result lists did not gain the result");
        Assert.True(Driver.WaitFor(() => number.sprite.name == "redNumber", 8), "the result number stays green");

        // The winning half ticket is low for results 0 to 4 and high otherwise.
        string won = r <= 4 ? low : high, lost = r <= 4 ? high : low;
        // The server balance is read just before the claim, and the shown balance must rise from
        // it by the 50 × mult paid.
        int balance = ServerPoint();
        Assert.Equal("Wining Point : " + 50 * mult, Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.True(Stage.Shows(M + "balanceText", (balance + 50 * mult).ToString()));
        // A second claim of the same ticket is refused, and the ticket without the number is a
        // loss.
        Assert.Equal("Barcode Already Claimed", Claim(won, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Better luck Next time..", Claim(lost, "PopupInfo/DrawCliam/ClaimMessage"));

        // claim all pays the unclaimed win of the third ticket
        Driver.Click(M + "btnAllClaim");
        // The all-claim popup counts as open once its x scale reaches 1.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        // After claim all, the total win reads 0 and the shown balance follows the server. The
        // server must hold at least both wins of 50 × mult on top of the earlier balance; more
        // unclaimed wins may be paid too.
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "balanceText") == ServerPoint().ToString()), "the balance did not follow");
        Assert.True(ServerPoint() >= balance + 100 * mult);
        Assert.Equal("Barcode Already Claimed", Claim(all, "PopupInfo/DrawCliam/ClaimMessage"));

        // the next spin: the wheel's animator was reset when it was hidden, so it holds that draw's flag alone
        Assert.True(Driver.WaitFor(() => wheel.activeSelf, Stage.DrawSeconds + 5), "no second spin");
        var next = JArray.Parse(Stage.Post("getResults", ("gm_id", "8"), ("record", "1")))[0];
        // Only the animator bools that are true are compared, and they must be exactly the next
        // result's flag.
        Assert.Equal(new[] { flags[int.Parse((string)next["result_no"])] }, wheel.GetComponent<Animator>().parameters.Where(p => p.Value is true).Select(p => p.Key));
    }

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        OpenGame();
        WaitOpen();
        string barcode = Submit(4);
        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        Driver.Click(M + "btnReprintInfo");
        // The reprint dialog's first row must list the barcode just submitted.
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Driver.Click(Dialog + "/btnClose");
        // After a short wait the closed dialog must be gone from the hierarchy.
        Driver.Wait(0.2f);
        Assert.Null(Driver.Find(Dialog));

        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/resultContainer/ReprintRow(Clone)/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        // The reprinted file must carry the same barcode.
        Assert.Contains(barcode, File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void CancelGivesThePointsBack()
    {
        OpenGame();
        WaitOpen(Lock + 3);
        // Two 5 chips on 7 make a stake of 10. The server balance is read after the submit so the
        // cancel refund can be checked as exactly +10.
        string barcode = Submit(7, 7);
        int balance = ServerPoint();
        // The cancel is made while the draw is still open.
        Assert.True(Driver.WaitFor(Open), "betting closed");
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        Assert.True(Stage.Shows(M + "balanceText", (balance + 10).ToString()));
        // The list must empty after the cancel, so the test expects this to be the user's only
        // cancellable ticket.
        Assert.True(Driver.WaitFor(() => Driver.Find(Rows).transform.childCount == 0), "the list did not refresh");
        // A cancelled ticket is reported as such when claimed.
        Assert.Equal("Ticket Cancel", Claim(barcode, "PopupInfo/DrawCliam/ClaimMessage"));
    }

    [Fact]
    public void AccountInfoShowsTotalsAndPrintsThem()
    {
        OpenGame();
        Driver.Click(M + "btnAccountInfo");
        const string Dialog = M + "DialogHolder/AccountDialogBox(Clone)";
        Driver.Click(Dialog + "/btnSearch");
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        // Server totals for today's range, in the dd-MM-yyyy form the request takes, are the
        // reference for both the dialog and the printed ticket.
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "8"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Fun Target Game", ticket);
        // The printed totals must show the same total_play as sales.
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
        Driver.Click(Dialog + "/btnClose");
        Driver.Wait(0.2f);
        Assert.Null(Driver.Find(Dialog));
    }

    [Fact]
    public void LeavingTheGame()
    {
        OpenGame();
        WaitOpen(Lock + 2);
        Bet(6);
        // Losing focus clears the unsent bet and its total.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "num6/playValueText"));
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        var manager = GoldenChakriManager.gcm;
        // Regaining focus reloads the scene. After one step, the old manager compares equal to
        // null.
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        Assert.True(manager == null, "focus in did not reload the scene");
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != ""), "no draw shown");

        // Closing the game returns to the Lobby scene.
        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));

        // a saved login of a user the server blocks
        PlayerPrefs.SetString("userid", "blocked1");
        // With the saved user id replaced by a blocked one, loading the game must end in the Login
        // scene.
        Stage.Load("FunTarget");
        Assert.True(Stage.InScene("Login"), "the game stayed for a blocked user");
    }
}
