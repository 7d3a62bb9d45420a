/*
 * End-to-end tests of the Rashi Fal game scene, driven through its UI and checked against the game
 * server. Each test logs in and enters the game from the Lobby through Open, and usually waits for
 * a draw that is open for bets. It then clicks signs, chips and buttons by hierarchy path under
 * the manager root, and compares UI texts and RashiFalManager fields with answers got by posting
 * straight to the server with game id 10. Submit chains the open check, Bet and the print button,
 * then reads the barcode from the reprint list for Claim and the cancel test. Waits scale with
 * Stage.DrawSeconds, so the tests assume a draw cycle of at least 20 s.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class RashiFalTests
{
    /// <summary>
    /// Prefix of every object path under the manager root; each Driver path is built as M plus the
    /// child's name.
    /// </summary>
    const string M = "RashiFalManager/";
    /// <summary>
    /// Reads the static instance on every use, so after a scene reload it gives the new manager;
    /// LeavingTheGame keeps the old reference to see it destroyed.
    /// </summary>
    static RashiFalManager R => RashiFalManager.sfm;

    /// <summary>
    /// Logs in as the game's test account and opens the game from its Lobby button.
    /// </summary>
    static void Open()
    {
        Stage.OpenFromLobby("rashi1", "btnRashFalGame", "RashiFalGame");
        // A non-empty draw id is the sign that the first draw has reached the screen.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != ""), "no draw shown");
    }

    /// <summary>Waits for a draw open for bets, 3 s or more before the local countdown locks it at 14 s (so Stage.DrawSeconds >= 20).</summary>
    static void WaitOpen() =>
        Assert.True(Driver.WaitFor(() => R.remain_sec >= 17 && R.playButtons[0].interactable, Stage.DrawSeconds * 2 + 5), "betting did not open");

    /// <summary>
    /// Clicks the buttons rashi1 to rashi12 once per number given, in order; a repeated number
    /// stakes the selected chip again, so Bet(3, 3, 3, 3, 3) with the 1000 chip makes 5000.
    /// </summary>
    static void Bet(params int[] signs)
    {
        foreach (int s in signs) Driver.Click(M + "rashi" + s);
    }

    /// <summary>Bets 10 on each sign given and submits the ticket (in the open draw, right after an earlier submit); answers its barcode.</summary>
    static string Submit(params int[] signs)
    {
        // Skips the wait while the draw still takes bets with at least 16 s left, which is 2 s
        // before the 14 s lock, so several Submits can share one draw.
        if (!(R.isGameStart && R.playButtons[0].interactable && R.remain_sec >= 16)) WaitOpen();
        Bet(signs);
        Driver.Find(M + "betInfoText").GetComponent<TMPro.TMP_Text>().text = ""; // not the previous ticket's answer
        Driver.Click(M + "btnPrint");
        // The failure message is the current answer text, so a failing run shows what the server
        // said.
        Assert.True(Stage.Shows(M + "betInfoText", "Bet Submit Success"), Driver.Text(M + "betInfoText"));
        // The first entry of the reprint list is taken as the ticket just submitted.
        return (string)Tickets()[0]["bar_code"];
    }

    /// <summary>
    /// Posts straight to the reprint endpoint for game 10 and the logged-in user id, with an empty
    /// slote_id, and parses the ticket array it answers.
    /// </summary>
    static JArray Tickets() =>
        JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "10"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("slote_id", ""), ("option", "reprint")));

    /// <summary>
    /// The balance as the server holds it for the test account, read apart from the UI.
    /// </summary>
    static int ServerPoint() => Stage.Point("rashi1");

    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        // The balance text must equal the point saved at login.
        Open();
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        // the local countdown ("16") and the socket's Timer ("00:16") both write the timer
        Assert.True(Driver.WaitFor(() => Regex.IsMatch(Driver.Text(M + "timerText"), @"^\d\d$"), 3), "no local countdown");
        Assert.True(Driver.WaitFor(() => Regex.IsMatch(Driver.Text(M + "timerText"), @"^00:\d\d$"), 3), "no Timer event");

        // Pointing baseUrl at a closed API across a stop and start makes the draw-time request
        // fail; restoring the default URL from a fresh Variables lets the repeated request succeed
        // within 3 s.
        WaitOpen();
        // the shell restarts the game when the connection is back; a draw-time request lost then is asked again
        R.variables.baseUrl = Stage.ClosedApi;
        R.gameStop();
        R.gameStart();
        R.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => R.playButtons[0].interactable, 3), "the draw time was not asked again");
        Bet(1);
        Assert.Equal("10", Driver.Text(M + "rashi1/playValueText"));
        // WaitOpen left at least 17 s, and DrawSeconds - 13 allows enough time: with DrawSeconds
        // 20 the wait is 7 s, and a countdown starting from at most 20 reaches 14 in 6 s.
        Assert.True(Driver.WaitFor(() => !R.playButtons[1].interactable, Stage.DrawSeconds - 13), "betting did not lock at 14 s");
        // The range 11 to 14 allows up to 3 s of polling delay after the lock.
        Assert.InRange(R.remain_sec, 11, 14);
        // A click after the lock must place nothing.
        Bet(2);
        Assert.Equal("", Driver.Text(M + "rashi2/playValueText"));

        Assert.True(Stage.Shows(M + "betInfoText", "No More Bet Please", Stage.DrawSeconds));
        // After the lock message, the stake that was never submitted is cleared from sign 1.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "rashi1/playValueText") == ""), "the unsent board stays");
        string slot = Driver.Text(M + "gameIdText");
        // The next draw is recognised by a changed id and more than 10 s on the countdown.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != slot && R.remain_sec > 10, Stage.DrawSeconds), "no next draw");
        string next = Driver.Text(M + "gameIdText");
        // the countdown's end asks the result of the draw that ended, not of the one the socket has already moved on to
        Assert.False(Driver.WaitFor(() => R.wWWForm.fields.Any(f => f.Key == "slote_id" && f.Value == next), 3), "the open draw's result was asked");
    }

    [Fact]
    public void ChipsAndBetsFollowTheBalanceAndLimits()
    {
        Open();
        WaitOpen();
        int point = R.point;
        // The 50 chip is selected, so each click below stakes 50.
        Driver.Click(M + "chip50");
        Bet(2, 2);
        // Two 50 clicks and one flagged click leave a 50 stake, so the flagged click takes a chip
        // off.
        Driver.Click(M + "rashi2", true);
        Assert.Equal("50", Driver.Text(M + "rashi2/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));
        // The local point drops as soon as a stake is placed, before any submit.
        Assert.Equal(point - 50, R.point);

        Driver.Click(M + "chip1000");
        // Five 1000 chips reach the 5000 limit; the sixth click is refused, and the stake stays at
        // 5000.
        Bet(3, 3, 3, 3, 3);
        Bet(3);
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "rashi3/playValueText"));
        // 900 is below the selected 1000 chip, so the next bet is refused and sign 4 stays empty.
        R.point = 900;
        Bet(4);
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));
        Assert.Equal("", Driver.Text(M + "rashi4/playValueText"));

        // Reset clears every stake and gives back all the points taken from the local balance.
        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "rashi3/playValueText"));
        Assert.Equal(point, R.point);
        // After one frame, the 1000 chip is still lit: reset keeps the selected chip.
        Runtime.Step();
        Assert.True(Driver.Find(M + "chip1000/light").activeSelf);
        Assert.False(Driver.Find(M + "chip50/light").activeSelf);
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        // Printing is off for the failed submit and the first ticket, so the print count taken
        // below covers only the second ticket.
        Stage.SetPrint(false);
        Open();
        WaitOpen();
        R.variables.baseUrl = Stage.ClosedApi; // the submit fails at network level
        Bet(3);
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        R.variables.baseUrl = new Variables().baseUrl;
        // After the network failure, the print and bet buttons open again in the same draw.
        Assert.True(Driver.WaitFor(() => R.btnPrint.interactable && R.playButtons[0].interactable && R.isGameStart), "betting did not reopen");
        // Server balance before the two successful submits.
        int balance = ServerPoint();
        int printed = Stage.Prints().Length;
        // One sign at 10 points, sent with printing still off.
        Submit(5);
        Stage.SetPrint(true);
        // Three signs at 10 each make the 30-point ticket checked below.
        string barcode = Submit(1, 2, 12);
        // Exactly one new print file is expected, from the second ticket only.
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME NAME : RASHI FAL GAME", ticket);
        Assert.Contains("Total Point :  30", ticket);
        Assert.Contains("Bold: 12\n", ticket);
        Assert.Contains("Bold: " + barcode + "\n", ticket);
        Assert.Contains("image", ticket);
        // The server's total is 30 for this ticket; with the first ticket's 10, the balance falls
        // by 40.
        Assert.Equal("30", (string)Tickets()[0]["point"]);
        // the printed ticket reloads the scene, with the balance the server holds
        Assert.True(Stage.Shows(M + "balanceText", (balance - 40).ToString()));

        // With 3 to 8 s left the draw is past its 14 s lock, so the print button gets the
        // timer-over answer.
        Assert.True(Driver.WaitFor(() => R.remain_sec >= 3 && R.remain_sec <= 8, Stage.DrawSeconds + 5));
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Timer Over"));

        // Focus in reloads the scene; the offline submit below then fails at network level, and
        // the finally block restores the connection even if the check fails.
        Runtime.Broadcast("OnApplicationFocus", true);
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != ""), "no reload");
        Stage.Offline(true);
        try
        {
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"));
        }
        finally { Stage.Offline(false); }

        // An empty board is refused with a prompt to play, and a real submit still works
        // afterwards.
        WaitOpen();
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));
        Submit(1);
    }

    [Fact]
    public void DrawEndSpinsTheWheelShowsTheResultAndTheWinThenClaims()
    {
        // With printing off, all three submits leave no print files.
        Stage.SetPrint(false);
        Open();
        // The low ticket holds signs 1 to 6, the high ticket signs 7 to 12, and the third ticket
        // all 12, each at 10 points, so exactly two tickets hold the winning sign.
        string low = Submit(1, 2, 3, 4, 5, 6);
        string high = Submit(7, 8, 9, 10, 11, 12);
        Submit(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12);
        // The draw id is captured before it ends, so its result and claims refer to this draw.
        string slot = R.slote_id;
        // Before the draw ends, a claim answers that the result is pending; an unknown barcode
        // gets its own message.
        Assert.Equal("Waiting For Result", Claim(low, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", "PopupInfo/DrawCliam/ClaimMessage"));

        // Looks up the captured draw among the last 3 results, since the next draw may already
        // have begun.
        JToken Result() => JArray.Parse(Stage.Post("getResults", ("gm_id", "10"), ("record", "3"))).FirstOrDefault(r => (string)r["slote_id"] == slot);
        var wheel = Driver.Find(M + "spinWheelAnim");
        // The spin is seen once the manager has moved to a new draw id and the wheel animation is
        // active.
        Assert.True(Driver.WaitFor(() => R.slote_id != slot && wheel.activeSelf, Stage.DrawSeconds + 5), "no spin");
        var result = Result();
        int sign = int.Parse((string)result["result_no"]);
        string ex = (string)result["ex"];
        string[] words = { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve" };
        // The animator holds one bool per sign, named by its English word; index 0 is never used
        // for signs 1 to 12.
        Assert.True(wheel.GetComponent<Animator>().GetBool(words[sign]));
        Assert.True(Driver.Find(M + "arrowAnim").activeSelf);

        Assert.True(Driver.WaitFor(() => !wheel.activeSelf, 10), "the spin did not end");
        // The wheel stops at the angle listed for the sign, indexed from 0, so sign 5 uses
        // spinAngleList[4].
        Assert.Equal(float.Parse(R.spinAngleList[sign - 1]), Driver.Find(M + "spinWheel").transform.eulerAngles.z);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "resultContainer").transform.childCount > 0
            && Driver.Text(M + "resultContainer/ResBox(Clone)/drawTime") == (string)result["date_g"]
            && Driver.Find(M + "resultContainer/ResBox(Clone)/resImage").GetComponent<UnityEngine.UI.Image>().sprite.name == "rashi-" + sign, 3), "the results list did not gain the draw");
        // The multiplier shows as "Nx", or empty when the result has none.
        Assert.Equal(ex == "" ? "" : ex + "x", Driver.Text(M + "resultContainer/ResBox(Clone)/exText"));
        // Each winning ticket pays 10 points times 12 times the multiplier: with ex "2", win is
        // 240, and the two winning tickets make a total win of 480.
        int win = 10 * 12 * (ex == "" ? 1 : int.Parse(ex));
        Assert.True(Stage.Shows(M + "totalWinText", (2 * win).ToString(), 3));

        int balance = ServerPoint();
        // Signs 1 to 6 make the low ticket the winner, otherwise the high one.
        string won = sign <= 6 ? low : high, lost = sign <= 6 ? high : low;
        Assert.Equal("Wining Point : " + win, Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.True(Stage.Shows(M + "balanceText", (balance + win).ToString()));
        // A second claim of the same barcode is refused, and the losing ticket gets the
        // better-luck answer.
        Assert.Equal("Barcode Already Claimed", Claim(won, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Better luck Next time..", Claim(lost, "PopupInfo/DrawCliam/ClaimMessage"));
        Stage.FieldsOnce(R.wWWForm);

        // Claim all pays the remaining all-signs ticket, so the server balance grows by at least
        // another win, and the total win text resets to 0.
        Driver.Click(M + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        // claim all pays every unclaimed win of rashi1 in this game, other tests' included
        Assert.True(ServerPoint() >= balance + 2 * win);
        Assert.True(Stage.Shows(M + "balanceText", ServerPoint().ToString()));
    }

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        Stage.SetPrint(true);
        Open();
        // The current draw id is read from the server, so the ticket posted below falls in the
        // open draw.
        string slot = (string)JObject.Parse(Stage.Post("getDrawTime", ("gm_id", "10")))["slote_id"];
        var bet = new JArray(new JObject { ["barcode"] = "123456789", ["ur_id"] = PlayerPrefs.GetString("ur_id"), ["gm_id"] = "10", ["slote_id"] = slot, ["pred_game"] = "4", ["point"] = "10" });
        // Placing the bet straight through the API, with printing on, leaves no print from this
        // step; the server answers the new barcode in message.
        string barcode = (string)JObject.Parse(Stage.Post("playGameNows", ("playData", bet.ToString())))["message"];

        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        const string Row = Dialog + "/resultContainer/ReprintRow(Clone)";
        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Row + "/trasactionIDText") == barcode), "no ticket listed");
        // Closing destroys the dialog by the next frame, so looking it up afterwards finds
        // nothing.
        Driver.Click(Dialog + "/btnClose");
        Runtime.Step();
        Assert.Null(Driver.Find(Dialog));

        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Row + "/trasactionIDText") == barcode), "no ticket listed");
        // One frame passes before the row's print button is clicked; then exactly one new print
        // file must hold the barcode.
        Runtime.Step();
        int printed = Stage.Prints().Length;
        Driver.Click(Row + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        Assert.Contains("Bold: " + barcode + "\n", File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void CancelGivesThePointsBackAndItsClaimSaysCancelled()
    {
        Stage.SetPrint(false);
        Open();
        // Two clicks on sign 7 make one 20-point ticket.
        string barcode = Submit(7, 7);
        int balance = ServerPoint();
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        // Cancelling gives back the ticket's 20 points and leaves the cancel list empty.
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20).ToString()));
        Assert.True(Driver.WaitFor(() => Driver.Find(Rows).transform.childCount == 0), "the list did not refresh");
        // A claim of a cancelled barcode says so, rather than treating it as a win or a loss.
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
        // The date uses the dd-MM-yyyy format, and the same one-day range is posted, so the dialog
        // and the server answer the same query.
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "10"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Rashi Fal Game", ticket);
        // The printed sales line carries the server's total_play.
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
    }

    [Fact]
    public void LeavingTheGame()
    {
        Open();
        WaitOpen();
        Bet(6);
        // Losing focus clears the stake that was never submitted.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "rashi6/playValueText"));
        var manager = R;
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        // Unity compares a destroyed object as equal to null, so this proves that focus in
        // reloaded the scene.
        Assert.True(manager == null, "focus in did not reload the scene");
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != ""), "no reload");

        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));
        Stage.PlayFromLobby("btnRashFalGame", "RashiFalGame");
        // Logging in the same account from another device id must send this session to Login.
        Stage.Post("authenticateUser", ("userid", "rashi1"), ("password", "pass1"), ("device_id", "another-device"));
        Assert.True(Stage.InScene("Login"), "a login elsewhere did not end this session");

        // a saved login of a user the server blocks
        PlayerPrefs.SetString("userid", "blocked1");
        // A saved login for the blocked account is set up, then the game scene is loaded, which
        // must leave for Login within 3 s.
        PlayerPrefs.SetString("point", "500");
        Stage.Load("RashiFalGame");
        Assert.True(Stage.InScene("Login", 3), "the game stayed for a blocked user");
    }
}
