/*
 * Drives the Fruit Game scene end to end in the same way as the Bull Race tests, but with gm_id 5
 * and fruit buttons numbered from 0. Open logs in and enters from the Lobby. WaitOpen then holds
 * each test until both the timer text and FruitGameManager.fgm agree that betting is open. Submit
 * bets, prints and takes the newest row of the server's reprint list as the ticket, and the claim,
 * reprint and cancel tests reuse that barcode. ServerPoint reads fruit1's balance from the server
 * to compare with the scene. The tests share the static fgm, ur_id and point in PlayerPrefs, and
 * the print switch.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class FruitGameTests
{
    const string M = "FruitGameManager/";
    const string Timer = M + "timerText";
    const string ClaimText = "PopupInfo/DrawCliam/ClaimMessage";

    /// <summary>Logs in and opens the game from its Lobby button.</summary>
    static void Open()
    {
        Stage.OpenFromLobby("fruit1", "btnFruitGame", "FruitGame");
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "gameIdText") != "" && Stage.Seconds(Timer) >= 0), "no draw shown");
    }

    /// <summary>Waits until the countdown shows at least the given seconds and the board takes bets. At a draw's start
    /// the socket's GameStart opens the board while the local countdown of the ended draw still runs its last tick
    /// and closes it again until getDrawTime serves the new draw: so wait for the local countdown too.</summary>
    static void WaitOpen(int atLeast = 13)
    {
        // For example, WaitOpen(13) needs the timer text at 13 or more and remain_sec at 12 or
        // more while the board is open. The limit of two draws plus 5 seconds leaves time for an
        // ending draw to pass first.
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) >= atLeast && Open(FruitGameManager.fgm, atLeast - 1), Stage.DrawSeconds * 2 + 5),
            "betting did not open");
    }

    /// <summary>
    /// All three must hold: enough seconds left in the manager, isGameStart set, and the first
    /// fruit button interactable.
    /// </summary>
    static bool Open(FruitGameManager fgm, int remain) => fgm.remain_sec >= remain && fgm.isGameStart && fgm.playButtons[0].interactable;

    static string UrId => PlayerPrefs.GetString("ur_id");

    static int ServerPoint() => Stage.Point("fruit1");

    /// <summary>Bets the selected chip on each fruit given and submits the ticket; answers its barcode.</summary>
    static string Submit(params int[] fruits)
    {
        // Each index is one click with the selected chip, so a repeated index stacks chips on that
        // fruit.
        foreach (int f in fruits) Driver.Click(M + "fruit" + f);
        Driver.Find(M + "betInfoText").GetComponent<TMPro.TMP_Text>().text = ""; // not the previous ticket's answer
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Bet Submit Success"), Driver.Text(M + "betInfoText"));
        // Unlike the Bull Race Submit, this takes the first row as the ticket just sent, so it
        // depends on the reprint list putting the newest ticket first.
        var tickets = JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "5"), ("ur_id", UrId), ("slote_id", ""), ("option", "reprint")));
        return (string)tickets[0]["bar_code"];
    }

    static string Claim(string barcode, string popupText) => Stage.Claim(M, barcode, popupText);

    [Fact]
    public void OpenShowsBalanceDrawAndCountdownThenLocks()
    {
        Open();
        Assert.Equal(PlayerPrefs.GetString("point"), Driver.Text(M + "balanceText"));
        // The shown game id and draw time must equal slote_id and draw_time from the server's
        // getDrawTime.
        var draw = JObject.Parse(Stage.Post("getDrawTime", ("gm_id", "5")));
        Assert.Equal((string)draw["slote_id"], Driver.Text(M + "gameIdText"));
        Assert.Equal((string)draw["draw_time"], Driver.Text(M + "drawTimeText"));

        WaitOpen(12);
        // the shell restarts the game when the connection is back; a draw-time request lost then is asked again
        var fgm = FruitGameManager.fgm;
        // The restart runs against a closed API so that its draw-time request fails; the board
        // must still open within 3 seconds after the URL is restored.
        fgm.variables.baseUrl = Stage.ClosedApi;
        fgm.gameStop();
        fgm.gameStart();
        fgm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => fgm.playButtons[0].interactable, 3), "the draw time was not asked again");
        int before = Stage.Seconds(Timer);
        Driver.Click(M + "fruit1");
        Assert.Equal("10", Driver.Text(M + "fruit1/playValueText"));
        // 1.2 seconds is more than one second, so at least one tick of the countdown should show.
        Driver.Wait(1.2f);
        Assert.True(Stage.Seconds(Timer) < before);

        Assert.True(Stage.Shows(M + "betInfoText", "No More Bet Please", Stage.DrawSeconds));
        Assert.True(Driver.WaitFor(() => Driver.Text(M + "fruit1/playValueText") == ""), "the unsent board stays");
        Assert.False(FruitGameManager.fgm.playButtons[1].interactable);
        // The next draw must show the game id plus one; for example, 41 becomes 42.
        int slot = int.Parse(Driver.Text(M + "gameIdText"));
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) > 11, Stage.DrawSeconds + 5), "no next draw");
        Assert.True(Stage.Shows(M + "gameIdText", (slot + 1).ToString()));
    }

    [Fact]
    public void ChipsAndBetsFollowTheBalanceAndLimits()
    {
        Open();
        WaitOpen(16);
        var fgm = FruitGameManager.fgm;
        int point = fgm.point;
        Driver.Click(M + "chip50");
        Runtime.Step();
        Assert.True(Driver.Find(M + "chip50/light").activeSelf);
        Assert.False(Driver.Find(M + "chip10/light").activeSelf);

        // Two clicks at 50 make 100, and the right click takes one chip off, which leaves 50 on
        // fruit 0 and the balance down by 50.
        Driver.Click(M + "fruit0");
        Driver.Click(M + "fruit0");
        Driver.Click(M + "fruit0", true);
        Assert.Equal("50", Driver.Text(M + "fruit0/playValueText"));
        Assert.Equal("50", Driver.Text(M + "totalPlayText"));
        Assert.Equal(point - 50, fgm.point);

        Driver.Click(M + "chip1000");
        // Five 1000 chips reach the 5000 limit. The sixth click is refused, and the value stays at
        // 5000.
        for (int i = 0; i < 6; i++) Driver.Click(M + "fruit1");
        Assert.Equal("Bet Limit Over", Driver.Text(M + "betInfoText"));
        Assert.Equal("5000", Driver.Text(M + "fruit1/playValueText"));
        // A balance of 900 is below the 1000 chip.
        fgm.point = 900;
        Driver.Click(M + "fruit0");
        Assert.Equal("Insufficient Balance", Driver.Text(M + "betInfoText"));

        Driver.Click(M + "btnReset");
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        Assert.Equal("", Driver.Text(M + "fruit1/playValueText"));
        // Reset is expected to bring back the balance read at the start, although it was set to
        // 900 above.
        Assert.Equal(point, fgm.point);

        // a ticket spends half the balance; claim all refreshes it with bets on the board; print refuses what it does not cover
        string ticket = Submit(1, 1, 1, 1, 1);
        for (int i = 0; i < 3; i++) Driver.Click(M + "fruit0");
        Driver.Click(M + "btnAllClaim");
        // Claim all must make the local balance equal the server's while fruit 0 still holds bets.
        Assert.True(Driver.WaitFor(() => fgm.point == ServerPoint()), "no balance refresh");
        for (int i = 0; i < 5; i++) Driver.Click(M + "fruit1");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Insufficient Balance"), Driver.Text(M + "betInfoText"));
        // The ticket is cancelled on the server so that its points come back to fruit1 after the
        // test.
        Stage.Post("drawCancel", ("gm_id", "5"), ("ur_id", UrId), ("bar_code", ticket));
    }

    [Fact]
    public void SubmitPrintsTheTicketAndChecksItsState()
    {
        Stage.SetPrint(true);
        Open();
        WaitOpen(16);
        int balance = ServerPoint();
        int printed = Stage.Prints().Length;
        var fgm = FruitGameManager.fgm;
        // The failing submit must show the slow-connection message; once the URL is restored, the
        // board has to reopen before the next bet.
        fgm.variables.baseUrl = Stage.ClosedApi; // the submit fails at network level
        Driver.Click(M + "fruit0");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Slow Internet Connection ! Bet Failed !"), Driver.Text(M + "betInfoText"));
        fgm.variables.baseUrl = new Variables().baseUrl;
        Assert.True(Driver.WaitFor(() => fgm.btnPrint.interactable && fgm.playButtons[0].interactable && fgm.isGameStart), "betting did not reopen");
        // printing on: the ticket is printed, then the scene reloads (often in the frame that showed "Bet Submit Success")
        Driver.Click(M + "chip50");
        Driver.Click(M + "fruit0");
        Driver.Click(M + "fruit1");
        Driver.Click(M + "btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no ticket printed");
        // The barcode is taken from the first reprint row, the same row Submit uses.
        string barcode = (string)JArray.Parse(Stage.Post("getReprintAndCancelInfo", ("gm_id", "5"), ("ur_id", UrId), ("slote_id", ""), ("option", "reprint")))[0]["bar_code"];
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("GAME NAME : FRUITS GAMES", ticket);
        Assert.Contains("Total Point :  100", ticket);
        Assert.Contains("Bold: 0\n", ticket);
        Assert.Contains("Bold: 1\n", ticket);
        Assert.Contains("image", ticket);
        Assert.Contains(barcode, ticket);
        Assert.Equal(balance - 100, ServerPoint());
        Assert.True(Stage.InScene("FruitGame"));
        Assert.True(Stage.Shows(M + "balanceText", (balance - 100).ToString()));

        // printing off: "Bet Submit Success" and no ticket; then no bets; no connectivity
        Stage.SetPrint(false);
        // FruitGameManager.fgm is read again on each poll rather than kept in the local fgm, since
        // the manager may change when the scene reloads after printing.
        Assert.True(Driver.WaitFor(() => Open(FruitGameManager.fgm, 11), Stage.DrawSeconds + 5), "betting did not reopen");
        Submit(0);
        Driver.Wait(0.5f);
        // With printing off, this Submit must add no print file to the one counted above.
        Assert.Equal(printed + 1, Stage.Prints().Length);
        Stage.Offline(true);
        try
        {
            // The board is empty after the Submit, yet offline the answer is the connection
            // message. After reconnecting, the same click gives "Please Play Game", so the
            // connection is checked first.
            Driver.Click(M + "btnPrint");
            Assert.True(Stage.Shows(M + "betInfoText", "Sorry No Internet Connection.."));
            Assert.True(Driver.Find(M + "InternetPopupInfo").activeSelf);
        }
        finally { Stage.Offline(false); }
        Driver.Click(M + "InternetPopupInfo/NetPopup/btnOk");
        Assert.True(Driver.WaitFor(() => !Driver.Find(M + "InternetPopupInfo").activeSelf), "the no-internet popup stays");
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Please Play Game"));

        // A timer between 0 and 9 is the window in which printing answers "Sorry Timer Over".
        Assert.True(Driver.WaitFor(() => Stage.Seconds(Timer) >= 0 && Stage.Seconds(Timer) <= 9, Stage.DrawSeconds + 5));
        Driver.Click(M + "btnPrint");
        Assert.True(Stage.Shows(M + "betInfoText", "Sorry Timer Over"));
        WaitOpen();
        Submit(0);
        Stage.FieldsOnce(FruitGameManager.fgm.wWWForm);
    }

    [Fact]
    public void DrawEndShowsTheReelResultAndWinThenClaims()
    {
        Stage.SetPrint(false);
        Open();
        WaitOpen(14);
        // Four tickets of 10 are made: fruit 0, fruit 1, both fruits, and one on fruit 0 that is
        // cancelled on the server at once.
        string zero = Submit(0);
        string one = Submit(1);
        string both = Submit(0, 1);
        string cancelled = Submit(0);
        Stage.Post("drawCancel", ("gm_id", "5"), ("ur_id", UrId), ("bar_code", cancelled));
        // Before the draw, a real ticket must be waiting for its result, and an unknown barcode
        // must be invalid.
        Assert.Equal("Waiting For Result", Claim(zero, ClaimText));
        Assert.Equal("Invalid Barcode.. try another", Claim("99999999999999999", ClaimText));

        Assert.True(Driver.WaitFor(() => Driver.Find(M + "resScollImage").activeSelf, Stage.DrawSeconds + 5), "the reel did not spin");
        var result = JArray.Parse(Stage.Post("getResults", ("gm_id", "5"), ("record", "1")))[0];
        string winner = (string)result["result_no"], ex = (string)result["ex"];
        // An empty ex means a multiplier of 1; otherwise ex is read as the number, so "2" gives 2.
        int mult = ex == "" ? 1 : int.Parse(ex);
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "FinalResBox").activeSelf, 12), "the reel did not stop");
        Assert.Equal("fruit-" + winner, Driver.Find(M + "resImg").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("number-" + winner, Driver.Find(M + "numImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
        // Sprite names are built from the result. With winner "1" and mult 2, they are "fruit-1",
        // "number-1" and "ex-2x", and resType shows "2X".
        Assert.Equal("ex-" + mult + "x", Driver.Find(M + "exImage").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal(mult + "X", Driver.Text(M + "resType"));
        Assert.True(Stage.Shows(M + "resultContainer/ResBox(Clone)/drawTime", (string)result["date_g"]));
        Assert.Equal(winner, Driver.Text(M + "resultContainer/ResBox(Clone)/resText"));
        // two winning tickets of 10 points: each pays 10 x 2 fruits x the multiplier
        Assert.True(Stage.Shows(M + "totalWinText", (40 * mult).ToString()), Driver.Text(M + "totalWinText"));

        // Any result other than "0" is treated as fruit 1 winning, so this test expects the draw
        // to land on fruit 0 or 1.
        string won = winner == "0" ? zero : one, lost = winner == "0" ? one : zero;
        int balance = ServerPoint();
        // The single-fruit ticket pays 20 times the multiplier; for example, mult 1 gives "Wining
        // Point : 20", and the shown balance must rise by the same amount.
        Assert.Equal("Wining Point : " + 20 * mult, Claim(won, "PopupInfo/WinBoxInfo/winMessage"));
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20 * mult).ToString()));
        Assert.Equal("Barcode Already Claimed", Claim(won, ClaimText));
        Assert.Equal("Better luck Next time..", Claim(lost, ClaimText));
        Assert.Equal("Ticket Cancel", Claim(cancelled, ClaimText));

        // claim all pays the ticket on both fruits (and any other unclaimed win of this user here)
        balance = ServerPoint();
        Driver.Click(M + "btnAllClaim");
        Assert.True(Driver.WaitFor(() => Driver.Find(M + "PopupInfo/AllClaim").transform.localScale.x == 1f), "no all-claim popup");
        Assert.Equal("0", Driver.Text(M + "totalWinText"));
        Assert.True(ServerPoint() >= balance + 20 * mult);
        Assert.True(Stage.Shows(M + "balanceText", ServerPoint().ToString()));
        // The ticket on both fruits was paid by claim all, so claiming it again must report it as
        // already claimed.
        Assert.Equal("Barcode Already Claimed", Claim(both, ClaimText));
    }

    [Fact]
    public void ReprintListsTicketsAndPrintsOne()
    {
        Stage.SetPrint(false);
        Open();
        WaitOpen();
        string barcode = Submit(1);
        // Printing is switched on only after the Submit, so the only new print file can be the
        // reprint.
        Stage.SetPrint(true);
        const string Dialog = M + "DialogHolder/ReprintDialogBox(Clone)";
        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Driver.Click(Dialog + "/btnClose");
        // Closing must destroy the dialog within 0.2 seconds before it is opened again for the
        // reprint.
        Driver.Wait(0.2f);
        Assert.Null(Driver.Find(Dialog));

        Driver.Click(M + "btnReprintInfo");
        Assert.True(Driver.WaitFor(() => Driver.Text(Dialog + "/resultContainer/ReprintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        // One frame is stepped after the row appears, before its print button is clicked.
        Runtime.Step();
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/resultContainer/ReprintRow(Clone)/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no reprint");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains(barcode, ticket);
        Assert.Contains("FRUITS GAMES", ticket);
    }

    [Fact]
    public void CancelGivesThePointsBack()
    {
        Stage.SetPrint(false);
        Open();
        WaitOpen();
        // Two chips of 10 on fruit 0 make 20, which the cancel must add back to the server balance
        // read just before.
        string barcode = Submit(0, 0);
        int balance = ServerPoint();
        Driver.Click(M + "btnCancelInfo");
        const string Rows = M + "DialogHolder/CancelDialogBox(Clone)/resultContainer";
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") == barcode), "no ticket listed");
        Runtime.Step();
        Driver.Click(Rows + "/CancelPrintRow(Clone)/btnCancel");
        Assert.True(Stage.Shows(M + "balanceText", (balance + 20).ToString()));
        // The list counts as refreshed once its first row no longer shows this barcode; other
        // tickets may stay listed.
        Assert.True(Driver.WaitFor(() => Driver.Text(Rows + "/CancelPrintRow(Clone)/trasactionIDText") != barcode), "the list did not refresh");
    }

    [Fact]
    public void AccountInfoShowsTotalsAndPrintsThem()
    {
        Stage.SetPrint(true);
        Open();
        Driver.Click(M + "btnAccountInfo");
        const string Dialog = M + "DialogHolder/AccountDialogBox(Clone)";
        Driver.Click(Dialog + "/btnSearch");
        // Both dates are today's in dd-MM-yyyy format, so the server totals cover the same range
        // as the dialog's search.
        string today = DateTime.Today.ToString("dd-MM-yyyy");
        var totals = JObject.Parse(Stage.Post("getAccountInfo", ("gm_id", "5"), ("ur_id", UrId), ("date_from", today), ("date_to", today)));
        Assert.True(Stage.Shows(Dialog + "/totalPlayText", (string)totals["total_play"]));
        Assert.Equal((string)totals["total_win"], Driver.Text(Dialog + "/totalWinText"));
        int printed = Stage.Prints().Length;
        Driver.Click(Dialog + "/btnPrint");
        Assert.True(Driver.WaitFor(() => Stage.Prints().Length == printed + 1), "no totals ticket");
        string ticket = File.ReadAllText(Stage.Prints().Last());
        Assert.Contains("Fruits Game", ticket);
        // The totals ticket must show total_play after "Sales Point :" and two spaces.
        Assert.Contains("Sales Point :  " + totals["total_play"], ticket);
    }

    [Fact]
    public void LeavingTheGame()
    {
        Open();
        WaitOpen(12);
        Driver.Click(M + "fruit0");
        Runtime.Broadcast("OnApplicationFocus", false);
        // Focus out must clear the unsent bet on fruit 0 and set the total back to 0.
        Assert.Equal("", Driver.Text(M + "fruit0/playValueText"));
        Assert.Equal("0", Driver.Text(M + "totalPlayText"));
        var manager = FruitGameManager.fgm;
        Runtime.Broadcast("OnApplicationFocus", true);
        Runtime.Step();
        // The reference taken before focus in is expected to compare equal to null once the scene
        // has reloaded.
        Assert.True(manager == null, "focus in did not reload the scene");
        Runtime.Step();

        Driver.Click(M + "btnClose");
        Assert.True(Stage.InScene("Lobby"));

        Stage.PlayFromLobby("btnFruitGame", "FruitGame");
        // A login for fruit1 from another device must end this session and show Login.
        Stage.Post("authenticateUser", ("userid", "fruit1"), ("password", "pass1"), ("device_id", "another-device"));
        Assert.True(Stage.InScene("Login"), "a login elsewhere did not end this session");

        // a blocked user's saved login is sent to Login at the game's user refresh
        new LocalStorage().saveUsers(JsonUtility.FromJson<PlayerModel>(Stage.Post("getUserByUserid", ("userid", "blocked1"))));
        Stage.Load("FruitGame");
        Assert.True(Stage.InScene("Login"), "a blocked user stayed in the game");
    }
}
