/*
 * Runs the betting screen for one race game: it gets user, result, draw-time and barcode-length
 * data from a server through form posts, counts down each draw, and turns the chip values on the
 * HNumButtons into PlayModel records that are posted as one ticket and may be printed. Socket
 * handlers (nowGameStart, changeTimer, gameEnd, updateResult, logOut) write to the same fields as
 * the HTTP coroutines, above all isGameStart, slote_id, draw_date and draw_time. Betting is open
 * only while isGameStart is true; the countdown and the socket timer both close it once ten or
 * fewer seconds remain. Awake runs gameStop first, then Start wires the buttons and calls
 * gameStart. gameStart polls getDrawTime until a draw is active, and that starts startTimer. When
 * startTimer ends it requests the slot's result and starts the draw-time poll again, so the cycle
 * repeats for each draw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using PrintLib;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Only the first instance to wake is stored in the static hrm; later instances leave it unchanged.
/// </summary>
public class HorseRaceManager : MonoBehaviour
{
    //-------------------INSTANCE-------------------//
    [Header("[-- INSTANCE --]")]
    [SerializeField] public static HorseRaceManager hrm;
    //-------------------BUTTONS-------------------//
    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose;
    [SerializeField] public Button btnCancelInfo;
    [SerializeField] public Button btnReprintInfo;
    [SerializeField] public Button btnPrint;
    [SerializeField] public Button btnReset;
    [SerializeField] public Button btnAllClaim;
    [SerializeField] public Button btnAccountInfo;
    /// <summary>
    /// The four quick-pick buttons each call playRandom with their own count, which picks that many
    /// distinct chip buttons at random.
    /// </summary>
    [SerializeField] public Button btnTwo;
    [SerializeField] public Button btnFour;
    [SerializeField] public Button btnEight;
    [SerializeField] public Button btnTen;
    //     ------------------LISTS--------------------//
    [Header("[-- LISTS --]")]
    [SerializeField] public Button[] playButtons;
    /// <summary>
    /// Each entry must carry an HChipButton, because setSelectedButton calls it on every entry.
    /// </summary>
    [SerializeField] public List<GameObject> chipButtons;
    /// <summary>
    /// Prediction names added through addInPlayedList, which removes a name before appending it, so
    /// each name appears once and the last one added comes last. nowGameStart replaces the list
    /// with an empty one.
    /// </summary>
    [SerializeField] public List<string> playedList;
    /// <summary>
    /// Stake records of the ticket being built, one PlayModel per prediction. addPlayedListForPlay
    /// and removeInPlayedList edit it chip by chip, btnPrintClicked rebuilds it from the button
    /// values, playGameNow posts all of it, and btnResetClicked and nowGameStart empty it.
    /// </summary>
    [SerializeField] public List<PlayModel> playedGameList;
    /// <summary>
    /// setCurrentResult indexes this by result number minus one, so showing result "12" needs at
    /// least twelve sprites. Index 0 is also used for any result it does not recognise.
    /// </summary>
    [SerializeField] public List<Sprite> ResultSprits;
    //-------------------VARIABLES-------------------//
    [Header("[-- VERIABLES --]")]
    [SerializeField] public int selectedValue = 10;
    [SerializeField] public int predNum = 0;
    /// <summary>
    /// Sent as the gm_id field by the game-timer, results, draw-time, win-check, claim-all, reprint
    /// and rewin requests. It is also passed to the account, reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string gm_id = "6";
    /// <summary>
    /// Multiplier text from the last socket result. An ex of "0" is stored as an empty string, so
    /// the race animation gets no bonus text.
    /// </summary>
    [SerializeField] public string bonus;
    /// <summary>
    /// Socket room that joinGameRoom joins and leaveGameRoom leaves, sent both as roomId and inside
    /// the message text.
    /// </summary>
    [SerializeField] public string roomId = "HorseRace";
    /// <summary>
    /// True only while bets may be placed. The draw-time reply, changeTimer above 10 seconds and
    /// nowGameStart set it; the countdown at 10 or fewer seconds, changeTimer at 10 or below,
    /// gameEnd, gameStop and a submission clear it. btnPrintClicked refuses to submit while it is
    /// false.
    /// </summary>
    [SerializeField] public bool isGameStart = false;
    /// <summary>
    /// Lets changeTimer play its opening sound once. gameStart clears this flag too, so after
    /// gameStart has run changeTimer skips that sound.
    /// </summary>
    [SerializeField] public bool isFirstTime = true;
    [SerializeField] public bool isRemovePlat = false;
    /// <summary>
    /// Working balance. setPlayerINfo loads it from the stored user and addPlayedListForPlay lowers
    /// it with each chip, so balanceText shows the balance less the stakes not yet submitted until
    /// a reset reloads it.
    /// </summary>
    [SerializeField] public int point;
    [SerializeField] public int playGame;
    /// <summary>
    /// Current draw slot, set by the draw-time reply, changeTimer and nowGameStart. It is stamped
    /// on every PlayModel and handed to the reprint and cancel dialogs.
    /// </summary>
    [SerializeField] public string slote_id;
    /// <summary>
    /// Required length of a typed claim barcode, held as a numeric string. getBarcodeLength
    /// replaces it with the reply's code, and btnClaimClicked reads it with int.Parse, which throws
    /// if the value is not a number.
    /// </summary>
    [SerializeField] public string barcodelen = "17";
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public Variables variables;
    /// <summary>
    /// Shared by every request coroutine. Each one assigns a fresh form and passes it to
    /// UnityWebRequest.Post before its first yield, so requests running side by side do not mix
    /// their fields.
    /// </summary>
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public RawImage barcodeImage;
    /// <summary>
    /// Ticket number, a random nine-digit string. It is made when the first chip is added or when
    /// the ticket is built at print time, and set back to empty when the ticket is submitted or
    /// reset.
    /// </summary>
    [SerializeField] public string barcode;
    [SerializeField] public string draw_time;
    [SerializeField] public string draw_date;
    /// <summary>
    /// Seconds left in the current draw. getDrawTime loads it, startTimer lowers it once per second
    /// and gameStart sets it to zero. After a successful bet, playGameNow reopens betting only when
    /// it is above 10.
    /// </summary>
    [SerializeField] public int remain_sec;
    [SerializeField] public bool isTimerStart = false;
    [SerializeField] public int gamePlayTimer;
    [SerializeField] public bool isPlayedGame = false;
    [SerializeField] private DateTime startTime;
    /// <summary>
    /// Net stake added since the last reset: addPlayedListForPlay raises it, removeInPlayedList
    /// lowers it and btnResetClicked zeroes it. btnPrintClicked submits only if the button values
    /// add up to at least this amount.
    /// </summary>
    [SerializeField] public int totalPlayCount = 0;
    /// <summary>
    /// Guard for gameStart. Once it is set, further gameStart calls do nothing until gameStop
    /// clears it again.
    /// </summary>
    [SerializeField] public bool isGameNowStop = false;
    //-------------------GAMEOBJECTS-------------------//
    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject infoBoxes;
    [SerializeField] public GameObject resultContainer;
    /// <summary>
    /// Prefab cloned once for each result row by getResults; every copy must carry an HResBox.
    /// </summary>
    [SerializeField] public GameObject ResBox;
    /// <summary>
    /// The account, reprint and cancel prefabs are cloned under DialogHolder, one new copy per
    /// button click.
    /// </summary>
    [SerializeField] public GameObject AccountDialogBox;
    [SerializeField] public GameObject ReprintDialogBox;
    [SerializeField] public GameObject CancelDialogBox;
    [SerializeField] public GameObject winDialogBox;
    /// <summary>
    /// Prefab holding a HorseRaceAnimation. One copy is created under this object for each result
    /// shown by updateResult or getRewinRes.
    /// </summary>
    [SerializeField] public GameObject BullRaceBox;
    [SerializeField] public Transform DialogHolder;
    /// <summary>
    /// Backdrop used by claimAnimation. AllClaim, WinBoxInfo and DrawCliam are the panels it scales
    /// in and out on top of it.
    /// </summary>
    [SerializeField] public GameObject PopupInfo; 
    /// <summary>
    /// Backdrop and panel (with NetPopup) shown by openInternetPopup when the connection check
    /// fails, and hidden again by closeInternetPoup.
    /// </summary>
    [SerializeField] public GameObject InternetPopupInfo; 
    [SerializeField] public GameObject InternetPopupBetInfo;   
    [SerializeField] public GameObject NetPopup; 
    [SerializeField] public GameObject NetPopupBet; 
    [SerializeField] public GameObject AllClaim; 
    [SerializeField] public GameObject DrawCliam;
    [SerializeField] public GameObject WinBoxInfo;
    /// <summary>
    /// This prize row and the date row below are shown only when the claim popup gets a non-empty
    /// value for them.
    /// </summary>
    [SerializeField] public GameObject prizeValueOBJ;
    [SerializeField] public GameObject dateTimeOBJ;
    [Header("[-- IMAGE --]")]
    [SerializeField] public Image PopupImg;
    [SerializeField] public Image InternetPopupImg;
    [SerializeField] public Image InternetPopupBetImg;
    //-------------------POP UP TEXT-------------------//
    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text winMessage;
    [SerializeField] public TMP_Text ClaimMessage;
    [SerializeField] public TMP_Text prizeValue;
    [SerializeField] public TMP_Text dateTime;
    //-------------------TEXTS-------------------//
    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text totalPlayText;
    [SerializeField] public TMP_Text totalWinText;
    [SerializeField] public TMP_Text betInfoText;
    [SerializeField] public TMP_Text timerText;
    [SerializeField] public TMP_Text gameIdText;
    [SerializeField] public TMP_Text balanceText;
    [SerializeField] public TMP_Text resValue;
    [SerializeField] public TMP_Text resEx;
    [SerializeField] public TMP_Text resNames;
    [SerializeField] public TMP_Text resDrawTime;
    [SerializeField] public TMP_Text welcomeText;
    [SerializeField] public TMP_Text drawTimeText;
    //-------------------PRINTER-------------------//
    [Header("[-- PRINTERS --]")]
    [SerializeField] public Printer printer;
    [SerializeField] public List<string> printers;
    [SerializeField] public string printersname;
    [SerializeField] public TMP_Text printerNameText;
    [Header("[-- GAMESOCKET --]")]
    public GameSocket gameSocketf;
    [Header("[-- INPUT FILED --]")]
    [SerializeField] public TMP_InputField barcodeInput;
    [Header("[-- IMAGE --]")]
    [SerializeField] public Image resImage;
    [Header("[-- COLOR --]")]
    [SerializeField] public Color redColor;
    [SerializeField] public Color blackColor;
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
    private void Awake()
    {
        // A later instance does not replace hrm but still runs gameStop on itself.
        if (hrm == null)
        {
            hrm = this;
        }
        // Runs before Start, so the chips start disabled and btnResetClicked runs with Start's
        // helper objects not yet built. This relies on setPlayerINfo creating its own
        // LocalStorage.
        gameStop();
    }



    void Start()
    {
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new Printer();
        startTime = DateTime.Now;
        btnAccountInfo.onClick.AddListener(() => btnAccountClicked());
        btnCancelInfo.onClick.AddListener(() => btnCancelClicked());
        btnReprintInfo.onClick.AddListener(() => btnReprintClicked());
        btnPrint.onClick.AddListener(() => btnPrintClicked());
        btnReset.onClick.AddListener(() => btnResetClicked());
        btnAllClaim.onClick.AddListener(() => btnAllClaimClicked());
        btnClose.onClick.AddListener(() => btnCloseClicked());
        btnTwo.onClick.AddListener(() => btnTwoClicked());
        btnFour.onClick.AddListener(() => btnFourClicked());
        btnEight.onClick.AddListener(() => btnEightClicked());
        btnTen.onClick.AddListener(() => btnTenClicked());
        // These requests start in the same frame; each posts a fresh wWWForm.
        getUserInfoRutine = StartCoroutine(getUserInfo());
        StartCoroutine(getGameTimer());
        getResultRutine = StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        // Each coroutine above has already sent its post when StartCoroutine returns, but none has
        // resumed yet, so setPrinterName and gameStart run before any reply is handled.
        setPrinterName();
        gameStart();
    }

    /// <summary>
    /// Each call creates a new GameSocket, replaces gameSocketf and joins two rooms: roomId, then
    /// the room named by variables.GAME_NAME.
    /// </summary>
    public void ConnectionSocket()
    {
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }

    /// <summary>
    /// Closes betting: disables the chips, clears isGameStart, resets the ticket and stops the
    /// countdown. It also clears isGameNowStop so that the next gameStart call is allowed to run.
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
    /// Runs only while isGameNowStop is false and then sets it, so repeated calls do nothing until
    /// gameStop. It resets the ticket, stops the countdown and any draw-time or result request,
    /// then starts both requests again.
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
            // Until getDrawTime loads a real value, a bet that succeeds in playGameNow sees 0 here
            // and leaves betting closed.
            remain_sec = 0;
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
            // The old handles are stopped first so that only one draw-time poll and one results
            // fetch run after this call.
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            getResultRutine = StartCoroutine(getResults());
        }
    }

    /// <summary>
    /// Fills printers with every installed printer name by index and shows the default printer's
    /// name. With no printers the list is empty and the label keeps its previous text.
    /// </summary>
    public void setPrinterName()
    {
        int printersCount = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < printersCount; i++)
        {
            printers.Add(printer.GetPrinterName(i));
        }
        if (printersCount > 0)
        {
            printersname = printer.GetDefaultPrinterName();
            printerNameText.text = printersname;
        }
    }

    private void btnTenClicked()
    {
        playRandom(10);
    }

    private void btnEightClicked()
    {
        playRandom(8);
    }

    private void btnFourClicked()
    {
        playRandom(4);
    }

    private void btnTwoClicked()
    {
        playRandom(2);
    }

    /// <summary>
    /// Draws random indexes until selectIn different buttons have been collected, then calls PlayNo
    /// on each one. For example, with ten buttons and selectIn 4 it keeps drawing, ignoring
    /// repeats, until four distinct buttons are in the list. selectIn must not exceed
    /// playButtons.Length, or the loop cannot end.
    /// </summary>
    public void playRandom(int selectIn)
    {
        List<Button> randomButton = new List<Button>();
        if (playButtons.Length > 0)
        {
            while (randomButton.Count < selectIn)
            {
                int randomSelect = UnityEngine.Random.Range(0, playButtons.Length);
                Button selectButton = playButtons[randomSelect];
                if (!randomButton.Contains(selectButton))
                {
                    randomButton.Add(selectButton);
                }
            }
        }
        if (randomButton.Count > 0)
        {
            for (int i = 0; i < randomButton.Count; i++)
            {
                randomButton[i].transform.GetComponent<HNumButtons>().PlayNo();
            }
        }
    }

    //---------------------------GAME SOCKET------------------------//
    public void joinGameRoom()
    {
        print("Join New Room");
        // RoomData is serialized and then parsed back into an untyped JSON object, and that object
        // is what EmitData sends with the joinRoom event.
        object _roomData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = roomId, message = "join " + roomId }));
        gameSocketf.EmitData("joinRoom", _roomData);
    }

    public void leaveGameRoom()
    {
        object _roomData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = roomId, message = "leave " + roomId }));
        gameSocketf.EmitData("leaveRoom", _roomData);

    }

    public void joinGameRoom2()
    {
        print("Join New Room");
        // Joins a second room, named by variables.GAME_NAME, using the same joinRoom event and
        // payload shape.
        object _roomData = JsonConvert.DeserializeObject(JsonConvert.SerializeObject(new RoomData { roomId = variables.GAME_NAME, message = variables.GAME_NAME + " JOIN ROOM" }));
        gameSocketf.EmitData("joinRoom", _roomData);
    }
    //---------------------------GAME SOCKET END------------------------//

    //---------------------------BUTTON CLICK EVENTS------------------------//
    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        // The new dialog gets gm_id; the reprint and cancel dialogs below also get slote_id.
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }

    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        dialog.GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        // The cancel dialog also gets the current isGameStart value.
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id, isGameStart);
    }

    /// <summary>
    /// Throws away the pending ticket: zeroes totalPlayCount, empties barcode, replaces
    /// playedGameList, resets every chip button, recomputes the total and reloads the balance from
    /// storage. The reload undoes the local deductions made by addPlayedListForPlay.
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
            playButtons[i].transform.GetComponent<HNumButtons>().resetPlay();
        }
        resetCounter();
        setPlayerINfo();
    }

    /// <summary>
    /// Validates and submits the current chips as one ticket. The print button stays disabled for
    /// the whole check; every branch that does not submit turns it back on here.
    /// </summary>
    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        btnPrint.interactable = false;
        // The connection check is asynchronous. Everything below runs in its callback after the
        // test request finishes, and the print button stays disabled until then.
        StartCoroutine(checkInternetConnection((isConnected) => {
            if (isConnected)
            {
                if (isGameStart)
                {
                    // A new barcode is drawn and playedGameList is rebuilt from the current button
                    // values, so the posted ticket matches the buttons rather than the records
                    // added chip by chip.
                    barcode = UnityEngine.Random.Range(111111111, 999999999).ToString();
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();
                    int totalSum = 0;
                    PlayerModel playerModel = localStorage.getUsers();
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        int playVal = playButtons[i].transform.GetComponent<HNumButtons>().playValue;
                        if (playVal != 0)
                        {
                            string cardName = playButtons[i].transform.GetComponent<HNumButtons>().cardName;
                            PlayModel playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = playerModel.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = cardName;
                            playModel.point = playVal.ToString();
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;
                            playedGameList.Add(playModel);
                            totalSum += playVal;
                        }
                    }
                    if (playedGameList.Count > 0)
                    {
                        // totalSum adds up the button values; totalPlayCount is the net of chip
                        // additions and removals. For example, buttons adding up to 30 pass when
                        // totalPlayCount is 30 and fail with the balance message when it is 40.
                        if (totalSum >= totalPlayCount)
                        {
                            // Clearing isGameStart and the chips before the request starts means
                            // another click cannot build and submit a second ticket while this one
                            // is in flight.
                            btnPrint.interactable = false;
                            barcode = "";
                            isGameStart = false;
                            disableAllButton();
                            if (getPlayGameRutine != null)
                            {
                                StopCoroutine(getPlayGameRutine);
                            }
                            // Any earlier submission coroutine is stopped before the new one
                            // starts.
                            getPlayGameRutine = StartCoroutine(playGameNow());
                        }
                        else
                        {
                            betInfoText.text = "Sorry Insufficient Balance";
                            btnPrint.interactable = true;
                            return;
                        }

                    }
                    else
                    {
                        betInfoText.text = "Please Play Game";
                        btnPrint.interactable = true;
                        return;
                    }
                }
                else
                {
                    betInfoText.text = "Sorry Timer Over";
                    btnPrint.interactable = true;
                    return;
                }
            }
            else
            {
                openInternetPopup();
                betInfoText.text = "Sorry No Internet Connection..";
                btnPrint.interactable = true;
                return;
            }

        }));
    }


    /// <summary>
    /// Toggles only the chip buttons; the print, reset and quick-pick buttons keep their state.
    /// </summary>
    public void disableAllButton()
    {
        for (int k = 0; k < playButtons.Length; k++)
        {
            playButtons[k].interactable = false;
        }

    }

    public void enableAllButton()
    {
        for (int k = 0; k < playButtons.Length; k++)
        {
            playButtons[k].interactable = true;
        }
    }

    private void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Posts gm_id and ur_id to claim every winning ticket at once. On success it zeroes the win
    /// total, shows the "All" popup and refreshes the user. A transport error is only logged, and
    /// any other code leaves the wait message on screen.
    /// </summary>
    IEnumerator drawAllClaim()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", playerModel.ur_id);
        print(variables.baseUrl + variables.userClient + "drawClaimAll/");
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            print("All Draw Info: " + www.downloadHandler.text);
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
    /// Loading Lobby without additive mode unloads this scene, which ends this object and its
    /// coroutines.
    /// </summary>
    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        SceneManager.LoadScene("Lobby");
    }

    /// <summary>
    /// Starts a claim only when the typed barcode's length equals barcodelen, which keeps its
    /// serialized default until getBarcodeLength replies.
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
    /// Because each call removes pred before appending it, pred appears in the list once, as the
    /// last entry.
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
    /// Takes point off the record for pred, and totalPlayCount drops by point in every case.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {
        DateTime now = System.DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        PlayerModel playerModel = localStorage.getUsers();
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                // totalPlayCount goes down here, as it goes up when adding, so it counts the net
                // stake.
                totalPlayCount -= int.Parse(point);
                // A record of "50" with point "20" becomes "30" and gets a fresh date and time; a
                // point of 50 or more removes the record.
                if (int.Parse(playedGameList[i].point) - int.Parse(point) <= 0)
                {
                    playedGameList.RemoveAt(i);
                }
                else
                {
                    playedGameList[i].ur_id = barcode;
                    playedGameList[i].ur_id = playerModel.ur_id;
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
        // The displayed total is recomputed from the button values, not from playedGameList.
        resetCounter();
    }


    /// <summary>
    /// Adds one chip of points to pred: lowers the working balance, raises totalPlayCount, draws a
    /// barcode if there is none, and then adds to pred's record or appends a new one. For example,
    /// chips of 10 and then 20 on the same pred leave one record with point "30", with the balance
    /// down 30 and totalPlayCount up 30.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        DateTime now = System.DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        point -= int.Parse(points);
        totalPlayCount += int.Parse(points);
        PlayerModel playerModel = localStorage.getUsers();
        int index = 0;
        bool isPresent = false;
        // The barcode is created by the first chip after a reset and shared by every record until
        // the ticket is cleared.
        if (barcode == "")
        {
            barcode = UnityEngine.Random.Range(111111111, 999999999).ToString();
        }
        // Records are matched by pred_game, and the first match found is the one updated.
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
            playedGameList[index].ur_id = playerModel.ur_id;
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
            PlayModel playModel = new PlayModel();
            playModel.barcode = barcode;
            playModel.ur_id = playerModel.ur_id;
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

        // Shows the working balance; setPlayerINfo restores the stored value when the ticket is
        // reset.
        balanceText.text = point.ToString();

        resetCounter();
    }

    /// <summary>
    /// Adds up playValue over every button for the on-screen total, so each play button must carry
    /// an HNumButtons.
    /// </summary>
    public void resetCounter()
    {
        int totalSum = 0;
        if (playButtons.Length > 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                totalSum += playButtons[i].transform.GetComponent<HNumButtons>().playValue;
            }
        }
        totalPlayText.text = totalSum.ToString();
    }

    /// <summary>
    /// Calls setSelectedButton on each chip's HChipButton.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<HChipButton>().setSelectedButton();
        }
    }

    /// <summary>
    /// Posts all of playedGameList as a JSON array in the playData field. On success it may reopen
    /// betting, prints through getPrintInfo when printing is on, and reloads the user.
    /// </summary>
    IEnumerator playGameNow()
    {
        barcode = "";
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        string playData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", playData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        // The reset has to stay after serialization: it replaces playedGameList, so moving it
        // above the JSON line would post an empty array.
        btnResetClicked();
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest();
        // On a transport error, as on a failed code, the player is told and the print button and
        // chips come back on; isGameStart, set false above, reopens with the socket's timer.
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
            Debug.Log(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            // On success the print button always comes back, but the chips return only if more
            // than ten seconds remain. For example, remain_sec 25 reopens betting, while
            // remain_sec 8 keeps the chips off until the next draw.
            if (response.code == "success")
            {
                isPlayedGame = true;
                betInfoText.text = "Bet Submit Success";
                btnResetClicked();
                isGameStart = remain_sec > 10;
                btnPrint.interactable = true;
                if (isGameStart)
                {
                    enableAllButton();
                }

                if (localStorage.getPrint())
                {
                    if (getPrintRutine != null)
                    {
                        StopCoroutine(getPrintRutine);
                    }
                    // The reply's message, extaData and extraInfo are passed as barcode, slot and
                    // date to fetch the ticket back from the server, and ReprintTicket prints it.
                    getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
                }
                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
                // The user is reloaded so the shown balance comes from the server after the bet.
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
    /// Posts the ticket keys with gm_id and ur_id and hands the reply body to ReprintTicket. On a
    /// transport error nothing is printed and the scene is not reloaded.
    /// </summary>
    IEnumerator getPrintInfo(string bar_codes, string slotes_id, string pdate)
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("bar_code", bar_codes);
        wWWForm.AddField("slote_id", slotes_id);
        wWWForm.AddField("p_date", pdate);
        wWWForm.AddField("ur_id", playerModel.ur_id);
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
    /// Prints playedGameList as a ticket and then resets it. The list must hold at least one
    /// record, since the first record's barcode is both encoded and printed.
    /// </summary>
    public void PrintTicket()
    {
        PlayerModel playerModel = localStorage.getUsers();
        BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
        Texture2D texture2D = barcodeGenerator.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");
        DateTime todayDate = System.DateTime.Now;
        string date = todayDate.ToString("yyyy-MM-dd");
        string time = todayDate.ToString("HH:mm:ss");
        // The printed ticket time uses a 12-hour clock with no AM/PM marker. The date and time
        // written back into the records below use 24-hour form.
        string dateTicket = todayDate.ToString("dd-MM-yyyy") + " " + (todayDate.ToString("hh:mm:ss"));
        int totalPointPrint = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            totalPointPrint += int.Parse(playedGameList[i].point);
        }
        // Each text line sets its own position, size and style before printing. Header lines step
        // down the page by 4 or 5 units of y.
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
        printer.PrintText("PLAYER ID :" + playerModel.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME NAME: HORSE RACE", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 21);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 25);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("TICKET TIME :  " + dateTicket, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 30);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("Total Point :  " + totalPointPrint.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(1, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(7, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(14, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(21, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(28, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.SetPrintPosition(35, 35);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        // Stakes are laid out three per row, with names at x 1, 14 and 28, points 7 to their right
        // under the PNT headers, and rows 4 apart. For example, the fourth record starts a new row
        // at y 44, x 1.
        int row = 40;
        int column = 1;
        int count = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {

            if (count == 3)
            {
                count = 0;
                row = row + 4;
                column = 1;
            }
            printer.SetPrintPosition(column, row);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            // Setting column to 0 when it is 1 puts the first point at x 7, under the first PNT
            // header, instead of x 8.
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
            count++;
        }
        // The barcode image goes 9 below the last stake row, its digits 7 lower, and a closing
        // mark 15 below that.
        row = row + 9;
        printer.SetPrintPosition(1, row);
        printer.PrintTexture(texture2D, 40, 7);
        row = row + 7;
        printer.SetPrintPosition(8, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        row = row + 15;
        printer.SetPrintPosition(5, row);
        printer.SetTextFontSize(2f);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText((".."), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
        printer.EndDocument();
        barcode = "";
        // The records' date and time are set to the moment of printing just before the reset below
        // replaces the list.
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
        btnResetClicked();
    }

    /// <summary>
    /// Prints a ticket from the server's JSON when printing is on. Whether or not it prints, it
    /// then reloads the whole scene through RestartGame.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        if (localStorage.getPrint())
        {
            // The body is a bare JSON array, which JsonUtility cannot read at the top level, so it
            // is wrapped as the betInfoModels field of an object. For example, [{...},{...}]
            // becomes {"betInfoModels":[{...},{...}]}.
            betInfoModelList betInfoList = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
            PlayerModel playerModel = localStorage.getUsers();
            BarcodeGenerator barcodeGenerator = new BarcodeGenerator();
            Texture2D texture2D = barcodeGenerator.GenerateBarcode(betInfoList.betInfoModels[0].bar_code, 500, 30);
            Debug.Log("Why on earh is this never called?");
            // p_date and p_time are parsed separately; a value that cannot be parsed throws before
            // anything is printed and before the scene reloads.
            DateTime pDate = DateTime.Parse(betInfoList.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(betInfoList.betInfoModels[0].p_time);
            string date = pDate.ToString("yyyy-MM-ddZ");
            string time = pTime.ToString("HH:mm:ssZ");
            // The ticket time joins the print date with a 12-hour time and its AM/PM marker.
            string dateTicket = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");
            int totalPointPrint = 0;
            for (int i = 0; i < betInfoList.betInfoModels.Length; i++)
            {
                totalPointPrint += int.Parse(betInfoList.betInfoModels[i].point);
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
            printer.PrintText("PLAYER ID :" + playerModel.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 17);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME ID : HORSE RACE", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 21);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME ID :  " + betInfoList.betInfoModels[0].slote_id, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 25);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + betInfoList.betInfoModels[0].p_date_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 30);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + dateTicket, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 35);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + totalPointPrint.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(7, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(14, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(21, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(28, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("NO"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(35, 40);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(("PNT"), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            // Same three-per-row grid as PrintTicket, set 5 units lower because of the extra
            // game-id line in the header.
            int row = 45;
            int column = 1;
            int count = 0;
            for (int i = 0; i < betInfoList.betInfoModels.Length; i++)
            {

                if (count == 3)
                {
                    count = 0;
                    row = row + 4;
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
                count++;
            }
            row = row + 9;
            printer.SetPrintPosition(1, row);
            printer.PrintTexture(texture2D, 40, 7);
            row = row + 7;
            printer.SetPrintPosition(8, row);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(betInfoList.betInfoModels[0].bar_code, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            row = row + 15;
            printer.SetPrintPosition(5, row);
            printer.SetTextFontSize(2f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText((".."), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();

        }
        // This reload happens for every call, so a successful bet with printing on ends with the
        // scene starting over from Awake.
        RestartGame();
    }

    /// <summary>
    /// Prints a summary slip from strings that are already formatted; nothing is computed here. It
    /// prints only when the stored print setting is on and, unlike ReprintTicket, does not reload
    /// the scene.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay, string totalWin, string comm, string net, string netTotal)
    {
        if (localStorage.getPrint())
        {
            PlayerModel playerModel = localStorage.getUsers();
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
            printer.PrintText("Horse Race", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 17);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + playerModel.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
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
            printer.PrintText("Sales Point :  " + totalPlay, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.SetPrintPosition(1, 35);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Win Point :  " + totalWin, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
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
            printer.PrintText("NTP Point :  " + net, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            // The closing mark sits 15 below the last line.
            printer.SetPrintPosition(1, 65);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();
        }
    }

    //---------------------------BUTTON CLICK EVENTS------------END------------//

    //---------------------------API LOAD START-----------------//

    public void sgetUserInfo()
    {
        // Stops any user fetch that is running before starting a new one, so the stopped fetch
        // never resumes to apply an older reply.
        if (getUserInfoRutine != null)
        {
            StopCoroutine(getUserInfoRutine);
        }
        getUserInfoRutine = StartCoroutine(getUserInfo());
    }

    /// <summary>
    /// Posts the userid, saves the returned PlayerModel and redraws the balance and name. A reply
    /// with is_blocked "1" sends the player to the Login scene; on a transport error the stored
    /// user stays unchanged.
    /// </summary>
    IEnumerator getUserInfo()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", playerModel.userid);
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
            // setPlayerINfo reads the balance back from storage, so the save must happen first.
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

    /// <summary>
    /// Reads the game timer from the reply's code field into gamePlayTimer. If the code is not a
    /// whole number, int.Parse throws and the coroutine ends.
    /// </summary>
    IEnumerator getGameTimer()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getGameTimes/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            gamePlayTimer = int.Parse(response.code);
        }
    }

    //------------------------set self inFo in ui--------------///
    public void setPlayerINfo()
    {
        // Creates a new LocalStorage on each call and loads the stored user into the labels and
        // into point. draw_date is set to today's date as dd-MM-yyyy until changeTimer or
        // nowGameStart writes the server's value again.
        localStorage = new LocalStorage();
        DateTime todayDate = System.DateTime.Now;
        draw_date = todayDate.ToString("dd-MM-yyyy");
        PlayerModel playerModel = localStorage.getUsers();
        balanceText.text = playerModel.point;
        welcomeText.text = playerModel.userid;
        // The stored point must be a whole-number string, or int.Parse throws and point keeps its
        // old value.
        point = int.Parse(playerModel.point);
    }




    //----------------result api------------------------//
    IEnumerator getResults()
    {
        // Asks for the last 30 results, replaces every child of resultContainer with a new ResBox
        // row, and shows the first row of the reply as the current result.
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "30");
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

            // Wrapped in the same way as in ReprintTicket, because the reply is a bare array.
            GameResultModel gameResults = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");
            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount stays the same
                // during this loop and every old child is removed.
                Destroy(resultContainer.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < gameResults.gameResultData.Length; i++)
            {
                GameObject resBox = Instantiate(ResBox, resultContainer.transform);
                HResBox hResBox = resBox.transform.GetComponent<HResBox>();
                hResBox.setImage(gameResults.gameResultData[i].result_no, gameResults.gameResultData[i].date_g, gameResults.gameResultData[i].ex);
                if (i == 0)
                {
                    setCurrentResult(gameResults.gameResultData[i].result_no, gameResults.gameResultData[i].date_g, gameResults.gameResultData[i].ex);
                }
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }
        }
    }

    /// <summary>
    /// Maps results "1" to "12" to sprite indexes 0 to 11 and a horse name, with odd numbers shown
    /// in red and even numbers in black. For example, "7" gives sprite 6 in red. Any other string
    /// keeps sprite 0, an empty name and black.
    /// </summary>
    public void setCurrentResult(string predRes, string drawTimes, string ex)
    {
        int spriteNo = 0;
        string horseName = "";
        string colors = "black";
        if (predRes == "1")
        {
            spriteNo = 0;
            horseName = "CHETAK";
            colors = "red";
        }
        else if (predRes == "2")
        {
            spriteNo = 1;
            horseName = "LUCKY";
            colors = "black";
        }
        else if (predRes == "3")
        {
            spriteNo = 2;
            horseName = "BAAZIGAR";
            colors = "red";
        }
        else if (predRes == "4")
        {
            spriteNo = 3;
            horseName = "JEET";
            colors = "black";
        }
        else if (predRes == "5")
        {
            spriteNo = 4;
            horseName = "TIGER";
            colors = "red";
        }
        else if (predRes == "6")
        {
            spriteNo = 5;
            horseName = "ROCKY";
            colors = "black";
        }
        else if (predRes == "7")
        {
            spriteNo = 6;
            horseName = "TOOFAN";
            colors = "red";
        }
        else if (predRes == "8")
        {
            spriteNo = 7;
            horseName = "RANGEELA";
            colors = "black";
        }
        else if (predRes == "9")
        {
            spriteNo = 8;
            horseName = "ARJUN";
            colors = "red";
        }
        else if (predRes == "10")
        {
            spriteNo = 9;
            horseName = "ROYAL";
            colors = "black";
        }
        else if (predRes == "11")
        {
            spriteNo = 10;
            horseName = "TARJAN";
            colors = "red";
        }
        else if (predRes == "12")
        {
            spriteNo = 11;
            horseName = "STAR";
            colors = "black";
        }
        resImage.sprite = ResultSprits[spriteNo];
        resNames.text = horseName;
        resValue.text = predRes;
        resDrawTime.text = drawTimes;
        // An empty multiplier or "0" shows as 1x; any other value gets an x suffix, so "2" shows
        // as 2x.
        if (ex == "" || ex == "0")
        {
            resEx.text = "1x";
        }
        else
        {
            resEx.text = ex + "x";
        }
        if (colors == "red")
        {
            resValue.color = redColor;
        }
        else
        {
            resValue.color = blackColor;
        }
    }

    //------------------------Game Socket----------------//
    public void nowGameStart(GameResponse gameResponse)
    {
        // Socket handler for a new draw. It clears every button and both lists, takes the slot and
        // draw date and time from the message, opens betting without enabling the chips, and
        // reloads the user.
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<HNumButtons>().clearPlay();
        }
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
        betInfoText.text = "Place your chip";
    }

    /// <summary>
    /// Socket tick, where sec is the seconds left as text. It stores the slot and draw fields,
    /// shows sec as mm:ss and sets the betting state. For example, "75" gives 75 / 60 = 1 and 75 %
    /// 60 = 15, so it shows 01:15 and opens betting.
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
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
        slote_id = slot_ids;
        gameIdText.text = slot_ids;
        draw_date = draw_dates;
        draw_time = draw_times;
        // ParseExact needs draw_times in HH:mm:ss form; any other form throws before the timer
        // text is updated.
        DateTime dts = System.DateTime.ParseExact(draw_times, "HH:mm:ss", null);
        dts.ToString("hh:mm tt");
        int minutes = (int.Parse(sec) / 60);
        int seconds = int.Parse(sec) % 60;
        string displaySec = minutes.ToString("00") + ":" + seconds.ToString("00");
        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
        // sec is compared as text, so only "10" itself disables the chips. A value such as "010"
        // parses to 10 and takes the last branch, which closes betting without disabling them.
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

        // Below 8 seconds, sound 1 plays on every tick.
        if (int.Parse(sec) < 8)
        {
            SoundManager.sm.playSound(1);
        }

        timerText.text = displaySec;
    }

    /// <summary>
    /// Closes betting from a socket message without disabling the chips.
    /// </summary>
    public void gameEnd(GameResponse gameResponse)
    {

        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }


    /// <summary>
    /// Socket result: stores the number in predNum, turns an ex of "0" into an empty bonus, starts
    /// checkWin for the slot and spawns a race animation with the result and bonus.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string result = gameResultResponse.result_no;
        string gameId = gameResultResponse.slote_id;
        // result must be a whole-number string, or int.Parse throws before the win check and the
        // animation start.
        predNum = int.Parse(result);
        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }
        StartCoroutine(checkWin(gameId));
        GameObject obj = Instantiate(BullRaceBox, gameObject.transform);
        obj.transform.GetComponent<HorseRaceAnimation>().startHorseRace(result.ToString(), bonus);
    }

    /// <summary>
    /// Logs out and goes to Login only when the message's code equals this player's userid and its
    /// message differs from this device's unique identifier. Any other pair leaves the session as
    /// it is.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);
        string devUUid = SystemInfo.deviceUniqueIdentifier;
        PlayerModel playerModel = localStorage.getUsers();
        string serverUid = response.message;
        string userid = playerModel.userid;
        string useridServer = response.code;
        if (userid == useridServer && devUUid != serverUid)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    /// <summary>
    /// Re-enables the chips and fetches the result list again, stopping any fetch that is already
    /// running.
    /// </summary>
    public void getResult()
    {
        enableAllButton();
        if (getResultRutine != null)
        {
            StopCoroutine(getResultRutine);
        }
        getResultRutine = StartCoroutine(getResults());
    }
    /// <summary>
    /// Posts player, game and slot to checkWin/, shows the reply code as the win total and reloads
    /// the user.
    /// </summary>
    IEnumerator checkWin(string sl_id)
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", playerModel.ur_id);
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
            // This fetch is started without storing its handle, so sgetUserInfo cannot stop it.
            StartCoroutine(getUserInfo());
        }
    }

    /// <summary>
    /// Same check as btnClaimClicked, but against a fixed length of 9 instead of barcodelen.
    /// </summary>
    public void drawClaimIn()
    {
        if (barcodeInput.text != "" && barcodeInput.text.Length == 9)
        {
            StartCoroutine(drawClaim());
        }
    }

    /// <summary>
    /// Posts the typed barcode and player id, clears the input on any reply, and turns the reply
    /// code into a message. success shows the Win popup with the points and reloads the user. Other
    /// codes use the claim popup, with message and extaData as its prize and date rows; an unknown
    /// code shows an empty message.
    /// </summary>
    IEnumerator drawClaim()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", playerModel.ur_id);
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
    /// Polls until the server reports an active draw. After a transport error, an empty draw_time
    /// or "not_start", it waits half a second and starts itself again, showing Game Closed in the
    /// last case. Otherwise it loads slot, seconds and draw time, opens betting, enables the chips
    /// and starts the countdown.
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
            DrawModel drawModel = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);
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
                // remain_sec must be a whole-number string here, or int.Parse throws before
                // betting opens.
                remain_sec = int.Parse(drawModel.remain_sec);
                isGameStart = true;
                draw_time = drawModel.draw_time;
                drawTimeText.text = drawModel.draw_time;
                enableAllButton();
                if (startTimerCorutine != null)
                {
                    StopCoroutine(startTimerCorutine);
                }
                startTimerCorutine = StartCoroutine(startTimer());
            }
        }
    }

    /// <summary>
    /// Counts remain_sec down once a second, showing mm:ss. When the loop ends it requests this
    /// slot's result and restarts the draw-time poll.
    /// </summary>
    IEnumerator startTimer()
    {
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }

        // count and final_sec keep the starting value while remain_sec falls. The loop runs count
        // + 1 times and skips the wait when i equals final_sec - 1. For example, a start of 3
        // shows 00:03, then 00:02, then 00:01 and 00:00 in the same frame, and after one more
        // second remain_sec is -1.
        int count = remain_sec;
        int final_sec = remain_sec;

        for (int i = 0; i <= count; i++)
        {
            string minute = "";
            string second = "";
            string hr = "";
            if (TimeSpan.FromSeconds(remain_sec).Hours.ToString().Length == 1)
            {
                hr = "0" + TimeSpan.FromSeconds(remain_sec).Hours.ToString();
            }
            else
            {
                hr = TimeSpan.FromSeconds(remain_sec).Hours.ToString();
            }

            // Each part is padded to two digits by checking its length. For example, 75 seconds
            // gives minute "01" and second "15".
            if (TimeSpan.FromSeconds(remain_sec).Minutes.ToString().Length == 1)
            {
                minute = "0" + TimeSpan.FromSeconds(remain_sec).Minutes.ToString();
            }
            else
            {
                minute = TimeSpan.FromSeconds(remain_sec).Minutes.ToString();
            }

            if (TimeSpan.FromSeconds(remain_sec).Seconds.ToString().Length == 1)
            {
                second = "0" + TimeSpan.FromSeconds(remain_sec).Seconds.ToString();
            }
            else
            {
                second = TimeSpan.FromSeconds(remain_sec).Seconds.ToString();
            }

            timerText.text = minute + ":" + second;
            remain_sec--;
            // On every tick at or under 10 seconds the chips are disabled again, betting stays
            // closed and sound 1 plays.
            if (remain_sec <= 10)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);
            }
            // The ticket is reset once, on the tick that reaches exactly 10, which throws away any
            // chips not yet submitted.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }
            if (i != final_sec - 1)
            {
                yield return new WaitForSeconds(1);
            }
        }

        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        // The result request is started before the draw-time poll restarts. Both run at the same
        // time; getRewinRes keeps the slote_id it is given through its retries.
        StartCoroutine(getRewinRes(slote_id));
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());
    }

    /// <summary>
    /// Asks for the slot's result and, while the code is "waiting", starts itself again at once
    /// with no delay. For any other code it spawns the race animation with code as the result and
    /// message as the bonus, then shows extaData as the win total after ShowResultWin's delay.
    /// </summary>
    IEnumerator getRewinRes(string sl_id)
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", playerModel.ur_id);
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
                GameObject obj = Instantiate(BullRaceBox, gameObject.transform);
                obj.transform.GetComponent<HorseRaceAnimation>().startHorseRace(response.code.ToString(), response.message);
                if (sowResultRutine != null)
                {
                    StopCoroutine(sowResultRutine);
                }
                sowResultRutine = StartCoroutine(ShowResultWin(response.extaData));
            }
        }
    }

    /// <summary>
    /// Waits 14 seconds and then shows totalWin as the win total; a new call through getRewinRes
    /// stops any earlier wait first.
    /// </summary>
    IEnumerator ShowResultWin(string totalWin)
    {
        yield return new WaitForSeconds(14);
        totalWinText.text = totalWin;
        if (sowResultRutine != null)
        {
            StopCoroutine(sowResultRutine);
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // Regaining focus reloads the whole scene, so every field and coroutine starts again from
        // Awake. Losing focus stops the countdown and throws away the pending ticket.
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
    /// Requests a fixed public web page with the legacy WWW class and reports true only if it loads
    /// without error. The answer says whether that page can be reached, not whether the game server
    /// can.
    /// </summary>
    IEnumerator checkInternetConnection(Action<bool> action)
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
    /// Stores the reply's code as barcodelen; after a transport error the previous value stays.
    /// </summary>
    IEnumerator getBarcodeLength()
    {
        PlayerModel playerModel = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", playerModel.userid);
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
            Response resData = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodelen = resData.code;
            if (getBarcodeLenRutine != null)
            {
                StopCoroutine(getBarcodeLenRutine);
            }
        }
    }


    /// <summary>
    /// Reloads the active scene by build index. ReprintTicket and OnApplicationFocus both call it.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Shows the no-connection backdrop, fades it to half opacity and scales NetPopup up to full
    /// size.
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

    /// <summary>
    /// Reverses the bet popup: scales the panel to zero and fades the backdrop. The half-second
    /// wait outlasts both tweens, so the panel is hidden only after they finish.
    /// </summary>
    IEnumerator closeInternetPoupBet()
    {
        NetPopupBet.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);
    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }

    /// <summary>
    /// Same closing steps as closeInternetPoupBet, for the no-connection popup.
    /// </summary>
    IEnumerator closeInternetPoup()
    {
        NetPopup.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }
    //---winPop Up--a
    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }
    /// <summary>
    /// Shows one of three panels for two seconds: "All" uses AllClaim, "Win" uses WinBoxInfo with
    /// the message, and anything else uses DrawCliam with the message. It then scales the panel
    /// down, fades the backdrop, and half a second later hides the optional rows and the backdrop.
    /// </summary>
    IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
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
            // For the claim panel, the prize and date rows are shown only when their values are
            // not empty.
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
        // Both optional rows are hidden again, so the next popup starts with them off until the
        // claim branch turns them on.
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }
}
