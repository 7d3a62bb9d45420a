/*
 * Runs one betting-round screen. It fetches the draw time from a server, counts the seconds down,
 * lets the player stack chips on number buttons, submits the stakes as one JSON form post, and
 * then plays a spin-wheel animation for the result before asking the server for winnings. Most of
 * the work happens in coroutines that post WWWForm requests to variables.baseUrl +
 * variables.userClient plus an endpoint name; each coroutine's handle is kept in a field so an old
 * copy can be stopped before a new one starts. isGameStart, slote_id, draw_date, draw_time,
 * remain_sec and playedGameList are written by the timer, by the socket callbacks (nowGameStart,
 * changeTimer, updateResult) and by the buttons, and are read when a bet is built. Start must run
 * before anything that uses localStorage, variables or printer, because it creates them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Other scripts reach the scene's instance through the static cpm. Unity's == treats a destroyed
/// object as null, so after a scene reload the new instance's Awake takes cpm over.
/// </summary>
public class ColorPeductionManager : MonoBehaviour
{
    /// <summary>
    /// Set only in Awake. Because the field is static, it carries no Inspector value even though it
    /// has SerializeField.
    /// </summary>
    [Header("[-- INSTANCE --]")]
    [SerializeField]
    public static ColorPeductionManager cpm;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose;
    [SerializeField] public Button btnCancelInfo;
    [SerializeField] public Button btnReprintInfo;
    [SerializeField] public Button btnPrint;
    [SerializeField] public Button btnReset;
    [SerializeField] public Button btnAllClaim;
    [SerializeField] public Button btnAccountInfo;

    [Header("[-- LISTS --]")]
    [SerializeField] public Button[] playButtons;
    [SerializeField] public List<GameObject> chipButtons;
    /// <summary>
    /// Prediction names kept by addInPlayedList, each at most once, in the order they were last
    /// added; nowGameStart empties it.
    /// </summary>
    [SerializeField] public List<string> playedList;
    /// <summary>
    /// The pending slip, one PlayModel per prediction name. btnPrintClicked rebuilds it from the
    /// buttons just before submitting, and btnResetClicked and nowGameStart empty it.
    /// </summary>
    [SerializeField] public List<PlayModel> playedGameList;

    [Header("[-- VERIABLES --]")]
    [SerializeField] public int predNum;
    [SerializeField] public string bonus;
    /// <summary>
    /// True while bets are accepted. getDrawTime, nowGameStart and changeTimer set it when a round
    /// opens, and it goes false once ten seconds or fewer remain or a submit is in flight.
    /// </summary>
    [SerializeField] public bool isGameStart;
    [SerializeField] public bool isRemovePlat;
    /// <summary>
    /// Local copy of the balance. setPlayerINfo parses it from the saved user, and
    /// addPlayedListForPlay lowers it as chips are placed.
    /// </summary>
    [SerializeField] public int point;
    [SerializeField] public int playGame;
    /// <summary>
    /// Id of the current draw as given by the server. It is sent with bets and passed to the
    /// reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string slote_id;
    [SerializeField] public bool isTimerStart;
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public Variables variables;
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public RawImage barcodeImage;
    [SerializeField] public string barcode;
    [SerializeField] public string draw_time;
    [SerializeField] public string draw_date;
    /// <summary>
    /// Seconds left in the current round. getDrawTime loads it from the server and startTimer
    /// counts it down, down to -1.
    /// </summary>
    [SerializeField] public int remain_sec;
    [SerializeField] public bool isPlayedGame;
    [SerializeField] private DateTime startTime;
    [SerializeField] public int totalPlayCount;
    /// <summary>
    /// Works as a latch. gameStart runs its body only while this is false and then sets it to true;
    /// gameStop sets it back to false so the next gameStart runs in full.
    /// </summary>
    [SerializeField] public bool isGameNowStop;
    [SerializeField] public int selectedValue = 5;
    /// <summary>
    /// Sent as gm_id with every game request and handed to the account, reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string gm_id = "9";
    /// <summary>
    /// Room name used by joinGameRoom and leaveGameRoom.
    /// </summary>
    [SerializeField] public string roomId = "ColorGame";
    /// <summary>
    /// Makes changeTimer choose an opening sound only on its first call after gameStart sets this
    /// back to true.
    /// </summary>
    [SerializeField] public bool isFirstTime = true;
    /// <summary>
    /// Required length of a claim code for btnClaimClicked. It is kept as text and parsed at each
    /// comparison, and getBarcodeLength replaces it with the server's reply.
    /// </summary>
    [SerializeField] public string barcodelen = "17";

    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject infoBoxes;
    [SerializeField] public GameObject resultContainer;
    [SerializeField] public GameObject ResBox;
    [SerializeField] public GameObject AccountDialogBox;
    [SerializeField] public GameObject ReprintDialogBox;
    [SerializeField] public GameObject CancelDialogBox;
    [SerializeField] public GameObject winDialogBox;
    [SerializeField] public Transform DialogHolder;
    [SerializeField] private GameObject spinWheelAnim;
    [SerializeField] private GameObject spinWheel;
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

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text totalPlayText;
    [SerializeField] public TMP_Text totalWinText;
    [SerializeField] public TMP_Text betInfoText;
    [SerializeField] public TMP_Text timerText;
    [SerializeField] public TMP_Text gameIdText;
    [SerializeField] public TMP_Text balanceText;
    [SerializeField] private TMP_Text drawTimeText;
    [SerializeField] private TMP_Text exText;

    [Header("[-- PRINTERS --]")]
    [SerializeField] public PrintLib.Printer printer;
    [SerializeField] public List<string> printers;
    [SerializeField] public string printersname;
    [SerializeField] public TMP_Text printerNameText;

    [Header("[-- GAMESOCKET --]")]
    public GameSocket gameSocketf;

    [Header("[-- INPUT FILED --]")]
    [SerializeField] public TMP_InputField barcodeInput;

    [Header("[-- CORUTINE --]")]
    [SerializeField] public Coroutine getUserInfoRutine;
    [SerializeField] public Coroutine getResultRutine;
    [SerializeField] public Coroutine getPlayGameRutine;
    [SerializeField] public Coroutine getPrintRutine;
    [SerializeField] public Coroutine getDrawClaimRutine;
    [SerializeField] public Coroutine spinScrollRutine;
    [SerializeField] public Coroutine startTimerCorutine;
    [SerializeField] public Coroutine getDrawTimeRutine;
    [SerializeField] public Coroutine sowResultRutine;
    [SerializeField] public Coroutine getBarcodeLenRutine;

    [Header("[-- SPIN --]")]
    [SerializeField] public List<string> spinAngleList;

    private void Awake()
    {
        if (cpm == null)
        {
            cpm = this;
        }
        // Puts the screen in its closed state before Start fetches anything. The btnResetClicked
        // call inside it also plays the click sound and reads the saved user, which works before
        // Start because setPlayerINfo creates its own LocalStorage.
        gameStop();
    }

    private void Start()
    {
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new PrintLib.Printer();
        startTime = DateTime.Now;
        // Calls UpdateDateTimeAndTimer by name at once and then once a second for the life of this
        // object.
        InvokeRepeating("UpdateDateTimeAndTimer", 0f, 1f);
        btnAccountInfo.onClick.AddListener(btnAccountClicked);
        btnCancelInfo.onClick.AddListener(btnCancelClicked);
        btnReprintInfo.onClick.AddListener(btnReprintClicked);
        btnPrint.onClick.AddListener(btnPrintClicked);
        btnReset.onClick.AddListener(btnResetClicked);
        btnAllClaim.onClick.AddListener(btnAllClaimClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
        // These three requests start together and nothing orders their replies. A balance, a
        // result list and a claim-code length can each arrive in any order.
        getUserInfoRutine = StartCoroutine(getUserInfo());
        getResultRutine = StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();
        // Awake's gameStop left isGameNowStop false, so this call passes its guard. It stops the
        // getResults copy started two lines above, starts another one, and starts the first
        // getDrawTime.
        gameStart();
    }

    private void UpdateDateTimeAndTimer()
    {
        // "dddd" gives the day name and "hh" is a 12-hour clock with no AM/PM marker, so 14:05
        // shows as 02:05.
        drawTimeText.text = DateTime.Now.ToString("dddd dd-MM-yyyy hh:mm:ss");
    }

    /// <summary>
    /// Creates a new GameSocket on every call, then joins two rooms, roomId and
    /// variables.GAME_NAME, right after ConnectSocket without waiting for the connection.
    /// </summary>
    public void ConnectionSocket()
    {
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }

    /// <summary>
    /// Stops the countdown but leaves getDrawTime and getResults running. Clearing isGameNowStop
    /// lets the next gameStart run its body.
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
    /// Restarts the round cycle. It clears the slip and stops any timer, draw-time and result
    /// coroutines so only one copy of each runs, then fetches the draw time and the recent results
    /// again.
    /// </summary>
    public void gameStart()
    {
        if (!isGameNowStop)
        {
            isGameNowStop = true;
            isFirstTime = true;
            btnResetClicked();
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            // Zeroed so no stale count is carried over; getDrawTime reloads it from the server
            // before the timer starts.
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
    /// Fills printers with every installed printer name by index and shows the system default
    /// printer's name. With zero printers the list is empty, and printersname and its label keep
    /// whatever they held before.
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

    private void btnScrollClicked()
    {
        // Random.Range with int bounds excludes the upper bound, so these give 1 to 11 and 0 to 9.
        // The values are only printed.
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
        // Serializing RoomData and deserializing it without a target type turns it into a
        // Newtonsoft JSON object, and that object is what EmitData sends.
        object data = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = roomId, message = "join BullRace" }));
        gameSocketf.EmitData("joinRoom", data);
    }

    public void leaveGameRoom()
    {
        object data = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = roomId, message = "leave BullRace" }));
        gameSocketf.EmitData("leaveRoom", data);
    }

    /// <summary>
    /// Joins a second room named by variables.GAME_NAME, with a message built from the same name.
    /// </summary>
    public void joinGameRoom2()
    {
        print("Join New Room");
        object data = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = variables.GAME_NAME, message = variables.GAME_NAME + " JOIN ROOM" }));
        gameSocketf.EmitData("joinRoom", data);
    }

    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        // Each click creates a fresh dialog under DialogHolder and gives it gm_id. Earlier dialogs
        // are not closed here.
        Instantiate(AccountDialogBox, DialogHolder).GetComponent<AccountInfo>().setGameID(gm_id);
    }

    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        // Passes the current slote_id, so the dialog works on the draw that is live at the moment
        // of the click.
        Instantiate(ReprintDialogBox, DialogHolder).GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        // The cancel dialog also receives isGameStart, so it learns whether betting is still open.
        Instantiate(CancelDialogBox, DialogHolder).GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id, isGameStart);
    }

    /// <summary>
    /// Clears the pending slip, resets every number button and reloads the balance from storage.
    /// Any local deductions made by addPlayedListForPlay are discarded, because setPlayerINfo reads
    /// point back from the saved user.
    /// </summary>
    private void btnResetClicked()
    {
        SoundManager.sm.playSound(0);
        // Also plays the click sound, including when gameStop, playGameNow, the timer or a focus
        // change call this.
        totalPlayCount = 0;
        barcode = "";
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<CPNumberButton>().resetPlay();
        }
        // The total comes from the buttons' own playValue, not from playedGameList.
        resetCounter();
        setPlayerINfo();
    }

    /// <summary>
    /// Builds a nine-digit number from four cryptographic random bytes. The uint (0 to 4294967295)
    /// is reduced modulo 888888888 to 0..888888887 and then raised by 111111111, giving
    /// 111111111..999999998. For example, 1000000000 % 888888888 = 111111112, and adding 111111111
    /// gives 222222223. The largest result fits in an int.
    /// </summary>
    private static int NextBarcodeNumber()
    {
        byte[] bytes = new byte[4];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(bytes);
        }
        return 111111111 + (int)(BitConverter.ToUInt32(bytes, 0) % 888888888u);
    }

    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        btnPrint.interactable = false;
        // Print stays disabled until the connectivity check returns. It is re-enabled here on the
        // no-connection and refusal paths; the submit path restores it when its request ends.
        StartCoroutine(checkInternetConnection(isConnected =>
        {
            if (isConnected)
            {
                if (isGameStart)
                {
                    // Every PlayModel built below copies this code, so all rows of one slip share
                    // it even though barcode itself is cleared before submitting.
                    barcode = NextBarcodeNumber().ToString();
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();
                    int totalPoints = 0;
                    // The balance check uses the saved user, not the locally lowered point field.
                    PlayerModel userInfo = localStorage.getUsers();
                    // Only buttons with a non-zero playValue become rows, named by the button's
                    // cardName. Both the date/time and draw_date/draw_time fields get the draw's
                    // values. Example: chips of 10 and 20 on two buttons give two rows and
                    // totalPoints 30; a saved point of "25" then leads to "Sorry Insufficient
                    // Balance".
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        int playValue = playButtons[i].transform.GetComponent<CPNumberButton>().playValue;
                        if (playValue != 0)
                        {
                            string cardName = playButtons[i].transform.GetComponent<CPNumberButton>().cardName;
                            PlayModel playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = userInfo.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = cardName;
                            playModel.point = playValue.ToString();
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;
                            playedGameList.Add(playModel);
                            totalPoints += playValue;
                        }
                    }
                    if (playedGameList.Count > 0)
                    {
                        // Submits only when the saved balance covers the total of chips on the
                        // buttons. Otherwise it reports insufficient balance.
                        if (int.Parse(userInfo.point) >= totalPoints)
                        {
                            // Betting is closed and the buttons are locked locally before the
                            // request, so the slip cannot change while it is in flight.
                            btnPrint.interactable = false;
                            barcode = "";
                            isGameStart = false;
                            disableAllButton();
                            if (getPlayGameRutine != null)
                            {
                                StopCoroutine(getPlayGameRutine);
                            }
                            // playGameNow re-enables Print and the buttons on every outcome,
                            // failure included.
                            getPlayGameRutine = StartCoroutine(playGameNow());
                            return;
                        }
                        betInfoText.text = "Sorry Insufficient Balance";
                        btnPrint.interactable = true;
                        return;
                    }
                    betInfoText.text = "Please Play Game";
                    btnPrint.interactable = true;
                    return;
                }
                // Reached when the connection check passes but the round has closed, which happens
                // at ten seconds or fewer.
                betInfoText.text = "Sorry Timer Over";
                btnPrint.interactable = true;
                return;
            }
            // The popup stays open until btnOkButtonClicked closes it.
            openInternetPopup();
            betInfoText.text = "Sorry No Internet Connection..";
            btnPrint.interactable = true;
        }));
    }

    public void disableAllButton()
    {
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = false;
        }
    }

    /// <summary>
    /// Does not check the timer; callers decide whether betting is open.
    /// </summary>
    public void enableAllButton()
    {
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = true;
        }
    }

    private void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Claims all of the user's unclaimed wins for this game in one request. Only a "success" code
    /// clears the win total and refreshes the balance. A network error is only logged, and any
    /// other code leaves the caller's "Wait For Draw Claim .." text in place.
    /// </summary>
    private IEnumerator drawAllClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            print("All Draw Info: " + w.downloadHandler.text);
            // The reply must be JSON that JsonUtility can map onto Response; only its code field
            // is checked here.
            if (JsonUtility.FromJson<Response>(w.downloadHandler.text).code == "success")
            {
                totalWinText.text = "0";
                betInfoText.text = "";
                openPopup("All", "All Claim Success !", "", "");
                sgetUserInfo();
            }
        }
    }

    /// <summary>
    /// Loading Lobby destroys this object, which also ends all of its coroutines and the repeating
    /// clock call.
    /// </summary>
    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Compares the typed code's length with the server-supplied barcodelen. barcodelen must parse
    /// as an integer or int.Parse throws.
    /// </summary>
    public void btnClaimClicked()
    {
        if (barcodeInput.text != "" && barcodeInput.text.Length == int.Parse(barcodelen))
        {
            StartCoroutine(drawClaim());
        }
    }

    public void nowRemovePlayGame(int value, string pred)
    {
    }

    public void nowPlayGame(int value, string pred)
    {
    }

    /// <summary>
    /// Leaves pred as the last entry: a matching earlier entry is removed and pred is appended.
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
    /// Lowers the stake on pred by point and drops the entry once it reaches zero or less.
    /// totalPlayCount falls by the same amount.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {
        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        PlayerModel userInfo = localStorage.getUsers();
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                // totalPlayCount drops once for each entry that matches pred, whether the entry is
                // then kept or removed.
                totalPlayCount -= int.Parse(point);
                // Example: a stake of "30" lowered by "10" becomes "20". Lowered by "30" or more,
                // the entry is removed. Unlike addPlayedListForPlay, this does not return the
                // points to point or balanceText.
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
                    playedGameList[i].point = (int.Parse(playedGameList[i].point) - int.Parse(point)).ToString();
                    playedGameList[i].date = curDate;
                    playedGameList[i].time = curTime;
                    playedGameList[i].draw_date = draw_date;
                    playedGameList[i].draw_time = draw_time;
                }
            }
        }
        // Recounts the display from the buttons, so it reflects the buttons' values and not the
        // list just edited.
        resetCounter();
    }

    /// <summary>
    /// Records one chip placement. It lowers the local balance and raises the slip total by points,
    /// then merges the stake into the existing row for pred or adds a new row. Example: two "5"
    /// chips on the same pred give one row with point "10" and lower point by 10. btnPrintClicked
    /// rebuilds the list from the buttons before submitting, so these rows are not what gets sent.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        // Both values must be integer text; int.Parse throws otherwise. No check against the
        // balance happens here, so point can go below zero.
        point -= int.Parse(points);
        totalPlayCount += int.Parse(points);
        PlayerModel userInfo = localStorage.getUsers();
        int index = 0;
        bool isPresent = false;
        // The first chip of a slip creates the slip code, and later chips reuse it until something
        // clears barcode.
        if (barcode == "")
        {
            barcode = NextBarcodeNumber().ToString();
        }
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
            // Point is stored as text, so the sum is parsed, added and written back as text.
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
        // Shows the lowered local balance. The next setPlayerINfo call replaces it with the saved
        // value.
        balanceText.text = point.ToString();
        resetCounter();
    }

    public void resetCounter()
    {
        int total = 0;
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                // Sums playValue from the CPNumberButton on each play button.
                total += playButtons[i].transform.GetComponent<CPNumberButton>().playValue;
            }
        }
        totalPlayText.text = total.ToString();
    }

    /// <summary>
    /// Asks every chip button to refresh its own selection state.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<CPChipButton>().setSelectedButton();
        }
    }

    /// <summary>
    /// Submits the slip to playGameNows and, on success, prints the ticket if printing is enabled
    /// and refreshes the balance. The outcome is shown in betInfoText in every case.
    /// </summary>
    private IEnumerator playGameNow()
    {
        barcode = "";
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        // The slip is serialized here, before btnResetClicked two steps below empties
        // playedGameList. Moving the reset above this line would send an empty array.
        string playData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", playData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        // Resetting now also reloads the balance from storage, dropping the local deductions. The
        // server's reply later refreshes it through getUserInfo.
        btnResetClicked();
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return w.SendWebRequest();
        // Network errors and non-success replies both show the same message and unlock Print and
        // the buttons, so the player can resubmit.
        if (w.error != null)
        {
            Debug.Log(w.error);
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
            Debug.Log(w.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            // Only a code of exactly "success" counts as accepted.
            if (response.code == "success")
            {
                isPlayedGame = true;
                betInfoText.text = "Bet Submit Success";
                btnResetClicked();
                // Reopens betting locally. If the timer is already at ten seconds or fewer, its
                // next tick closes it again.
                isGameStart = true;
                btnPrint.interactable = true;
                enableAllButton();
                // The reply's message, extaData and extraInfo are passed on as the slip code, draw
                // id and date for the reprint request.
                if (localStorage.getPrint())
                {
                    if (getPrintRutine != null)
                    {
                        StopCoroutine(getPrintRutine);
                    }
                    // When getPrintInfo's request succeeds, ReprintTicket ends by reloading the
                    // scene, so a printed submit restarts the screen.
                    getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
                }
                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
                StartCoroutine(getUserInfo());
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
    /// Fetches the stored rows of a submitted slip from getDrawRePrint and hands the raw reply to
    /// ReprintTicket. On a network error nothing is printed and the scene is not reloaded.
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
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
            if (getPrintRutine != null)
            {
                StopCoroutine(getPrintRutine);
            }
        }
        else
        {
            ReprintTicket(w.downloadHandler.text);
            if (getPrintRutine != null)
            {
                StopCoroutine(getPrintRutine);
            }
        }
    }

    /// <summary>
    /// Prints the current playedGameList as a ticket. It needs at least one entry, because the slip
    /// code is read from entry 0. Positions are fixed numbers passed to PrintLib in its own units.
    /// </summary>
    public void PrintTicket()
    {
        PlayerModel userInfo = localStorage.getUsers();
        BarcodeGenerator generator = new BarcodeGenerator();
        // The barcode image is 500 by 30 pixels; later it is printed into a 40 by 7 area.
        Texture2D barcodeTexture = generator.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");
        DateTime now = DateTime.Now;
        string date = now.ToString("yyyy-MM-dd");
        string time = now.ToString("HH:mm:ss");
        string ticketTime = now.ToString("dd-MM-yyyy") + " " + now.ToString("hh:mm:ss");
        int totalPoint = 0;
        int posY, posX, column;
        // The total is summed from the rows' text points, and each one must parse as an integer.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            totalPoint += int.Parse(playedGameList[i].point);
        }
        // Everything from StartDocument to EndDocument forms one print job. Font family, size,
        // colour and style stay in effect until changed, which is why each line repeats the ones
        // it needs.
        printer.StartDocument();
        printer.SetPrintPosition(1f, 5f);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 9f);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 13f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 17f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("GAME NAME: TITLI SORAT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 21f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 25f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + ticketTime, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 30f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + totalPoint.ToString(), 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(7f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(14f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(21f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(28f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.SetPrintPosition(35f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        // The header row sits at y 35 with three NO/PNT column pairs at x 1, 7, 14, 21, 28 and 35,
        // and the rows start 5 below it.
        posY = 40;
        posX = 1;
        column = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (column == 3)
            {
                column = 0;
                posY += 4;
                posX = 1;
            }
            printer.SetPrintPosition(posX, posY);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            // Resetting posX from 1 to 0 keeps the points column on the multiples of 7 used by the
            // header.
            if (posX == 1)
            {
                posX = 0;
            }
            posX += 7;
            printer.SetPrintPosition(posX, posY);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].point, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            posX += 7;
            column++;
        }
        posY += 9;
        printer.SetPrintPosition(1f, posY);
        printer.PrintTexture(barcodeTexture, 40f, 7f);
        posY += 7;
        printer.SetPrintPosition(8f, posY);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        posY += 15;
        printer.SetPrintPosition(5f, posY);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
        printer.PrintText("..", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
        printer.EndDocument();
        barcode = "";
        // These writes update the rows just before btnResetClicked empties the list.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            playedGameList[i].date = date;
            playedGameList[i].time = time;
            playedGameList[i].draw_date = draw_date;
            playedGameList[i].draw_time = draw_time;
        }
        btnResetClicked();
    }

    /// <summary>
    /// Prints a ticket from server-stored rows, if printing is enabled, and then always reloads the
    /// scene, whether or not anything printed.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        if (localStorage.getPrint())
        {
            // JsonUtility cannot read a top-level JSON array, so the reply is wrapped as the
            // betInfoModels field of an object before parsing. The reply must hold at least one
            // row, because row 0 supplies the slip code, dates and draw id.
            betInfoModelList betInfo = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
            PlayerModel userInfo = localStorage.getUsers();
            BarcodeGenerator generator = new BarcodeGenerator();
            Texture2D barcodeTexture = generator.GenerateBarcode(betInfo.betInfoModels[0].bar_code, 500, 30);
            Debug.Log("Why on earh is this never called?");
            // p_date and p_time are parsed with DateTime.Parse under the current culture, and a
            // text it cannot read throws. Only the date part of the first and the time part of the
            // second are used.
            DateTime pDate = DateTime.Parse(betInfo.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(betInfo.betInfoModels[0].p_time);
            // Unlike PrintTicket, the ticket time here carries an AM/PM marker.
            string ticketTime = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");
            int totalPoint = 0;
            int posY, posX, column;
            for (int i = 0; i < betInfo.betInfoModels.Length; i++)
            {
                totalPoint += int.Parse(betInfo.betInfoModels[i].point);
            }
            printer.StartDocument();
            printer.SetPrintPosition(1f, 5f);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 9f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 13f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 17f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("GAME ID : SPIN TO WIN", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 21f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("GAME ID :  " + betInfo.betInfoModels[0].slote_id, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 25f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + betInfo.betInfoModels[0].p_date_time, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 30f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + ticketTime, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 35f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + totalPoint.ToString(), 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(7f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(14f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(21f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(28f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(35f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            // Same three-per-line grid as PrintTicket, but everything sits 5 lower because this
            // ticket has one more header line.
            posY = 45;
            posX = 1;
            column = 0;
            for (int i = 0; i < betInfo.betInfoModels.Length; i++)
            {
                if (column == 3)
                {
                    column = 0;
                    posY += 4;
                    posX = 1;
                }
                printer.SetPrintPosition(posX, posY);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                printer.PrintText(betInfo.betInfoModels[i].pred_game, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
                if (posX == 1)
                {
                    posX = 0;
                }
                posX += 7;
                printer.SetPrintPosition(posX, posY);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                printer.PrintText(betInfo.betInfoModels[i].point, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
                posX += 7;
                column++;
            }
            posY += 9;
            printer.SetPrintPosition(1f, posY);
            printer.PrintTexture(barcodeTexture, 40f, 7f);
            posY += 7;
            printer.SetPrintPosition(8f, posY);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(betInfo.betInfoModels[0].bar_code, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            posY += 15;
            printer.SetPrintPosition(5f, posY);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.EndDocument();
        }
        // Reloading the scene resets all of this object's state and coroutines; Awake then runs
        // gameStop again.
        RestartGame();
    }

    /// <summary>
    /// Prints a summary sheet from values passed in as text. No arithmetic happens here; each value
    /// is printed as given, under its label, at fixed y positions from 5 to 65.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay, string totalWin, string comm, string net, string netTotal)
    {
        if (localStorage.getPrint())
        {
            PlayerModel userInfo = localStorage.getUsers();
            printer.StartDocument();
            printer.SetPrintPosition(1f, 5f);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 9f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 13f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("Spin To Win", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 17f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 21f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("From Date :  " + dateFrom, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 25f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("To Date :  " + dateTo, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 30f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
            printer.PrintText("Sales Point :  " + totalPlay, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 35f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("Win Point :  " + totalWin, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("Net Total :  " + netTotal, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 45f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("Comm Point :  " + comm, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 50f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("NTP Point :  " + net, 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 65f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, PrintLib.TextHorizAlignment.Left, PrintLib.TextVertAlignment.Top);
            printer.EndDocument();
        }
    }

    /// <summary>
    /// Restarts the user refresh so only one copy runs and the handle points at the new one.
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
    /// Posts the stored userid to getUserByUserid and saves the returned user, which refreshes the
    /// balance shown. On a network error the stored user stays as it was. A user whose is_blocked
    /// is "1" is sent to the Login scene after saving.
    /// </summary>
    private IEnumerator getUserInfo()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            Debug.Log(w.error);
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
        }
        else
        {
            // The reply must be JSON that JsonUtility can map onto PlayerModel. Fields it lacks
            // keep their default values in the saved user.
            PlayerModel player = JsonUtility.FromJson<PlayerModel>(w.downloadHandler.text);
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
    /// Creates a fresh LocalStorage on each call, so it works even before Start has created one.
    /// </summary>
    public void setPlayerINfo()
    {
        localStorage = new LocalStorage();
        DateTime now = DateTime.Now;
        // Today's local date in "dd-MM-yyyy". changeTimer and nowGameStart later replace it with
        // the draw's own date.
        draw_date = now.ToString("dd-MM-yyyy");
        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        // Throws if the saved point is not integer text; the label above has already been set by
        // then.
        point = int.Parse(userInfo.point);
    }

    /// <summary>
    /// Requests recent results (record=5) for this game and rebuilds the result list from them. The
    /// first entry also sets the wheel's resting angle.
    /// </summary>
    private IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "5");
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
        }
        else
        {
            // The array reply is wrapped in an object field so JsonUtility can parse it.
            GameResultModel results = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + w.downloadHandler.text + "}");
            print("Color Preduciton:- " + w.downloadHandler.text);
            // Destroy takes effect at the end of the frame, so childCount does not shrink during
            // this loop and indexing by i reaches every old child.
            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                Destroy(resultContainer.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < results.gameResultData.Length; i++)
            {
                Instantiate(this.ResBox, resultContainer.transform).transform.GetComponent<CPResBox>().setResult(results.gameResultData[i].date_g, results.gameResultData[i].result_no, results.gameResultData[i].ex);
                // Only the first entry moves the wheel. A duration of 0 snaps it to the angle
                // without animating.
                if (i == 0)
                {
                    print("Color Preduciton Last Result:- " + results.gameResultData[i].result_no);
                    // result_no must be integer text within spinAngleList's range, and the stored
                    // angle must parse as a float.
                    float angle = float.Parse(spinAngleList[int.Parse(results.gameResultData[i].result_no)]);
                    print("Color Preduciton Last Result Angle:- " + angle.ToString());
                    spinWheel.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);
                }
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
        }
    }

    /// <summary>
    /// Called for a new round. It empties the slip and the played names, clears every number
    /// button, takes the draw id, date and time from the message, opens betting and refreshes the
    /// balance.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<CPNumberButton>().clearPlay();
        }
        SoundManager.sm.playSound(6);
        playedList.Clear();
        playedList = new List<string>();
        // Only the field changes here; gameIdText keeps its old text until changeTimer or
        // getDrawTime sets it.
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
    /// Applies one timer tick given as text seconds. It updates the draw fields and the shown id,
    /// shows mm:ss, and opens or closes betting around the ten-second mark. Example: sec "75" gives
    /// 75 / 60 = 1 and 75 % 60 = 15, shown as "01:15".
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
        // The first tick after gameStart plays sound 7 if under ten seconds remain and sound 6
        // otherwise.
        if (isFirstTime)
        {
            isFirstTime = false;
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
        string timeText = minutes.ToString("00") + ":" + seconds.ToString("00");
        // The label is rewritten only when the draw id changes.
        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
        // At exactly "10" the buttons are disabled. Below ten betting stays closed but the buttons
        // are left as they are, and above ten isGameStart is set again without re-enabling them.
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
        // Plays sound 1 on every tick below ten.
        if (int.Parse(sec) < 10)
        {
            SoundManager.sm.playSound(1);
        }
        timerText.text = timeText;
    }

    /// <summary>
    /// Closes betting; the buttons and the timer are left as they are.
    /// </summary>
    public void gameEnd(GameResponse gameResponse)
    {
        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }

    /// <summary>
    /// Handles a result message. It stores the result number and the extra value, then starts the
    /// wheel animation for that result, stopping any animation still running.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string resultNo = gameResultResponse.result_no;
        string slotId = gameResultResponse.slote_id;
        predNum = int.Parse(resultNo);
        // Example: ex "3" gives bonus "3" and multiplier 3. ex "0" or "" gives bonus "" and
        // multiplier 1. Any other value must be integer text, or int.Parse throws.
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
    /// Plays the spin, then shows the result. It sets an Animator bool named after the digit, waits
    /// 8 seconds, snaps the still wheel to the result's angle, shows the multiplier such as "3X",
    /// hides the animated wheel, and then checks for a win and reloads the result list.
    /// </summary>
    private IEnumerator resultScrollAnimation(int resultNumber, int multiplier, string sl_id)
    {
        SoundManager.sm.playSound(18);
        spinWheelAnim.SetActive(true);
        // Results 0 through 9 each get a named bool, and any other number falls back to "zero".
        // The bool is only set to true here.
        string animName = "zero";
        if (resultNumber == 1)
        {
            animName = "one";
        }
        else if (resultNumber == 2)
        {
            animName = "two";
        }
        else if (resultNumber == 3)
        {
            animName = "three";
        }
        else if (resultNumber == 4)
        {
            animName = "four";
        }
        else if (resultNumber == 5)
        {
            animName = "five";
        }
        else if (resultNumber == 6)
        {
            animName = "six";
        }
        else if (resultNumber == 7)
        {
            animName = "seven";
        }
        else if (resultNumber == 8)
        {
            animName = "eight";
        }
        else if (resultNumber == 9)
        {
            animName = "nine";
        }
        else if (resultNumber == 0)
        {
            animName = "zero";
        }
        spinWheelAnim.transform.GetComponent<Animator>().SetBool(animName, true);
        yield return new WaitForSeconds(8f);
        // A result number outside spinAngleList's range throws here, after the animation has
        // already played.
        float angle = float.Parse(spinAngleList[resultNumber]);
        spinWheel.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);
        exText.text = multiplier.ToString() + "X";
        spinWheelAnim.SetActive(false);
        // The win check is started without keeping its handle.
        StartCoroutine(checkWin(sl_id));
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());
        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
    }

    /// <summary>
    /// Handles a socket message carrying a user id in code and a device id in message. When the id
    /// matches the stored user and the device differs from this one, the stored login is cleared
    /// and Login loads.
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
    /// Public entry point that restarts the result-list request.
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
    /// Asks checkWin for this user's result in the given draw, shows the reply's code as the win
    /// total, and refreshes the balance. A network error is only logged.
    /// </summary>
    private IEnumerator checkWin(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkWin/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            print("Win Text:- " + response.code);
            totalWinText.text = response.code;
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            getUserInfoRutine = StartCoroutine(getUserInfo());
        }
    }

    public void drawClaimIn()
    {
        // Accepts only 9-character codes, the length NextBarcodeNumber produces.
        if (barcodeInput.text != "" && barcodeInput.text.Length == 9)
        {
            StartCoroutine(drawClaim());
        }
    }

    /// <summary>
    /// Submits the typed code to drawClaim and shows the outcome in a popup. The input is cleared
    /// after any server reply but kept on a network error.
    /// </summary>
    private IEnumerator drawClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            // A code not listed below leaves message empty but still opens the Claim popup.
            barcodeInput.text = "";
            string message = "";
            if (response.code == "success")
            {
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
            // Only "success" uses the win popup. Every other code shows the reply's message and
            // extaData in the claim popup's prize and date rows, and those rows appear only when
            // their text is not empty.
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
    /// Fetches the current draw. On a network error or an empty draw_time it waits 0.5 seconds and
    /// starts a fresh copy of itself. "not_start" shows "Game Closed" and retries the same way. Any
    /// other draw_time opens betting and starts the countdown.
    /// </summary>
    private IEnumerator getDrawTime()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
            yield return new WaitForSeconds(0.5f);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            getDrawTimeRutine = StartCoroutine(getDrawTime());
        }
        else
        {
            print(w.downloadHandler.text);
            DrawModel draw = JsonUtility.FromJson<DrawModel>(w.downloadHandler.text);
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
                // The closed message is set after the wait, and it stays until a later draw starts
                // the timer.
                timerText.text = "Game Closed";
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else
            {
                // remain_sec must be integer text or int.Parse throws, after slote_id and its
                // label have already changed.
                slote_id = draw.slote_id;
                gameIdText.text = slote_id;
                remain_sec = int.Parse(draw.remain_sec);
                isGameStart = true;
                draw_time = draw.draw_time;
                exText.text = "";
                enableAllButton();
                if (startTimerCorutine != null)
                {
                    StopCoroutine(startTimerCorutine);
                }
                // The countdown owns the round from here, and it starts the next getDrawTime
                // itself when it finishes.
                startTimerCorutine = StartCoroutine(startTimer());
            }
        }
    }

    private IEnumerator startTimer()
    {
        // Stops the getDrawTime copy that started this timer, since it has finished its work.
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        // Runs remain_sec + 1 passes. Example from 12: the passes show 12, 11, …, 01, 00, and
        // remain_sec ends at -1. On the pass showing 11 it drops to 10, which closes betting and
        // resets the slip.
        for (int final_sec = remain_sec, i = 0; i <= final_sec; i++)
        {
            // Values of 9 and below get a leading zero, so the display is always two digits.
            if (remain_sec <= 9)
            {
                timerText.text = "0" + remain_sec.ToString();
            }
            else
            {
                timerText.text = remain_sec.ToString();
            }
            remain_sec--;
            // Once ten or fewer seconds remain, every pass disables the buttons, closes betting
            // and plays the tick sound.
            if (remain_sec <= 10)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);
            }
            // The slip is reset once, on the pass where ten seconds remain.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }
            // The wait is skipped after the pass where i equals final_sec - 1. From 12, "01" is
            // replaced by "00" at once, and the 1-second pause comes after "00".
            if (i != final_sec - 1)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        // Asks for this draw's result, then begins polling for the next draw.
        StartCoroutine(getRewinRes(slote_id));
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());
    }

    /// <summary>
    /// Polls getRewinRes for the given draw. A "waiting" code starts another request at once, with
    /// no pause between polls. Otherwise code is the result number, message the multiplier ("" or
    /// "0" mean 1), and extaData the total win shown after a delay.
    /// </summary>
    private IEnumerator getRewinRes(string sl_id)
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getRewinRes/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            print(w.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            if (response.code == "waiting")
            {
                // The polling copy's handle is not kept, so nothing here stops it.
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
                // Starts a new animation without stopping one that is already running.
                spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(response.code), multiplier, sl_id));
                if (sowResultRutine != null)
                {
                    StopCoroutine(sowResultRutine);
                }
                // Shows the win total 7 seconds after the 8-second spin starts, about a second
                // before the wheel settles.
                sowResultRutine = StartCoroutine(ShowResultWin(response.extaData));
            }
        }
    }

    private IEnumerator ShowResultWin(string totalWin)
    {
        yield return new WaitForSeconds(7f);
        totalWinText.text = totalWin;
        if (sowResultRutine != null)
        {
            StopCoroutine(sowResultRutine);
        }
    }

    /// <summary>
    /// Regaining focus reloads the whole scene. Losing focus stops the countdown and clears the
    /// slip, while the other coroutines keep their state.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            RestartGame();
            return;
        }
        print("Come Out ");
        // Clearing the slip also reloads the saved balance.
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        btnResetClicked();
    }

    /// <summary>
    /// Reports true when a fetch of a fixed external address succeeds and false on any error. It
    /// checks only that this address can be reached, not the game server. It uses Unity's legacy
    /// WWW class.
    /// </summary>
    private IEnumerator checkInternetConnection(Action<bool> action)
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

    private IEnumerator getBarcodeLength()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);
        using UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getBarcodeLen/", wWWForm);
        yield return w.SendWebRequest();
        if (w.error != null)
        {
            Debug.Log(w.error);
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
            // Stores the reply's code as text. On a network error barcodelen keeps its previous
            // value, "17" by default.
            barcodelen = response.code;
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
    }

    /// <summary>
    /// Reloads the active scene by build index, which discards this object and all its coroutines;
    /// the new instance starts again from Awake.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Shows the connection popup by fading its backdrop to half opacity and scaling the panel to
    /// full size over 0.3 seconds.
    /// </summary>
    public void openInternetPopup()
    {
        InternetPopupInfo.SetActive(true);
        InternetPopupImg.DOFade(0.5f, 0.25f);
        NetPopup.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutQuad);
    }

    public void openInternetPopupBet()
    {
    }

    public void btnOkBetButtonClicked()
    {
        StartCoroutine(closeInternetPoupBet());
    }

    private IEnumerator closeInternetPoupBet()
    {
        NetPopupBet.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0f, 0.1f);
        // The wait lets the scale and fade tweens finish before the popup is deactivated.
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);
    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }

    private IEnumerator closeInternetPoup()
    {
        NetPopup.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }

    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// Shows one of three popups for 2 seconds and then hides it. "All" uses the claim-all panel,
    /// "Win" the win panel with message, and anything else the claim panel with message, prize and
    /// date. After hiding it waits 0.5 seconds for the tweens, then turns off the prize and date
    /// rows and the backdrop.
    /// </summary>
    private IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, 0.25f);
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutQuad);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutQuad);
            winMessage.text = message;
        }
        else
        {
            // In the claim panel, the prize and date rows are shown only when their text is not
            // empty.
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
            DrawCliam.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutQuad);
        }
        // Every popup stays fully shown for 2 seconds, however long its message.
        yield return new WaitForSeconds(2f);
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        }
        else
        {
            DrawCliam.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
            prizeValue.text = "";
            dateTime.text = "";
        }
        PopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }

    /// <summary>
    /// Converts a 24-hour time into 12-hour form. Only the exact "HH:mm:ss" pattern is accepted, so
    /// "14:05:00" becomes "02:05 PM" under an English culture, and "14:05" fails. The null provider
    /// means the current culture supplies the AM/PM designator.
    /// </summary>
    public class TimeFormatConverter
    {
        public static string ConvertToAMPM(string timeString)
        {
            DateTime parsed;
            if (DateTime.TryParseExact(timeString, "HH:mm:ss", null, DateTimeStyles.None, out parsed))
            {
                return parsed.ToString("hh:mm tt");
            }
            return "Invalid Time Format";
        }
    }
}
