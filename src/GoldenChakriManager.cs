/*
 * Runs one betting screen for a ten-number wheel draw. It polls the server for the open draw slot
 * and its remaining seconds, counts down, locks betting near the end, then asks for the result,
 * spins the wheel, checks wins and refreshes the result history and the balance. Stakes live on
 * the play buttons' GLNumButton components. On submit they are rebuilt into playedGameList and
 * posted; on success, ticket data is fetched back and printed through PrintLib. The round loop is
 * getDrawTime to startTimer to getRewinRes to startWheelAnimSpin, and startTimer also restarts
 * getDrawTime. Each coroutine handle is stopped before it is restarted, so one copy of each runs.
 */
using DG.Tweening;
using Newtonsoft.Json;
using PrintLib;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[System.Serializable]
public class GoldenChakriManager : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this only while it is still null, so the first instance to wake keeps it and
    /// later instances leave it alone.
    /// </summary>
    public static GoldenChakriManager gcm;

    public List<Image> numberImage;
    public int predNum = 0;
    public string bonus;

    public List<GameObject> chipButtons;
    public List<GameObject> buttonList;

    public Sprite redNumber;
    public Sprite greenNumber;
    public Sprite redArrow;
    public Sprite greenArrow;

    public TMP_Text totalPlayText;
    public TMP_Text totalWinText;
    public TMP_Text betInfoText;
    public TMP_Text timerText;
    public TMP_Text gameIdText;
    public TMP_Text balanceText;
    public Button btnClose;

    public GameObject resultContainer;
    public GameObject ResBox;

    public GameObject resultContainer2;
    public GameObject ResBox2;

    /// <summary>
    /// True from the moment getDrawTime receives an open slot until startTimer reaches 15 seconds
    /// left. It is also cleared while a bet is being sent. btnPrintClicked refuses to build a bet
    /// while it is false, showing "Sorry Timer Over".
    /// </summary>
    public bool isGameStart = false;
    public bool isRemovePlat = false;
    /// <summary>
    /// Local running balance shown in balanceText. setPlayerINfo loads it from the stored user,
    /// addPlayedListForPlay subtracts each stake and nowRemovePlayGame adds it back. The server
    /// balance returns on the next setPlayerINfo, which every reset calls.
    /// </summary>
    public int point = 0;
    public int playGame = 0;
    /// <summary>
    /// Filled by getDrawTime from the server for the current round and copied into every PlayModel.
    /// It is also passed to the reprint and cancel dialogs, so those act on the round that is open
    /// when the dialog is created.
    /// </summary>
    public string slote_id = "";
    public bool isTimerStart = false;
    public LocalStorage localStorage;
    public Variables variables;
    /// <summary>
    /// Every request method assigns a new form to this shared field and fills it. It hands the form
    /// to UnityWebRequest.Post before its first yield, and coroutines only interleave at yields, so
    /// parallel requests never mix their fields.
    /// </summary>
    public WWWForm wWWForm;
    public List<string> playedList;
    /// <summary>
    /// One PlayModel per predicted number while bets are being staged. addPlayedListForPlay merges
    /// repeat stakes on the same number into one entry, and btnPrintClicked rebuilds the list from
    /// the buttons just before submit.
    /// </summary>
    public List<PlayModel> playedGameList;
    /// <summary>
    /// Sum of all stakes added through addPlayedListForPlay minus those removed through
    /// nowRemovePlayGame. btnPrintClicked only submits when the total read from the buttons is at
    /// least this value, and btnResetClicked sets it back to 0.
    /// </summary>
    public int totalPlayCount = 0;
    public RawImage barcodeImage;
    /// <summary>
    /// Nine-digit random string shared by every entry of one staged bet. addPlayedListForPlay
    /// creates it when empty, btnPrintClicked replaces it, and submit, print and reset clear it
    /// again.
    /// </summary>
    public string barcode = "";
    /// <summary>
    /// draw_time comes from the server in getDrawTime. draw_date is taken from the local clock as
    /// dd-MM-yyyy each time setPlayerINfo runs, so the two can come from different sources.
    /// </summary>
    public string draw_time = "";
    public string draw_date = "";

    public GameObject AccountDialogBox;
    public GameObject ReprintDialogBox;
    public GameObject CancelDialogBox;
    public GameObject SpinWheelRunner;
    public GameObject CenterIconImage;
    public GameObject SpinWheelAnim;
    public GameObject CenterIconAnim;

    public Transform DialogHolder;

    public Button btnAccountInfo;
    public Button btnCancelInfo;
    public Button btnReprintInfo;
    public Button btnClearIn;
    public Button btnBet;
    public Button btnAllClaim;

    /// <summary>
    /// Seconds left in the open round as sent by getDrawTime. startTimer counts it down once per
    /// second and goes below zero on its last step, and playGameNow reads it to decide whether
    /// betting may reopen.
    /// </summary>
    public int remain_sec = 0;
    public Coroutine startTimerCorutine;
    /// <summary>
    /// Each entry must carry a GLNumButton component; several methods call GetComponent on it
    /// without a null check to read playValue, cardName or to clear the stake.
    /// </summary>
    public Button[] playButtons;
    private Printer printer;
    public List<string> printers;
    public string printersname;
    public TMP_Text printerNameText;

    private System.DateTime startTime;

    public int selectedValue = 5;
    public GameObject SpinWheel;

    public bool isPlayedGame = false;
    /// <summary>
    /// gameStart sets this false so the next getResults turns the wheel straight to the latest
    /// result once. After that, only a real spin moves it.
    /// </summary>
    public bool isFirstTime = false;

    public TMP_InputField barcodeInput;

    /// <summary>
    /// Sent as the game identifier in every request, on every printed bet record and to each dialog
    /// this class creates.
    /// </summary>
    public string gm_id = "8";
    public Animator lightAnimator;
    public AudioSource lightAudio;

    private float timer = 0f;
    public string roomId = "GoldenChakri";
    public float checkInterval = 3f;

    private NetworkReachability previousReachability;

    /// <summary>
    /// gameStop runs here, before Start has created localStorage and the printer. Its reset reaches
    /// setPlayerINfo, which makes its own LocalStorage, so the balance is filled from stored user
    /// data even this early. It also clears isGameNowStop so the gameStart call in Start is allowed
    /// through.
    /// </summary>
    void Awake()
    {
        if (gcm == null)
        {
            gcm = this;
        }
        gameStop();
    }
    /// <summary>
    /// Helpers are created before any listener or coroutine can use them. The user refresh and the
    /// barcode-length request then run side by side, and gameStart last opens the round loop.
    /// </summary>
    void Start()
    {
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new Printer();
        startTime = System.DateTime.Now;
        btnAccountInfo.onClick.AddListener(btnAccountClicked);
        btnCancelInfo.onClick.AddListener(btnCancelClicked);
        btnReprintInfo.onClick.AddListener(btnReprintClicked);
        btnClearIn.onClick.AddListener(btnResetClicked);
        btnBet.onClick.AddListener(btnPrintClicked);
        btnAllClaim.onClick.AddListener(btnAllClaimClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
        btnCloseResult.onClick.AddListener(btnCloseResultClicked);
        btnShowResult.onClick.AddListener(btnResultShowClicked);
        getUserInfoRutine = StartCoroutine(getUserInfo());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();
        gameStart();
    }

    /// <summary>
    /// Slides the result panel to x = 349 over a quarter second; btnCloseResultClicked moves it
    /// back to x = 651 in the same time.
    /// </summary>
    private void btnResultShowClicked()
    {
        resultShowObj.transform.DOLocalMove(new Vector3(349, 0, 0), 0.25f);
    }
    private void btnCloseResultClicked()
    {
        resultShowObj.transform.DOLocalMove(new Vector3(651, 0, 0), 0.25f);
    }

    public GameSocket gameSocketf;

    /// <summary>
    /// ConnectSocket is followed at once by the room join, so joinGameRoom emits on the socket
    /// object straight after connecting.
    /// </summary>
    public void ConnectionSocket()
    {
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
    }

    /// <summary>
    /// The room id comes from variables.GAME_NAME, not from the roomId field.
    /// </summary>
    public void joinGameRoom()
    {
        print("Join New Room");
        var message = new RoomData
        {
            roomId = variables.GAME_NAME,
            message = variables.GAME_NAME+" JOIN ROOM"
        };
        // The RoomData is serialized and parsed back without a target type, which gives
        // Newtonsoft's generic JSON object. That object, not the RoomData, is what EmitData sends.
        var jsonString = JsonConvert.SerializeObject(message);
        var data = JsonConvert.DeserializeObject(jsonString);
        gameSocketf.EmitData("joinRoom", data);
    }

    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");
    }
    /// <summary>
    /// Plays the click sound before the claim-all request. The popup or balance change comes only
    /// when the server answers "success".
    /// </summary>
    private void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Lists every installed printer by index. The default name is only read when at least one
    /// printer exists, so with zero printers printersname keeps whatever value it had.
    /// </summary>
    public void setPrinterName()
    {
        int count = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < count; i++)
        {
            printers.Add(printer.GetPrinterName(i));
        }
        if (count > 0)
        {
            printersname = printer.GetDefaultPrinterName();
        }
    }

    public Coroutine playGameRutine;

    /// <summary>
    /// The code must be non-empty and exactly barcodelen characters long. With the default "17", a
    /// 16-character entry does nothing and no message is shown. int.Parse throws if the server
    /// stored a non-numeric length.
    /// </summary>
    public void btnClaimClicked()
    {
        if (barcodeInput.text != "" && barcodeInput.text.Length == int.Parse(barcodelen))
        {
            StartCoroutine(drawClaim());
        }
    }

    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        // The bet button is disabled before the connection check so a second click cannot start
        // another submit. The offline branch and the other rejections re-enable it here.
        btnBet.interactable = false;
        // The connectivity check finishes frames later and the lambda runs then. Each branch below
        // must set btnBet.interactable itself, because the button was switched off before the
        // check began.
        StartCoroutine(checkInternetConnection((isConnected) => {
            //handle connection status here
            if (isConnected)
            {
                if (isGameStart)
                {
                    // Random.Range with int bounds excludes the upper bound, so the ticket barcode
                    // lies between 111111111 and 999999998 and always has nine digits.
                    barcode = Random.Range(111111111, 999999999).ToString();
                    // The bet is rebuilt from the buttons' playValue rather than from the entries
                    // collected while staging. What is sent always matches the stakes shown on the
                    // buttons, stamped with draw_date and draw_time.
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();
                    int totalpoint = 0;
                    PlayerModel userInfo =  localStorage.getUsers();
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        var playVal = playButtons[i].transform.GetComponent<GLNumButton>().playValue;
                        if (playVal != 0)
                        {
                            string cardName = playButtons[i].transform.GetComponent<GLNumButton>().cardName;
                            PlayModel playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = userInfo.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = cardName;
                            playModel.point = playVal.ToString();
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;
                            playedGameList.Add(playModel);
                            totalpoint += playVal;
                        }
                    }

                    if (playedGameList.Count > 0)
                    {
                        // Example: buttons holding 10 and 20 give totalpoint 30; with
                        // totalPlayCount also 30 the bet goes ahead. If totalPlayCount were 40,
                        // the insufficient-balance message shows instead.
                        if (totalpoint >= totalPlayCount)
                        {
                            btnBet.interactable = false;
                            // isGameStart and the buttons go off before sending, so no stake can
                            // change or be resent while playGameNow waits for the server.
                            barcode = "";
                            isGameStart = false;
                            disableAllButton();
                            // An earlier submit still waiting is stopped so only one playGameNow
                            // request is in flight from this screen.
                            if (getPlayGameRutine != null)
                            {
                                StopCoroutine(getPlayGameRutine);
                            }
                            getPlayGameRutine = StartCoroutine(playGameNow());
                        }
                        else
                        {
                            betInfoText.text = "Sorry Insufficient Balance";
                            btnBet.interactable = true;
                        }
                    }
                    else
                    {
                        betInfoText.text = "Please Play Game";
                        btnBet.interactable = true;
                    }
                }
                else
                {
                    betInfoText.text = "Sorry Timer Over";
                    btnBet.interactable = true;
                }
            }
            else
            {
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnBet.interactable = true;
                enableAllButton();
            }
        }));
    }

    /// <summary>
    /// Lays out a ticket from playedGameList with y growing by about 4 per text line. Index 0
    /// supplies the barcode, so the list must hold at least one entry or the call throws. It ends
    /// with a reset that empties the list.
    /// </summary>
    public void PrintTicket()
    {
        PlayerModel userInfo = localStorage.getUsers();
        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D barcodePrint = barcodeGenerator.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");

        System.DateTime cur = System.DateTime.Now;
        string date = cur.ToString("yyyy-MM-dd");
        string time = cur.ToString("HH:mm:ss");

        // Ticket time uses the 12-hour "hh" pattern with no AM/PM marker. A 14:05 bet therefore
        // prints as 02:05:00, while the date and time stamped on the entries use 24-hour HH.
        string ticketDatetime = cur.ToString("dd-MM-yyyy") + " " + cur.ToString("hh:mm:ss");

        int sumPoint = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            // Each point string is parsed, so every entry's point must hold an integer; the sum is
            // printed as the ticket total.
            sumPoint = sumPoint + int.Parse(playedGameList[i].point);
        }


        printer.StartDocument();
        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME ID :  " + slote_id, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date+" "+draw_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  "+ ticketDatetime, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Total Point :  "+ sumPoint.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(7, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(14, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(21, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


        printer.SetPrintPosition(28, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(35, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        int row = 40;
        int column = 1;
        int cnt = 0;


        // Three number/point pairs fit on each row, matching the header columns at x = 1, 7, 14,
        // 21, 28, 35. The first number is at x = 1. Resetting column to 0 puts its points at 7.
        // Each later step adds 7, giving 14, 21, 28 and 35. For example, 7 bets use rows y = 40,
        // 44 and 48, and the seventh bet sits alone on y = 48.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (cnt == 3)
            {
                cnt = 0;
                row += 4;
                column = 1;
            }
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            // Only the first column starts at 1. Zeroing column here keeps the points columns on
            // multiples of 7.
            if (column == 1)
            {
                column = 0;
            }
            column = column + 7;
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            column = column + 7;
            cnt++;
        }

        // Space below the last bet row. With one row at y = 40, the barcode image goes at 49, its
        // digits at 56 and the closing dots at 71.
        row = row + 9;

        printer.SetPrintPosition(1, row);
        printer.PrintTexture(barcodePrint, 40, 7);

        row = row + 7;
        printer.SetPrintPosition(8, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        row = row + 15;
        printer.SetPrintPosition(5, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.EndDocument();

        barcode = "";
        for (int i = 0; i < playedGameList.Count; i++)
        {
            playedGameList[i].barcode = playedGameList[i].barcode;
            playedGameList[i].ur_id = playedGameList[i].ur_id;
            playedGameList[i].gm_id = playedGameList[i].gm_id;
            playedGameList[i].slote_id = playedGameList[i].slote_id;
            playedGameList[i].pred_game = playedGameList[i].pred_game;
            playedGameList[i].point = playedGameList[i].point;
            playedGameList[i].date = date;
            playedGameList[i].time = time;
            playedGameList[i].draw_date = draw_date;
            playedGameList[i].draw_time = draw_time;
        }
        // The reset clears every button's stake, replaces playedGameList with a new empty list and
        // reloads the balance from storage.
        btnResetClicked();
    }
    private void btnLogoutClicked()
    {
        SceneManager.LoadScene("Login");
    }

    public void closeApp()
    {
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Called on the clear button and also automatically: in Awake, by gameStop, at 10 seconds
    /// left, on focus loss and around submit. It plays the click sound each time. The stakes are
    /// cleared before resetCounter runs, so the total shows 0. The balance is then reloaded from
    /// storage, undoing local deductions.
    /// </summary>
    private void btnResetClicked()
    {
        SoundManager.sm.playSound(0);
        totalPlayCount = 0;
        barcode = "";
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<GLNumButton>().clearPlay();
        }
        resetCounter();
        setPlayerINfo();
    }
    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        // Each click creates a new dialog under DialogHolder; an earlier dialog still open stays
        // in place alongside it.
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }
    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        dialog.GetComponent<ReprintBox>().setGameID(gm_id,slote_id);
    }
    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        // The cancel dialog also receives isGameStart, so it knows whether the current round still
        // accepts changes at the moment it opens.
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id,isGameStart);
    }
    /// <summary>
    /// A new LocalStorage is created on every call. int.Parse throws if the stored point is not an
    /// integer string, and it runs after balanceText has already been set.
    /// </summary>
    public void setPlayerINfo()
    {
        localStorage = new LocalStorage();
        System.DateTime cur = System.DateTime.Now;
        draw_date = cur.ToString("dd-MM-yyyy");
        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        point = int.Parse(userInfo.point);
    }

    /// <summary>
    /// Reverses a stake: example, point 100 and value 10 give balance 110 and totalPlayCount 10
    /// lower. The matching playedGameList entry is then reduced or removed.
    /// </summary>
    public void nowRemovePlayGame(int value, string pred)
    {
        point += value;
        totalPlayCount -= value;
        balanceText.text = point.ToString();
        removeInPlayedList(pred, value.ToString());
    }

    /// <summary>
    /// The stake is turned into a string here and parsed back inside addPlayedListForPlay, where
    /// the balance and total are adjusted.
    /// </summary>
    public void nowPlayGame(int value, string pred)
    {
        addPlayedListForPlay(pred, value.ToString());
    }

    /// <summary>
    /// Any earlier copy of pred is removed before it is appended, so pred ends up as the last item
    /// of playedList.
    /// </summary>
    public void addInPlayedList(string pred)
    {
        for (int i = 0; i < playedList.Count; i++)
        {
            if (playedList[i] == pred)
            {
                playedList.RemoveAt(i);
            }
        }
        playedList.Add(pred);
    }

    /// <summary>
    /// For the entry matching pred, the stake is subtracted. Example: an entry at 30 minus 10
    /// becomes 20 and is restamped with the current time; minus 30 drops to 0 and the entry is
    /// removed. Because staging keeps one entry per number, at most one match is expected.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {
        System.DateTime now = System.DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");

        PlayerModel userInfo = localStorage.getUsers();

        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                if (int.Parse(playedGameList[i].point) - int.Parse(point) <= 0)
                {
                    playedGameList.RemoveAt(i);
                }
                else
                {
                    playedGameList[i].barcode = barcode;
                    playedGameList[i].ur_id = userInfo.ur_id;
                    playedGameList[i].gm_id = gm_id;
                    playedGameList[i].slote_id = slote_id;
                    playedGameList[i].pred_game = pred;
                    playedGameList[i].point = (int.Parse(playedGameList[i].point) - int.Parse(point)).ToString();
                    playedGameList[i].date = curDate;
                    playedGameList[i].time = curTime;
                    playedGameList[i].draw_date = draw_date;
                    playedGameList[i].draw_time = draw_time;
                }
            }
        }
        resetCounter();
    }

    /// <summary>
    /// Stakes points on pred: the balance drops, totalPlayCount rises and a barcode is created if
    /// none exists yet. Example: staking 10 and then 5 on the same number leaves a single entry
    /// with point "15" instead of two entries.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        System.DateTime now = System.DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");

        point -= int.Parse(points);
        totalPlayCount += int.Parse(points);

        PlayerModel userInfo = localStorage.getUsers();
        int findIndex = 0;
        bool isPresent = false;

        if (barcode == "")
        {
            barcode = Random.Range(111111111, 999999999).ToString();
        }

        // Linear search by prediction name. The first match wins, and the break keeps findIndex on
        // it.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                isPresent = true;
                findIndex = i;
                break;
            }

        }

        if (isPresent)
        {
            playedGameList[findIndex].barcode = barcode;
            playedGameList[findIndex].ur_id = userInfo.ur_id;
            playedGameList[findIndex].gm_id = gm_id;
            playedGameList[findIndex].slote_id = slote_id;
            playedGameList[findIndex].pred_game = pred;
            playedGameList[findIndex].point = (int.Parse(playedGameList[findIndex].point) + int.Parse(points)).ToString();
            playedGameList[findIndex].date = curDate;
            playedGameList[findIndex].time = curTime;
            playedGameList[findIndex].draw_date = draw_date;
            playedGameList[findIndex].draw_time = draw_time;
        }
        else
        {
            PlayModel playModel = new PlayModel();
            playModel.barcode = barcode;
            playModel.ur_id = userInfo.ur_id;
            playModel.gm_id = gm_id;
            playModel.slote_id = slote_id;
            playModel.pred_game = pred;
            playModel.point = points;
            playModel.date = curDate;
            playModel.time = curTime;
            playModel.draw_date = draw_date;
            playModel.draw_time = draw_time;
            playedGameList.Add(playModel);
        }

        balanceText.text = point.ToString();
        resetCounter();
    }

    /// <summary>
    /// The displayed total is the sum of every button's playValue, not of playedGameList. It
    /// therefore shows what the buttons hold even if the two disagree.
    /// </summary>
    public void resetCounter()
    {
        int totalPlays = 0;
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                totalPlays += playButtons[i].transform.GetComponent<GLNumButton>().playValue;
            }
        }

        totalPlayText.text = totalPlays.ToString();
    }

    /// <summary>
    /// Asks every chip button to refresh its own selected state, so one chip change can update all
    /// the chips.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<GLChipButton>().setSelectedButton();
        }
    }

    public Coroutine getUserInfoRutine;
    /// <summary>
    /// Rebuilds its helpers, posts the stored userid and, on success, saves the server's copy of
    /// the user and refreshes the balance. A user flagged with is_blocked "1" is sent to the Login
    /// scene. On a network error nothing is retried.
    /// </summary>
    IEnumerator getUserInfo()
    {
        variables = new Variables();
        wWWForm = new WWWForm();
        localStorage = new LocalStorage();
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm.AddField("userid", userInfo.userid);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
        }
        else
        {
            PlayerModel infoResponse = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
            // The server reply is saved before setPlayerINfo runs, because setPlayerINfo reads the
            // balance back from storage rather than from infoResponse.
            localStorage.saveUsers(infoResponse);
            setPlayerINfo();
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            if (infoResponse.is_blocked == "1")
            {
                SceneManager.LoadScene("Login");
            }
        }
    }

    public Coroutine spingWheelAnimRutine;

    /// <summary>
    /// Asks for the result of the round that just ended. The code "waiting" starts a new request
    /// straight away with no pause, so polling repeats as fast as round trips complete. Any other
    /// code is handed to the wheel animation as the result number. A network error ends polling for
    /// that round.
    /// </summary>
    private IEnumerator getRewinRes(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getRewinRes/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        } else
        {
            print(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "waiting")
            {
                StartCoroutine(getRewinRes(sl_id));
            }
            else
            {
                if (spingWheelAnimRutine != null)
                {
                    StopCoroutine(spingWheelAnimRutine);
                }
                spingWheelAnimRutine = StartCoroutine(startWheelAnimSpin(response.code, response.extaData, sl_id));
            }
        }
    }

    public Image arrowImage;
    public bool isArrowAnimate;
    public bool isNumberAnimate;
    public GameObject ArrowAnim;
    public Button btnShowResult;
    public Button btnCloseResult;
    public GameObject resultShowObj;

    /// <summary>
    /// Plays the spin for one result. The digit picks an Animator bool, extra codes "2" and "4"
    /// pick the special centre icon, and the runner is set to that number's angle. After 7 seconds
    /// it starts the blink, win check and history and balance refreshes. resNo must be a single
    /// digit: anything else leaves no animation name and int.Parse throws.
    /// </summary>
    private IEnumerator startWheelAnimSpin(string resNo,string extra,string sl_id)
    {
        SoundManager.sm.playSound(15);
        yield return new WaitForSeconds(0f);
        SpinWheelAnim.SetActive(true);
        ArrowAnim.SetActive(true);
        CenterIconAnim.SetActive(true);
        string animationName = "";
        if (resNo == "0")
        {
            animationName = "zero";
        }
        else if (resNo == "1")
        {
            animationName = "one";
        }
        else if(resNo == "2")
        {
            animationName = "two";
        }
        else if (resNo == "3")
        {
            animationName = "tree";
        }
        else if (resNo == "4")
        {
            animationName = "four";
        }
        else if (resNo == "5")
        {
            animationName = "five";
        }
        else if (resNo == "6")
        {
            animationName = "six";
        }
        else if (resNo == "7")
        {
            animationName = "seven";
        }
        else if (resNo == "8")
        {
            animationName = "eight";
        }
        else if (resNo == "9")
        {
            animationName = "nine";
        }

        SpinWheelAnim.transform.GetComponent<Animator>().SetBool(animationName, true);
        if (extra == "2")
        {
            CenterIconImage.transform.GetComponent<Image>().sprite = exIcon;
        }
        else if (extra == "4")
        {
            CenterIconImage.transform.GetComponent<Image>().sprite = exIcon;
        }
        else
        {
            CenterIconImage.transform.GetComponent<Image>().sprite = normalIcon;
        }

        // spinAngle is indexed by the result digit, so it must hold at least ten entries, each
        // parseable as a float.
        float angle = float.Parse(spinAngle[int.Parse(resNo)]);
        // A zero duration sets the runner's final angle at once while the spin animation plays
        // over it.
        SpinWheelRunner.transform.DORotate(new Vector3(0, 0, angle), 0f);
        yield return new WaitForSeconds(7f);
        CenterIconAnim.SetActive(false);
        isNumberAnimate = true;
        // The blink loop, the 5-second timer that stops it and the win check all start together
        // and run in parallel with the rest of this method.
        StartCoroutine(startNumberAnimation(int.Parse(resNo)));
        StartCoroutine(startWaitTimer());
        StartCoroutine(checkWin(sl_id));
        yield return new WaitForSeconds(1f);
        SpinWheelAnim.SetActive(false);
        ArrowAnim.SetActive(false);
        // Both history lists and the user info are reloaded one second after the wheel stops, so
        // the new result and any credited win appear.
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());

        if (getResult2Rutine != null)
        {
            StopCoroutine(getResult2Rutine);
        }
        getResult2Rutine = StartCoroutine(getResults2());
        
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
        yield return new WaitForSeconds(1f);
        StopCoroutine(spingWheelAnimRutine);
    }

    public List<string> spinAngle;

    /// <summary>
    /// Toggles the result number's sprite every 0.3 seconds, red first, while isNumberAnimate is
    /// true. startWaitTimer clears it after 5 seconds, about 17 toggles. The image is then left red
    /// and n = 2 ends the loop.
    /// </summary>
    IEnumerator startNumberAnimation(int res)
    {
        Image numberImg = numberImage[res];
       
        int n= 0;
        bool isTriger = false;
        while (n < 1)
        {
            if (isNumberAnimate)
            {
                
                if (isTriger)
                {
                    isTriger = false;
                    numberImg.sprite = greenNumber;
                }
                else
                {
                    isTriger = true;
                    numberImg.sprite = redNumber;
                }
            }
            else
            {
               
                numberImg.sprite = redNumber;
                n = 2;
            }
           
            yield return new WaitForSeconds(.3f);
        }
        StopCoroutine(startNumberAnimation(res));
    }

    /// <summary>
    /// Controls how long the winning number blinks: the flag startNumberAnimation watches is
    /// cleared after exactly 5 seconds.
    /// </summary>
    IEnumerator startWaitTimer()
    {
        yield return new WaitForSeconds(5f);
        isNumberAnimate = false;
        StopCoroutine(startWaitTimer());
    }

    public Sprite exIcon;
    public Sprite normalIcon;

    /// <summary>
    /// Shows the server's response code as the round's win total for this user, then refreshes the
    /// user to pick up any credited balance.
    /// </summary>
    private IEnumerator checkWin(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkWin/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {

            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            print("Win Text:- " + response.code);
            totalWinText.text = response.code;
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            getUserInfoRutine = StartCoroutine(getUserInfo());
        }
    }

    public void setTotalWins(string totalWin)
    {
        totalWinText.text = totalWin;
    }

    public Coroutine getResult2Rutine;
    /// <summary>
    /// Restarts both history loads, stopping any copy still waiting so each list is filled by one
    /// request.
    /// </summary>
    public void getResultss()
    {
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());
        if (getResult2Rutine != null)
        {
            StopCoroutine(getResult2Rutine);
        }
        getResult2Rutine = StartCoroutine(getResults2());
    }

    public Coroutine getResultRutine;
    /// <summary>
    /// Loads the last 10 results into the first strip. The first one also turns the wheel when
    /// isFirstTime is false.
    /// </summary>
    private IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "10");
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
        }
        else
        {
            // JsonUtility cannot read a top-level JSON array, so the reply is wrapped as the
            // gameResultData field of an object before parsing.
            GameResultModel game = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");
            // Destroy only takes effect at the end of the frame, so childCount stays the same
            // during this loop and every old box is removed.
            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                Destroy(resultContainer.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < game.gameResultData.Length; i++)
            {
                GameObject resBox = Instantiate(ResBox, resultContainer.transform);
                // An empty multiplier is shown as "X" and any other value gets an X suffix.
                // Example: ex "2" becomes "2X".
                if (game.gameResultData[i].ex == "")
                {
                    resBox.transform.GetComponent<GLResBox>().setResult(game.gameResultData[i].result_no, "X", game.gameResultData[i].date_g);
                }
                else
                {
                    resBox.transform.GetComponent<GLResBox>().setResult(game.gameResultData[i].result_no, game.gameResultData[i].ex + "X", game.gameResultData[i].date_g);
                }

                // The flag is set on the first pass, so only index 0, the newest result, can turn
                // the wheel, and only once per gameStart.
                if (!isFirstTime)
                {
                    isFirstTime = true;
                    if (i == 0)
                    {
                        float angle = float.Parse(spinAngle[int.Parse(game.gameResultData[0].result_no)]);
                        SpinWheelRunner.transform.DORotate(new Vector3(0, 0, angle), 0f);
                    }
                }
            }

            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
        }
    }

    /// <summary>
    /// Same as getResults but asks for 20 records, fills the second strip with GLNResBox items and
    /// never moves the wheel.
    /// </summary>
    private IEnumerator getResults2()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "20");
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getResult2Rutine != null)
            {
                StopCoroutine(getResult2Rutine);
            }
        }
        else
        {
            GameResultModel game = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");
            for (int i = 0; i < resultContainer2.transform.childCount; i++)
            {
                Destroy(resultContainer2.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < game.gameResultData.Length; i++)
            {
                GameObject resBox = Instantiate(ResBox2, resultContainer2.transform);
                if (game.gameResultData[i].ex == "")
                {
                    resBox.transform.GetComponent<GLNResBox>().setResult(game.gameResultData[i].result_no, "X", game.gameResultData[i].date_g);
                }
                else
                {
                    resBox.transform.GetComponent<GLNResBox>().setResult(game.gameResultData[i].result_no, game.gameResultData[i].ex + "X", game.gameResultData[i].date_g);
                }
            }

            if (getResult2Rutine != null)
            {
                StopCoroutine(getResult2Rutine);
            }
        }
    }

    public Coroutine getDrawTimeRutine;
    /// <summary>
    /// Polls for the open round, retrying every 0.5 seconds after a network error, an empty
    /// draw_time or "not_start". "not_start" also shows "Game Closed". An open round sets the slot,
    /// seconds and draw time, reopens betting and starts a fresh countdown.
    /// </summary>
    private IEnumerator getDrawTime()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            yield return new WaitForSeconds(0.5f);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            getDrawTimeRutine = StartCoroutine(getDrawTime());
        }
        else
        {
            print(www.downloadHandler.text);
            DrawModel draw = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);
            if (draw.draw_time == "")
            {
                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else if (draw.draw_time == "not_start")
            {
                yield return new WaitForSeconds(0.5f);
                timerText.text = "Game Closed";
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else
            {
                slote_id = draw.slote_id;
                gameIdText.text = slote_id;
                // int.Parse throws if remain_sec is not an integer string, which ends this
                // coroutine before isGameStart is set.
                remain_sec = int.Parse(draw.remain_sec);
                isGameStart = true;
                draw_time = draw.draw_time;
                enableAllButton();
                if (startTimerCorutine != null)
                {
                    StopCoroutine(startTimerCorutine);
                }
                startTimerCorutine = StartCoroutine(startTimer());
            }
        }
    }

    public void disableAllButton()
    {
        btnBet.interactable = false;
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = false;
        }
    }
    public void enableAllButton()
    {
        btnBet.interactable = true;
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = true;
        }
    }
    /// <summary>
    /// The loop runs final_sec + 1 times and shows remain_sec before decrementing it, with one zero
    /// added below 10. With final_sec 3 the display goes 03 and 02, then 01 and 00 in the same
    /// frame, then waits one more second. The draw-time poll is stopped first so it cannot start a
    /// second timer.
    /// </summary>
    private IEnumerator startTimer()
    {
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        int final_sec = remain_sec;
        for (int i = 0; i <= final_sec; i++)
        {
            if (remain_sec <= 9)
            {
                timerText.text = "0" + remain_sec.ToString();
            }
            else
            {
                timerText.text = remain_sec.ToString();
            }
            remain_sec--;

            // Checked after the decrement, so betting locks while the display shows 16. It repeats
            // every later tick, restarting the light sound each second. A round that starts with
            // 15 or fewer seconds locks on its first tick.
            if(remain_sec <= 15)
            {
                disableAllButton();
                isGameStart = false;
                lightAnimator.SetBool("lightOn", true);
                lightAudio.Play();
            }

            // The staged stakes are cleared once, on the tick that shows 11.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }

            if (i != final_sec - 1)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        lightAnimator.SetBool("lightOn", false);
        // getRewinRes is given the ended round's slote_id, which getDrawTime on the next lines
        // replaces with the next round's slot.
        StartCoroutine(getRewinRes(slote_id));
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());
    }

    public Coroutine getPlayGameRutine;
    /// <summary>
    /// Sends the staged bet. The list is serialized with Newtonsoft into the form before
    /// btnResetClicked empties it, so the request still carries the stakes. On success the reply's
    /// message, extaData and extraInfo are passed on as bar code, slot id and print date for the
    /// ticket.
    /// </summary>
    private IEnumerator playGameNow()
    {
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        string jsonData = JsonConvert.SerializeObject(playedGameList.ToArray());
        print("printData:"+jsonData);
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", jsonData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        btnResetClicked();
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
            betInfoText.text = "Slow Internet Connection ! Bet Failed !";
            btnBet.interactable = true;
            enableAllButton();
            if (getPlayGameRutine != null)
            {
                StopCoroutine(getPlayGameRutine);
            }
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                // isGameStart is only restored on success, and only before the lock at 15 s. After
                // a network error or a failed code it stays false until getDrawTime opens the next
                // round; the buttons come back on.
                isGameStart = remain_sec > 15;
                betInfoText.text = "Bet Submit Success";
                btnResetClicked();
                if (isGameStart)
                {
                    enableAllButton();
                }
                if (getPrintRutine != null)
                {
                    StopCoroutine(getPrintRutine);
                }
                getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
                if (getPlayGameRutine != null)
                {
                    StopCoroutine(getPlayGameRutine);
                }
            }
            else
            {
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnBet.interactable = true;
                enableAllButton();
            }
        }
    }

    public Coroutine getPrintRutine;
    /// <summary>
    /// Asks the server for the stored ticket lines matching the bar code, slot id and print date,
    /// and prints them. On a network error no ticket is printed and nothing is retried.
    /// </summary>
    private IEnumerator getPrintInfo(string bar_codes, string slote_ids, string p_dates)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("bar_code", bar_codes);
        wWWForm.AddField("slote_id", slote_ids);
        wWWForm.AddField("p_date", p_dates);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getPrintRutine != null)
            {
                StopCoroutine(getPrintRutine);
            }
        }
        else
        {
            ReprintTicket(www.downloadHandler.text);
            if (getPrintRutine != null)
            {
                StopCoroutine(getPrintRutine);
            }
        }
    }

    /// <summary>
    /// Public entry for a balance refresh; stops any user request still waiting so one getUserInfo
    /// runs.
    /// </summary>
    public void sgetUserInfo()
    {
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
    }

    /// <summary>
    /// Claims every pending win for this user and game. Only a "success" code resets the win total,
    /// refreshes the balance and shows the "All" popup; other codes and network errors show
    /// nothing.
    /// </summary>
    private IEnumerator drawAllClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                totalWinText.text = "0";
                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
                getUserInfoRutine = StartCoroutine(getUserInfo());
                openPopup("All", "All Claim Success !", "", "");
            }
        }
    }
    /// <summary>
    /// Claims one ticket by the typed barcode. The input is cleared once any reply arrives, and
    /// each known code maps to a message. A code outside this set leaves the message empty. Success
    /// uses the win popup; every other code uses the claim popup with the reply's message and
    /// extaData as the prize and date lines.
    /// </summary>
    private IEnumerator drawClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm); 
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodeInput.text = "";
            string message = "";
            if (response.code == "success")
            {
                totalWinText.text = "0";
                sgetUserInfo();
                message = "Wining Point : " + response.message;
            }
            else if (response.code == "exist")
            {
                message = "Barcode Already Claimed";
            }
            else if (response.code == "invalid")
            {
                message = "Invalid Barcode.. try another";
            }
            else if (response.code == "waiting")
            {
                message = "Waiting For Result";
            }
             else if (response.code == "loss")
            {
                message = "Better luck Next time..";
            }
             else if (response.code == "cancel")
            {
                message = "Ticket Cancel";
            }
            if (response.code == "success")
            {
                openPopup("Win", message, "", "");
            }
            else
            {
                openPopup("Claim", message,response.message,response.extaData);
            }

        }
    }

    public void closeGame()
    {
        Destroy(this.gameObject);
    }

    

    /// <summary>
    /// Prints a ticket from the server's stored lines rather than local state. The first line
    /// supplies the barcode, slot, draw time and print date. The layout sits 5 units lower than
    /// PrintTicket to fit the game-name line. The scene is reloaded afterwards.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        // Wrapped for the same reason as the result lists: JsonUtility needs an object, so the
        // array becomes the betInfoModels field. An empty array makes the index-0 reads below
        // throw.
        betInfoModelList betInfoList = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
        PlayerModel userInfo = localStorage.getUsers();

        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D barcodePrint = barcodeGenerator.GenerateBarcode(betInfoList.betInfoModels[0].bar_code, 500, 30);
        Debug.Log("Why on earh is this never called?");

        // DateTime.Parse follows the device's culture settings and throws on text it cannot read.
        // The time is printed in 12-hour form with an AM/PM marker.
        System.DateTime pDate = System.DateTime.Parse(betInfoList.betInfoModels[0].p_date);
        System.DateTime pTime = System.DateTime.Parse(betInfoList.betInfoModels[0].p_time);
        string ticketDatetime = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");

        int sumPoint = 0;
        for (int i = 0; i < betInfoList.betInfoModels.Length; i++)
        {
            sumPoint = sumPoint + int.Parse(betInfoList.betInfoModels[i].point);
        }

        printer.StartDocument();
        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME ID :  " + betInfoList.betInfoModels[0].slote_id, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME NAME : FUN TARGET", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + betInfoList.betInfoModels[0].p_date_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + ticketDatetime, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + sumPoint.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


        printer.SetPrintPosition(1, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(7, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(14, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(21, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


        printer.SetPrintPosition(28, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(35, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


        int row = 45;
        int column = 1;
        int cnt = 0;


        for (int i = 0; i < betInfoList.betInfoModels.Length; i++)
        {
            if (cnt == 3)
            {
                cnt = 0;
                row += 4;
                column = 1;
            }
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(betInfoList.betInfoModels[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            if (column == 1)
            {
                column = 0;
            }
            column = column + 7;
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(betInfoList.betInfoModels[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            column = column + 7;
            cnt++;
        }

        row = row + 9;

        printer.SetPrintPosition(1, row);
        printer.PrintTexture(barcodePrint, 40, 7);

        row = row + 7;
        printer.SetPrintPosition(8, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(betInfoList.betInfoModels[0].bar_code, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        row = row + 15;
        printer.SetPrintPosition(5, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.EndDocument();
        // Reloading the scene rebuilds this manager from scratch, so the round, balance and
        // history are all fetched again after each printed ticket.
        RestartGame();
    }

    /// <summary>
    /// Prints a sales summary for a date range. Every figure is printed exactly as passed in, with
    /// no totals worked out here.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay,string totalWin, string comm,string net,string netTotal)
    {
        PlayerModel userInfo = localStorage.getUsers();

        printer.StartDocument();
        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 13);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Fun Target Game", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("From Date :  " + dateFrom, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("To Date :  " + dateTo, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("Sales Point :  "+ totalPlay, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Win Point :  "+ totalWin, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Net Total :  " + netTotal, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 45);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Comm Point :  " + comm, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 50);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NTP Point :  "+ net, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 65);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.EndDocument();
    }

    /// <summary>
    /// Regaining focus reloads the whole scene. Losing it stops the countdown and clears staged
    /// stakes, so no bet stays half-built while the app is in the background.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            print("Come in ");
            RestartGame();
        }
        else
        {
            print("Come Out ");
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            btnResetClicked();
        }
    }

    /// <summary>
    /// Locks betting and clears isGameNowStop, which is what allows the next gameStart call to run.
    /// </summary>
    public void gameStop()
    {
        disableAllButton();
        isGameStart = false;
        isGameNowStop = false;
        btnResetClicked();
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
    }
    public bool isGameNowStop = false;
    /// <summary>
    /// isGameNowStop guards against a second start while a round loop is running. Each start resets
    /// the wheel-snap flag, zeroes remain_sec and restarts the draw-time poll and both history
    /// loads, stopping any copies first.
    /// </summary>
    public void gameStart()
    {
        if (!isGameNowStop)
        {
            isGameNowStop = true;
            isFirstTime = false;
            btnResetClicked();
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            remain_sec = 0;
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            getResultRutine = StartCoroutine(getResults());
            if (getResult2Rutine != null)
            {
                StopCoroutine(getResult2Rutine);
            }
            getResult2Rutine = StartCoroutine(getResults2());
        }
    }

    /// <summary>
    /// The message is read as a Response whose code names a user and whose message names a device.
    /// This screen goes to Login only when the code matches the stored user and the device differs
    /// from this one's identifier.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);
        PlayerModel user = localStorage.getUsers();

        string s_userId = user.userid;
        string s_deviceId = SystemInfo.deviceUniqueIdentifier;

        if (s_userId == response.code && s_deviceId != response.message)
        {
            SceneManager.LoadScene("Login");
        }

    }

    /// <summary>
    /// Fetches a fixed external web page with the legacy WWW class and reports through the callback
    /// once the request completes. Any error counts as offline.
    /// </summary>
    IEnumerator checkInternetConnection(System.Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action(false);
        }
        else
        {
            action(true);
        }
    }

    [SerializeField]
    public Coroutine getBarcodeLenRutine;

    [SerializeField]
    public string barcodelen = "17";
    /// <summary>
    /// On a network error the default length stays in place and the request is not retried.
    /// </summary>
    private IEnumerator getBarcodeLength()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getBarcodeLen/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
        else
        {
            Response response= JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodelen = response.code;
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
    }

    /// <summary>
    /// Reloads the current scene by build index, so every object in it, this manager included, runs
    /// Awake and Start again.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Shows the connection popup: the backdrop fades to half opacity and the panel grows to full
    /// size over 0.3 seconds.
    /// </summary>
    public void openInternetPopup()
    {
        InternetPopupInfo.SetActive(true);
        InternetPopupImg.DOFade(0.5f, .25f);
        NetPopup.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutQuad);
    }

    public void openInternetPopupBet()
    {
    }

    public void btnOkBetButtonClicked()
    {
        StartCoroutine(closeInternetPoupBet());
    }
    /// <summary>
    /// Waits 0.5 seconds, longer than both 0.3-second and 0.1-second tweens, before deactivating
    /// the popup, so the close animation is seen in full.
    /// </summary>
    private IEnumerator closeInternetPoupBet()
    {
        NetPopupBet.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);
    }
    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }
    private IEnumerator closeInternetPoup()
    {
        NetPopup.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }

    [Header("[-- IMAGE --]")]
    [SerializeField] public Image PopupImg;
    [SerializeField] public Image InternetPopupImg;
    [SerializeField] public Image InternetPopupBetImg;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text winMessage;
    [SerializeField] public TMP_Text ClaimMessage;
    [SerializeField] public TMP_Text prizeValue;
    [SerializeField] public TMP_Text dateTime;

    [SerializeField] public GameObject PopupInfo;
    [SerializeField] public GameObject InternetPopupInfo;
    [SerializeField] public GameObject InternetPopupBetInfo;
    [SerializeField] public GameObject NetPopup;
    [SerializeField] public GameObject NetPopupBet;
    [SerializeField] public GameObject AllClaim;
    [SerializeField] public GameObject DrawCliam;
    [SerializeField] public GameObject WinBoxInfo;
    [SerializeField] public GameObject prizeValueOBJ;
    [SerializeField] public GameObject dateTimeOBJ;
    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }
    /// <summary>
    /// Shows one of three panels by info: "All", "Win" or any other value for the claim panel. It
    /// stays two seconds, scales out, and the whole popup deactivates half a second later. The
    /// prize and date rows of the claim panel only show when their strings are non-empty.
    /// </summary>
    private IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, .25f);
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutQuad);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutQuad);
            winMessage.text = message;
        }
        else
        {
            if (prizeval == "")
            {
                prizeValueOBJ.SetActive(false);
            }
            else
            {
                prizeValueOBJ.SetActive(true);
            }

            if (datetime == "")
            {
                dateTimeOBJ.SetActive(false);
            }
            else
            {
                dateTimeOBJ.SetActive(true);
            }

            ClaimMessage.text = message;
            prizeValue.text = prizeval;
            dateTime.text = datetime;

            DrawCliam.transform.DOScale(new Vector3(1, 1), 0.3f).SetEase(Ease.OutQuad);
        }
            yield return new WaitForSeconds(2f);
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
        }
        else
        {
            DrawCliam.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
            prizeValue.text = "";
            dateTime.text = "";
        }
        PopupImg.DOFade(0, 0.1f);
        yield return new WaitForSeconds(0.5f);
        // Both optional rows are hidden again whichever panel was shown, so the next claim popup
        // starts from a clean state.
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }
}
