/*
 * Runs one betting-round screen: it keeps a static instance, wires the buttons, and calls HTTP
 * endpoints built from variables.baseUrl plus variables.userClient for user info, recent results,
 * the claim barcode length, draw time, bet submission, reprints, claims and win checks. Stakes
 * come from each SrNumButtons playValue, are checked against the stored balance, serialized to
 * JSON and posted; on success a reprint is fetched and printed through Printer. getDrawTime starts
 * startTimer, which counts down the slot; at zero getRewinRes polls for that slot's result,
 * resultScrollAnimation reveals it, and checkWin and getResults refresh winnings and history. Most
 * methods share playedGameList, barcode, slote_id, draw_date, draw_time, isGameStart and point,
 * and each coroutine handle is stopped before it is restarted so only one copy of each loop runs.
 * Public methods such as nowGameStart, changeTimer, updateResult and logOut set the same state
 * from values passed in.
 */
using DG.Tweening;
using Newtonsoft.Json;
using PrintLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// MonoBehaviour that owns the round state, the network coroutines and the ticket printing for the
/// scene. Start must run before any method that uses localStorage, variables or printer, because
/// those objects are created there.
/// </summary>
public class SoratManager : MonoBehaviour
{
    [Header("[-- INSTANCE --]")]
    [SerializeField]
    public static SoratManager sm;

    [Header("IMAGE")]
    [SerializeField]
    private Image resImg;

    [SerializeField]
    private Image resImage;

    [SerializeField]
    private Image numImage;

    [SerializeField]
    private Image exImage;

    [Header("[-- BUTTONS --]")]
    [SerializeField]
    public Button btnClose;

    [SerializeField]
    public Button btnCancelInfo;

    [SerializeField]
    public Button btnReprintInfo;

    [SerializeField]
    public Button btnPrint;

    [SerializeField]
    public Button btnReset;

    [SerializeField]
    public Button btnAllClaim;

    [SerializeField]
    public Button btnAccountInfo;

    [Header("[-- LISTS --]")]
    [SerializeField]
    public Button[] playButtons;

    /// <summary>
    /// Chip selectors; setSelectedButton forwards to SrChipButtons.setSelectedButton on each entry.
    /// </summary>
    [SerializeField]
    public List<GameObject> chipButtons;

    /// <summary>
    /// Prediction names in the order they were last added; addInPlayedList moves a repeated name to
    /// the end. nowGameStart replaces it with an empty list.
    /// </summary>
    [SerializeField]
    public List<string> playedList;

    /// <summary>
    /// Pending bets, one PlayModel per prediction name, built up by addPlayedListForPlay and
    /// rebuilt from the button values in btnPrintClicked. PrintTicket reads entry 0 for the
    /// barcode, so it needs at least one entry.
    /// </summary>
    [SerializeField]
    public List<PlayModel> playedGameList;

    /// <summary>
    /// Large result sprites, indexed by result number minus one, so result 1 uses index 0.
    /// </summary>
    [SerializeField]
    private List<Sprite> resImagesList;

    /// <summary>
    /// Result sprites shown during the reveal; indexed by result number minus one like
    /// resImagesList.
    /// </summary>
    [SerializeField]
    private List<Sprite> resImageList;

    /// <summary>
    /// Number sprites, indexed by result number minus one.
    /// </summary>
    [SerializeField]
    private List<Sprite> numImageList;

    /// <summary>
    /// Multiplier sprites, indexed by multiplier minus one; index 0 stands for a blank or 1x
    /// multiplier.
    /// </summary>
    [SerializeField]
    private List<Sprite> exImageList;

    /// <summary>
    /// predNum holds the last result number parsed by updateResult.
    /// </summary>
    [Header("[-- VERIABLES --]")]
    [SerializeField]
    public int predNum;

    /// <summary>
    /// Multiplier text from the last updateResult; "0" is stored as an empty string.
    /// </summary>
    [SerializeField]
    public string bonus;

    /// <summary>
    /// True while bets are accepted. getDrawTime, nowGameStart and changeTimer above 10 seconds set
    /// it; startTimer at 10 seconds or less, changeTimer at 10 or less, gameEnd and gameStop clear
    /// it. btnPrintClicked refuses to submit while it is false.
    /// </summary>
    [SerializeField]
    public bool isGameStart;

    [SerializeField]
    public bool isRemovePlat;

    /// <summary>
    /// Local balance; addPlayedListForPlay subtracts each stake as it is placed, and setPlayerINfo
    /// reloads it from the stored user record.
    /// </summary>
    [SerializeField]
    public int point;

    [SerializeField]
    public int playGame;

    /// <summary>
    /// Current draw slot id, sent with bets, reprints and cancels; updated by getDrawTime,
    /// nowGameStart and changeTimer.
    /// </summary>
    [SerializeField]
    public string slote_id;

    [SerializeField]
    public bool isTimerStart;

    [SerializeField]
    public LocalStorage localStorage;

    [SerializeField]
    public Variables variables;

    [SerializeField]
    public WWWForm wWWForm;

    [SerializeField]
    public RawImage barcodeImage;

    /// <summary>
    /// Ticket barcode as a nine-digit string from NextBarcodeNumber; an empty string means no
    /// barcode has been drawn for the current bets yet.
    /// </summary>
    [SerializeField]
    public string barcode;

    /// <summary>
    /// Draw time of the current slot as given by the server in getDrawTime, nowGameStart or
    /// changeTimer.
    /// </summary>
    [SerializeField]
    public string draw_time;

    /// <summary>
    /// Draw date; setPlayerINfo sets it to today's date as dd-MM-yyyy, and server values from
    /// nowGameStart or changeTimer overwrite it in whatever format they arrive.
    /// </summary>
    [SerializeField]
    public string draw_date;

    /// <summary>
    /// Seconds left in the slot; getDrawTime fills it and startTimer counts it down once per
    /// second.
    /// </summary>
    [SerializeField]
    public int remain_sec;

    /// <summary>
    /// Set to true after the server accepts a bet in playGameNow.
    /// </summary>
    [SerializeField]
    public bool isPlayedGame;

    [SerializeField]
    private DateTime startTime;

    /// <summary>
    /// Running total of stakes placed through addPlayedListForPlay and removeInPlayedList;
    /// btnResetClicked sets it back to zero.
    /// </summary>
    [SerializeField]
    public int totalPlayCount;

    /// <summary>
    /// gameStart only runs its body while this is false and then sets it to true, so repeated
    /// gameStart calls do nothing until gameStop sets it back to false.
    /// </summary>
    [SerializeField]
    public bool isGameNowStop;

    /// <summary>
    /// True while resultScrollAnimation is revealing a result; getDrawTime leaves the play buttons
    /// disabled while it is set.
    /// </summary>
    [SerializeField]
    public bool isWheelRun;

    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField]
    public GameObject infoBoxes;

    [SerializeField]
    public GameObject resultContainer;

    [SerializeField]
    public GameObject ResBox;

    [SerializeField]
    public GameObject AccountDialogBox;

    [SerializeField]
    public GameObject ReprintDialogBox;

    [SerializeField]
    public GameObject CancelDialogBox;

    [SerializeField]
    public GameObject winDialogBox;

    [SerializeField]
    public Transform DialogHolder;

    [SerializeField]
    private GameObject resScollImage;

    [SerializeField]
    private GameObject numScollImage;

    [SerializeField]
    private GameObject exScollImage;

    [SerializeField]
    private GameObject FinalResBox;

    [SerializeField]
    public GameObject PopupInfo;

    [SerializeField]
    public GameObject InternetPopupInfo;

    [SerializeField]
    public GameObject InternetPopupBetInfo;

    [SerializeField]
    public GameObject NetPopup;

    [SerializeField]
    public GameObject NetPopupBet;

    [SerializeField]
    public GameObject AllClaim;

    [SerializeField]
    public GameObject DrawCliam;

    [SerializeField]
    public GameObject WinBoxInfo;

    [SerializeField]
    public GameObject prizeValueOBJ;

    [SerializeField]
    public GameObject dateTimeOBJ;

    [Header("[-- IMAGE --]")]
    [SerializeField]
    public Image PopupImg;

    [SerializeField]
    public Image InternetPopupImg;

    [SerializeField]
    public Image InternetPopupBetImg;

    [Header("[-- TEXT --]")]
    [SerializeField]
    public TMP_Text winMessage;

    [SerializeField]
    public TMP_Text ClaimMessage;

    [SerializeField]
    public TMP_Text prizeValue;

    [SerializeField]
    public TMP_Text dateTime;

    [Header("[-- TEXT --]")]
    [SerializeField]
    public TMP_Text totalPlayText;

    [SerializeField]
    public TMP_Text totalWinText;

    [SerializeField]
    public TMP_Text betInfoText;

    [SerializeField]
    public TMP_Text timerText;

    [SerializeField]
    public TMP_Text gameIdText;

    [SerializeField]
    public TMP_Text balanceText;

    [SerializeField]
    private TMP_Text res;

    [SerializeField]
    private TMP_Text resType;

    [SerializeField]
    private TMP_Text drawTimeText;

    /// <summary>
    /// Printer wrapper created in Start; every ticket method draws a full document between
    /// StartDocument and EndDocument.
    /// </summary>
    [Header("[-- PRINTERS --]")]
    [SerializeField]
    public Printer printer;

    /// <summary>
    /// Names of all printers Printer reports, filled by setPrinterName.
    /// </summary>
    [SerializeField]
    public List<string> printers;

    /// <summary>
    /// Default printer name from Printer, shown in printerNameText; it keeps its previous value
    /// when no printer is found.
    /// </summary>
    [SerializeField]
    public string printersname;

    [SerializeField]
    public TMP_Text printerNameText;

    /// <summary>
    /// Socket created by ConnectionSocket; joinGameRoom, joinGameRoom2 and leaveGameRoom need it to
    /// exist.
    /// </summary>
    [Header("[-- GAMESOCKET --]")]
    public GameSocket gameSocketf;

    [Header("[-- INPUT FILED --]")]
    [SerializeField]
    public TMP_InputField barcodeInput;

    /// <summary>
    /// Each handle below stores the last started coroutine of one kind, so a restart can stop the
    /// previous run before starting a new one and avoid two copies polling or counting at once.
    /// </summary>
    [Header("[-- CORUTINE --]")]
    [SerializeField]
    public Coroutine getUserInfoRutine;

    [SerializeField]
    public Coroutine getResultRutine;

    [SerializeField]
    public Coroutine getPlayGameRutine;

    [SerializeField]
    public Coroutine getPrintRutine;

    [SerializeField]
    public Coroutine getDrawClaimRutine;

    [SerializeField]
    public Coroutine spinScrollRutine;

    [SerializeField]
    public Coroutine startTimerCorutine;

    [SerializeField]
    public Coroutine getDrawTimeRutine;

    [SerializeField]
    public Coroutine sowResultRutine;

    [SerializeField]
    public int selectedValue = 10;

    /// <summary>
    /// Game id sent with almost every request and passed to the account, reprint and cancel
    /// dialogs.
    /// </summary>
    [SerializeField]
    public string gm_id = "4";

    /// <summary>
    /// Room id used by joinGameRoom and leaveGameRoom; joinGameRoom2 joins a second room named
    /// after variables.GAME_NAME.
    /// </summary>
    [SerializeField]
    public string roomId = "SoratGame";

    [SerializeField]
    public Coroutine getBarcodeLenRutine;

    /// <summary>
    /// Lets changeTimer play its opening sound only on its first call; gameStart also clears it.
    /// </summary>
    [SerializeField]
    public bool isFirstTime = true;

    /// <summary>
    /// Required length of a claim barcode typed by the user, kept as a string; getBarcodeLength
    /// replaces it with the server's value and btnClaimClicked parses it with int.Parse.
    /// </summary>
    [SerializeField]
    public string barcodelen = "17";

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // Only the first instance registers itself; a later instance still runs the rest of Awake.
        if (sm == null)
        {
            sm = this;
        }
        // Disables the play buttons and clears any bets before Start runs, so nothing can be
        // played before the first draw time arrives.
        gameStop();
    }

    // Start is called before the first frame update
    private void Start()
    {
        // These helpers are created here rather than in field initializers, so methods that touch
        // them must not run before Start.
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new Printer();
        startTime = System.DateTime.Now;
        // UpdateDateTimeAndTimer is called once per second from the first frame, measured from
        // startTime set just above.
        InvokeRepeating("UpdateDateTimeAndTimer", 0f, 1.0f);

        btnAccountInfo.onClick.AddListener(btnAccountClicked);
        btnCancelInfo.onClick.AddListener(btnCancelClicked);
        btnReprintInfo.onClick.AddListener(btnReprintClicked);
        btnPrint.onClick.AddListener(btnPrintClicked);
        btnReset.onClick.AddListener(btnResetClicked);
        btnAllClaim.onClick.AddListener(btnAllClaimClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
        // The user info, result history and barcode length requests start together and finish in
        // any order; each writes different fields.
        getUserInfoRutine = StartCoroutine(getUserInfo());
        getResultRutine = StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        // Fills the printer list and shows the default printer name before the round starts.
        setPrinterName();
        // Runs after the requests above start: it stops the getResults run started at 357 and
        // starts a fresh one, and starts getDrawTime, which begins the countdown.
        gameStart();
    }

    public void ConnectionSocket()
    {
        // A new socket is created on each call; both room joins are emitted right after
        // ConnectSocket returns.
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }

    public void gameStop()
    {
        // Turns off the play buttons, closes betting, and clears isGameNowStop so the next
        // gameStart runs its body again.
        disableAllButton();
        isGameStart = false;
        isGameNowStop = false;
        // Clears the pending bets and reloads the balance from storage, since bets from a stopped
        // game cannot be submitted.
        btnResetClicked();
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
    }

    public void gameStart()
    {
        // The guard makes gameStart run once per gameStop; a second call while isGameNowStop is
        // true does nothing.
        if (!isGameNowStop)
        {
            isGameNowStop = true;
            isFirstTime = false;
            btnResetClicked();
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            // remain_sec is zeroed so no countdown value survives until getDrawTime supplies a new
            // one.
            remain_sec = 0;
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
            // Both coroutines are restarted fresh; stopping the old handles first keeps a single
            // draw-time poll and a single results fetch running.
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            getResultRutine = StartCoroutine(getResults());
        }
    }

    public void setPrinterName()
    {
        // Printer names are read by index from 0 to GetPrinterCount minus 1; with a count of 0 the
        // list stays empty and the label is not touched.
        int printerCount = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < printerCount; i++)
        {
            string printerName = printer.GetPrinterName(i);
            printers.Add(printerName);
        }
        if (printerCount > 0)
        {
            // The shown name is the printer's default, not an entry picked from the printers list.
            string defPrinter = printer.GetDefaultPrinterName();
            printersname = defPrinter;
            printerNameText.text = printersname;
        }
    }

    private void UpdateDateTimeAndTimer()
    {
        TimeSpan elapsedTime = DateTime.Now - startTime;
        DateTime.Now.ToString("hh:mm tt");
        string.Format("{0:D2}:{1:D2}", elapsedTime.Minutes, elapsedTime.Seconds);
    }

    private void btnScrollClicked()
    {
        // UnityEngine.Random.Range with integers excludes the upper bound, so resultNumber is 1 to
        // 11 and resultEx is 0 to 9.
        int resultNumber = UnityEngine.Random.Range(1, 12);
        int resultEx = UnityEngine.Random.Range(0, 10);
        print("Result Number : " + resultNumber + " Result Ex: " + resultEx);
        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
    }

    public void joinGameRoom()
    {
        print("Join New Room");
        RoomData roomData = new RoomData
        {
            roomId = roomId,
            message = "join BullRace"
        };
        // Serializing RoomData and deserializing it without a target type gives a Newtonsoft JSON
        // object, which is what EmitData receives as the payload.
        object valueData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(roomData));
        gameSocketf.EmitData("joinRoom", valueData);
    }

    public void leaveGameRoom()
    {
        RoomData roomData = new RoomData
        {
            roomId = roomId,
            message = "leave BullRace"
        };
        // Same round trip as joinGameRoom, with the leave event and message.
        object valueData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(roomData));
        gameSocketf.EmitData("leaveRoom", valueData);
    }

    public void joinGameRoom2()
    {
        print("Join New Room");
        RoomData roomData = new RoomData
        {
            roomId = variables.GAME_NAME,
            message = variables.GAME_NAME + " JOIN ROOM"
        };
        // Joins the room named by variables.GAME_NAME, alongside the roomId room joined by
        // joinGameRoom.
        object valueData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(roomData));
        gameSocketf.EmitData("joinRoom", valueData);
    }

    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        // Each click creates a new dialog under DialogHolder from the prefab and passes it the
        // game id.
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }

    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        // The reprint dialog gets the current slot so it can work on tickets of this draw.
        dialog.GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        // The cancel dialog also gets isGameStart, so it knows whether betting is still open.
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id, isGameStart);
    }

    private void btnResetClicked()
    {
        SoundManager.sm.playSound(0);
        // Clears the running totals and barcode first, so a new barcode is drawn for the next bet.
        totalPlayCount = 0;
        barcode = "";
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        // Each button's own stake is reset before resetCounter sums them, so the total text reads
        // zero after a reset.
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<SrNumButtons>().resetPlay();
        }
        resetCounter();
        // Reloads the balance from the stored user record, which undoes the local deductions made
        // by addPlayedListForPlay.
        setPlayerINfo();
    }

    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        // The print button stays disabled until the connectivity check and the checks below decide
        // an outcome; every failing branch turns it back on.
        btnPrint.interactable = false;
        StartCoroutine(checkInternetConnection(delegate(bool isConnected)
        {
            if (isConnected)
            {
                if (isGameStart)
                {
                    // A fresh barcode is drawn for this submission, independent of the one
                    // addPlayedListForPlay may have drawn.
                    barcode = NextBarcodeNumber().ToString();
                    // The bet list is rebuilt from the buttons' current playValue, so what is
                    // submitted matches the board even if the incremental list differs.
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();
                    int totalpoint = 0;
                    PlayerModel userInfo = localStorage.getUsers();
                    // Buttons with a playValue of 0 are skipped; each other button adds one
                    // PlayModel and its value to totalpoint. Example: buttons at 10, 0 and 20 give
                    // two entries and a totalpoint of 30.
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        int playValue = playButtons[i].transform.GetComponent<SrNumButtons>().playValue;
                        if (playValue != 0)
                        {
                            string cardName = playButtons[i].transform.GetComponent<SrNumButtons>().cardName;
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
                            totalpoint += playValue;
                        }
                    }
                    if (playedGameList.Count > 0)
                    {
                        // Submission goes ahead only when the saved balance covers the stakes
                        // summed from the buttons. Otherwise the "Insufficient Balance" message is
                        // shown.
                        if (int.Parse(userInfo.point) >= totalpoint)
                        {
                            // Betting and the play buttons are locked before the request starts,
                            // so stakes cannot change while it is in flight.
                            btnPrint.interactable = false;
                            barcode = "";
                            isGameStart = false;
                            disableAllButton();
                            if (getPlayGameRutine != null)
                            {
                                StopCoroutine(getPlayGameRutine);
                            }
                            // Only one submission coroutine runs; a previous one is stopped first.
                            getPlayGameRutine = StartCoroutine(playGameNow());
                        }
                        else
                        {
                            // The stored balance is a string; int.Parse throws if it is not a
                            // whole number.
                            betInfoText.text = "Sorry Insufficient Balance";
                            btnPrint.interactable = true;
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
                    // isGameStart is false once the countdown reaches 10 seconds or the game ends,
                    // which is reported as the timer being over.
                    betInfoText.text = "Sorry Timer Over";
                    btnPrint.interactable = true;
                }
            }
            else
            {
                // The connectivity check failed, so nothing was submitted and the board is
                // unlocked for another try.
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnPrint.interactable = true;
                enableAllButton();
            }
        }));
    }

    /// <summary>
    /// Returns a cryptographically random nine-digit number used as a ticket barcode.
    /// </summary>
    private static int NextBarcodeNumber()
    {
        // range is 999999999 minus 111111111, which is 888888888, so results run from 111111111 to
        // 999999998 and always have nine digits and fit in an int.
        const uint min = 111111111u;
        const uint range = 999999999u - min;
        // limit is the largest multiple of range that fits in a uint: 4294967295 mod 888888888 is
        // 738411743, so limit is 3555555552, four whole copies of range.
        uint limit = uint.MaxValue - uint.MaxValue % range;
        byte[] bytes = new byte[4];
        uint value;
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
        {
            // Draws below limit are kept, so every remainder modulo range is equally likely; about
            // 17 percent of draws land at or above limit and are redrawn.
            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            }
            while (value >= limit);
        }
        return (int)(min + value % range);
    }

    public void disableAllButton()
    {
        // Only the play buttons are affected; chip buttons and the print button keep their state.
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].interactable = false;
        }
    }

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
        // The message remains on screen if the request fails or the server does not answer
        // "success".
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Posts the game and user ids to drawClaimAll; only a "success" code updates the screen.
    /// </summary>
    private IEnumerator drawAllClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return www.SendWebRequest();
        // On a network error only the log is written and the coroutine ends.
        if (www.error != null)
        {
            print(www.error);
            yield break;
        }
        print("All Draw Info: " + www.downloadHandler.text);
        if (JsonUtility.FromJson<Response>(www.downloadHandler.text).code == "success")
        {
            // Winnings have been claimed, so the shown win total is zeroed and the stored balance
            // is refreshed through sgetUserInfo.
            totalWinText.text = "0";
            betInfoText.text = "";
            openPopup("All", "All Claim Success !", "", "");
            sgetUserInfo();
        }
    }

    public void btnCloseClicked()
    {
        // Plays sound 10 and loads the Lobby scene; this object and its coroutines end with the
        // current scene.
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");
    }

    public void btnClaimClicked()
    {
        // The typed barcode must have exactly the server-given length; barcodelen is parsed on
        // every click, so a non-numeric value throws here.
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

    public void addInPlayedList(string pred)
    {
        // Removes entries equal to pred and then appends it, so the latest pred is last in the
        // list.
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
    /// Takes point off the entry for pred; an entry whose stake would drop to zero or below is
    /// removed. Example: an entry at "30" with point "10" becomes "20", and with point "30" it is
    /// removed.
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
                // The running total drops by point for each matching entry, even when the entry
                // held less than point.
                totalPlayCount -= int.Parse(point);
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
                    // The reduced stake is written back as a string, and the date and time fields
                    // are refreshed with the current time and draw.
                    playedGameList[i].point = (int.Parse(playedGameList[i].point) - int.Parse(point)).ToString();
                    playedGameList[i].date = curDate;
                    playedGameList[i].time = curTime;
                    playedGameList[i].draw_date = draw_date;
                    playedGameList[i].draw_time = draw_time;
                }
            }
        }
        // The shown total is recomputed from the buttons' values, not from playedGameList.
        resetCounter();
    }

    /// <summary>
    /// Adds points to the bet on pred, merging into an existing entry for the same prediction or
    /// appending a new one. Example: an entry for pred at "20" plus points "10" becomes "30".
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        // The local balance is reduced at once so the player sees the deduction before submitting;
        // btnResetClicked restores it from storage.
        point -= int.Parse(points);
        totalPlayCount += int.Parse(points);
        PlayerModel userInfo = localStorage.getUsers();
        int index = 0;
        bool isPresent = false;
        // A barcode is drawn on the first stake after a reset and reused for later stakes until
        // barcode is cleared.
        if (barcode == "")
        {
            barcode = NextBarcodeNumber().ToString();
        }
        // The search stops at the first entry for pred, so only that entry is updated.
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
            playedGameList[index].point = (int.Parse(playedGameList[index].point) + int.Parse(points)).ToString();
            playedGameList[index].date = curDate;
            playedGameList[index].time = curTime;
            playedGameList[index].draw_date = draw_date;
            playedGameList[index].draw_time = draw_time;
        }
        else
        {
            PlayModel playModel = new PlayModel
            {
                barcode = barcode,
                ur_id = userInfo.ur_id,
                gm_id = gm_id,
                slote_id = slote_id,
                pred_game = pred,
                point = points,
                date = curDate,
                time = curTime,
                draw_date = draw_date,
                draw_time = draw_time
            };
            playedGameList.Add(playModel);
        }
        // Shows the reduced local balance rather than the stored one.
        balanceText.text = point.ToString();
        resetCounter();
    }

    public void resetCounter()
    {
        // Sums every play button's current playValue; with no buttons the shown total is 0.
        int total = 0;
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                total += playButtons[i].transform.GetComponent<SrNumButtons>().playValue;
            }
        }
        totalPlayText.text = total.ToString();
    }

    public void setSelectedButton()
    {
        // Tells each chip button to refresh its selected state.
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<SrChipButtons>().setSelectedButton();
        }
    }

    private IEnumerator playGameNow()
    {
        // Clears the barcode and closes betting for the time the request is in flight.
        barcode = "";
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        // The bets are serialized before btnResetClicked clears playedGameList, so jsonData still
        // holds them.
        string jsonData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", jsonData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        // Resets the board and reloads the balance from storage before the request returns.
        btnResetClicked();
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest();
        // A network error reopens the board so the player can try again; nothing else changes.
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
            yield break;
        }
        Debug.Log(www.downloadHandler.text);
        Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
        // The server's "success" code means the bets were stored; any other code is shown as a
        // failed bet.
        if (response.code == "success")
        {
            isPlayedGame = true;
            betInfoText.text = "Bet Submit Success";
            btnResetClicked();
            // Betting is reopened after a successful bet, so the player can place more bets for
            // the same slot.
            isGameStart = true;
            btnPrint.interactable = true;
            enableAllButton();
            // A ticket is printed only when the stored print setting is on; the response's
            // message, extaData and extraInfo are passed as the barcode, slot id and date for the
            // reprint request.
            if (localStorage.getPrint())
            {
                if (getPrintRutine != null)
                {
                    StopCoroutine(getPrintRutine);
                }
                getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
            }
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            // Refreshes the stored user record so the balance reflects the accepted bet.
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

    /// <summary>
    /// Fetches the stored ticket for a barcode from getDrawRePrint and prints it through
    /// ReprintTicket, which then reloads the scene.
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
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm);
        yield return www.SendWebRequest();
        // On failure nothing is printed and the scene is not reloaded.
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
    /// Prints a ticket from playedGameList with the current draw, the total stake and a barcode
    /// image from the first entry's barcode; the list must hold at least one entry.
    /// </summary>
    public void PrintTicket()
    {
        PlayerModel userInfo = localStorage.getUsers();
        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D texture = barcodeGenerator.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");
        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        string printDate = now.ToString("dd-MM-yyyy") + " " + now.ToString("hh:mm:ss");
        // The total is the sum of all stakes, parsed from their strings; a non-numeric point
        // throws.
        int total = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            total += int.Parse(playedGameList[i].point);
        }
        // Positions below are x and y on the page; header lines step down from y 5 to 30 and the
        // column heads sit on y 35.
        printer.StartDocument();
        printer.SetPrintPosition(1f, 5f);
        printer.SetTextFontFamily("Times New Roman");
        printer.SetTextFontSize(2.2f);
        printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 9f);
        printer.SetTextFontFamily("Arial");
        printer.SetTextFontSize(2.7f);
        printer.SetTextColor(Color.black);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 13f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 17f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME NAME: TITLI SORAT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 21f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 25f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + printDate, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 30f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + total, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        // Three pairs of prediction and points columns start at x 1, 14 and 28, with the points
        // heads at 7, 21 and 35.
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(7f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(14f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(21f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(28f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(35f, 35f);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        // Bets fill the grid three per row starting at y 40, and each new row moves 4 lower.
        int row = 40;
        int column = 1;
        int cnt = 0;
        for (int j = 0; j < playedGameList.Count; j++)
        {
            // After three entries the row moves down and the column returns to 1.
            if (cnt == 3)
            {
                cnt = 0;
                row += 4;
                column = 1;
            }
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[j].pred_game, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            // Column 1 is treated as 0 before adding 7, so the first pair lands at x 1 and 7 and
            // later pairs at 14 and 21, then 28 and 35. Example: entry one prints at 1 and 7,
            // entry two at 14 and 21, entry three at 28 and 35, and entry four starts a new row at
            // x 1.
            if (column == 1)
            {
                column = 0;
            }
            column += 7;
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[j].point, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            column += 7;
            cnt++;
        }
        // The barcode image goes 9 below the last row, its digits 7 lower, and a trailing ".." 15
        // below that.
        row += 9;
        printer.SetPrintPosition(1f, row);
        printer.PrintTexture(texture, 40f, 7f);
        row += 7;
        printer.SetPrintPosition(8f, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        row += 15;
        printer.SetPrintPosition(5f, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.EndDocument();
        // After printing, the barcode is cleared and each entry's date and time fields are set to
        // the print time and current draw before btnResetClicked clears the board.
        barcode = "";
        for (int k = 0; k < playedGameList.Count; k++)
        {
            playedGameList[k].barcode = playedGameList[k].barcode;
            playedGameList[k].ur_id = playedGameList[k].ur_id;
            playedGameList[k].gm_id = playedGameList[k].gm_id;
            playedGameList[k].slote_id = playedGameList[k].slote_id;
            playedGameList[k].pred_game = playedGameList[k].pred_game;
            playedGameList[k].point = playedGameList[k].point;
            playedGameList[k].date = curDate;
            playedGameList[k].time = curTime;
            playedGameList[k].draw_date = draw_date;
            playedGameList[k].draw_time = draw_time;
        }
        btnResetClicked();
    }

    /// <summary>
    /// Prints a ticket from the server's bet records for one barcode when printing is enabled, then
    /// reloads the scene whether or not it printed.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        if (localStorage.getPrint())
        {
            // JsonUtility cannot read a top-level JSON array, so the array is wrapped in an object
            // with a betInfoModels field before parsing.
            betInfoModelList betInfoModelList = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
            PlayerModel userInfo = localStorage.getUsers();
            BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
            // The barcode, dates and slot come from the first record, so printData must hold at
            // least one record.
            Texture2D texture = barcodeGenerator.GenerateBarcode(betInfoModelList.betInfoModels[0].bar_code, 500, 30);
            Debug.Log("Why on earh is this never called?");
            // DateTime.Parse reads p_date and p_time with the current culture and throws on text
            // it cannot read.
            DateTime pDate = DateTime.Parse(betInfoModelList.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(betInfoModelList.betInfoModels[0].p_time);
            pDate.ToString("yyyy-MM-dd\\Z");
            pTime.ToString("HH:mm:ss\\Z");
            // The ticket time joins the record's date as dd-MM-yyyy with its time on a 12-hour
            // clock with AM or PM.
            string printDate = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");
            int total = 0;
            // The printed total sums every record's point; a non-numeric point throws.
            for (int i = 0; i < betInfoModelList.betInfoModels.Length; i++)
            {
                total += int.Parse(betInfoModelList.betInfoModels[i].point);
            }
            printer.StartDocument();
            printer.SetPrintPosition(1f, 5f);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 9f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 13f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 17f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            // This layout has one more header line than PrintTicket, the slot id, so the column
            // heads move to y 40 and the grid starts at 45.
            printer.PrintText("GAME ID : SORAT GAME", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 21f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME ID :  " + betInfoModelList.betInfoModels[0].slote_id, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 25f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + betInfoModelList.betInfoModels[0].p_date_time, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 30f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + printDate, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 35f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + total, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(7f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(14f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(21f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(28f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NO", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(35f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("PNT", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            int row = 45;
            int column = 1;
            int cnt = 0;
            // Uses the same three-per-row grid and column stepping as PrintTicket.
            for (int j = 0; j < betInfoModelList.betInfoModels.Length; j++)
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
                printer.PrintText(betInfoModelList.betInfoModels[j].pred_game, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
                if (column == 1)
                {
                    column = 0;
                }
                column += 7;
                printer.SetPrintPosition(column, row);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(betInfoModelList.betInfoModels[j].point, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
                column += 7;
                cnt++;
            }
            row += 9;
            printer.SetPrintPosition(1f, row);
            printer.PrintTexture(texture, 40f, 7f);
            row += 7;
            printer.SetPrintPosition(8f, row);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(betInfoModelList.betInfoModels[0].bar_code, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            row += 15;
            printer.SetPrintPosition(5f, row);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();
        }
        // Reloading the active scene resets all state and coroutines for the next round.
        RestartGame();
    }

    /// <summary>
    /// Prints an account summary from the values passed in, only when the stored print setting is
    /// on; the values are printed as given, not computed here.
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
            printer.PrintText("For Amusement Only", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 9f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES ?? "", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 13f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Titli Sorat", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 17f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 21f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("From Date :  " + dateFrom, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 25f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("To Date :  " + dateTo, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 30f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("Sales Point :  " + totalPlay, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 35f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Win Point :  " + totalWin, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 40f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Net Total :  " + netTotal, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 45f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Comm Point :  " + comm, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1f, 50f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("NTP Point :  " + net, 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            // The closing ".." sits at y 65, lower than the last summary line at 50.
            printer.SetPrintPosition(1f, 65f);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0f, 0f, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();
        }
    }

    public void sgetUserInfo()
    {
        // Stops a running user-info request before starting a new one, so only one writes the
        // stored record.
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
    }

    /// <summary>
    /// Posts the stored user id to getUserByUserid and saves the returned record as the new stored
    /// user.
    /// </summary>
    private IEnumerator getUserInfo()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return www.SendWebRequest();
        // On a network error the stored record and balance stay as they were.
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (getUserInfoRutine != null)
            {
                StopCoroutine(getUserInfoRutine);
            }
            yield break;
        }
        PlayerModel infoResponse = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
        // The saved record is read back by setPlayerINfo, so the balance shown matches the server.
        localStorage.saveUsers(infoResponse);
        setPlayerINfo();
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        // A blocked flag of "1" sends the player back to the Login scene.
        if (infoResponse.is_blocked == "1")
        {
            SceneManager.LoadScene("Login");
        }
    }

    public void setPlayerINfo()
    {
        // A new LocalStorage is created on each call before reading the stored user.
        localStorage = new LocalStorage();
        DateTime now = DateTime.Now;
        // draw_date is reset to today as dd-MM-yyyy; later server values from nowGameStart or
        // changeTimer replace it.
        draw_date = now.ToString("dd-MM-yyyy");
        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        // point is parsed from the stored string; int.Parse throws if it is not a whole number.
        point = int.Parse(userInfo.point);
    }

    /// <summary>
    /// Asks getResults for the last 20 results of this game and rebuilds the history list and the
    /// large result display.
    /// </summary>
    private IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "20");
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
            yield break;
        }
        // The response is a JSON array, wrapped in an object with a gameResultData field so
        // JsonUtility can parse it.
        GameResultModel gameResultModel = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");
        // Destroy only takes effect at the end of the frame, so childCount stays the same while
        // this loop runs over every old box.
        for (int i = 0; i < resultContainer.transform.childCount; i++)
        {
            Destroy(resultContainer.transform.GetChild(i).gameObject);
        }
        for (int j = 0; j < gameResultModel.gameResultData.Length; j++)
        {
            // One box per result is created in response order, and its index j is passed to the
            // box.
            GameObject resBox = Instantiate(ResBox, resultContainer.transform);
            resBox.transform.GetComponent<SoratResBox>().setResult(gameResultModel.gameResultData[j].date_g, gameResultModel.gameResultData[j].result_no, gameResultModel.gameResultData[j].ex, j);
            // Only the first entry sets the large result images, number and multiplier text.
            if (j == 0)
            {
                // result_no is 1-based: result 5 selects index 4 in each sprite list.
                resImg.sprite = resImagesList[int.Parse(gameResultModel.gameResultData[j].result_no) - 1];
                resImage.sprite = resImageList[int.Parse(gameResultModel.gameResultData[j].result_no) - 1];
                numImage.sprite = numImageList[int.Parse(gameResultModel.gameResultData[j].result_no) - 1];
                res.text = gameResultModel.gameResultData[j].result_no;
                // An empty ex is shown as "1x" with the first multiplier sprite; otherwise ex
                // selects index ex minus 1, so "3" shows "3x" with index 2.
                if (gameResultModel.gameResultData[j].ex == "")
                {
                    resType.text = "1x";
                    exImage.sprite = exImageList[0];
                }
                else
                {
                    resType.text = gameResultModel.gameResultData[j].ex + "x";
                    exImage.sprite = exImageList[int.Parse(gameResultModel.gameResultData[j].ex) - 1];
                }
            }
        }
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
    }

    /// <summary>
    /// Opens betting for a new slot from a GameResponse: it clears all bets and the buttons'
    /// stakes, takes the slot and draw date and time, and refreshes the user record.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            // clearPlay is used here, while btnResetClicked calls resetPlay on each button.
            playButtons[i].transform.GetComponent<SrNumButtons>().clearPlay();
        }
        SoundManager.sm.playSound(6);
        playedList.Clear();
        playedList = new List<string>();
        slote_id = gameResponse.slote_id;
        draw_date = gameResponse.draw_date;
        draw_time = gameResponse.draw_time;
        // The timer text shows "00" until the next changeTimer or startTimer tick.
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
    /// Updates the countdown from a seconds string and its slot and draw values. Example: sec "75"
    /// gives 1 minute and 15 seconds and shows "01:15".
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
        // Only the first call plays an opening sound: sound 7 under 10 seconds, otherwise sound 6.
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
        // sec is parsed as a whole number of seconds; a non-numeric value throws.
        int minutes = int.Parse(sec) / 60;
        int seconds = int.Parse(sec) % 60;
        string displaySec = minutes.ToString("00") + ":" + seconds.ToString("00");
        // A new slot id replaces the current one and updates the shown game id.
        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
        // At exactly "10" betting closes and the play buttons are disabled; the check compares
        // strings, so only the exact text "10" matches this branch.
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
        // Below 10 seconds sound 1 plays on every call.
        if (int.Parse(sec) < 10)
        {
            SoundManager.sm.playSound(1);
        }
        timerText.text = displaySec;
    }

    public void gameEnd(GameResponse gameResponse)
    {
        // Closes betting and shows the closed message; the play buttons keep their state.
        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }

    /// <summary>
    /// Takes a result from a GameResultResponse and starts the reveal animation for it.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string result_no = gameResultResponse.result_no;
        // This local slote_id hides the field; the field keeps its value and the response's slot
        // goes only to the animation and win check.
        string slote_id = gameResultResponse.slote_id;
        predNum = int.Parse(result_no);
        // An ex of "0" is stored as an empty bonus, anything else as given.
        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }
        int multiplier = 1;
        // Empty and "0" both mean a 1x multiplier; other values are parsed, so "3" gives 3.
        if (gameResultResponse.ex == "" || gameResultResponse.ex == "0")
        {
            multiplier = 1;
        }
        else
        {
            multiplier = int.Parse(gameResultResponse.ex);
        }
        // Stops a running reveal so two animations do not write the same images.
        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
        spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(gameResultResponse.result_no), multiplier, slote_id));
    }

    /// <summary>
    /// resultNumber and multiplier are 1-based. resultNumber must be between 1 and the number of
    /// result sprites, and multiplier between 1 and the number of multiplier sprites. Example: result 5 at 2x uses resImageList[4]
    /// and exImageList[1] and shows "2X".
    /// </summary>
    private IEnumerator resultScrollAnimation(int resultNumber, int multiplier, string sl_id)
    {
        // The scrolling images show while the final result box is hidden.
        isWheelRun = true;
        resScollImage.SetActive(value: true);
        numScollImage.SetActive(value: true);
        exScollImage.SetActive(value: true);
        FinalResBox.SetActive(value: false);
        SoundManager.sm.playSound(8);
        // After 0.5 seconds the final sprites are set behind the scrolling images, then the scroll
        // keeps running for 8 more seconds.
        yield return new WaitForSeconds(0.5f);
        resImage.sprite = resImageList[resultNumber - 1];
        numImage.sprite = numImageList[resultNumber - 1];
        exImage.sprite = exImageList[multiplier - 1];
        yield return new WaitForSeconds(8f);
        // About 8.5 seconds after the start the scroll stops and the final result box shows.
        isWheelRun = false;
        FinalResBox.SetActive(value: true);
        resImg.sprite = resImagesList[resultNumber - 1];
        res.text = resultNumber.ToString();
        resType.text = multiplier + "X";
        resScollImage.SetActive(value: false);
        numScollImage.SetActive(value: false);
        exScollImage.SetActive(value: false);
        // The win check runs for the slot passed in, not for the current slote_id.
        StartCoroutine(checkWin(sl_id));
        // isWheelRun was cleared above, so this re-enables the play buttons.
        if (!isWheelRun)
        {
            enableAllButton();
        }
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        // Reloads the history so the revealed result appears in the list.
        getResultRutine = StartCoroutine(getResults());
        if (spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }
    }

    /// <summary>
    /// Logs out locally when a message names this user in its code field with a different device id
    /// in its message field.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);
        string userid = localStorage.getUsers().userid;
        string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
        // The device id from SystemInfo.deviceUniqueIdentifier must differ from the one in the
        // message; the same user on this device stays logged in.
        if (userid == response.code && deviceUniqueIdentifier != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    public void getResult()
    {
        // Public way to restart the history fetch without running two at once.
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());
    }

    /// <summary>
    /// Posts user, game and slot to checkWin, shows the returned code as the total win, then
    /// refreshes the user record.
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
            yield break;
        }
        Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
        print("Win Text:- " + response.code);
        // The code field carries the win total here, not a status word.
        totalWinText.text = response.code;
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
    }

    public void drawClaimIn()
    {
        // Accepts only nine characters, the length of barcodes from NextBarcodeNumber, unlike
        // btnClaimClicked, which uses barcodelen.
        if (barcodeInput.text != "" && barcodeInput.text.Length == 9)
        {
            StartCoroutine(drawClaim());
        }
    }

    /// <summary>
    /// Posts the typed barcode to drawClaim and shows a popup for the outcome.
    /// </summary>
    private IEnumerator drawClaim()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", userInfo.ur_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm);
        yield return www.SendWebRequest();
        // On a network error the typed barcode is kept and no popup opens.
        if (www.error != null)
        {
            print(www.error);
            yield break;
        }
        Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
        // The input is cleared once the server answers, whatever the outcome.
        barcodeInput.text = "";
        string prizeval = "";
        // Each known code maps to a message; an unknown code leaves prizeval empty.
        if (response.code == "success")
        {
            // A win refreshes the stored balance; the win amount comes from the message field.
            sgetUserInfo();
            prizeval = "Wining Point : " + response.message;
        }
        else if (response.code == "exist")
        {
            prizeval = "Barcode Already Claimed";
        }
        else if (response.code == "invalid")
        {
            prizeval = "Invalid Barcode.. try another";
        }
        else if (response.code == "waiting")
        {
            prizeval = "Waiting For Result";
        }
        else if (response.code == "loss")
        {
            prizeval = "Better luck Next time..";
        }
        else if (response.code == "cancel")
        {
            prizeval = "Ticket Cancel";
        }
        if (response.code == "success")
        {
            openPopup("Win", prizeval, "", "");
        }
        else
        {
            // For claim outcomes other than success, message and extaData fill the prize and date
            // lines, which claimAnimation hides when empty.
            openPopup("Claim", prizeval, response.message, response.extaData);
        }
    }

    /// <summary>
    /// Asks getDrawTime for the current slot and, once a draw time arrives, starts the countdown.
    /// </summary>
    private IEnumerator getDrawTime()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm);
        yield return www.SendWebRequest();
        // A network error retries after 0.5 seconds by starting a new run and ending this one.
        if (www.error != null)
        {
            print(www.error);
            yield return new WaitForSeconds(0.5f);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            yield break;
        }
        print(www.downloadHandler.text);
        DrawModel drawModel = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);
        // An empty draw time also retries after 0.5 seconds.
        if (drawModel.draw_time == "")
        {
            yield return new WaitForSeconds(0.5f);
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            getDrawTimeRutine = StartCoroutine(getDrawTime());
        }
        else if (drawModel.draw_time == "not_start")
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
            slote_id = drawModel.slote_id;
            gameIdText.text = slote_id;
            // remain_sec is parsed from the server string; a non-numeric value throws.
            remain_sec = int.Parse(drawModel.remain_sec);
            isGameStart = true;
            draw_time = drawModel.draw_time;
            drawTimeText.text = drawModel.draw_time;
            // The play buttons stay disabled while a result is being revealed.
            if (!isWheelRun)
            {
                enableAllButton();
            }
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            // Restarts the countdown so one timer runs for the new slot.
            startTimerCorutine = StartCoroutine(startTimer());
        }
    }

    private IEnumerator startTimer()
    {
        // The draw-time poll that started this timer is stopped while the countdown runs; it is
        // restarted after the loop.
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        // The loop runs final_sec + 1 times and shows remain_sec before decrementing it. For a
        // remain_sec of 75, the first tick shows "01:15" and the last shows "00:00". The slot is
        // kept too: the next draw's slot can reach slote_id before the countdown ends.
        int final_sec = remain_sec;
        string sl_id = slote_id;
        // Each pass shows remain_sec as mm:ss from TimeSpan, decrements it, then checks the
        // betting cutoff.
        for (int i = 0; i <= final_sec; i++)
        {
            string display_mins = "";
            string display_sec = "";
            if (TimeSpan.FromSeconds(remain_sec).Hours.ToString().Length == 1)
            {
                _ = "0" + TimeSpan.FromSeconds(remain_sec).Hours;
            }
            else
            {
                _ = TimeSpan.FromSeconds(remain_sec).Hours;
            }
            if (TimeSpan.FromSeconds(remain_sec).Minutes.ToString().Length == 1)
            {
                display_mins = "0" + TimeSpan.FromSeconds(remain_sec).Minutes;
            }
            else
            {
                display_mins = TimeSpan.FromSeconds(remain_sec).Minutes.ToString();
            }
            if (TimeSpan.FromSeconds(remain_sec).Seconds.ToString().Length == 1)
            {
                display_sec = "0" + TimeSpan.FromSeconds(remain_sec).Seconds;
            }
            else
            {
                display_sec = TimeSpan.FromSeconds(remain_sec).Seconds.ToString();
            }
            timerText.text = display_mins + ":" + display_sec;
            remain_sec--;
            // The check follows the decrement, so with remain_sec at 11 the player sees "00:11"
            // and betting closes on that tick. Every later tick disables the buttons again and
            // plays sound 1.
            if (remain_sec <= 10)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);
            }
            // Pending bets are cleared once, on the tick that reaches 10, and the balance is
            // reloaded from storage.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }
            // The wait is skipped after the pass with i equal to final_sec minus 1. For a
            // final_sec of 75, "00:01" is replaced by "00:00" in the same frame and a one-second
            // wait follows the last pass.
            if (i != final_sec - 1)
            {
                yield return new WaitForSeconds(1f);
            }
        }
        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        // Asks for the result of the slot saved before the loop, then starts polling for the next
        // draw time.
        StartCoroutine(getRewinRes(sl_id));
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());
    }

    /// <summary>
    /// Posts user, game and slot to getRewinRes; the response carries the result number in code,
    /// the multiplier in message and the win total in extaData.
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
            yield break;
        }
        print(www.downloadHandler.text);
        Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
        // While the result is not ready, a new request starts at once with no delay and this run
        // ends.
        if (response.code == "waiting")
        {
            StartCoroutine(getRewinRes(sl_id));
            yield break;
        }
        int multiplier = 1;
        // An empty or "0" message means a 1x multiplier; other values are parsed. Example: message
        // "2" with code "5" reveals result 5 at 2x.
        multiplier = (response.message != "" && response.message != "0") ? int.Parse(response.message) : 1;
        spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(response.code), multiplier, sl_id));
        if (sowResultRutine != null)
        {
            StopCoroutine(sowResultRutine);
        }
        // The win total is shown later, so the previous one stays visible during most of the
        // reveal.
        sowResultRutine = StartCoroutine(ShowResultWin(response.extaData));
    }

    private IEnumerator ShowResultWin(string totalWin)
    {
        // Waits 7 seconds, which is before the reveal's final box shows at about 8.5 seconds.
        yield return new WaitForSeconds(7f);
        totalWinText.text = totalWin;
        if (sowResultRutine != null)
        {
            StopCoroutine(sowResultRutine);
        }
    }

    private void OnApplicationFocus(bool focus)
    {
        // Regaining focus reloads the scene, so the round state is rebuilt from the server.
        if (focus)
        {
            print("Come in ");
            RestartGame();
        }
        else
        {
            print("Come Out ");
            // Losing focus stops the countdown and clears pending bets, and the balance is
            // reloaded from storage.
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            btnResetClicked();
        }
    }

    private IEnumerator checkInternetConnection(Action<bool> action)
    {
        // Requests a fixed external web page with the legacy WWW class; any error counts as no
        // connection.
        WWW www = new WWW("http://google.com");
        yield return www;
        // The callback runs once, after the request finishes, with true only when no error was
        // reported.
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
    /// Posts the user id to getBarcodeLen and stores the returned code as the required claim
    /// barcode length.
    /// </summary>
    private IEnumerator getBarcodeLength()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getBarcodeLen/", wWWForm);
        yield return www.SendWebRequest();
        // On failure barcodelen keeps its previous value, "17" unless an earlier call changed it.
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
            yield break;
        }
        Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
        barcodelen = response.code;
        StopCoroutine(getBarcodeLenRutine);
    }

    public void RestartGame()
    {
        // Reloads the active scene by its build index; this object and all its coroutines end with
        // it.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void openInternetPopup()
    {
        // Shows the overlay, fades its image to half opacity over 0.25 seconds and scales the
        // panel to full size over 0.3 seconds.
        InternetPopupInfo.SetActive(value: true);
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
        // Shrinks and fades the bet popup, then waits 0.5 seconds so the 0.3-second tweens finish
        // before the object is hidden.
        NetPopupBet.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(value: false);
    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }

    private IEnumerator closeInternetPoup()
    {
        // Same closing sequence as closeInternetPoupBet, for the connection popup.
        NetPopup.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(value: false);
    }

    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        // Runs the popup as a coroutine so it can stay on screen and close by itself.
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// Shows one of three panels for 2 seconds: "All" for a claim of all winnings, "Win" for a
    /// winning barcode, and any other info for a claim result.
    /// </summary>
    private IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(value: true);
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
            // The prize and date lines are only shown when their text is not empty.
            if (prizeval == "")
            {
                prizeValueOBJ.SetActive(value: false);
            }
            else
            {
                prizeValueOBJ.SetActive(value: true);
            }
            if (datetime == "")
            {
                dateTimeOBJ.SetActive(value: false);
            }
            else
            {
                dateTimeOBJ.SetActive(value: true);
            }
            ClaimMessage.text = message;
            prizeValue.text = prizeval;
            dateTime.text = datetime;
            DrawCliam.transform.DOScale(new Vector3(1f, 1f, 0f), 0.3f).SetEase(Ease.OutQuad);
        }
        // The panel stays up for 2 seconds before it shrinks and the overlay fades.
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
        // Waits 0.5 seconds for the closing tweens, then hides the optional lines and the overlay.
        yield return new WaitForSeconds(0.5f);
        prizeValueOBJ.SetActive(value: false);
        dateTimeOBJ.SetActive(value: false);
        PopupInfo.SetActive(value: false);
    }

    /// <summary>
    /// Converts 24-hour time strings to a 12-hour form for display.
    /// </summary>
    public class TimeFormatConverter
    {
        public static string ConvertToAMPM(string timeString)
        {
            // Only exact "HH:mm:ss" input is accepted, with the current culture. Example:
            // "18:05:00" becomes "06:05 PM"; any other text returns "Invalid Time Format" instead
            // of throwing.
            if (DateTime.TryParseExact(timeString, "HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime dateTime))
            {
                return dateTime.ToString("hh:mm tt");
            }
            else
            {
                return "Invalid Time Format";
            }
        }
    }
}
