/*
 * Runs one betting screen of a timed draw game. It fetches the draw clock, the player balance and
 * recent results through HTTP coroutines, lets the player stack chip points on numbered buttons,
 * submits and prints bets, and plays the spinning result reveal. Bet state is held in two places,
 * playedGameList and each FtNumButtons playValue, and btnResetClicked clears both and reloads the
 * stored balance. A round runs getDrawTime, then the startTimer countdown, then getRewinRes, which
 * polls until the slot result exists, then resultScrollAnimation, checkWin and getResults;
 * startTimer then starts getDrawTime again for the next slot. Betting is open only while
 * isGameStart is true, and public methods such as nowGameStart, changeTimer, gameEnd and
 * updateResult let outside callers set the same fields. Most coroutine handle fields are stopped
 * before they are restarted, so a new request replaces an older one of the same kind.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using System.Security.Cryptography;
using PrintLib;

/// <summary>
/// Scene controller. fgm holds the first instance so other components can call back into it. The
/// inspector-assigned sprite lists must cover every result number and multiplier the server can
/// send.
/// </summary>
public class FruitGameManager : MonoBehaviour
{

    [SerializeField] public int selectedValue = 10;
    /// <summary>
    /// Game identifier. It is sent as gm_id by the results, draw-time, claim-all, reprint and win
    /// requests, and passed to the account, reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string gm_id = "5";
    /// <summary>
    /// Room name emitted by joinGameRoom and leaveGameRoom. joinGameRoom2 uses variables.GAME_NAME
    /// instead.
    /// </summary>
    [SerializeField] public string roomId = "FruitGame";
    /// <summary>
    /// Gates the one-off sound on the first changeTimer call. gameStart sets it back to true, so
    /// the next timer tick plays that sound again.
    /// </summary>
    [SerializeField] public bool isFirstTime = true;
    /// <summary>
    /// Expected length of a claim barcode, kept as a string. btnClaimClicked parses it, and
    /// getBarcodeLength overwrites it with the server's response code. A non-numeric value would
    /// make that int.Parse throw.
    /// </summary>
    [SerializeField] public string barcodelen = "17";


    //--------------------------------INSTANCE-----------------
    [Header("[-- INSTANCE --]")]
    [SerializeField] public static FruitGameManager fgm;

    //--------------------------------IMAGE-----------------
    [Header("IMAGE")]
    [SerializeField] private Image resImg, resImage, numImage, exImage;

    //--------------------------------BUTTONS-----------------
    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose, btnCancelInfo, btnReprintInfo, btnPrint, btnReset, btnAllClaim, btnAccountInfo;


    //--------------------------------LISTS-----------------
    [Header("[-- LISTS --]")]
    [SerializeField] public Button[] playButtons;
    /// <summary>
    /// Each entry must carry an FtChipButtons component, because setSelectedButton calls it on
    /// every entry.
    /// </summary>
    [SerializeField] public List<GameObject> chipButtons;
    /// <summary>
    /// Ordered prediction names. addInPlayedList moves a name to the end and nowGameStart empties
    /// the list.
    /// </summary>
    [SerializeField] public List<string> playedList;
    /// <summary>
    /// Bet rows of the current slip. addPlayedListForPlay keeps at most one row per pred_game,
    /// btnPrintClicked rebuilds the list from the buttons before submission, and playGameNow
    /// serialises it.
    /// </summary>
    [SerializeField] public List<PlayModel> playedGameList;
    /// <summary>
    /// The first three lists are indexed by result number and exImageList by multiplier minus one.
    /// A result or multiplier outside a list's size throws ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField] private List<Sprite> resImagesList, resImageList, numImageList, exImageList;

    //--------------------------------VARIABLES-----------------
    [Header("[-- VERIABLES --]")]
    [SerializeField] public int predNum;
    /// <summary>
    /// Multiplier text from updateResult. It is empty when the result carries "0".
    /// </summary>
    [SerializeField] public string bonus;
    /// <summary>
    /// True while bets may be placed. btnPrintClicked refuses to submit when it is false, and the
    /// countdown clears it at ten seconds or less.
    /// </summary>
    [SerializeField] public bool isGameStart;
    [SerializeField] public bool isRemovePlat;
    /// <summary>
    /// Local balance. setPlayerINfo loads it from storage and addPlayedListForPlay subtracts each
    /// stake, so balanceText shows what is left before the slip is submitted.
    /// </summary>
    [SerializeField] public int point;
    [SerializeField] public int playGame;
    /// <summary>
    /// Current draw slot. getDrawTime, nowGameStart and changeTimer set it, and it is copied into
    /// every bet row and passed to the reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string slote_id;
    [SerializeField] public bool isTimerStart;
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public Variables variables;
    /// <summary>
    /// Shared scratch form. Each request coroutine assigns a new WWWForm, adds its fields and calls
    /// Post before its first yield, so two coroutines never fill the same form.
    /// </summary>
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public RawImage barcodeImage;
    /// <summary>
    /// Working ticket number. An empty string means none has been assigned yet, and
    /// addPlayedListForPlay draws a new one only in that case.
    /// </summary>
    [SerializeField] public string barcode;
    [SerializeField] public string draw_time;
    /// <summary>
    /// setPlayerINfo sets this to today in dd-MM-yyyy; changeTimer and nowGameStart overwrite it
    /// with the server's draw date.
    /// </summary>
    [SerializeField] public string draw_date;
    /// <summary>
    /// Seconds left in the slot, parsed from getDrawTime. startTimer lowers it by one per tick and
    /// can take it below zero on the last tick.
    /// </summary>
    [SerializeField] public int remain_sec;
    [SerializeField] public bool isPlayedGame;
    [SerializeField] private DateTime startTime;
    /// <summary>
    /// Running stake total. addPlayedListForPlay adds to it, removeInPlayedList subtracts from it
    /// and btnResetClicked zeroes it.
    /// </summary>
    [SerializeField] public int totalPlayCount;
    /// <summary>
    /// Guard for gameStart. gameStart sets it to true and gameStop clears it, so a second gameStart
    /// without a gameStop in between does nothing.
    /// </summary>
    [SerializeField] public bool isGameNowStop;
    /// <summary>
    /// True during the result reveal. getDrawTime does not re-enable the play buttons while it is
    /// set.
    /// </summary>
    [SerializeField] public bool isWheelRun;


    //------------------------------------GAMEOBJECTS----------
    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject infoBoxes, resultContainer, ResBox, AccountDialogBox, ReprintDialogBox, CancelDialogBox, winDialogBox;
    /// <summary>
    /// Parent transform for every dialog spawned by the account, reprint and cancel buttons.
    /// </summary>
    [SerializeField] public Transform DialogHolder;
    /// <summary>
    /// The three scroll images are shown during the spin and FinalResBox after it;
    /// resultScrollAnimation toggles them in opposite directions.
    /// </summary>
    [SerializeField] private GameObject resScollImage, numScollImage, exScollImage, FinalResBox;



    /// <summary>
    /// Popup roots and panels. The claim and internet popups scale these panels between zero and
    /// full size, and the object flags hide empty prize and date rows.
    /// </summary>
    [SerializeField] public GameObject PopupInfo, InternetPopupInfo, InternetPopupBetInfo, NetPopup, NetPopupBet, AllClaim, DrawCliam, WinBoxInfo, prizeValueOBJ, dateTimeOBJ;

    //---------------------IMAGE--------------------
    [Header("[-- IMAGE --]")]
    [SerializeField] public Image PopupImg;
    /// <summary>
    /// Overlay images that the popups fade to half alpha on open and to zero on close.
    /// </summary>
    [SerializeField] public Image InternetPopupImg, InternetPopupBetImg;

    //--------------TEXT-----------------

    [Header("[-- TEXT --]")]
    //--------------TEXT-----------------
    [SerializeField] public TMP_Text winMessage, ClaimMessage, prizeValue, dateTime;
    //--------------TEXT-----------------
    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text totalPlayText, totalWinText, betInfoText, timerText, gameIdText, balanceText;
    /// <summary>
    /// res and resType show the result number and its "NX" multiplier; drawTimeText shows the draw
    /// time from getDrawTime.
    /// </summary>
    [SerializeField] private TMP_Text res, resType, drawTimeText;

    //--------------Prinet-----------------
    [Header("[-- PRINTERS --]")]
    [SerializeField] public Printer printer;
    /// <summary>
    /// Names of installed printers by index, filled by setPrinterName.
    /// </summary>
    [SerializeField] public List<string> printers;
    /// <summary>
    /// Name of the system default printer, shown in printerNameText.
    /// </summary>
    [SerializeField] public string printersname;
    [SerializeField] public TMP_Text printerNameText;

    /// <summary>
    /// Socket created by ConnectionSocket. It is null until that method runs, and both room methods
    /// use it.
    /// </summary>
    [Header("[-- GAMESOCKET --]")]
    public GameSocket gameSocketf;

    //--------------INPUT-----------------
    [Header("[-- INPUT FILED --]")]
    [SerializeField] public TMP_InputField barcodeInput;

    //--------------CORUTINE-----------------
    [Header("[-- CORUTINE --]")]
    [SerializeField] public Coroutine getUserInfoRutine, getResultRutine, getPlayGameRutine, getPrintRutine, getDrawClaimRutine,spinScrollRutine,startTimerCorutine,getDrawTimeRutine,sowResultRutine,getBarcodeLenRutine;



    // Start is called before the first frame update

    void Awake()
    {
        // Keeps the first instance in fgm. A later instance still runs its own logic but is not
        // reachable through fgm.
        if (fgm == null)
        {
            fgm = this;
        }
        // Locks the board and clears any leftover stake before Start asks for the round. This runs
        // btnResetClicked, so playButtons, the text fields and the stored user must be available
        // already in Awake.
        gameStop();
    }
    void Start()
    {
        // The helpers are created here, before the coroutines started below read from them.
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new Printer();
        startTime = DateTime.Now;

        // Calls UpdateDateTimeAndTimer at once and then once per second.
        InvokeRepeating("UpdateDateTimeAndTimer", 0f, 1f);

        btnAccountInfo.onClick.AddListener(btnAccountClicked);
        btnCancelInfo.onClick.AddListener(btnCancelClicked);
        btnReprintInfo.onClick.AddListener(btnReprintClicked);
        btnPrint.onClick.AddListener(btnPrintClicked);
        btnReset.onClick.AddListener(btnResetClicked);
        btnAllClaim.onClick.AddListener(btnAllClaimClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
        // Three requests start side by side: the balance, the latest 20 results and the claim
        // barcode length.
        getUserInfoRutine = StartCoroutine(getUserInfo());
        getResultRutine = StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();
        // gameStart stops the results request just started and issues a new one, and it begins the
        // draw-time loop that drives the countdown.
        gameStart();
    }

    /// <summary>
    /// Creates a new socket, connects it and joins both rooms. The joins are emitted right after
    /// ConnectSocket returns.
    /// </summary>
    public void ConnectionSocket()
    {
        this.gameSocketf = new GameSocket();
        this.gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }

    // This Function use for game stop and up all UI and all saving variable to default
    public void gameStop(){
        disableAllButton();
        isGameStart = false;
        isGameNowStop=false;
        btnResetClicked();
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
    }

    //This Function use for game start and up all UI and all saving variable to default

    public void gameStart(){
        // Runs only once per gameStop–gameStart pair. Repeated calls are ignored until gameStop
        // clears the flag.
        if(!isGameNowStop){
            isGameNowStop=true;
            isFirstTime = true;
            btnResetClicked();
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            // Zeroed so a stale countdown value is not reused before getDrawTime answers.
            remain_sec = 0;
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
            // getDrawTime starts startTimer once it has a valid slot, so this call restarts the
            // whole round cycle.
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            getResultRutine = StartCoroutine(getResults());
        }
    }

    /// <summary>
    /// Fills printers with each printer name by index, then shows the system default. With zero
    /// printers the label keeps its previous text.
    /// </summary>
    public void setPrinterName()
    {
        int printerCount = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < printerCount; i++)
        {
            string printerName = printer.GetPrinterName(i);
            printers.Add(printerName);

        }
        if (printerCount > 0)
        {
            string defaultPrinter = printer.GetDefaultPrinterName();
            printersname = defaultPrinter;
            printerNameText.text = printersname;
        }

    }

    /// <summary>
    /// Computes the current clock text and the time elapsed since Start each second. For example,
    /// 125 s elapsed gives "02:05".
    /// </summary>
    private void UpdateDateTimeAndTimer()
    {
        // Update timer
        TimeSpan elapsedTime = DateTime.Now - startTime;
        string currTime = DateTime.Now.ToString("hh:mm tt");
        // Only the Minutes and Seconds components are used, so 3725 s (1 h 2 min 5 s) also formats
        // as "02:05".
        string elapsedTimeString = string.Format("{0:D2}:{1:D2}", elapsedTime.Minutes, elapsedTime.Seconds);

    }

    private void btnScrollClicked()
    {

        // Integer Random.Range excludes its upper bound, so resultNumber falls in 1 to 11 and
        // resultEx in 0 to 9.
        int resultNumber = UnityEngine.Random.Range(1, 12);
        int resultEx = UnityEngine.Random.Range(0, 10);
        print("Result Number : " + resultNumber.ToString() + " Result Ex: " + resultEx.ToString());

        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
    }

    public void joinGameRoom()
    {
        print("Join New Room");
        // Round-trips RoomData through Newtonsoft without a target type, so EmitData receives a
        // generic JSON object rather than the typed class.
        object jsonData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData() { roomId = this.roomId, message = "join BullRace" }));
        this.gameSocketf.EmitData("joinRoom", jsonData);

    }
    public void leaveGameRoom()
    {
        // Same round-trip as joinGameRoom, but emits leaveRoom for the same roomId.
        object jsonData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData() { roomId = this.roomId, message = "leave BullRace" }));
        this.gameSocketf.EmitData("leaveRoom", jsonData);

    }

    public void joinGameRoom2()
    {
        print("Join New Room");
        // Joins a second room named after variables.GAME_NAME, so the socket listens on two rooms
        // at once.
        object jsonData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData() { roomId = this.variables.GAME_NAME, message = this.variables.GAME_NAME + " JOIN ROOM" }));
        this.gameSocketf.EmitData("joinRoom", jsonData);

    }

    /// <summary>
    /// Spawns a new account dialog under DialogHolder on every click. The prefab must carry an
    /// AccountInfo component.
    /// </summary>
    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        AccountInfo accountInfo = dialog.GetComponent<AccountInfo>();
        accountInfo.setGameID(gm_id);
    }

    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        ReprintBox reprintBox = dialog.GetComponent<ReprintBox>();
        // The reprint dialog receives the current slot along with the game id.
        reprintBox.setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        CancelPrintBox cancelPrintBox = dialog.GetComponent<CancelPrintBox>();
        // The cancel dialog also receives isGameStart, so it knows whether betting is currently
        // open.
        cancelPrintBox.setGameID(gm_id, slote_id, isGameStart);
    }


    /// <summary>
    /// Clears the whole slip: the stake total, the working barcode, the bet rows and every button's
    /// stake. It then recounts the total from the buttons and reloads the stored balance, which
    /// undoes the local deductions made by addPlayedListForPlay.
    /// </summary>
    private void btnResetClicked()
    {
        SoundManager.sm.playSound(0);
        totalPlayCount = 0;
        barcode = "";
        // Clear empties the old list for anyone still holding that reference, and the new list
        // then replaces it in this field.
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();

        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<FtNumButtons>().resetPlay();
        }
        resetCounter();
        // Restores point and balanceText from storage, so chips placed but not submitted no longer
        // reduce the shown balance.
        setPlayerINfo();
    }

    /// <summary>
    /// Print is disabled first, so a second click cannot start another submission while the
    /// connectivity check runs. Every branch that does not submit turns it back on.
    /// </summary>
    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        btnPrint.interactable = false;
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            // handle connection status here
            if (isConnected)
            {
                if (isGameStart)
                {
                    // Draws a fresh 9-digit ticket number for this slip. The rows built below keep
                    // their own copy, and the field is cleared again once the balance check
                    // passes.
                    barcode = NextBarcodeNumber().ToString();
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();

                    int totalPoints = 0;
                    PlayerModel userInfo = localStorage.getUsers();
                    // Rebuilds the slip from the buttons rather than trusting playedGameList: one
                    // row for each button with a non-zero stake. For example, stakes of 10 and 20
                    // give two rows and totalPoints 30.
                    for (int i = 0; i < playButtons.Length; i++)
                    {

                        var value = playButtons[i].transform.GetComponent<FtNumButtons>().playValue;
                        if (value != 0)
                        {
                            var cardName = playButtons[i].transform.GetComponent<FtNumButtons>().cardName;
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


                            totalPoints = totalPoints + value;

                        }
                    }

                    if (playedGameList.Count > 0)
                    {
                        // Compares against the stored server balance, not the locally reduced
                        // point field. A balance of 25 against stakes of 10 and 20 (30) is
                        // refused.
                        if (int.Parse(userInfo.point) < totalPoints)
                        {
                            betInfoText.text = "Sorry Insufficient Balance";
                            btnPrint.interactable = true;
                        }
                        else
                        {


                            btnPrint.interactable = false;
                            barcode = "";
                            // Betting and the board stay closed until playGameNow reports the
                            // outcome.
                            isGameStart = false;
                            disableAllButton();

                            if (getPlayGameRutine != null)
                            {
                                StopCoroutine(getPlayGameRutine);
                            }

                            // Any previous submission coroutine is stopped, so only the newest
                            // slip is in flight.
                            getPlayGameRutine = StartCoroutine(playGameNow());
                        }
                    }
                    else
                    {
                        betInfoText.text = "Please Play Game";
                        btnPrint.interactable = true;
                    }
                }
                else
                {
                    betInfoText.text = "Sorry Timer Over";
                    btnPrint.interactable = true;
                }
            }
            else
            {
                // On a failed check the internet popup appears, the reason is written to the info
                // line and Print is enabled again.
                openInternetPopup();
                betInfoText.text = "Sorry No Internet Connection..";
                btnPrint.interactable = true;
            }
        }));
    }

    /// <summary>
    /// Draws a uniformly distributed 9-digit number from a cryptographic generator by rejection
    /// sampling. Four random bytes form a uint, and values at or above limit are discarded so that
    /// every remainder modulo range is equally likely. The remainder is then shifted up by min.
    /// </summary>
    private static int NextBarcodeNumber()
    {
        const uint min = 111111111u;
        const uint range = 999999999u - 111111111u;
        // range is 888888888, and limit = 4294967295 − (4294967295 mod 888888888) = 3555555552,
        // exactly four copies of range. About 17% of draws are rejected and retried.
        uint limit = uint.MaxValue - (uint.MaxValue % range);
        byte[] bytes = new byte[4];
        uint value;
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
        }
        // The highest value is 111111111 + 888888887 = 999999998, so the result always has nine
        // digits and fits an int. For example, value 1000000000 gives 111111112 + 111111111 =
        // 222222223.
        return (int)(min + value % range);
    }

    /// <summary>
    /// Touches only the numbered play buttons. Chip buttons and Print keep their state.
    /// </summary>
    public void disableAllButton()
    {
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = false;
        }
    }
    /// <summary>
    /// Counterpart of disableAllButton. It does not check isGameStart, so callers decide when the
    /// board may reopen.
    /// </summary>
    public void enableAllButton()
    {
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = true;
        }
    }
    /// <summary>
    /// Shows a wait message and starts the claim-all request. No handle is kept, so repeated clicks
    /// start parallel requests.
    /// </summary>
    private void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());

    }

    /// <summary>
    /// Posts gm_id and ur_id. On code "success" it zeroes the win total, shows the "All" popup and
    /// refreshes the balance. Any other code or a network error leaves the wait message on screen.
    /// </summary>
    private IEnumerator drawAllClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

        if (www.error != null)
        {
            print(www.error); // connection conjustion
        }
        else
        {
            print("All Draw Info: " + www.downloadHandler.text);
            // JsonUtility fills only the public fields of Response that match keys in the reply.
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {

                totalWinText.text = "0";
                betInfoText.text = "";
                openPopup("All", "All Claim Success !", "", "");
                sgetUserInfo();
            }
        }
    }
    /// <summary>
    /// Loading Lobby destroys this object and stops all its coroutines and invokes.
    /// </summary>
    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");

    }
    /// <summary>
    /// Starts a claim only when the typed barcode's length equals barcodelen. Input of any other
    /// length, or empty input, is ignored without a message.
    /// </summary>
    public void btnClaimClicked()
    {
        if (barcodeInput.text != "")
        {
            if (barcodeInput.text.Length == int.Parse(barcodelen))
            {
                StartCoroutine(drawClaim());
            }
        }

    }
    public void nowRemovePlayGame(int value, string pred)
    {
    }

    public void nowPlayGame(int value, string pred)
    {
    }

    /// <summary>
    /// Removes any existing entry equal to pred and then appends it, so a name already in the list
    /// moves to the end.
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
    /// Taking chips back lowers totalPlayCount by the removed amount. An entry is dropped once its
    /// remaining points reach zero or below.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {
        System.DateTime myDate = System.DateTime.Now;
        string curDate = myDate.ToString("yyyy-MM-dd");
        string curTime = myDate.ToString("HH:mm:ss");

        PlayerModel userInfo = localStorage.getUsers();
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                // For example, with a row stake of "30", removing "10" leaves "20" and lowers
                // totalPlayCount by 10. Removing "30" drops the row.
                totalPlayCount = totalPlayCount - int.Parse(point);

                if (int.Parse(playedGameList[i].point) - int.Parse(point) <= 0)
                {
                    playedGameList.RemoveAt(i);
                }
                else
                {
                    playedGameList[i].ur_id = barcode;
                    playedGameList[i].ur_id = userInfo.ur_id;
                    playedGameList[i].gm_id = gm_id;
                    playedGameList[i].slote_id = slote_id;
                    playedGameList[i].pred_game = pred;
                    // The reduced stake is stored back as a string, and the row's date and time
                    // are stamped with the current time.
                    playedGameList[i].point = (int.Parse(playedGameList[i].point) - int.Parse(point)).ToString();
                    playedGameList[i].date = curDate;
                    playedGameList[i].time = curTime;
                    playedGameList[i].draw_date = draw_date;
                    playedGameList[i].draw_time = draw_time;
                }




            }
        }
        // The label is recounted from the buttons, not from the rows just changed.
        resetCounter();
    }
    /// <summary>
    /// Adds a stake to the slip. It lowers the local balance, raises totalPlayCount, merges the
    /// stake into the existing row for the same pred or appends a new row, then shows the reduced
    /// balance. For example, with point 100 and a row A:"10", calling (A, "20") gives point 80 and
    /// row A "30". A non-numeric points string throws before anything changes.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        System.DateTime myDate = System.DateTime.Now;

        // Convert the date and time components to the desired format
        string curDate = myDate.ToString("yyyy-MM-dd");
        string curTime = myDate.ToString("HH:mm:ss");

        point = point - int.Parse(points);
        totalPlayCount = totalPlayCount + int.Parse(points);


        PlayerModel userInfo = localStorage.getUsers();

        int index = 0;
        bool isPresent = false;

        // The ticket number is assigned lazily, once per slip, so every row added afterwards
        // shares it.
        if (barcode == "")
        {
            barcode = NextBarcodeNumber().ToString();
        }

        // Linear search; the first row with the same pred_game is the one merged into.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                isPresent = true;
                index = i;
                break;
            }
        }

        if (isPresent)
        {
            playedGameList[index].ur_id = barcode;
            playedGameList[index].ur_id = userInfo.ur_id;
            playedGameList[index].gm_id = gm_id;
            playedGameList[index].slote_id = slote_id;
            playedGameList[index].pred_game = pred;
            // Stakes are kept as strings, so the sum is parsed, added and written back.
            playedGameList[index].point = (int.Parse(playedGameList[index].point) + int.Parse(points)).ToString();
            playedGameList[index].date = curDate;
            playedGameList[index].time = curTime;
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
            playModel.date = curDate;
            playModel.time = curTime;
            playModel.draw_date = draw_date;
            playModel.draw_time = draw_time;

            playedGameList.Add(playModel);
        }



        // Shows the local balance after the deduction, not the stored server balance.
        balanceText.text = point.ToString();

        resetCounter();
    }

    /// <summary>
    /// Totals the playValue of every play button rather than the rows in playedGameList, so the
    /// label follows the buttons. Stakes of 10, 0 and 25 show 35.
    /// </summary>
    public void resetCounter()
    {
        var totalPlay = 0;
        // With no buttons the loop is skipped and the label shows 0.
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                totalPlay = totalPlay + playButtons[i].transform.GetComponent<FtNumButtons>().playValue;
            }
        }

        totalPlayText.text = totalPlay.ToString();
    }

    /// <summary>
    /// Forwards to FtChipButtons.setSelectedButton on every chip.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<FtChipButtons>().setSelectedButton();
        }
    }

    /// <summary>
    /// Submits the slip built by btnPrintClicked. The JSON is taken before btnResetClicked clears
    /// the rows and buttons, so the board is already empty while the request is in flight. On
    /// failure only the buttons and Print are re-enabled.
    /// </summary>
    private IEnumerator playGameNow()
    {
        isGameStart = false;

        barcode = "";
        betInfoText.text = "Please Wait For Bet Submit";





        wWWForm = new WWWForm();
        // The whole slip goes in a single form field as a JSON array of PlayModel rows.
        wWWForm.AddField("playData", JsonConvert.SerializeObject(playedGameList.ToArray()));

        print(variables.baseUrl + variables.userClient + "playGameNows/");
        // Resetting here also reloads the balance from storage, so the shown balance no longer
        // includes the local deductions for this slip.
        btnResetClicked();

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

        if (www.error != null)
        {
            Debug.Log(www.error);
            betInfoText.text = "Slow Internet Connection ! Bet Failed !";
            btnPrint.interactable = true;
            enableAllButton();
            if (getPlayGameRutine != null)
            {
                StopCoroutine(getPlayGameRutine);
            }
        }
        else
        {
            print(www.downloadHandler.text);
            // On success, message, extaData and extraInfo are read as the ticket barcode, slot and
            // print date for the reprint lookup below.
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);

            if (response.code == "success")
            {
                isPlayedGame = true;
                betInfoText.text = "Bet Submit Success";
                btnResetClicked();
                isGameStart = true;
                btnPrint.interactable = true;
                enableAllButton();
                // A ticket is printed only when the stored print setting is on. The balance is
                // refreshed either way.
                if (localStorage.getPrint())
                {
                    if (getPrintRutine != null)
                    {
                        StopCoroutine(getPrintRutine);
                    }

                    // Replaces any earlier print lookup, so only one reprint request is pending at
                    // a time.
                    getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
                }

                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
                getUserInfoRutine = StartCoroutine(getUserInfo());
                if (getPlayGameRutine != null)
                {
                    StopCoroutine(getPlayGameRutine);
                }
            }
            else
            {
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnPrint.interactable = true;
                enableAllButton();
            }
        }
    }

    /// <summary>
    /// Asks the server for the stored rows of one ticket and hands the raw JSON to ReprintTicket.
    /// ReprintTicket prints only when printing is enabled and then reloads the scene. On a network
    /// error nothing is printed and the scene stays.
    /// </summary>
    private IEnumerator getPrintInfo(string bar_codes, string slotes_id, string pdate)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("bar_code", bar_codes);
        wWWForm.AddField("slote_id", slotes_id);
        wWWForm.AddField("p_date", pdate);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

        if (www.error != null)
        {
            print(www.error); // connection conjustion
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
    /// Prints the current slip locally from playedGameList with the same layout as ReprintTicket,
    /// but without the GAME ID line: header lines from offset 5 to 30, a three-pair column header
    /// at 35, and bet rows from 40 in groups of three, followed by the barcode image and its
    /// digits. It reads playedGameList[0], so the list must not be empty, and it ends by calling
    /// btnResetClicked.
    /// </summary>
    public void PrintTicket()
    {
        PlayerModel userInfo = localStorage.getUsers();

        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();

        // Call the GenerateBarcode function
        Texture2D barcodeTexture = barcodeGenerator.GenerateBarcode(playedGameList[0].barcode, 500, 30);

        Debug.Log("Why on earh is this never called?");

        DateTime myDate = System.DateTime.Now;

        // Convert the date and time components to the desired format
        string date = myDate.ToString("yyyy-MM-dd");
        string time = myDate.ToString("HH:mm:ss");
        // Date as dd-MM-yyyy, followed by a 12-hour hh:mm:ss with no AM/PM marker, so 14:15:09
        // prints as 02:15:09.
        string ticketTime = myDate.ToString("dd-MM-yyyy") + " " + myDate.ToString("hh:mm:ss");
        int totalPoint = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            totalPoint = totalPoint + int.Parse(playedGameList[i].point);
        }

        // Every print call between StartDocument and EndDocument goes to one document, positioned
        // by SetPrintPosition in document units.
        printer.StartDocument();
        printer.SetPrintPosition(1f, 5);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 9);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME NAME: FRUITS GAMES", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + ticketTime, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + totalPoint, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        // Column headers sit at x = 1, 7, 14, 21, 28 and 35, three number/points pairs per line.
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(7f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(14f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(21f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(28f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(35f, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


        // Bet rows start 5 units below the column header.
        int printYpoint = 40;

        int printAxis = 1;
        int lineAdd = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            // After every third entry a new line starts 4 units lower and printing returns to the
            // left edge.
            if (lineAdd == 3)
            {
                lineAdd = 0;
                printYpoint = printYpoint + 4;
                printAxis = 1;
            }

            printer.SetPrintPosition(printAxis, printYpoint);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            // The first pair starts at x = 1, but the axis is reset to 0 before 7 is added. This
            // gives positions 1 and 7, then 14 and 21, then 28 and 35, matching the header
            // columns.
            if (printAxis == 1)
            {
                printAxis = 0;
            }
            printAxis = printAxis + 7;

            printer.SetPrintPosition(printAxis, printYpoint);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].point, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printAxis = printAxis + 7;
            lineAdd++;
        }



        // The barcode image (40 by 7) goes 9 units below the last row, and its digits are printed
        // 7 units lower at x = 8.
        printYpoint = printYpoint + 9;
        printer.SetPrintPosition(1, printYpoint);
        printer.PrintTexture(barcodeTexture, 40, 7);
        printYpoint = printYpoint + 7;
        printer.SetPrintPosition(8f, printYpoint);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


        printYpoint = printYpoint + 15;
        printer.SetPrintPosition(5f, printYpoint); ;
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


        printer.EndDocument();
        // Within this loop only date, time, draw_date and draw_time change; they are stamped with
        // the print time and the current draw.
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
        // The printed slip is cleared and the stored balance is shown again.
        btnResetClicked();


    }

    /// <summary>
    /// Prints a ticket from server JSON. The reply is a top-level array, so it is wrapped as the
    /// betInfoModels field because JsonUtility cannot parse a bare array. The scene reloads
    /// afterwards whether or not printing is enabled.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        if (localStorage.getPrint())
        {


            // An empty array would make the [0] reads below throw, so the server must send at
            // least one row.
            betInfoModelList palyInfoModel = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
            PlayerModel userInfo = localStorage.getUsers();
            BarcodeGenerator barcodeGenerator = new BarcodeGenerator();

            // Call the GenerateBarcode function
            Texture2D barcodeTexture = barcodeGenerator.GenerateBarcode(palyInfoModel.betInfoModels[0].bar_code, 500, 30);

            Debug.Log("Why on earh is this never called?");


            // p_date and p_time are parsed separately; DateTime.Parse throws on a value it cannot
            // read.
            DateTime pDate = DateTime.Parse(palyInfoModel.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(palyInfoModel.betInfoModels[0].p_time);

            // Convert the date and time components to the desired format
            string date = pDate.ToString("yyyy-MM-dd\\Z");
            string time = pTime.ToString("HH:mm:ss\\Z");
            // Unlike PrintTicket, this time includes the AM/PM marker.
            string ticketTime = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");
            int totalPoint = 0;
            for (int i = 0; i < palyInfoModel.betInfoModels.Length; i++)
            {
                totalPoint = totalPoint + int.Parse(palyInfoModel.betInfoModels[i].point);
            }

            // The layout matches PrintTicket but sits 5 units lower from the GAME ID line onward,
            // so the column header is at 40 and the rows start at 45.
            printer.StartDocument();
            printer.SetPrintPosition(1f, 5);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 9);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 13);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 17);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME NAME : FRUITS GAMES", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 21);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME ID :  " + palyInfoModel.betInfoModels[0].slote_id, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 25);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + palyInfoModel.betInfoModels[0].p_date_time, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 30);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + ticketTime, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 35);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + totalPoint, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(7f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(14f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(21f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(28f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(35f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


            int printYpoint = 45;

            int printAxis = 1;
            int lineAdd = 0;
            for (int i = 0; i < palyInfoModel.betInfoModels.Length; i++)
            {
                if (lineAdd == 3)
                {
                    lineAdd = 0;
                    printYpoint = printYpoint + 4;
                    printAxis = 1;
                }

                printer.SetPrintPosition(printAxis, printYpoint);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(palyInfoModel.betInfoModels[i].pred_game, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
                if (printAxis == 1)
                {
                    printAxis = 0;
                }
                printAxis = printAxis + 7;

                printer.SetPrintPosition(printAxis, printYpoint);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(palyInfoModel.betInfoModels[i].point, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

                printAxis = printAxis + 7;
                lineAdd++;
            }



            printYpoint = printYpoint + 9;
            printer.SetPrintPosition(1, printYpoint);
            printer.PrintTexture(barcodeTexture, 40, 7);
            printYpoint = printYpoint + 7;
            printer.SetPrintPosition(8f, printYpoint);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(palyInfoModel.betInfoModels[0].bar_code, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


            printYpoint = printYpoint + 15;
            printer.SetPrintPosition(5f, printYpoint); ;
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


            printer.EndDocument();

        }

        // Reloading the scene restarts Awake and Start, which fetches a fresh round and balance.
        RestartGame();


    }

    /// <summary>
    /// Prints a summary report from the given strings exactly as passed. Nothing is printed when
    /// printing is disabled, and unlike ReprintTicket it does not reload the scene.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay, string totalWin, string comm, string net, string netTotal)
    {
        if (localStorage.getPrint())
        {

            PlayerModel userInfo = localStorage.getUsers();

            printer.StartDocument();
            printer.SetPrintPosition(1f, 5);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 9);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 13);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Fruits Game", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 17);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 21);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("From Date :  " + dateFrom, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 25);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("To Date :  " + dateTo, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 30);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("Sales Point :  " + totalPlay, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 35);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Win Point :  " + totalWin, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Net Total :  " + netTotal, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 45);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Comm Point :  " + comm, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 50);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NTP Point :  " + net, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 65);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);


            printer.EndDocument();

        }
    }

    /// <summary>
    /// Restarts the balance request, stopping any one already pending.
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
    /// Loads the player by userid, saves the record to storage and updates the shown balance. An
    /// is_blocked value of "1" sends the player to Login. On a network error nothing changes.
    /// </summary>
    private IEnumerator getUserInfo()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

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
            // The stored record is replaced by the server's copy before setPlayerINfo reads it
            // back.
            PlayerModel player = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
            localStorage.saveUsers(player);
            setPlayerINfo();
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            if (player.is_blocked == "1")
            {
                SceneManager.LoadScene("Login");
            }
        }
    }

    /// <summary>
    /// Replaces localStorage with a fresh instance before reading, sets draw_date to today in
    /// dd-MM-yyyy, and shows and stores the saved balance. A non-numeric stored point makes
    /// int.Parse throw.
    /// </summary>
    public void setPlayerINfo()
    {

        localStorage = new LocalStorage();

        System.DateTime myDate = System.DateTime.Now;
        draw_date = myDate.ToString("dd-MM-yyyy");

        PlayerModel userInfo = localStorage.getUsers();

        balanceText.text = userInfo.point;
        point = int.Parse(userInfo.point);

    }

    /// <summary>
    /// Fetches up to 20 past results for this game, rebuilds the history list from them, and sets
    /// the reveal area from the entry at index 0.
    /// </summary>
    private IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "20");

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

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
            // The reply is a bare JSON array, so it is wrapped as gameResultData for JsonUtility.
            GameResultModel result = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");

            // Destroy is deferred to the end of the frame, so childCount and the child indices
            // stay stable while this loop runs.
            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                Destroy(resultContainer.transform.GetChild(i).gameObject); // Clear all data

            }

            // Each history box also receives its position j in the list.
            for (int j = 0; j < result.gameResultData.Length; j++)
            {
                GameObject resBox = Instantiate(ResBox, resultContainer.transform);
                print("result: " + result.gameResultData[j].result_no);
                resBox.transform.GetComponent<FruitResBox>().setResult(result.gameResultData[j].date_g, result.gameResultData[j].result_no, result.gameResultData[j].ex, j);
                if (j == 0)
                {
                    // result_no is used directly as a list index, so "0" selects the first sprite
                    // of each list.
                    resImg.sprite = resImagesList[int.Parse(result.gameResultData[j].result_no)];
                    resImage.sprite = resImageList[int.Parse(result.gameResultData[j].result_no)];
                    numImage.sprite = numImageList[int.Parse(result.gameResultData[j].result_no)];
                    res.text = result.gameResultData[j].result_no;
                    // An empty or "0" multiplier is shown as 1X with the first multiplier sprite.
                    // Otherwise sprite index is ex - 1, so a multiplier of 1 maps to index 0.
                    if (result.gameResultData[j].ex == "" || result.gameResultData[j].ex == "0")
                    {
                        resType.text = "1X";
                        exImage.sprite = exImageList[0];
                    }
                    else
                    {
                        resType.text = result.gameResultData[j].ex + "X";
                        exImage.sprite = exImageList[int.Parse(result.gameResultData[j].ex) - 1];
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
    /// Opens a new round from outside this class. It clears the slip rows, clears each button with
    /// clearPlay, empties playedList, copies the slot and draw date and time, resets the timer
    /// text, marks betting open, refreshes the balance and enables the board. totalPlayCount is
    /// left unchanged here.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();

        for (int i = 0; i < playButtons.Length; i++)
        {

            playButtons[i].transform.GetComponent<FtNumButtons>().clearPlay();
        }


        SoundManager.sm.playSound(6);

        playedList.Clear();
        playedList = new List<string>();
        slote_id = gameResponse.slote_id;
        draw_date = gameResponse.draw_date;
        draw_time = gameResponse.draw_time;
        timerText.text = "00";
        playGame = 0;
        isGameStart = true;
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
        enableAllButton();
        betInfoText.text = "Place your chip";
    }

    /// <summary>
    /// Takes the remaining seconds as a string and shows them as mm:ss, so "75" becomes "01:15".
    /// Betting stays open above 10. Exactly "10" closes it and locks the board, and values below 10
    /// close it without touching the buttons. sec must be numeric, or int.Parse throws.
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
        if (isFirstTime)
        {
            isFirstTime = false;
            // Only the first call after gameStart plays one of these two sounds: sound 7 when
            // under ten seconds remain, sound 6 otherwise.
            if (int.Parse(sec) < 10)
            {
                SoundManager.sm.playSound(7);
            }
            else
            {
                SoundManager.sm.playSound(6);
            }

        }

        draw_date = draw_dates;
        draw_time = draw_times;

        int minutes = int.Parse(sec) / 60;
        int seconds = int.Parse(sec) % 60;
        string timerString = minutes.ToString("00") + ":" + seconds.ToString("00");


        // The slot label changes only when the incoming slot differs from the current one.
        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
        if (sec == "10")
        {
            SoundManager.sm.playSound(7);
            betInfoText.text = "No More Bet Please";
            isGameStart = false;
            disableAllButton();
        }
        else if (int.Parse(sec) > 10)
        {
            betInfoText.text = "Place your chip";
            isGameStart = true;

        }
        else
        {
            betInfoText.text = "No More Bet Please";
            isGameStart = false;
        }

        // Each tick under ten seconds plays sound 1.
        if (int.Parse(sec) < 10)
        {
            SoundManager.sm.playSound(1);
        }

        timerText.text = timerString;
    }

    /// <summary>
    /// Closes betting without disabling the buttons; btnPrintClicked still refuses to submit
    /// because isGameStart is false.
    /// </summary>
    public void gameEnd(GameResponse gameResponse)
    {
        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }

    /// <summary>
    /// Parses the result number and multiplier and restarts the reveal animation. An empty or "0"
    /// multiplier becomes 1, so ex "3" gives multiplier 3 and bonus "3", while ex "0" gives
    /// multiplier 1 and an empty bonus.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string resultNo = gameResultResponse.result_no;
        string slotId = gameResultResponse.slote_id;
        // A non-numeric result_no throws here, before the animation starts.
        predNum = int.Parse(resultNo);

        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }
        int multiplier = 1;
        if (gameResultResponse.ex == "" || gameResultResponse.ex == "0")
        {
            multiplier = 1;
        }
        else
        {
            multiplier = int.Parse(gameResultResponse.ex);
        }

        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
        spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(gameResultResponse.result_no), multiplier, slotId));
    }

    /// <summary>
    /// Shows the spinning strips, then after 0.5 s loads the target sprites under them. After
    /// another 8 s the final box is revealed. multiplier must be at least 1, since sprite index
    /// multiplier - 1 would be out of range below that.
    /// </summary>
    private IEnumerator resultScrollAnimation(int resultNumber, int multiplier, string sl_id)
    {
        // Set before the first wait, so getDrawTime leaves the board locked during the reveal.
        isWheelRun = true;
        resScollImage.SetActive(true);
        numScollImage.SetActive(true);
        exScollImage.SetActive(true);
        FinalResBox.SetActive(false);
        SoundManager.sm.playSound(8);
        yield return new WaitForSeconds(0.5f);

        // These sprites change while the scroll strips still cover them, so the new images appear
        // only when the strips are hidden.
        resImage.sprite = resImageList[resultNumber];
        numImage.sprite = numImageList[resultNumber];
        exImage.sprite = exImageList[multiplier - 1];

        yield return new WaitForSeconds(8);
        isWheelRun = false;

        // About 8.5 s after the start, the final box shows the large result sprite, number and
        // multiplier.
        FinalResBox.SetActive(true);

        resImg.sprite = resImagesList[resultNumber];
        res.text = resultNumber.ToString();

        resType.text = multiplier.ToString() + "X";

        resScollImage.SetActive(false);
        numScollImage.SetActive(false);
        exScollImage.SetActive(false);


        // The win check runs as its own untracked coroutine and updates the win total when it
        // answers.
        StartCoroutine(checkWin(sl_id));

        // isWheelRun was cleared just above with no wait in between, so the board is re-enabled at
        // this point.
        if (!isWheelRun)
        {
            enableAllButton();
        }

        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }

        // The history list is refreshed so the new result shows up there.
        getResultRutine = StartCoroutine(getResults());

        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
    }



    /// <summary>
    /// Reads a Response from message, using code as a user id and message as a device id. The
    /// session is ended only when that id matches the stored user and the device id differs from
    /// this device's.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);

        string userId = localStorage.getUsers().userid;
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        if (userId == response.code && deviceId != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    /// <summary>
    /// Public way to refresh the result history, replacing any pending request.
    /// </summary>
    public void getResult()
    {
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }

        getResultRutine = StartCoroutine(getResults());
    }
    /// <summary>
    /// Posts the user, game and slot, shows the returned code as the win total and then refreshes
    /// the balance. A network error leaves the total unchanged.
    /// </summary>
    private IEnumerator checkWin(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);


        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkWin/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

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

    /// <summary>
    /// Unlike btnClaimClicked, this path accepts only 9-character input, the length
    /// NextBarcodeNumber produces.
    /// </summary>
    public void drawClaimIn()
    {
        if (barcodeInput.text != "")
        {
            if (barcodeInput.text.Length == 9)
            {
                StartCoroutine(drawClaim());
            }

        }

    }

    /// <summary>
    /// Claims one ticket by its typed barcode and maps the reply code to a message. The input is
    /// cleared after any server reply. An unrecognised code shows the claim popup with an empty
    /// message.
    /// </summary>
    private IEnumerator drawClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

        if (www.error != null)
        {
            print(www.error); // connection conjustion
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodeInput.text = "";
            string msg = "";
            if (response.code == "success")
            {
                sgetUserInfo();
                msg = "Wining Point : " + response.message;
            }
            else if (response.code == "exist")
            {
                msg = "Barcode Already Claimed";
            }

            else if (response.code == "invalid")
            {
                msg = "Invalid Barcode.. try another";

            }
            else if (response.code == "waiting")
            {
                msg = "Waiting For Result";
            }
            else if (response.code == "loss")
            {
                msg = "Better luck Next time..";
            }
            else if (response.code == "cancel")
            {
                msg = "Ticket Cancel";
            }

            // Success uses the win popup; every other code uses the claim popup, where message and
            // extaData fill the prize and date rows, and empty values hide those rows.
            if (response.code == "success")
            {
                openPopup("Win", msg, "", "");
            }
            else
            {
                openPopup("Claim", msg, response.message, response.extaData);
            }
        }
    }

    /// <summary>
    /// Polls the draw information. A network error, an empty draw_time or "not_start" waits 0.5 s
    /// and asks again, with "not_start" also showing "Game Closed". Any other answer sets the slot,
    /// the remaining seconds and the draw time, opens betting and starts the countdown. The retry
    /// loop keeps going until a valid draw arrives.
    /// </summary>
    private IEnumerator getDrawTime()
    {


        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

        if (www.error != null)
        {
            print(www.error);
            yield return new WaitForSeconds(0.5f);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            // The handle now points at the new poll, so a later gameStart or startTimer stops the
            // right one.
            getDrawTimeRutine = StartCoroutine(getDrawTime());
        }
        else
        {

            print(www.downloadHandler.text);
            DrawModel drawInfo = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);

            if (drawInfo.draw_time == "")
            {
                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else if (drawInfo.draw_time == "not_start")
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
                slote_id = drawInfo.slote_id;
                gameIdText.text = slote_id;
                // remain_sec must be numeric; startTimer counts down from this value.
                remain_sec = int.Parse(drawInfo.remain_sec);
                isGameStart = true;
                draw_time = drawInfo.draw_time;
                drawTimeText.text = drawInfo.draw_time;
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
    /// Counts remain_sec down on timerText, one step per second, running final_sec + 1 passes. With
    /// 15 seconds the display goes 00:15, 00:14 and so on; after 00:11 remain_sec reaches 10, so
    /// the board locks and the slip is cleared. 00:01 and 00:00 are shown in the same frame,
    /// because the wait is skipped once. After a last one-second wait the result for the slot is
    /// requested.
    /// </summary>
    private IEnumerator startTimer()
    {
        // Stops any tracked draw-time poll, so only this countdown drives the round until it ends.
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }

        var final_sec = remain_sec;

        for (int i = 0; i <= final_sec; i++)
        {
            string hour = "";
            string minuts = "";
            string second = "";
            if (TimeSpan.FromSeconds(remain_sec).Hours.ToString().Length == 1)
            {
                hour = ("0" + TimeSpan.FromSeconds(remain_sec).Hours.ToString());
            }
            else
            {
                TimeSpan.FromSeconds(remain_sec).Hours.ToString();
            }

            // Minutes and seconds are zero-padded to two digits, so 125 s shows "02:05". Hours are
            // not displayed, so 3725 s also shows "02:05".
            if (TimeSpan.FromSeconds(remain_sec).Minutes.ToString().Length == 1)
            {
                minuts = ("0" + TimeSpan.FromSeconds(remain_sec).Minutes.ToString());
            }
            else
            {
                minuts = TimeSpan.FromSeconds(remain_sec).Minutes.ToString();
            }

            if (TimeSpan.FromSeconds(remain_sec).Seconds.ToString().Length == 1)
            {
                second = ("0" + TimeSpan.FromSeconds(remain_sec).Seconds.ToString());
            }
            else
            {
                second = TimeSpan.FromSeconds(remain_sec).Seconds.ToString();
            }
            timerText.text = minuts + ":" + second;
            remain_sec--;

            // From ten seconds left onward, each tick locks the board, closes betting and plays
            // sound 1.
            if (remain_sec <= 10)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);
            }

            // Exactly at ten the unsubmitted slip is cleared as well, which also reloads the
            // stored balance.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }

            // The wait is skipped only on the second-to-last pass.
            if (i != final_sec - 1)
            {
                yield return new WaitForSeconds(1f);
            }

        }

        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }

        // The result is requested for the slot that just ended; the next getDrawTime call may
        // change slote_id.
        StartCoroutine(getRewinRes(slote_id));

        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        // Starts polling for the next slot straight away, alongside the result request.
        getDrawTimeRutine = StartCoroutine(getDrawTime());
    }

    /// <summary>
    /// Asks for the slot's result. On "waiting" it asks again at once with no delay. Otherwise code
    /// is the result number and message the multiplier (an empty or "0" multiplier becomes 1), and
    /// extaData is the win total, shown 7 s later. A network error ends the loop without showing a
    /// result.
    /// </summary>
    private IEnumerator getRewinRes(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getRewinRes/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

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
                int multiplier = 1;
                if (response.message == "" || response.message == "0")
                {
                    multiplier = 1;
                }
                else
                {
                    multiplier = int.Parse(response.message);
                }
                // This reveal is the one the countdown path drives; updateResult can start the
                // same animation from outside.
                spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(response.code), multiplier, sl_id));
                if (sowResultRutine != null)
                {
                    StopCoroutine(sowResultRutine);
                }
                sowResultRutine  = StartCoroutine(ShowResultWin(response.extaData));

            }
        }
    }

    /// <summary>
    /// The 7 s delay lands just before the 8.5 s reveal finishes, so the win total appears near the
    /// end of the spin.
    /// </summary>
    private IEnumerator ShowResultWin(string totalWin)
    {
        yield return new WaitForSeconds(7);
        totalWinText.text = totalWin;
        if (sowResultRutine != null)
        {
            StopCoroutine(sowResultRutine);
        }

    }

    /// <summary>
    /// Regaining focus reloads the whole scene. Losing focus stops the countdown and clears the
    /// unsubmitted slip.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus == true)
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
    /// Requests a fixed external page with the legacy WWW class and reports true to the callback
    /// only when there is no error. The callback runs on a later frame, after the download
    /// completes.
    /// </summary>
    private IEnumerator checkInternetConnection(System.Action<bool> action)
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

    /// <summary>
    /// Fetches the claim barcode length for this user and stores the response code in barcodelen.
    /// On a network error the previous value stays.
    /// </summary>
    private IEnumerator getBarcodeLength()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);

        using UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getBarcodeLen/", wWWForm);
        yield return www.SendWebRequest(); // wait they will get response from server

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
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
    }

    /// <summary>
    /// Small static helper for formatting times; it keeps no state.
    /// </summary>
    public class TimeFormatConverter
    {
        /// <summary>
        /// Converts exact 24-hour "HH:mm:ss" text to "hh:mm tt", so "14:05:00" becomes "02:05 PM"
        /// under an English culture. Passing null as the provider uses the current culture, so the
        /// AM/PM marker depends on it. Anything not in exactly that shape returns the fixed error
        /// text.
        /// </summary>
        public static string ConvertToAMPM(string timeString)
        {
            // Parse the input time string
            if (DateTime.TryParseExact(timeString, "HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime parsedTime))
            {
                // Convert the time to AM/PM format
                string ampmTime = parsedTime.ToString("hh:mm tt");
                return ampmTime;
            }
            else
            {
                // Return an error message if the input time string is invalid
                return "Invalid Time Format";
            }
        }
    }

    /// <summary>
    /// Reloads the active scene by build index, which destroys this object and runs Awake and Start
    /// again.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Shows the popup root, fades the overlay to half alpha over 0.25 s and scales the panel up to
    /// full size over 0.3 s.
    /// </summary>
    public void openInternetPopup()
    {
        InternetPopupInfo.SetActive(true);
        InternetPopupImg.DOFade(0.5f, 0.25f);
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
    /// Shrinks the panel and fades the overlay, then waits 0.5 s so both tweens finish before the
    /// root is deactivated.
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
    /// <summary>
    /// Same close sequence as closeInternetPoupBet, applied to the plain internet popup.
    /// </summary>
    private IEnumerator closeInternetPoup()
    {

        NetPopup.transform.DOScale(new Vector3(0, 0), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);

    }

    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// info selects the panel: "All" for claim-all, "Win" for a winning claim, and anything else
    /// for the claim panel, whose prize and date rows show only when their text is non-empty. The
    /// panel holds for 2 s, shrinks, and the root is deactivated 0.5 s later, about 2.5 s in all.
    /// </summary>
    private IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, 0.25f);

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

        // Both optional rows are hidden at the end, so the next claim popup starts with them off.
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }
}
