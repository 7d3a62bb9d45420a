/*
 * Drives the Bull Race scene end to end. Each test logs in and enters the game from the Lobby
 * through Open, then places chips by clicking the bull buttons through Driver. It checks both the
 * scene's texts and the server's own answers, which it fetches with Stage.Post using gm_id 3.
 * Submit ties these steps together: it waits for an open board, bets, prints, and then finds the
 * new ticket's barcode in the server's reprint list, which the claim, reprint and cancel tests
 * reuse. The tests share the static BullRaceManager.brm, the user's ur_id and point in
 * PlayerPrefs, and the print switch set by Stage.SetPrint, so tests that look at printing set that
 * switch before they open the game. Most steps wait on the timer text because the live countdown
 * decides what the board accepts.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class BullRaceTests
{
    /// <summary>
    /// Every UI path below is built from this prefix; for example, M + "bull" + 3 gives
    /// "BullRaceManager/bull3".
    /// </summary>
    const string M = "BullRaceManager/";
    const string Timer = M + "timerText";

    static void Open()
    {
        Stage.OpenFromLobby("bull1", "btnBullRace", "BullRace");
        // Open returns only once the game id text is non-empty and Stage.Seconds reads the timer
        // as 0 or more, so no test bets before a draw is on screen.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != "" && Stage.Seconds(Timer) >= 0), "no draw shown");
    }

    static void Bet(params int[] bulls)
    {
        // Each number is one click with the selected chip, so a repeated number stacks chips:
        // Bet(2, 2) puts two chips on bull 2.
        foreach (int b in bulls) Driver.Click(M + "bull" + b);
    }

    /// <summary>Bets 10 on each bull given and submits the ticket; answers its barcode.</summary>
    static string Submit(params int[] bulls)
    {
        // The barcode is found as the one row in the reprint list after the submit that was not in
        // it before; Single fails if no new ticket or more than one new ticket appeared.
        var before = Tickets();
        Stage.WaitOpen(Timer);
        Bet(bulls);
        // This blanks the message first, so a "Bet Submit Success" left over from an earlier
        // ticket cannot pass the check below.
        Driver.Find(M + "betInfoText").GetComponent<TMPro.TMP_Text>().text = "";
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Bet Submit Success"), Driver.Text(M + "betInfoText"));
        return Tickets().Except(before).Single();
    }

    /// <summary>
    /// Asks the server for the reprintable tickets of gm_id 3 for the user whose ur_id is in
    /// PlayerPrefs, with an empty slote_id, and keeps only each row's bar_code.
    /// </summary>
    static string[] Tickets() =>
        JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "3"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("slote_id", ""), ("option", "reprint")))
            .Select(t => (string)t["bar_code"]).ToArray();

    /// <summary>
    /// The tests compare the answer with the exact message the popup should show for that barcode.
    /// </summary>
    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        Open();
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        Stage.WaitOpen(Timer);
        // the shell restarts the game when the connection is back; a draw-time request lost then is asked again
        var brm = BullRaceManager.brm;
        // The restart runs while the base URL points at a closed API, so its draw-time request
        // fails; the URL is restored from a fresh Variables before the check that the board opens
        // within 3 seconds.
        brm.variables.baseUrl = Stage.ClosedApi;
        brm.gameStop();
        brm.gameStart();
        brm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => brm.playButtons[0].interactable, 3), "the draw time was not asked again");
        // A single click shows "10" on bull 1, so the chip selected on opening is 10; the
        // countdown must then fall within the 2.5 seconds waited.
        int before = Stage.Seconds(Timer);
        Bet(1);
        Assert.Equal("10", Driver.Text(M + "bull1/playValueText"));
        Driver.Wait(2.5f);
        Assert.True(Stage.Seconds(Timer) < before, "the countdown stands");

        // Within one draw's length the board must lock, drop the unsent 10, and disable bull 1. A
        // timer above 11 afterwards is taken as the next draw.
        Assert.True(Stage.Shows(M + "betInfoText", "No More Bet Please", Stage.DrawSeconds));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "bull1/playValueText") == ""), "the unsent board stays");
        Assert.False(BullRaceManager.brm.playButtons[0].interactable);
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) > 11, Stage.DrawSeconds + 5), "no next draw");
    }

    [Fact]
    public void ChipsAndBetsFollowTheBalanceAndLimits()
    {
        Open();
        Stage.WaitOpen(Timer, 15);
        var brm = BullRaceManager.brm;
        int point = brm.point;
        Driver.Click(M + "chip50");
        // One frame is stepped before the chip lights are read.
        Runtime.Step();
        Assert.True(Driver.Find(M + "chip50/light").activeSelf);
        Assert.False(Driver.Find(M + "chip10/light").activeSelf);

        // Two 50 chips and one right click that takes one off leave 50 on bull 2, and the balance
        // falls by 50.
        Bet(2, 2);
        Driver.Click(M + "bull2", true);
        Assert.Equal("50", Driver.Text(M + "bull2/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));
        Assert.Equal(point - 50, brm.point);

        // double and repeat take their stake from the balance
        var bull2 = brm.playButtons[1].GetComponent<BNumButtons>();
        bull2.playDouble();
        Assert.Equal(100, bull2.playValue);
        Assert.Equal(point - 100, brm.point);
        bull2.clearPlay();
        bull2.playRepeat();
        Assert.Equal(100, bull2.playValue);
        Assert.Equal(point - 200, brm.point);

        Driver.Click(M + "chip1000");
        // Five 1000 chips reach 5000 on bull 3. The sixth click is refused with "Bet Limit Over"
        // and the value stays at 5000.
        Bet(3, 3, 3, 3, 3);
        Bet(3);
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "bull3/playValueText"));
        // A balance of 900 cannot cover the 1000 chip, so the bet on bull 4 is refused.
        brm.point = 900;
        Bet(4);
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));

        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "bull3/playValueText"));
        // After the reset the balance is expected to equal the value read at the start, although
        // it was set to 900 above.
        Assert.Equal(point, brm.point);

        // claim all refreshes the balance with bets on the board; print refuses a board the balance does not cover
        Bet(4, 4, 4);
        Driver.Click(M + "btnAllClaim");
        // Claim all, with chips still on the board, must bring the local balance up to at least
        // the server's balance for bull1.
        Assert.True(Driver.WaitFor(() => brm.point >= Stage.Point("bull1")), "no balance refresh");
        Bet(5, 5, 5, 5, 5, 6, 6, 6, 6, 6);
        Driver.Click(M + "btnPrint");
        // The ten clicks on bulls 5 and 6 are added to bull 4's chips, and printing must refuse
        // that board as larger than the balance.
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Insufficient Balance"), Driver.Text(M + "betInfoText"));
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        Stage.SetPrint(true);
        Open();
        int balance = int.Parse(Driver.Text(M + "balanceText"));
        int printed = Stage.Prints().Length;
        // Three bets of 10 make the total of 30 that the ticket text and the balance check expect;
        // the ticket text has two spaces after the colon.
        Submit(1, 2, 10);
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        // Stage.Prints().Last() is read as the newest print file, the one the wait above counted.
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME ID : BULL RACE", ticket);
        Assert.Contains("Total Point :  30", ticket);
        Assert.Contains("image", ticket);
        Assert.True(Stage.InScene("BullRace"));
        Assert.True(Stage.Shows(M + "balanceText", (balance - 30).ToString()));

        Stage.SetPrint(false);
        Stage.WaitOpen(Timer);
        var brm = BullRaceManager.brm;
        // With the URL restored, the board must reopen: btnPrint, bull 5 (playButtons[4]) and
        // isGameStart.
        brm.variables.baseUrl = Stage.ClosedApi; // the submit fails at network level
        Bet(5);
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        brm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => brm.btnPrint.interactable && brm.playButtons[4].interactable && brm.isGameStart), "betting did not reopen");
        Submit(5);
        // Printing is off for this submit, so after a second the print count must still be the one
        // left by the first ticket.
        Driver.Wait(1);
        Assert.Equal(printed + 1, Stage.Prints().Length);

        Stage.Offline(true);
        // The try and finally put the connection back even when an assertion fails, so the later
        // steps and tests are not run offline.
        try
        {
            Bet(6);
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(M + "betInfoText", "Sorry No Internet Connection.."));
            Assert.True(Driver.Find(M + "InternetPopupInfo").activeSelf);
        }
        finally { Stage.Offline(false); }
        Driver.Click(M + "InternetPopupInfo/NetPopup/btnOk");
        Assert.True(Driver.WaitFor(() => !Driver.Find(M + "InternetPopupInfo").activeSelf), "the popup stays");

        Runtime.Broadcast("OnApplicationFocus", true);
        // A timer between 0 and 9 is the window in which printing answers "Sorry Timer Over".
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) >= 0 && Stage.Seconds(Timer) <= 9, Stage.DrawSeconds + 5));
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Timer Over"));

        Stage.WaitOpen(Timer);
        Driver.Click(M + "btnPrint");
        // An empty board is refused with "Please Play Game" before the Submit that follows.
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));
        Submit(6);
        Stage.FieldsOnce(BullRaceManager.brm.wWWForm);
    }

    [Fact]
    public void DrawEndShowsTheRaceTheResultAndTheWinThenClaims()
    {
        Stage.SetPrint(false);
        Open();
        // The two tickets cover bulls 1 to 5 and 6 to 10, so exactly one of them wins whatever
        // bull is drawn.
        string low = Submit(1, 2, 3, 4, 5);
        string high = Submit(6, 7, 8, 9, 10);
        Assert.Equal("Waiting For Result", Claim(low, "PopupInfo/DrawCliam/ClaimMessage"));
        // A barcode that no ticket has must give the invalid-barcode message.
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", "PopupInfo/DrawCliam/ClaimMessage"));

        Assert.True(Driver.WaitFor(() => Driver.Find(M + "BullRaceBox(Clone)") != null, Stage.DrawSeconds + 5), "no race");
        var anim = Driver.Find(M + "BullRaceBox(Clone)/RaceAnimation").GetComponent<Animator>();
        var result = JArray.Parse(Stage.Post("getResults", ("gm_id", "3"), ("record", "1")))[0];
        int winner = int.Parse((string)result["result_no"]);
        // Index 0 is empty, so result_no 1 to 10 picks its animator flag directly; for example, 3
        // picks "BullTree".
        string[] flags = { "", "BullOne", "BullTwo", "BullTree", "BullFour", "BullFive", "BullSix", "BullSeven", "BullEight", "BullNine", "BullTen" };
        Assert.True(anim.GetBool(flags[winner]));
        // The newest result row must show the sprite "bull-" plus the winning number within 6
        // seconds.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "resultContainer").transform.childCount > 0
            && Driver.Find(M + "resultContainer").transform.GetChild(0).Find("resImg").GetComponent<UnityEngine.UI.Image>().sprite.name == "bull-" + winner, 6));
        // A stake of 10 on the winning bull is expected to show as a win of 100.
        Assert.True(Stage.Shows(M + "totalWinText", "100", 20));

        // Results 1 to 5 make the low ticket the winner; any higher result makes the high one the
        // winner.
        string won = winner <= 5 ? low : high, lost = winner <= 5 ? high : low;
        Assert.Equal("Wining Point : 100", Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.Equal("Barcode Already Claimed", Claim(won, "PopupInfo/DrawCliam/ClaimMessage"));
        Assert.Equal("Better luck Next time..", Claim(lost, "PopupInfo/DrawCliam/ClaimMessage"));

        // The ticket is cancelled on the server directly, and the claim must then report it as
        // cancelled.
        string cancelled = Submit(1);
        Stage.Post("drawCancel", ("gm_id", "3"), ("ur_id", PlayerPrefs.GetString("ur_id")), ("bar_code", cancelled));
        Assert.Equal("Ticket Cancel", Claim(cancelled, "PopupInfo/DrawCliam/ClaimMessage"));
    }

    [Fact]
    public void ClaimAllPaysEveryUnclaimedWin()
    {
        Stage.SetPrint(false);
        Open();
        // A bet on all ten bulls makes this ticket win whatever is drawn, so claim all has at
        // least 100 to pay.
        Submit(1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "BullRaceBox(Clone)") != null, Stage.DrawSeconds + 5), "no race");
        int before = Point();
        Driver.Click(M + "btnAllClaim");
        // The popup counts as shown once its x scale reaches 1.
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        // The check uses at least rather than equal, since other unclaimed wins of this user are
        // paid too.
        Assert.True(Point() >= before + 100);
        Assert.True(Stage.Shows(M + "balanceText", Point().ToString()));
    }

    /// <summary>
    /// Reads the server's balance for bull1.
    /// </summary>
    static int Point() => Stage.Point("bull1");

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        Stage.SetPrint(false);
        Open();
        string barcode = Submit(4);
        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        // The first pass checks that closing destroys the dialog. The second pass breaks out with
        // the dialog still open so that its row can be printed.
        for (int pass = 0; pass < 2; pass++)
        {
            Driver.Click(M + "btnReprintInfo");
            Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
            Runtime.Step();
            if (pass == 1) break;
            Driver.Click(Dialog + "/btnClose");
            Driver.Wait(0.2f);
            Assert.Null(Driver.Find(Dialog));
        }
        int printed = Stage.Prints().Length;
        // Printing is switched on only after the Submit, so the only new file can be the reprint.
        Stage.SetPrint(true);
        Driver.Click(Dialog + "/resultContainer/ReprintRow(Clone)/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        Assert.Contains(barcode, File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void CancelGivesThePointsBack()
    {
        Stage.SetPrint(false);
        Open();
        string barcode = Submit(7, 7);
        // Waits until the shown balance matches the point in PlayerPrefs, so the 20 added by the
        // cancel is measured from the settled value.
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "balanceText") == PlayerPrefs.GetString("point")));
        int balance = int.Parse(Driver.Text(M + "balanceText"));
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        // Two chips of 10 on bull 7 make 20, which the cancel must return.
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20).ToString()));
        // An empty list means no cancellable ticket of this user remains.
        Assert.True(Driver.WaitFor(() => Driver.Find(Rows).transform.childCount == 0), "the list did not refresh");
    }

    [Fact]
    public void AccountInfoShowsTotalsAndPrintsThem()
    {
        Stage.SetPrint(true);
        Open();
        Driver.Click(M + "btnAccountInfo");
        const string Dialog = M + "DialogHolder/AccountDialogBox(Clone)";
        Driver.Click(Dialog + "/btnSearch");
        // The server totals are read for today only, with both dates in dd-MM-yyyy format, to
        // match the dialog's search.
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "3"), ("ur_id", PlayerPrefs.GetString("ur_id")),
            ("date_from", System.DateTime.Today.ToString("dd-MM-yyyy")), ("date_to", System.DateTime.Today.ToString("dd-MM-yyyy"))));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        Assert.Contains("Bull Race", File.ReadAllText(Stage.Prints().Last()));
    }

    [Fact]
    public void LeavingTheGame()
    {
        Open();
        Stage.WaitOpen(Timer, 12);
        Bet(6);
        // Focus out must clear the unsent bet on bull 6.
        Runtime.Broadcast("OnApplicationFocus", false);
        Assert.Equal("", Driver.Text(M + "bull6/playValueText"));
        var manager = BullRaceManager.brm;
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        // The reference taken before focus in is expected to compare equal to null once the scene
        // has reloaded.
        Assert.True(manager == null, "focus in did not reload the scene");

        Runtime.Step();
        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));

        Stage.PlayFromLobby("btnBullRace", "BullRace");
        // A login for the same user from another device must send this session back to Login.
        Stage.Post("authenticateUser", ("userid", "bull1"), ("password", "pass1"), ("device_id", "another-device"));
        Assert.True(Stage.InScene("Login"), "a login elsewhere did not end this session");
    }
}
