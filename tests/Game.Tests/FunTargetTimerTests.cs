/*
 * Plays the FunTargetTimer scene through its UI as a logged-in user and checks each step against
 * the server's JSON answers and the printed ticket files. OpenAtDrawStart logs in, waits in the
 * Lobby until a new draw begins and then enters the game, so each test starts with nearly a whole
 * betting window before the lock at 15. Submit picks a chip, places numbers and bets, then waits
 * for the print and for the board to come back. It reads the barcode from the printed file, which
 * Claim then uses. Switch turns server-side offline and block states on and off over HTTP, and
 * each test that turns one on turns it off again in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The FunTargetTimer scene (GreenChakriManager) run as the player runs it, user green1.</summary>
public class FunTargetTimerTests
{
    const string G = "GreenChakriManager/";
    /// <summary>
    /// Animator bool names of the wheel, indexed by result number.
    /// </summary>
    static readonly string[] Names = { "zero", "one", "two", "tree", "four", "five", "six", "seven", "eight", "nine" };

    /// <summary>Its countdown shows plain seconds; -1 while it shows none.</summary>
    static int Sec() => int.TryParse(Driver.Text(G + "timerText"), out int s) ? s : -1;

    static bool Interactable(string path) => Driver.Find(path).GetComponent<Button>().interactable;

    /// <summary>
    /// Reads a string value out of JSON text with a regex instead of a parser. It matches
    /// "key":"value" where the value is quoted and contains no quote, and takes the first match. It
    /// answers an empty string when the key is missing or its value is not a quoted string; for
    /// example, point in {"point":"500"} gives 500.
    /// </summary>
    static string Field(string json, string key) => Regex.Match(json, "\"" + key + "\":\"([^\"]*)\"").Groups[1].Value;

    /// <summary>Logs in, waits in the Lobby for a new draw and opens the game at its start: betting locks when 15 shows.</summary>
    static void OpenAtDrawStart()
    {
        Stage.LogIn("green1", "pass1");
        // remain_sec is the time left in the current draw. Unless a draw has just begun, the test
        // sits out the rest plus 0.3 seconds, e.g. 40 left means a 40.3 second wait, so the game
        // is entered at the start of the next draw.
        int remain = int.Parse(Field(Stage.Post("getDrawTime", ("gm_id", "2")), "remain_sec"));
        if (remain < Stage.DrawSeconds - 1) Driver.Wait(remain + 0.3f);
        Stage.PlayFromLobby("btnGreenChakriGame", "FunTargetTimer");
        // Betting must be open with more than 15 on the timer, which is still before the lock.
        Assert.True(Driver.WaitFor(() => Interactable(G + "num0") && Sec() > 15), "betting did not open");
    }

    /// <summary>Places points on numbers with the given chip, then submits and waits for the ticket and the reload; its barcode.</summary>
    static string Submit(int chip, params int[] numbers)
    {
        // Counted first so the ticket's new print can be told apart from earlier ones.
        int printed = Stage.Prints().Length;
        Driver.Click(G + "chip" + chip);
        foreach (int n in numbers) Driver.Click(G + "num" + n);
        Driver.Click(G + "btnBet");
        Assert.True(Stage.Shows(G + "betInfoText", "Bet Submit Success"), "saw " + Driver.Text(G + "betInfoText"));
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length > printed), "no ticket printed");
        // The bet button accepting clicks again marks the board as back after the ticket.
        Assert.True(Driver.WaitFor(() => Interactable(G + "btnBet")), "the board did not come back");
        return Barcode(Stage.Prints().Last());
    }

    /// <summary>
    /// The barcode is taken from the first Bold line with 17 digits in a row. Stake lines such as
    /// Bold: 10 and number lines are too short to match. The result is empty when no line matches.
    /// </summary>
    static string Barcode(string ticket) => Regex.Match(File.ReadAllText(ticket), @"Bold: (\d{17})").Groups[1].Value;

    static string Claim(string barcode, string expected)
    {
        Driver.Type(G + "claimBox/barcodeInput", barcode);
        Driver.Click(G + "claimBox/btnClaim");
        // Wins are shown in the win box and every other answer in the claim box; the expected
        // text's prefix picks which one to read.
        string path = expected.StartsWith("Wining") ? G + "PopupInfo/WinBoxInfo/winMessage" : G + "PopupInfo/DrawCliam/ClaimMessage";
        Assert.True(Stage.Shows(path, expected), "expected " + expected + ", saw " + Driver.Text(path));
        return Driver.Text(path);
    }

    static void Switch(string what)
    {
        // Sends the switch through the proxy named in HTTP_PROXY and blocks on the response.
        // EnsureSuccessStatusCode throws on a non-success status, so a switch the server rejects
        // fails the test.
        using var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { Proxy = new System.Net.WebProxy(Environment.GetEnvironmentVariable("HTTP_PROXY")) });
        http.PostAsync("http://starwin.example/stand-in/" + what, null).Result.EnsureSuccessStatusCode();
    }

    [Fact]
    public void ChipsBetsDoubleLimitsResetAndPrevious()
    {
        OpenAtDrawStart();
        Driver.Click(G + "chip100");
        Assert.True(Driver.Find(G + "chip100/glow").activeSelf);
        Assert.False(Driver.Find(G + "chip5/glow").activeSelf);

        // With the 100 chip, two clicks on 0 place 200 and the click with true takes one off,
        // leaving 100. Adding 100 on 3 makes the total 200, and Double doubles every stake, to 200
        // each and 400 in all.
        Driver.Click(G + "num0");
        Driver.Click(G + "num0");
        Driver.Click(G + "num0", true);
        Assert.Equal("100", Driver.Text(G + "num0/playValueText"));
        Driver.Click(G + "num3");
        Assert.Equal("200", Driver.Text(G + "totalPlayText"));
        Driver.Click(G + "btnDouble");
        Assert.Equal("200", Driver.Text(G + "num0/playValueText"));
        Assert.Equal("200", Driver.Text(G + "num3/playValueText"));
        Assert.Equal("400", Driver.Text(G + "totalPlayText"));

        Driver.Click(G + "chip1000");
        // Three 1000 chips make 3000 on 1.
        for (int i = 0; i < 3; i++) Driver.Click(G + "num1");
        Driver.Click(G + "btnDouble"); // 3000 doubled would pass the 5000 limit
        // The refused double leaves 1 at 3000 with Bet Limit Over.
        Assert.Equal("3000", Driver.Text(G + "num1/playValueText"));
        Assert.Equal("Bet Limit Over", Driver.Text(G + "betInfoText"));
        // The next two clicks reach 5000; the third would make 6000 and is refused, so 1 stays at
        // the limit.
        for (int i = 0; i < 3; i++) Driver.Click(G + "num1");
        Assert.Equal("5000", Driver.Text(G + "num1/playValueText"));
        Assert.Equal("Bet Limit Over", Driver.Text(G + "betInfoText"));
        // Fills 2 to 9 with five clicks each until the balance runs out. The message is checked
        // only between numbers, and the test expects Insufficient Balance before the loop ends.
        for (int n = 2; n < 10 && Driver.Text(G + "betInfoText") != "Insufficient Balance"; n++)
            for (int i = 0; i < 5; i++) Driver.Click(G + "num" + n);
        Assert.Equal("Insufficient Balance", Driver.Text(G + "betInfoText"));

        Driver.Click(G + "btnClearIn");
        // Clearing empties the total and all ten numbers.
        Assert.Equal("0", Driver.Text(G + "totalPlayText"));
        Assert.All(Enumerable.Range(0, 10), n => Assert.Equal("", Driver.Text(G + "num" + n + "/playValueText")));
        // previous has nothing to place: every reset (and every submit) drops the kept stake
        Driver.Click(G + "btnPrev");
        Assert.Equal("0", Driver.Text(G + "totalPlayText"));
    }

    [Fact]
    public void CountdownSubmitDrawWinAndClaims()
    {
        OpenAtDrawStart();
        string user = Stage.Post("getUserByUserid", ("userid", "green1"));
        // The shown balance must match the server's point for the user, and the shown draw id the
        // server's current slot.
        Assert.Equal(Field(user, "point"), Driver.Text(G + "balanceText"));
        string slot = Driver.Text(G + "gameIdText");
        Assert.Equal(Field(Stage.Post("getDrawTime", ("gm_id", "2")), "slote_id"), slot);
        int first = Sec();
        // The countdown must fall within 3 seconds.
        Assert.True(Driver.WaitFor(() => Sec() < first, 3), "the countdown did not run");

        // With the server switched offline, submit fails with the slow-connection message. The
        // finally switches it back even if the assert fails.
        Switch("offline?on=1");
        try
        {
            Driver.Click(G + "num0");
            Driver.Click(G + "btnBet");
            Assert.True(Stage.Shows(G + "betInfoText", "Slow Internet Connection ! Bet Failed !"));
        }
        finally { Switch("offline?on=0"); }
        // The failed board is cleared so the tickets below hold only their own numbers.
        Driver.Click(G + "btnClearIn");

        Stage.SetPrint(false); // this game prints every ticket, whatever the setting
        // Balance before any ticket, for the 50 the first ticket takes.
        int before = int.Parse(Driver.Text(G + "balanceText"));
        Driver.Click(G + "btnBet");
        Assert.True(Stage.Shows(G + "betInfoText", "Please Play Game"));
        // Chip 10 on 0 to 4 gives five stakes of 10, a total of 50.
        string low = Submit(10, 0, 1, 2, 3, 4);
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME NAME :  FUN TARGET TIMER", ticket);
        Assert.Contains("GAME ID :  " + slot, ticket);
        Assert.Contains("Total Point :  50", ticket);
        // Each number 0 to 4 has its own Bold line, and the stake line Bold: 10 appears once per
        // number, five times in all.
        Assert.All(Enumerable.Range(0, 5), n => Assert.Contains("Bold: " + n + "\n", ticket));
        Assert.Equal(5, Regex.Matches(ticket, "Bold: 10\n").Count);
        Assert.Contains("image Texture2D", ticket);
        Assert.Equal((before - 50).ToString(), Driver.Text(G + "balanceText"));
        // high covers 5 to 9 and all every number, 10 each, so the drawn number is on exactly two
        // tickets.
        string high = Submit(10, 5, 6, 7, 8, 9);
        string all = Submit(10, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9);
        // Printing is set back on before the claims.
        Stage.SetPrint(true);
        Claim(low, "Waiting For Result");
        // each request posts a form of its own fields only
        Stage.FieldsOnce(GreenChakriManager.gcm.wWWForm);
        // A fresh 5 on 5 is left unsent so its clearing after the lock can be seen.
        Driver.Click(G + "chip5");
        Driver.Click(G + "num5");
        Assert.Equal("5", Driver.Text(G + "num5/playValueText"));

        // the lock at 15 on the screen, the unsent bet cleared at 10
        Assert.True(Driver.WaitFor(() => Sec() == 15, Stage.DrawSeconds), "no lock");
        Runtime.Step();
        Assert.False(Interactable(G + "num0"));
        Assert.True(Driver.Find(G + "lightAnimator").GetComponent<Animator>().GetBool("lightOn"));
        Assert.True(Stage.Shows(G + "num5/playValueText", "", 8));

        // the wheel stops on the result, then the list, the win and the next draw
        var wheel = Driver.Find(G + "SpinWheelAnim");
        Assert.True(Driver.WaitFor(() => wheel.activeSelf, Stage.DrawSeconds), "the wheel did not spin");
        // Exactly one animator bool is set while the wheel spins; Single throws if there are none
        // or several.
        string turned = wheel.GetComponent<Animator>().parameters.Single(p => p.Value is true).Key;
        string icon = Driver.Find(G + "CenterIconAnim/CenterIconImage").GetComponent<Image>().sprite.name;
        Assert.True(Driver.WaitFor(() => !wheel.activeSelf, 10));
        // After the wheel hides, the server's latest result must belong to this draw's slot. Its
        // number and ex text are read from that JSON.
        string last = Stage.Post("getResults", ("gm_id", "2"), ("record", "1"));
        Assert.Equal(slot, Field(last, "slote_id"));
        int result = int.Parse(Field(last, "result_no"));
        string ex = Field(last, "ex");
        Assert.Equal(Names[result], turned);
        // A plain draw shows an icon whose name starts with center-icon, and an ex draw shows ex
        // followed by x, e.g. 3x.
        if (ex == "") Assert.StartsWith("center-icon", icon); else Assert.Equal(ex + "x", icon);
        string top = G + "resultContainer/ResBox(Clone)/";
        // The results list's first row must show the draw's time, number and ex text.
        Assert.True(Stage.Shows(top + "drawTimeText", Field(last, "date_g")), "the results list did not gain the draw");
        Assert.Equal(result.ToString(), Driver.Text(top + "predNoText"));
        Assert.Equal(ex + "X", Driver.Text(top + "ex"));
        // m is 1 for a plain draw and the ex value otherwise. The two tickets with 10 on the
        // number each win 10 × 10 × m, so the total is 200 × m, e.g. 400 when ex is 2.
        int m = ex == "" ? 1 : int.Parse(ex);
        Assert.True(Stage.Shows(G + "totalWinText", (200 * m).ToString()), "win text " + Driver.Text(G + "totalWinText"));
        // The draw id moves on by one, and the new countdown lies within one draw.
        Assert.Equal((int.Parse(slot) + 1).ToString(), Driver.Text(G + "gameIdText"));
        Assert.InRange(Sec(), 1, Stage.DrawSeconds - 1);

        int balance = int.Parse(Field(Stage.Post("getUserByUserid", ("userid", "green1")), "point"));
        Assert.True(Stage.Shows(G + "balanceText", balance.ToString()));
        // low wins for results 0 to 4, high otherwise.
        string win = result < 5 ? low : high, loss = result < 5 ? high : low;
        // One winning ticket pays 100 × m and raises the shown balance by that amount.
        Claim(win, "Wining Point : " + 100 * m);
        Assert.True(Stage.Shows(G + "balanceText", (balance + 100 * m).ToString()));
        Claim(win, "Barcode Already Claimed");
        Claim(loss, "Better luck Next time..");
        Claim("12345678901234567", "Invalid Barcode.. try another");
        Driver.Click(G + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => Driver.Find(G + "PopupInfo/AllClaim").transform.localScale.x == 1), "no claim-all popup");
        // claim all pays every unclaimed win of green1 in this game, other tests' included
        int point = int.Parse(Field(Stage.Post("getUserByUserid", ("userid", "green1")), "point"));
        // The server balance must have gained at least both wins of 100 × m since it was read
        // before the single claim.
        Assert.True(point >= balance + 200 * m);
        Assert.True(Stage.Shows(G + "balanceText", point.ToString()));
        Claim(all, "Barcode Already Claimed");
    }

    [Fact]
    public void CancelAndReprintDialogs()
    {
        OpenAtDrawStart();
        // Each ticket stakes 50 on one number. The balance is read between them, so cancelling the
        // second must bring the shown balance back to it.
        string kept = Submit(50, 1);
        int balance = int.Parse(Driver.Text(G + "balanceText"));
        string cancelled = Submit(50, 2);

        Driver.Click(G + "btnCancelInfo");
        Runtime.Step();
        string rows = G + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        // Both tickets are listed, and the first row holds the newer one.
        Assert.True(Driver.WaitFor(() => Driver.Find(rows).transform.childCount == 2), "no cancel list");
        Assert.True(Stage.Shows(rows + "/CancelPrintRow(Clone)/trasactionIDText", cancelled));
        Runtime.Step();
        Driver.Click(rows + "/CancelPrintRow(Clone)/btnCancel");
        // After the cancel the list holds a single row, the kept ticket.
        Assert.True(Driver.WaitFor(() => Driver.Find(rows).transform.childCount == 1 && Driver.Text(rows + "/CancelPrintRow(Clone)/trasactionIDText") == kept), "the list did not refresh");
        Assert.True(Stage.Shows(G + "balanceText", balance.ToString()));
        Driver.Click(G + "DialogHolder/CancelDialogBox(Clone)/btnClose");
        // Closing removes the dialog from DialogHolder.
        Assert.True(Driver.WaitFor(() => Driver.Find(G + "DialogHolder").transform.childCount == 0));
        Claim(cancelled, "Ticket Cancel");

        // The reprint dialog is opened and closed once before it is opened again for the reprint.
        Driver.Click(G + "btnReprintInfo");
        Runtime.Step();
        Driver.Click(G + "DialogHolder/ReprintDialogBox(Clone)/btnClose");
        Assert.True(Driver.WaitFor(() => Driver.Find(G + "DialogHolder").transform.childCount == 0));
        Driver.Click(G + "btnReprintInfo");
        string row = G + "DialogHolder/ReprintDialogBox(Clone)/resultContainer/ReprintRow(Clone)";
        Assert.True(Stage.Shows(row + "/trasactionIDText", kept), "the reprint list lacks the ticket");
        int printed = Stage.Prints().Length;
        Runtime.Step();
        Driver.Click(row + "/btnPrint");
        // The reprinted file carries the kept barcode and its total of 50.
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length > printed));
        Assert.Equal(kept, Barcode(Stage.Prints().Last()));
        Assert.Contains("Total Point :  50", File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void AccountTotalsAndPrint()
    {
        Stage.LogIn("green1", "pass1");
        Stage.PlayFromLobby("btnGreenChakriGame", "FunTargetTimer");
        string today = DateTime.Now.ToString("dd-MM-yyyy");
        // The server's totals for user id 11 over today, in dd-MM-yyyy form, are the reference for
        // the dialog and the print.
        string totals = Stage.Post("getAccountInfo", ("gm_id", "2"), ("ur_id", "11"), ("date_from", today), ("date_to", today));
        Driver.Click(G + "btnAccountInfo");
        Runtime.Step();
        string box = G + "DialogHolder/AccountDialogBox(Clone)/";
        Driver.Click(box + "btnSearch");
        Assert.True(Stage.Shows(box + "totalPlayText", Field(totals, "total_play")));
        Assert.Equal(Field(totals, "total_win"), Driver.Text(box + "totalWinText"));
        int printed = Stage.Prints().Length;
        Driver.Click(box + "btnPrint");
        // The print is counted right after the click, without waiting.
        Assert.Equal(printed + 1, Stage.Prints().Length);
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Fun Target Timer", ticket);
        Assert.Contains("Sales Point :  " + Field(totals, "total_play"), ticket);
        // The printed range starts at today's date.
        Assert.Contains("From Date :  " + today, ticket);
        Driver.Click(box + "btnClose");
        Assert.True(Driver.WaitFor(() => Driver.Find(G + "DialogHolder").transform.childCount == 0));
    }

    [Fact]
    public void FocusCloseAndBlockedUser()
    {
        OpenAtDrawStart();
        Driver.Click(G + "num4");
        Assert.Equal("5", Driver.Text(G + "num4/playValueText"));
        // Losing focus clears the unsent 5 on 4.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(G + "num4/playValueText"));
        var manager = Driver.Find("GreenChakriManager");
        Runtime.Broadcast("OnApplicationFocus", true);
        // A reload shows up as a different manager object with a running countdown.
        Assert.True(Driver.WaitFor(() => Driver.Find("GreenChakriManager") != manager && Sec() > 0), "focus in did not reload");

        Driver.Click(G + "btnClose");
        Assert.True(Stage.InScene("Lobby"));
        Stage.PlayFromLobby("btnGreenChakriGame", "FunTargetTimer");
        // Blocks the user on the server; the finally unblocks it so later logins work.
        Switch("block?userid=green1&on=1");
        try
        {
            Runtime.Broadcast("OnApplicationFocus", true); // the reloaded scene refreshes the user
            Assert.True(Stage.InScene("Login"), "a blocked user stayed in the game");
        }
        finally { Switch("block?userid=green1&on=0"); }
    }
}
