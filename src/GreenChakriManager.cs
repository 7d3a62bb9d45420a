/*
 * Runs a timed number-wheel betting screen. At startup it loads the user profile and the barcode
 * length over HTTP, then starts a round loop: getDrawTime fetches the current slot and the seconds
 * left, startTimer counts down once per second and locks betting at 14 seconds, and getRewinRes
 * waits for the result and plays the wheel before getDrawTime starts the next round. Bets are read
 * from the NumButton components on playButtons, posted as JSON by playGameNow, and printed through
 * ReprintTicket once the server returns the ticket data. isGameStart decides whether a bet may be
 * placed, and isWheelRun keeps the controls locked during the spin. Most long-running coroutines
 * are kept in fields so each can be stopped before it is started again.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WebSocketSharp;

public class GreenChakriManager : MonoBehaviour
{
    /// <summary>
    /// Static handle set by the first instance to wake; any later instance leaves it pointing at
    /// the first one.
    /// </summary>
    public static GreenChakriManager gcm;

    public int predNum;
    public string bonus;
    /// <summary>
    /// Each entry must carry a ChipButton component, because setSelectedButton fetches it from
    /// every element.
    /// </summary>
    public List<GameObject> chipButtons;
    public List<GameObject> buttonList;

    // ========  Text Component  ========

    public TMP_Text totalPlayText;
    /// <summary>
    /// Holds the raw code string returned by checkWin. A successful single or all-claim resets it
    /// to "0".
    /// </summary>
    public TMP_Text totalWinText;
    /// <summary>
    /// Status line for bet placement: validation failures, submit progress and network errors.
    /// </summary>
    public TMP_Text betInfoText;
    /// <summary>
    /// Countdown shown with two digits ("09", "10"), or "Game Closed" while the server reports no
    /// open draw.
    /// </summary>
    public TMP_Text timerText;
    public TMP_Text gameIdText;
    /// <summary>
    /// Mirrors point. It is reloaded from the stored user by setPlayerINfo and lowered locally as
    /// chips are placed.
    /// </summary>
    public TMP_Text balanceText;

    public Button btnClear;
    public Button btnDouble;
    /// <summary>
    /// Returns to the Lobby scene; it is wired in Start together with the other action buttons.
    /// </summary>
    public Button btnClose;
    public Button btnPrev;

    /// <summary>
    /// Parent of the result history boxes; getResults clears it and refills it with one ResBox per
    /// record.
    /// </summary>
    public GameObject resultContainer;
    public GameObject ResBox;


    /// <summary>
    /// True from the moment getDrawTime receives a live slot until the countdown reaches 14 seconds
    /// or a bet is submitted. btnPrintClicked refuses bets while it is false, and the cancel dialog
    /// receives it.
    /// </summary>
    public bool isGameStart;
    public bool isRemovePlat;
    public int selectedValue = 5;

    /// <summary>
    /// Game identifier sent with every request and passed to the account, reprint and cancel
    /// dialogs.
    /// </summary>
    public string gm_id = "2";
    /// <summary>
    /// Local balance in whole points. setPlayerINfo parses it from the stored user,
    /// addPlayedListForPlay subtracts from it and nowRemovePlayGame adds back to it.
    /// </summary>
    public int point;
    public int playGame;
    /// <summary>
    /// Current draw slot from getDrawTime. It is stamped on each bet line and shown in gameIdText.
    /// </summary>
    public string slote_id;

    public bool isTimerStart;

    public LocalStorage localStorage;
    public Variables variables;
    /// <summary>
    /// Shared form field that each request method replaces with a fresh WWWForm before adding
    /// fields, so fields from one request do not carry into the next.
    /// </summary>
    public WWWForm wWWForm;

    /// <summary>
    /// Prediction names kept in order of last use; addInPlayedList moves a repeated name to the
    /// end.
    /// </summary>
    public List<string> playedList;
    /// <summary>
    /// Pending bet lines, one PlayModel per prediction. btnPrintClicked rebuilds it from the
    /// buttons just before submission.
    /// </summary>
    public List<PlayModel> playedGameList;
    /// <summary>
    /// Running total of points placed through addPlayedListForPlay, minus removals. btnResetClicked
    /// zeroes it, and btnPrintClicked compares the button total against it.
    /// </summary>
    public int totalPlayCount;
    public RawImage barcodeImage;
    /// <summary>
    /// Nine-digit random ticket number shared by all lines of one bet; it is emptied after
    /// submission and on every reset.
    /// </summary>
    public string barcode;

    /// <summary>
    /// draw_time comes from the server in getDrawTime; draw_date is today's local date in
    /// dd-MM-yyyy, set by setPlayerINfo.
    /// </summary>
    public string draw_time;
    public string draw_date;

    /// <summary>
    /// Dialog prefabs; each button press instantiates a new copy under DialogHolder.
    /// </summary>
    public GameObject AccountDialogBox;
    public GameObject ReprintDialogBox;
    public GameObject CancelDialogBox;


    /// <summary>
    /// SpinWheelRunner is snapped to the result angle during the spin animation; SpinWheel is the
    /// resting wheel rotated once from the latest result.
    /// </summary>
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
    /// Seconds left in the current round. It is loaded from getDrawTime and decremented by
    /// startTimer, and playGameNow reads it to decide whether betting can reopen.
    /// </summary>
    public int remain_sec;

    public string roomId = "GreenChakri";
    public Coroutine startTimerCorutine;

    /// <summary>
    /// Number buttons; each must have a NumButton whose playValue and cardName define a bet line.
    /// </summary>
    public Button[] playButtons;

    /// <summary>
    /// Printer wrapper created in Start; setPrinterName and all three ticket layouts use it.
    /// </summary>
    private PrintLib.Printer printer;
    public List<string> printers;
    public string printersname;

    public TMP_Text printerNameText;

    private System.DateTime startTime;

    public GameObject SpinWheel;

    public bool isPlayedGame;

    /// <summary>
    /// Set to false by gameStart. getResults then rotates SpinWheel to the newest result on its
    /// first successful load only.
    /// </summary>
    public bool isFirstTime;
    /// <summary>
    /// True for the duration of the wheel animation, so getDrawTime does not re-enable the controls
    /// mid-spin.
    /// </summary>
    public bool isWheelRun;

    /// <summary>
    /// Exact length a claim barcode must have. It defaults to "17" until getBarcodeLength replaces
    /// it and is parsed as an int on each claim.
    /// </summary>
    public string barcodelen = "17";
    public TMP_InputField barcodeInput;
    public float checkInterval = 3f;

    /// <summary>
    /// Light animation and sound started every second once the countdown is at 14 or below, and
    /// switched off when the round ends.
    /// </summary>
    public Animator lightAnimator;
    public AudioSource lightAudio;

    private float timer;
    private NetworkReachability previousReachability;

    /// <summary>
    /// Guard for gameStart: it runs its setup only while this is false, and gameStop clears it
    /// again.
    /// </summary>
    public bool isGameNowStop;
    public GameSocket gameSocketf;

    /// <summary>
    /// Handles to running coroutines. They are stopped before being restarted so that a second copy
    /// of the same loop does not run beside the first.
    /// </summary>
    public Coroutine playGameRutine;
    public Coroutine getPrintRutine;
    public Coroutine getResultRutine;
    public Coroutine getUserInfoRutine;
    public Coroutine getDrawTimeRutine;
    public Coroutine spingWheelAnimRutine;
    public Coroutine getPlayGameRutine;
    public Coroutine getBarcodeLenRutine;

    /// <summary>
    /// Z rotations as strings, indexed by result digit; it needs an entry for every result number
    /// the server can return.
    /// </summary>
    public List<string> spinAngle;
    public List<Sprite> centerIconsImage;
    /// <summary>
    /// Centre icons for results with an extra value of "2" or "4"; any other extra value picks from
    /// centerIconsImage.
    /// </summary>
    public Sprite twoExSprint;
    public Sprite fourExSprint;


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


    [Header("[-- IMAGE --]")]
    [SerializeField] public Image PopupImg;
    [SerializeField] public Image InternetPopupImg;
    [SerializeField] public Image InternetPopupBetImg;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text winMessage;
    [SerializeField] public TMP_Text ClaimMessage;
    [SerializeField] public TMP_Text prizeValue;
    [SerializeField] public TMP_Text dateTime;

    /// <summary>
    /// Sets the singleton and calls gameStop before Start runs, so the board starts disabled and
    /// cleared. This also leaves isGameNowStop false, which lets Start's gameStart run.
    /// </summary>
    private void Awake()
    {
        if (gcm == null)
        {
            gcm = this;
        }

        gameStop();

    }


    void Start()
    {
        // Helpers are created before any listener or coroutine that uses them. gameStart comes
        // last so the draw loop starts only after the user and barcode-length requests are under
        // way.
        localStorage = new LocalStorage();

        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new PrintLib.Printer();

        startTime = System.DateTime.Now;

        btnAccountInfo.onClick.AddListener(btnAccountClicked);
        btnCancelInfo.onClick.AddListener(btnCancelClicked);
        btnReprintInfo.onClick.AddListener(btnReprintClicked);
        btnClearIn.onClick.AddListener(btnResetClicked);
        btnBet.onClick.AddListener(btnPrintClicked);
        btnAllClaim.onClick.AddListener(btnAllClaimClicked);
        btnClose.onClick.AddListener(btnCloseClicked);

        getUserInfoRutine = StartCoroutine(getUserInfo());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();
        gameStart();

    }


    /// <summary>
    /// Opens a new socket and immediately asks to join the room named by variables.GAME_NAME.
    /// </summary>
    public void ConnectionSocket()
    {

        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();

        joinGameRoom();
    }

    public void joinGameRoom()
    {
        print("Join New Room");
        RoomData roomData = new RoomData();
        roomData.roomId = variables.GAME_NAME;
        roomData.message = variables.GAME_NAME + " JOIN ROOM";

        // Serialising and deserialising without a target type turns RoomData into a generic
        // Newtonsoft JSON object, which is the form passed to EmitData.
        var rdForServer = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(roomData));
        gameSocketf.EmitData("joinRoom", rdForServer);
    }

    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");

    }

    void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        StartCoroutine(drawAllClaim());
    }

    #region Printer
    /// <summary>
    /// Lists every installed printer name. The default name is read only when at least one printer
    /// exists; otherwise printersname keeps its previous value.
    /// </summary>
    public void setPrinterName()
    {
        int count = printer.GetPrinterCount();
        printers = new List<string>();

        for (int i = 0; i < count; ++i)
        {
            printers.Add(printer.GetPrinterName(i));
        }

        if (count > 0)
        {
            printersname = printer.GetDefaultPrinterName();
        }

    }
    #endregion


    public void btnClaimClicked()
    {
        // A claim starts only when the input length equals barcodelen, for example 17 characters
        // with the default. A non-numeric barcodelen makes int.Parse throw here.
        if (barcodeInput.text != "" && barcodeInput.text.Length == int.Parse(barcodelen))
        {
            StartCoroutine(drawClaim());
        }
    }


    /// <summary>
    /// Submits the current board. It disables the bet button first so it cannot be pressed again
    /// while the connectivity check is pending. Each failure branch shows a message and re-enables
    /// the button.
    /// </summary>
    void btnPrintClicked()
    {

        SoundManager.sm.playSound(0);
        btnBet.interactable = false;
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (isConnected)
            {
                if (isGameStart)
                {

                    // Random.Range with int arguments excludes the maximum, so the ticket number
                    // runs from 111111111 to 999999998.
                    barcode = Random.Range(111111111, 999999999).ToString();

                    playedGameList.Clear();
                    // Existing lines are discarded; the bet is rebuilt from the buttons' current
                    // values, so the buttons alone decide what is submitted.
                    playedGameList = new List<PlayModel>();

                    int totalpoint = 0;

                    PlayerModel userInfo = localStorage.getUsers();

                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        int value = (playButtons[i].transform.GetComponent<NumButton>().playValue);
                        // Buttons left at zero produce no line. For example, values 10 and 5 on
                        // two buttons give two lines and a totalpoint of 15.
                        if (value != 0)
                        {
                            string cardName = (playButtons[i].transform.GetComponent<NumButton>().cardName);

                            PlayModel playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = userInfo.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = cardName;
                            playModel.point = value.ToString();
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;

                            playedGameList.Add(playModel);

                            totalpoint += value;

                        }
                    }

                    if (playedGameList.Count > 0)
                    {
                        // Submission goes ahead only when the button total is at least
                        // totalPlayCount; otherwise the insufficient-balance message is shown and
                        // the button is unlocked.
                        if (totalpoint >= totalPlayCount)
                        {
                            btnBet.interactable = false;

                            // Betting is closed and all buttons are locked before the request, so
                            // the board cannot change while playGameNow is in flight.
                            barcode = "";
                            isGameStart = false;
                            disableAllButton();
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
    /// Requests a fixed web page and reports true when the request finishes without an error
    /// string. Any failure, including a slow network that ends in error, counts as offline.
    /// </summary>
    IEnumerator checkInternetConnection(System.Action<bool> action)
    {
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            action.Invoke(false);
        }
        else
        {
            action.Invoke(true);
        }
    }


    #region Print Ticket
    /// <summary>
    /// Prints the locally built ticket from playedGameList and then clears the board. The list must
    /// be non-empty, because the barcode is taken from element 0.
    /// </summary>
    public void PrintTicket()
    {

        PlayerModel userInfo = localStorage.getUsers();

        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D bcText = barcodeGenerator.GenerateBarcode(playedGameList[0].barcode, 500, 30);

        Debug.Log("Why on earh is this never called?");

        System.DateTime todayDate = System.DateTime.Now;

        string currDate = todayDate.ToString("yyyy-MM-dd");
        string currTime = todayDate.ToString("HH:mm:ss");

        // Uses the 12-hour hh format with no AM/PM marker, while currTime uses the 24-hour HH
        // format.
        string ticketTime = todayDate.ToString("dd-MM-yyyy") + " " + todayDate.ToString("hh:mm:ss");

        int totalPoint = 0;

        for (int i = 0; i < playedGameList.Count; i++)
        {
            totalPoint += int.Parse(playedGameList[i].point);
        }

        printer.StartDocument();

        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);

        printer.PrintText("For Amusement Only", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);

        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("GAME ID :  " + slote_id, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + ticketTime, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + totalPoint.ToString(), 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        // Column headers for three prediction/point pairs, at x positions 1/7, 14/21 and 28/35.
        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(7, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(14, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(21, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);


        printer.SetPrintPosition(28, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(35, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        int row = 40;

        int column = 1;

        // Places three lines per row. Trace: column 1 prints the prediction at 1, then column
        // becomes 0+7 so the point prints at 7, then column is 14. The next line prints at 14 and
        // 21, the third at 28 and 35. After that cnt hits 3, the row moves down 4 and column
        // returns to 1.
        int cnt = 0;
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
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

            if (column == 1)
            {
                column = 0;
            }

            column += 7;
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].point, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            column += 7;

            cnt++;
        }

        // The barcode image sits 9 units below the last row, its digits 7 units below that, and a
        // trailing ".." 15 units further down.
        row += 9;

        printer.SetPrintPosition(1, row);
        printer.PrintTexture(bcText, 40, 7);

        row += 7;

        printer.SetPrintPosition(8, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        row += 15;
        printer.SetPrintPosition(5, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);


        printer.EndDocument();

        barcode = "";

        // Restamps each line's date and time with the print moment and refreshes its draw date and
        // time; the other fields are assigned their own values.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            playedGameList[i].barcode = (playedGameList[i].barcode);
            playedGameList[i].ur_id = (playedGameList[i].ur_id);
            playedGameList[i].gm_id = (playedGameList[i].gm_id);
            playedGameList[i].slote_id = (playedGameList[i].slote_id);
            playedGameList[i].pred_game = (playedGameList[i].pred_game);
            playedGameList[i].point = (playedGameList[i].point);
            playedGameList[i].date = (currDate);
            playedGameList[i].time = (currTime);
            playedGameList[i].draw_date = (draw_date);
            playedGameList[i].draw_time = (draw_time);
        }

        btnResetClicked();

    }

    void btnLogoutClicked()
    {

        SceneManager.LoadScene("Login");
    }



    public void closeApp()
    {
        SceneManager.LoadScene("Lobby");
    }
    #endregion

    /// <summary>
    /// Clears the board: zeroes totalPlayCount, drops the barcode and lines, resets every
    /// NumButton, recounts the total and reloads the balance from storage. The reload undoes local
    /// chip deductions made to point. It runs on a timer tick, after submission, on focus loss and
    /// in gameStop.
    /// </summary>
    void btnResetClicked()
    {

        SoundManager.sm.playSound(0);
        totalPlayCount = 0;
        barcode = "";
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();

        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<NumButton>().resetPlay();
        }

        resetCounter();
        setPlayerINfo();
    }

    void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        // Each press creates a new dialog instance; nothing here checks whether one is already
        // open.
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }

    void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        dialog.GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id, isGameStart);
    }

    /// <summary>
    /// Recreates LocalStorage and reloads the stored user. draw_date is set to today, and both
    /// point and balanceText are overwritten with the stored balance. A non-numeric stored point
    /// makes int.Parse throw.
    /// </summary>
    public void setPlayerINfo()
    {
        localStorage = new LocalStorage();

        System.DateTime todayDate = System.DateTime.Now;
        draw_date = todayDate.ToString("dd-MM-yyyy");

        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        point = (int.Parse(userInfo.point));

    }



    /// <summary>
    /// Gives value back to the local balance and takes it off totalPlayCount, then refreshes the
    /// balance text.
    /// </summary>
    public void nowRemovePlayGame(int value, string pred)
    {

        point += value;
        totalPlayCount -= value;

        balanceText.text = point.ToString();


    }

    /// <summary>
    /// Restarts the result-history request, stopping any copy already running.
    /// </summary>
    public void getResultss()
    {


        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());


    }

    public void nowPlayGame(int value, string pred)
    {


    }

    /// <summary>
    /// Removes entries equal to pred and then appends it, so the name ends up last.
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
    /// Inside this method, point is the string parameter and not the balance field. Each matching
    /// line loses that many points. Example: a line at "20" with point "5" becomes "15" and is
    /// restamped with the current values; with "20" or more, the line is removed. totalPlayCount
    /// drops by the same amount either way.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {

        System.DateTime todayDate = System.DateTime.Now;

        string currDate = todayDate.ToString("yyyy-MM-dd");
        string currTime = todayDate.ToString("HH:mm:ss");


        PlayerModel userInfo = localStorage.getUsers();

        for (int i = 0; i < playedGameList.Count; i++)
        {
            if ((playedGameList[i].pred_game) == pred)
            {

                totalPlayCount -= (int.Parse(point));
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
                    playedGameList[i].point = (int.Parse(playedGameList[i].point) - (int.Parse(point))).ToString();
                    playedGameList[i].date = currDate;
                    playedGameList[i].time = currTime;
                    playedGameList[i].draw_date = draw_date;
                    playedGameList[i].draw_time = draw_time;
                }
            }
        }

        resetCounter();

    }

    /// <summary>
    /// Adds points for one prediction. It deducts them from the local balance, adds them to
    /// totalPlayCount and creates the ticket number on first use. It then either merges into the
    /// existing line (for example "10" plus "5" becomes "15") or appends a new line.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {


        System.DateTime todayDate = System.DateTime.Now;

        string currDate = todayDate.ToString("yyyy-MM-dd");
        string currTime = todayDate.ToString("HH:mm:ss");

        point -= (int.Parse(points));
        totalPlayCount += (int.Parse(points));

        PlayerModel userInfo = localStorage.getUsers();
        int index = 0;

        bool isExist = false;

        if (barcode == "")
        {
            barcode = Random.Range(111111111, 999999999).ToString();
        }

        // Stops at the first line with the same prediction, so each prediction has a single line
        // as long as only this method adds lines.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {

                isExist = true;
                index = i;
                break;
            }
        }

        if (isExist)
        {
            playedGameList[index].barcode = barcode;
            playedGameList[index].ur_id = userInfo.ur_id;
            playedGameList[index].gm_id = gm_id;
            playedGameList[index].slote_id = slote_id;
            playedGameList[index].pred_game = pred;
            playedGameList[index].point = (int.Parse(playedGameList[index].point) + (int.Parse(points))).ToString();
            playedGameList[index].date = currDate;
            playedGameList[index].time = currTime;
            playedGameList[index].draw_date = draw_date;
            playedGameList[index].draw_time = draw_time;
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
            playModel.date = currDate;
            playModel.time = currTime;
            playModel.draw_date = draw_date;
            playModel.draw_time = draw_time;
            playedGameList.Add(playModel);

        }


        balanceText.text = point.ToString();

        resetCounter();

    }

    /// <summary>
    /// Total is recomputed from the buttons rather than from playedGameList, so it reflects what
    /// the buttons currently hold.
    /// </summary>
    public void resetCounter()
    {

        int totalCount = 0;
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                totalCount += playButtons[i].transform.GetComponent<NumButton>().playValue;
            }
        }

        totalPlayText.text = totalCount.ToString();
    }

    /// <summary>
    /// Tells every chip button to refresh its selected state.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<ChipButton>().setSelectedButton();
        }
    }

    /// <summary>
    /// Posts the userid and saves the returned profile to local storage, then refreshes the balance
    /// display. If the profile has is_blocked equal to "1", it loads the Login scene. On error it
    /// only logs.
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
            // JsonUtility leaves any field missing from the reply at its default, so a partial
            // reply still overwrites the stored user.
            PlayerModel playerInfoData = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
            localStorage.saveUsers(playerInfoData);
            setPlayerINfo();

            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            if (playerInfoData.is_blocked == "1")
            {
                SceneManager.LoadScene("Login");
            }

        }

    }

    /// <summary>
    /// Asks the server for the claim barcode length and stores the reply's code string in
    /// barcodelen. On error the previous value stays.
    /// </summary>
    IEnumerator getBarcodeLength()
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

            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);

            barcodelen = response.code;

            StopCoroutine(getBarcodeLenRutine);
        }

    }

    /// <summary>
    /// Asks for the result of the given slot. A "waiting" reply starts another request as soon as
    /// the reply is handled. Any other code is treated as the result digit, and extaData as the
    /// multiplier passed to the wheel animation.
    /// </summary>
    IEnumerator getRewinRes(string sl_id)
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
        }
        else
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

    /// <summary>
    /// Plays the result spin. The digit chooses an Animator bool, and the extra value chooses the
    /// centre icon. After 8 seconds it hides the animation, then starts checkWin, the history
    /// refresh and the profile refresh.
    /// </summary>
    IEnumerator startWheelAnimSpin(string resNo, string extra, string sl_id)
    {
        isWheelRun = true;
        SoundManager.sm.playSound(14);
        yield return new WaitForSeconds(0f);
        SpinWheelAnim.SetActive(true);
        CenterIconAnim.SetActive(true);

        string animationName = "";

        // Animator bool names must match these strings exactly, including "tree" for 3. A digit
        // outside 0–9 leaves the name empty.
        if (resNo == "0")
        {
            animationName = "zero";
        }
        else if (resNo == "1")
        {
            animationName = "one";
        }
        else if (resNo == "2")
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
            CenterIconImage.transform.GetComponent<Image>().sprite = twoExSprint;
        }
        else if (extra == "4")
        {
            CenterIconImage.transform.GetComponent<Image>().sprite = fourExSprint;
        }
        else
        {
            // The integer Random.Range excludes its upper bound, so the index falls in 0 to
            // Count-2.
            int ranNum = Random.Range(0, centerIconsImage.Count - 1);
            CenterIconImage.transform.GetComponent<Image>().sprite = centerIconsImage[ranNum];

        }

        // A zero-duration DORotate snaps the runner straight to the result angle. resNo must parse
        // as an index inside spinAngle.
        float angle = float.Parse(spinAngle[int.Parse(resNo)]);
        SpinWheelRunner.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);

        yield return new WaitForSeconds(7f);
        CenterIconAnim.SetActive(false);
        yield return new WaitForSeconds(1f);
        SpinWheelAnim.SetActive(false);

        isWheelRun = false;
        StartCoroutine(checkWin(sl_id));

        if (!isWheelRun)
        {
            // Controls are unlocked here, but bets are still refused by the isGameStart check
            // until getDrawTime supplies the next live slot.
            enableAllButton();
        }

        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());

        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());

        yield return new WaitForSeconds(1f);

        StopCoroutine(spingWheelAnimRutine);
    }

    public void setTotalWins(string totalWin)
    {
        totalWinText.text = totalWin;
    }

    /// <summary>
    /// Fetches the last 10 results and rebuilds the history strip. On the first load after
    /// gameStart, it also rotates SpinWheel to the newest result.
    /// </summary>
    IEnumerator getResults()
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
            // JsonUtility cannot parse a top-level JSON array, so the reply is wrapped in an
            // object with a gameResultData field.
            var jsonString = "{\"gameResultData\":" + www.downloadHandler.text + "}";
            GameResultModel gameResultModel = JsonUtility.FromJson<GameResultModel>(jsonString);
            print("Game Result:- " + www.downloadHandler.text);

            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays fixed while
                // this loop runs and every old box is removed.
                Destroy(resultContainer.transform.GetChild(i).gameObject);
            }


            for (int i = 0; i < gameResultModel.gameResultData.Length; i++)
            {

                var resBox = Instantiate(ResBox, resultContainer.transform);
                // An empty multiplier is shown as "X"; otherwise the value gets an X suffix, for
                // example "2" becomes "2X".
                if (gameResultModel.gameResultData[i].ex == "")
                {
                    resBox.transform.GetComponent<GResBox>().setResult(gameResultModel.gameResultData[i].result_no, "X", gameResultModel.gameResultData[i].date_g);
                }
                else
                {
                    resBox.transform.GetComponent<GResBox>().setResult(gameResultModel.gameResultData[i].result_no, gameResultModel.gameResultData[i].ex + "X", gameResultModel.gameResultData[i].date_g);
                }

                if (!isFirstTime)
                {
                    isFirstTime = true;
                    if (i == 0)
                    {

                        float angle = float.Parse(spinAngle[int.Parse(gameResultModel.gameResultData[0].result_no)]);
                        SpinWheel.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);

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
    /// Fetches the current draw. An error or an empty draw_time retries after 0.5 seconds.
    /// "not_start" shows "Game Closed" and retries. Any other value opens betting and starts the
    /// countdown.
    /// </summary>
    IEnumerator getDrawTime()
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
            DrawModel gameTimeModel = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);
            if (gameTimeModel.draw_time == "")
            {
                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else if (gameTimeModel.draw_time == "not_start")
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
                slote_id = gameTimeModel.slote_id;
                gameIdText.text = slote_id;

                // remain_sec must be an integer string; a non-numeric value makes int.Parse throw
                // and ends this coroutine.
                remain_sec = int.Parse(gameTimeModel.remain_sec);
                isGameStart = true;
                draw_time = gameTimeModel.draw_time;

                if (!isWheelRun)
                {
                    enableAllButton();
                }

                if (startTimerCorutine != null)
                {
                    StopCoroutine(startTimerCorutine);
                }
                startTimerCorutine = StartCoroutine(startTimer());
            }


        }

    }

    /// <summary>
    /// Locks the bet button and every number button; the chip buttons are left as they are.
    /// </summary>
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
    /// Counts down and closes the round. Trace for remain_sec 20: the loop runs i from 0 to 20,
    /// showing 20 down to 00. After each decrement, a value of 14 or less locks betting and
    /// restarts the light and its sound on every tick. At 10 the board is reset. The wait is
    /// skipped only after i equals 19, so "01" and "00" appear in the same second. It then asks for
    /// this slot's result and the next draw.
    /// </summary>
    IEnumerator startTimer()
    {
        // Ends the getDrawTime coroutine that started this timer, so only the handle restarted at
        // the end of the round stays live.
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
            if (remain_sec <= 14)
            {
                disableAllButton();
                isGameStart = false;

                lightAnimator.SetBool("lightOn",true);
                lightAudio.Play();

            }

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
        StartCoroutine(getRewinRes(slote_id));

        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }

        getDrawTimeRutine = StartCoroutine(getDrawTime());


    }

    /// <summary>
    /// Submits the bet lines. The JSON is built before btnResetClicked clears the list, so the
    /// request carries the bets while the board is already reset and the balance reloaded.
    /// </summary>
    IEnumerator playGameNow()
    {

        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";

        string jsonData = JsonConvert.SerializeObject(playedGameList.ToArray());
        print("printData:" + jsonData);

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

                // Betting reopens only if more than 14 seconds remain, which matches the lock
                // point used by startTimer.
                isGameStart = remain_sec > 14;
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

                // The reply's message, extaData and extraInfo are passed on as barcode, slot id
                // and print date for the reprint request.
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

    /// <summary>
    /// Fetches the stored ticket for the barcode, slot and date, and hands the raw JSON array to
    /// ReprintTicket for printing.
    /// </summary>
    IEnumerator getPrintInfo(string bar_codes, string slote_ids, string p_dates)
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
    /// Restarts the profile refresh, stopping any copy already running.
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
    /// Claims all winnings for this user and game. On "success" it zeroes the win display, reloads
    /// the profile and shows the "All" popup; other codes and errors show nothing.
    /// </summary>
    IEnumerator drawAllClaim()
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
    /// Claims the barcode typed in barcodeInput and clears the input once a reply arrives. Each
    /// known code maps to a message, and an unknown code leaves the message empty. "success" shows
    /// the win popup. Other codes show the claim popup, with the reply's message and extaData as
    /// the prize and date rows, each hidden when empty.
    /// </summary>
    IEnumerator drawClaim()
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
                openPopup("Claim", message, response.message, response.extaData);
            }


        }
    }

    /// <summary>
    /// Stores the reply code for the finished slot as the total win text, then reloads the profile
    /// so the balance includes any win.
    /// </summary>
    IEnumerator checkWin(string sl_id)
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
            totalWinText.text = (response.code);

            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            getUserInfoRutine = StartCoroutine(getUserInfo());
        }
    }



    public void closeGame()
    {
        Destroy(this.gameObject);
    }


    #region Print Ticket
    /// <summary>
    /// Prints a ticket from the server's JSON array of lines, then reloads the scene. Header fields
    /// come from element 0, so the array must be non-empty, and p_date and p_time must be parseable
    /// by DateTime.Parse.
    /// </summary>
    public void ReprintTicket(string printData)
    {

        var jsonString = "{\"betInfoModels\":" + printData + "}";

        betInfoModelList betInfoListModel = JsonUtility.FromJson<betInfoModelList>(jsonString);

        PlayerModel userInfo = localStorage.getUsers();

        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D bcText = barcodeGenerator.GenerateBarcode(betInfoListModel.betInfoModels[0].bar_code, 500, 30);

        Debug.Log("Why on earh is this never called?");

        var pDate = System.DateTime.Parse(betInfoListModel.betInfoModels[0].p_date);
        var pTime = System.DateTime.Parse(betInfoListModel.betInfoModels[0].p_time);


        // Unlike PrintTicket, this time includes the AM/PM marker.
        string ticketTime = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");


        int totalPoint = 0;

        for (int i = 0; i < betInfoListModel.betInfoModels.Length; i++)
        {
            totalPoint += int.Parse(betInfoListModel.betInfoModels[i].point);
        }

        printer.StartDocument();

        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);

        printer.PrintText("For Amusement Only", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("GAME ID :  " + betInfoListModel.betInfoModels[0].slote_id, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("GAME NAME :  FUN TARGET TIMER", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + betInfoListModel.betInfoModels[0].p_date_time, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + ticketTime, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + totalPoint.ToString(), 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        // This layout has one more header line than PrintTicket, so the column headers sit at row
        // 40 and the bet rows start at 45. The three-per-row column trace is the same.
        printer.SetPrintPosition(1, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(7, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(14, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(21, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);


        printer.SetPrintPosition(28, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(35, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        int row = 45;

        int column = 1;

        int cnt = 0;
        for (int i = 0; i < betInfoListModel.betInfoModels.Length; i++)
        {
            if (cnt == 3)
            {
                cnt = 0;
                row += 4;
                column = 1;
            }

            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(betInfoListModel.betInfoModels[i].pred_game, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

            if (column == 1)
            {
                column = 0;
            }

            column += 7;
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(betInfoListModel.betInfoModels[i].point, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            column += 7;

            cnt++;
        }

        row += 9;

        printer.SetPrintPosition(1, row);
        printer.PrintTexture(bcText, 40, 7);

        row += 7;

        printer.SetPrintPosition(8, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(betInfoListModel.betInfoModels[0].bar_code, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        row += 15;
        printer.SetPrintPosition(5, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);


        printer.EndDocument();

        RestartGame();

    }

    /// <summary>
    /// Prints a sales summary. All values are printed exactly as passed in, with no parsing, and
    /// nothing is reset afterwards.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay, string totalWin, string comm, string net, string netTotal)
    {

        PlayerModel userInfo = localStorage.getUsers();

        printer.StartDocument();

        printer.SetPrintPosition(1, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);

        printer.PrintText("For Amusement Only", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);



        printer.SetPrintPosition(1, 13);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Fun Target Timer", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("From Date :  " + dateFrom, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("To Date :  " + dateTo, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("Sales Point :  " + totalPlay, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Win Point :  " + totalWin, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 40);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Net Total :  " + netTotal, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 45);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Comm Point :  " + comm, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 50);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NTP Point :  " + net, 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);

        printer.SetPrintPosition(1, 65);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);


        printer.EndDocument();
    }
    #endregion

    /// <summary>
    /// Gaining focus reloads the scene, which restarts every request and the round loop from
    /// scratch. Losing focus stops the countdown and clears the board.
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
    /// Locks the controls, closes betting and stops the countdown. Clearing isGameNowStop lets the
    /// next gameStart run its setup.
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

    /// <summary>
    /// Starts the round loop once: it resets the board, zeroes remain_sec, and restarts the
    /// draw-time and result requests. Calls while isGameNowStop is true do nothing.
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
        }

    }


    /// <summary>
    /// The message is JSON whose code holds a user id and whose message holds a device id. Local
    /// logout and the Login scene follow only when the user id matches the stored one and the
    /// device id differs from this device's.
    /// </summary>
    public void logOut(string message)
    {

        Response response = JsonUtility.FromJson<Response>(message);

        var userId = localStorage.getUsers().userid;
        var device_id = SystemInfo.deviceUniqueIdentifier;

        if (userId == response.code && device_id != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }


    }

    /// <summary>
    /// Reloads the active scene by build index, which destroys this object and starts over from
    /// Awake.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


    /// <summary>
    /// Shows the connection popup: its backdrop fades to half opacity over 0.25 seconds while the
    /// panel scales up with an overshoot.
    /// </summary>
    public void openInternetPopup()
    {
        InternetPopupInfo.SetActive(true);
        InternetPopupImg.DOFade(0.5f, 0.25f);
        NetPopup.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutBack);
    }

    public void openInternetPopupBet()
    {

    }


    public void btnOkBetButtonClicked()
    {
        StartCoroutine(closeInternetPoupBet());
    }

    /// <summary>
    /// Scales the bet-connection panel down and fades its backdrop. It waits 0.5 seconds, longer
    /// than both tweens, before deactivating so the animation finishes.
    /// </summary>
    IEnumerator closeInternetPoupBet()
    {

        NetPopupBet.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
        InternetPopupBetImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);

    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }

    IEnumerator closeInternetPoup()
    {

        NetPopup.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);

    }

    /// <summary>
    /// Runs the claim popup as a coroutine so the caller does not wait for its 2-second display.
    /// </summary>
    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// "All" and "Win" open their own panels, and any other info value opens the claim panel. Each
    /// panel stays for 2 seconds, then scales down. After 0.5 seconds more the optional rows and
    /// the whole popup are deactivated.
    /// </summary>
    IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {


        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, 0.25f);

        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutBack);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutBack);
            winMessage.text = message;
        }
        else
        {
            // The prize and date rows are shown only when their strings are non-empty, as in claim
            // replies without a prize.
            if (prizeval == "") { prizeValueOBJ.SetActive(false); } else { prizeValueOBJ.SetActive(true); };
            if (datetime == "") { dateTimeOBJ.SetActive(false); } else { dateTimeOBJ.SetActive(true); };

            ClaimMessage.text = message;
            prizeValue.text = prizeval;
            dateTime.text = datetime;
            DrawCliam.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutBack);
        }

        yield return new WaitForSeconds(2f);

        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
        }
        else
        {
            DrawCliam.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InBack);
            prizeValue.text = "";
            dateTime.text = "";
        }


        PopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }


}
