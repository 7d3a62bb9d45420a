/*
 * Drives the Spin To Win scene end to end through its UI objects under the manager's path prefix,
 * against the server run by Stage, and checks screen texts, balances and printed ticket files
 * against what the server answers directly. Each test first calls Open, which logs in as spin1 and
 * waits for a draw. The helpers build on one another: SubmitFrom waits for betting through
 * WaitBetting, places chips through Bet, and then reads the ticket's barcode back from the server.
 * Tests share the server, PlayerPrefs and the static manager, and the Stage file turns off running
 * them in parallel.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SpinToWinTests
{
    /// <summary>
    /// Prefix of every scene path in this file; the object names are kept as the scene spells them.
    /// </summary>
    const string M = "ColorPeductionManager/";
    const string Timer = M + "timerText";

    /// <summary>
    /// Every test starts here; a non-empty draw id means a draw has reached the screen.
    /// </summary>
    static void Open()
    {
        Stage.LogIn("spin1", "pass1");
        Stage.PlayFromLobby("btnColorPreductionGame", "SpinToWin");
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != ""), "no draw shown");
    }

    /// <summary>Waits until betting is open and the board takes bets.</summary>
    static void WaitBetting(int atLeast = 13)
    {
        // With DrawSeconds 30 this accepts 13 to 27 seconds by default, so there is time left to
        // bet. The lock check follows, because the countdown can show before the board's buttons
        // turn on.
        Stage.WaitOpen(Timer, atLeast);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "num0").GetComponent<Button>().interactable), "the board stays locked");
    }

    static void Bet(params int[] numbers)
    {
        // Each click adds the chosen chip once, so a repeated number stacks: Bet(3, 3) puts two
        // chips on 3.
        foreach (int n in numbers) Driver.Click(M + "num" + n);
    }

    /// <summary>Bets the chip 10 on each number given and submits the ticket; answers its barcode.</summary>
    static string Submit(params int[] numbers) => SubmitFrom(13, numbers);

    /// <summary>Submit, once the countdown shows at least atLeast seconds.</summary>
    static string SubmitFrom(int atLeast, params int[] numbers)
    {
        // Waiting for any of the four answers lets a failing submit show its own text in the Equal
        // below, instead of a bare timeout.
        string[] answers = { "Bet Submit Success", "Please Play Game", "Sorry Timer Over", "Sorry No Internet Connection.." };
        WaitBetting(atLeast);
        Driver.Click(M + "chip10");
        Bet(numbers);
        // With the 10 chip the total is 10 per number; three numbers give "30".
        Assert.Equal((10 * numbers.Length).ToString(), Driver.Text(M + "totalPlayText"));
        // Clears the old answer so an earlier "Bet Submit Success" is not taken as this submit's
        // answer.
        Driver.Find(M + "betInfoText").GetComponent<TMPro.TMP_Text>().text = "";
        Driver.Click(M + "btnPrint");
        Assert.True(Driver.WaitFor(() => answers.Contains(Driver.Text(M + "betInfoText"))), "no answer");
        Assert.Equal("Bet Submit Success", Driver.Text(M + "betInfoText"));
        // Asks the server for the user's reprintable tickets in game 9, and takes the first
        // entry's barcode as the ticket just sent.
        var tickets = JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "9"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("slote_id", ""), ("option", "reprint")));
        return (string)tickets[0]["bar_code"];
    }

    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    /// <summary>
    /// Reads the balance straight from the server, not from the screen.
    /// </summary>
    static int ServerPoint() => Stage.Point("spin1");

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        Open();
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        // getDrawTime's countdown shows plain seconds, the socket's Timer minutes and seconds
        Assert.True(Driver.WaitFor(() => int.TryParse(Driver.Text(Timer), out _)), "no countdown from getDrawTime");
        WaitBetting();
        // the shell restarts the game when the connection is back; a draw-time request lost then is asked again
        var cpm = ColorPeductionManager.cpm;
        // The closed port makes the restarted game's draw-time request fail. The real address is
        // restored right after gameStart, so that the repeated request can reach the server.
        cpm.variables.baseUrl = Stage.ClosedApi;
        cpm.gameStop();
        cpm.gameStart();
        cpm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => cpm.playButtons[0].interactable, 3), "the draw time was not asked again");
        string draw = Driver.Text(M + "gameIdText");
        Bet(1);
        Assert.Equal("5", Driver.Text(M + "num1/playValueText")); // the default chip

        // The notice may come only when the draw ends, so the wait covers a whole draw.
        Assert.True(Stage.Shows(M + "betInfoText", "No More Bet Please", Stage.DrawSeconds));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "num1/playValueText") == ""), "the unsent board stays");
        Assert.False(ColorPeductionManager.cpm.playButtons[1].interactable);
        // Seconds gives -1 for text that is not mm:ss. Above 11 means the next draw's countdown
        // has begun, and its id is one higher, for example "41" then "42".
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) > 11, Stage.DrawSeconds + 5), "no next draw");
        Assert.True(Stage.Shows(M + "gameIdText", (int.Parse(draw) + 1).ToString(), 3));
    }

    [Fact]
    public void ChipsAndBetsFollowTheBalanceAndLimits()
    {
        Open();
        // Starts from 15 seconds so the many clicks below finish before betting closes.
        WaitBetting(15);
        var cpm = ColorPeductionManager.cpm;
        int point = cpm.point;
        Driver.Click(M + "chip50");
        // One frame lets the chip highlights switch.
        Runtime.Step();
        Assert.True(Driver.Find(M + "chip50/light").activeSelf);
        Assert.False(Driver.Find(M + "chip5/light").activeSelf);

        Bet(2, 2);
        // The assertions expect this flagged click to take one chip off: 50 + 50 - 50 leaves 50.
        Driver.Click(M + "num2", true);
        Assert.Equal("50", Driver.Text(M + "num2/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));
        Assert.Equal(point - 50, cpm.point);

        Driver.Click(M + "chip500");
        // Ten 500 chips give 5000 on 3; the assertions expect the eleventh to be refused and the
        // stake to stay at 5000.
        Bet(3, 3, 3, 3, 3, 3, 3, 3, 3, 3);
        Bet(3);
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "num3/playValueText"));
        // Sets the balance under one 500 chip, so the next bet is refused.
        cpm.point = 400;
        Bet(4);
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));

        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "num3/playValueText"));
        // The assertion expects the balance from before the bets, even though it was set to 400
        // above.
        Assert.Equal(point, cpm.point);

        // claim all refreshes the balance with bets on the board; print refuses a board the balance does not cover
        Bet(4, 4, 4, 4, 4, 4);
        Driver.Click(M + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => cpm.point >= ServerPoint()), "no balance refresh");
        // Four clicks on each of 5 to 9, on top of the six chips on 4, so the board exceeds the
        // balance.
        for (int i = 0; i < 20; i++) Bet(5 + i % 5);
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Insufficient Balance"), Driver.Text(M + "betInfoText"));
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        // With printing on, each ticket is written as a file in the print folder. A new ticket is
        // found by the file count going up by one.
        Stage.SetPrint(true);
        Open();
        int balance = int.Parse(Driver.Text(M + "balanceText"));
        int printed = Stage.Prints().Length;
        Submit(0, 4, 9);
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME ID : SPIN TO WIN", ticket);
        Assert.True(ticket.Contains("Total Point :  30"), ticket);
        Assert.Matches(@"(?m)Bold: 9$", ticket);
        Assert.Contains("image", ticket);
        Assert.True(Stage.InScene("SpinToWin"));
        Assert.True(Stage.Shows(M + "balanceText", (balance - 30).ToString()));

        Stage.SetPrint(false);
        WaitBetting();
        var cpm = ColorPeductionManager.cpm;
        cpm.variables.baseUrl = Stage.ClosedApi; // the submit fails at network level
        Bet(5);
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        cpm.variables.baseUrl = new Variables().baseUrl;
        // All three must hold again before the next submit, or the board would still be locked
        // after the failure.
        Assert.True(Driver.WaitFor(() => cpm.btnPrint.interactable && cpm.playButtons[5].interactable && cpm.isGameStart), "betting did not reopen");
        Submit(5);
        Assert.True(Stage.Shows(M + "balanceText", (balance - 40).ToString()));
        // Printing was turned off, so this submit writes no file.
        Assert.Equal(printed + 1, Stage.Prints().Length);

        // Waits for a countdown of 0 to 9, which is after betting closes, so that the submit
        // below, made once the connection is back, meets "Sorry Timer Over".
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) >= 0 && Stage.Seconds(Timer) <= 9, Stage.DrawSeconds + 5));
        // The finally block puts the server's connectivity back even if an assert fails; otherwise
        // later tests would run offline.
        try
        {
            Stage.Offline(true);
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(M + "betInfoText", "Sorry No Internet Connection.."));
            Assert.True(Driver.Find(M + "InternetPopupInfo").activeSelf);
        }
        finally { Stage.Offline(false); }
        Driver.Click(M + "InternetPopupInfo/NetPopup/btnOk");
        Assert.True(Driver.WaitFor(() => !Driver.Find(M + "InternetPopupInfo").activeSelf), "the popup stays");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Timer Over"));

        WaitBetting();
        Driver.Click(M + "btnPrint");
        // Print on an empty board gives this notice rather than a submit.
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));
        Submit(1);
        // Checks the form left from the last submit for repeated fields.
        Stage.FieldsOnce(ColorPeductionManager.cpm.wWWForm);
    }

    [Fact]
    public void DrawEndSpinsTheWheelShowsResultAndWinThenClaims()
    {
        Stage.SetPrint(false);
        Open();
        // The first ticket waits for 14 seconds or more. The next two accept any open second, so
        // all three land in one draw without waiting for a fresh one.
        string low = SubmitFrom(14, 0, 1, 2, 3, 4);
        string high = SubmitFrom(0, 5, 6, 7, 8, 9); // in the same draw
        string all = SubmitFrom(0, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9);
        // Before the draw ends a valid barcode has no result yet.
        Assert.Equal("Waiting For Result", Claim(low, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", "PopupInfo/DrawCliam/ClaimMessage"));

        // the socket's GameResult starts the wheel when the draw ends
        var cpm = ColorPeductionManager.cpm;
        string slot = cpm.slote_id;
        // A new slote_id together with the wheel shown marks the result's arrival. The old id must
        // match the newest result on the server.
        Assert.True(Driver.WaitFor(() => cpm.slote_id != slot && Driver.Find(M + "spinWheelAnim").activeSelf, Stage.DrawSeconds + 5), "no spin");
        var result = JArray.Parse(Stage.Post("getResults", ("gm_id", "9"), ("record", "1")))[0];
        Assert.Equal(slot, (string)result["slote_id"]);
        int winner = int.Parse((string)result["result_no"]);
        string ex = (string)result["ex"];
        // An empty ex means a multiplier of 1; "2" gives 2.
        int mult = ex == "" ? 1 : int.Parse(ex);
        // Animator flag names in order of the numbers, so flags[winner] is the winning number's
        // flag.
        string[] flags = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine" };
        Assert.True(Driver.Find(M + "spinWheelAnim").GetComponent<Animator>().GetBool(flags[winner]));
        Assert.True(Driver.WaitFor(() => !Driver.Find(M + "spinWheelAnim").activeSelf, 10), "the wheel spins on");
        Assert.Equal(mult + "X", Driver.Text(M + "exText"));
        // The wheel comes to rest at 36 degrees per number, within one degree; winner 7 gives 252.
        Assert.Equal(36f * winner, Driver.Find(M + "spinWheel").transform.eulerAngles.z, 1);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "resultContainer").transform.GetChild(0).Find("resText").GetComponent<TMPro.TMP_Text>().text == winner.ToString()), "the results list lacks the draw");
        // The winner is held by one of low and high and also by all, each with 10 at 100 × mult,
        // hence 200 × mult.
        Assert.True(Stage.Shows(M + "totalWinText", (200 * mult).ToString()));

        // Numbers 0 to 4 are on low and 5 to 9 on high.
        string won = winner <= 4 ? low : high, lost = winner <= 4 ? high : low;
        Assert.Equal("Wining Point : " + 100 * mult, Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.Equal("Barcode Already Claimed", Claim(won, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Better luck Next time..", Claim(lost, "PopupInfo/DrawCliam/ClaimMessage"));

        // claim all pays the ticket on every number
        int before = ServerPoint();
        Driver.Click(M + "btnAllClaim");
        // The popup counts as shown once its scale reaches 1.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        // At least, because earlier unclaimed wins of the same user may be paid too.
        Assert.True(ServerPoint() >= before + 100 * mult);
        Assert.True(Stage.Shows(M + "balanceText", ServerPoint().ToString()));
        Assert.Equal("Barcode Already Claimed", Claim(all, "PopupInfo/DrawCliam/ClaimMessage"));
    }

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        Stage.SetPrint(false);
        Open();
        string barcode = Submit(6);
        Driver.Click(M + "btnReprintInfo");
        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Driver.Click(Dialog + "/btnClose");
        // Gives the close time to remove the dialog before the Null check.
        Driver.Wait(0.2f);
        Assert.Null(Driver.Find(Dialog));

        Stage.SetPrint(true);
        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step(); // the row's Start
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/resultContainer/ReprintRow(Clone)/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        Assert.Contains(barcode, File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void CancelGivesThePointsBack()
    {
        Stage.SetPrint(false);
        Open();
        string barcode = SubmitFrom(14, 7, 7);
        // Waits for the screen to match the server, so the refund below is measured from a settled
        // balance.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "balanceText") == ServerPoint().ToString()));
        int balance = int.Parse(Driver.Text(M + "balanceText"));
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step(); // the row's Start
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        // Two 10 chips on 7 come back as 20.
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20).ToString()));
        var rows = Driver.Find(Rows).transform;
        // The refreshed list must have no row with this barcode.
        Assert.True(Driver.WaitFor(() => !Enumerable.Range(0, rows.childCount).Any(i => rows.GetChild(i).Find("trasactionIDText").GetComponent<TMPro.TMP_Text>().text == barcode)), "the list did not refresh");
        Assert.Equal("Ticket Cancel", Claim(barcode, "PopupInfo/DrawCliam/ClaimMessage"));
    }

    [Fact]
    public void AccountInfoShowsTotalsAndPrintsThem()
    {
        Stage.SetPrint(true);
        Open();
        Driver.Click(M + "btnAccountInfo");
        const string Dialog = M + "DialogHolder/AccountDialogBox(Clone)";
        Driver.Click(Dialog + "/btnSearch");
        // Today, in the dd-MM-yyyy form the request uses, for both ends of the range.
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "9"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Spin To Win", ticket);
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
    }

    [Fact]
    public void LeavingTheGame()
    {
        Open();
        WaitBetting();
        Bet(6);
        // Losing focus clears the unsent bet.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "num6/playValueText"));
        var manager = ColorPeductionManager.cpm;
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        // A destroyed Unity object compares equal to null, so the old manager reference shows that
        // the scene was reloaded.
        Assert.True(manager == null, "focus in did not reload the scene");
        Runtime.Step();

        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));

        Stage.PlayFromLobby("btnColorPreductionGame", "SpinToWin");
        // A login with the same account from another device id is expected to end this session and
        // send the game to Login.
        Stage.Post("authenticateUser", ("userid", "spin1"), ("password", "pass1"), ("device_id", "another-device"));
        Assert.True(Stage.InScene("Login"), "a login elsewhere did not end this session");

        // a blocked user is sent to Login at the game's user refresh
        PlayerPrefs.SetString("userid", "blocked1");
        PlayerPrefs.SetString("point", "0");
        // Reloads the game under the blocked userid, so the game's user refresh runs for that
        // user.
        Stage.Load("SpinToWin");
        Assert.True(Stage.InScene("Login"), "a blocked user stays in the game");
    }
}
