/*
 * Runs the betting loop of the Bull Race scene. A draw-time request starts a one-second countdown.
 * Chips on the number buttons become PlayModel entries, and the print button posts them to the
 * server, which may lead to a ticket being fetched and printed. When the countdown ends, the code
 * polls for the round result, plays the race animation, shows the win total and asks for the next
 * draw time. Coroutine handles are kept in fields, so each request stops its earlier run before it
 * starts again, and balance and user data go through LocalStorage.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using TMPro;
using DG.Tweening;
using UnityEngine;
using PrintLib;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using WebSocketSharp;

public class BullRaceManager : MonoBehaviour
{

    /// <summary>
    /// Static handle set in Awake. The first instance to wake keeps it, and later instances leave
    /// it unchanged.
    /// </summary>
    [Header("[-- INSTANCE --]")]
    [SerializeField]
    public static BullRaceManager brm;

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
    [SerializeField]
    public List<GameObject> chipButtons;
    /// <summary>
    /// Prediction names in the order they were last added. addInPlayedList keeps each name once and
    /// moves a repeated one to the end.
    /// </summary>
    [SerializeField]
    public List<string> playedList;
    /// <summary>
    /// Pending bets, one PlayModel per predicted bull. btnPrintClicked rebuilds it from the play
    /// buttons, and btnResetClicked and nowGameStart empty it.
    /// </summary>
    [SerializeField]
    public List<PlayModel> playedGameList;

    [Header("[-- VERIABLES --]")]
    [SerializeField]
    public int predNum;
    [SerializeField]
    public string bonus;
    [SerializeField]
    public bool isGameStart;
    [SerializeField]
    public bool isRemovePlat;
    [SerializeField]
    public int point;
    [SerializeField]
    public int playGame;
    [SerializeField]
    public string slote_id;
    [SerializeField]
    public bool isTimerStart;
    [SerializeField]
    public LocalStorage localStorage;
    [SerializeField]
    public int selectedValue = 10;
    [SerializeField]
    public Variables variables;
    [SerializeField]
    public WWWForm wWWForm;
    [SerializeField]
    public RawImage barcodeImage;
    [SerializeField]
    public string barcode, draw_time, draw_date;
    [SerializeField]
    public string gm_id = "3";
    [SerializeField]
    public int remain_sec;
    [SerializeField]
    public bool isPlayedGame;
    [SerializeField]
    private DateTime startTime;
    [SerializeField]
    public int totalPlayCount;
    [SerializeField]
    public bool isGameNowStop;
    [SerializeField]
    public string roomId = "BullRace";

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
    public GameObject BullRaceBox;
    [SerializeField]
    public Transform DialogHolder;

    [SerializeField]
    public bool isFirstTime = true;
    [SerializeField]
    public string barcodelen = "17";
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
    public TMP_Text drawTimeText;

    [Header("[-- PRINTERS --]")]
    [SerializeField]
    public Printer printer;
    [SerializeField]
    public List<string> printers;
    [SerializeField]
    public string printersname;
    [SerializeField]
    public TMP_Text printerNameText;

    [Header("[-- GAMESOCKET --]")]
    public GameSocket gameSocketf;

    [Header("[-- INPUT FILED --]")]
    [SerializeField]
    public TMP_InputField barcodeInput;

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
    public Coroutine getBarcodeLenRutine;

    /// <summary>
    /// Sets the static instance and starts in the stopped state: play buttons off, betting closed,
    /// pending bets cleared and the countdown halted. The reset here reads the balance through
    /// setPlayerINfo, which creates its own LocalStorage, so it does not depend on Start having
    /// run.
    /// </summary>
    private void Awake()
    {
        if (brm == null)
        {
            brm = this;
        }
        gameStop();
    }
    /// <summary>
    /// Creates the helpers every request uses, wires the buttons, starts the user, results and
    /// barcode-length requests, and reads the printers. It ends with gameStart, which restarts the
    /// results request and starts the draw-time loop.
    /// </summary>
    private void Start()
    {

        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm = new WWWForm();
        printer = new PrintLib.Printer();
        startTime = System.DateTime.Now;
        btnAccountInfo.onClick.AddListener(() => btnAccountClicked());
        btnCancelInfo.onClick.AddListener(() => btnCancelClicked());
        btnReprintInfo.onClick.AddListener(() => btnReprintClicked());
        btnPrint.onClick.AddListener(() => btnPrintClicked());
        btnReset.onClick.AddListener(() => btnResetClicked());
        btnAllClaim.onClick.AddListener(() => btnAllClaimClicked());
        btnClose.onClick.AddListener(() => btnCloseClicked());


        // Each handle is stored so a later restart can stop this run first.
        getUserInfoRutine = StartCoroutine(getUserInfo());
        getResultRutine = StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();

        gameStart();

    }

    /// <summary>
    /// Opens a new socket and then joins two rooms in order: the fixed BullRace room and the room
    /// named by variables.GAME_NAME.
    /// </summary>
    public void ConnectionSocket()
    {
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();
        joinGameRoom();
        joinGameRoom2();
    }

    /// <summary>
    /// Stops play and clears isGameNowStop, so the next gameStart runs in full.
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
    /// Acts only when isGameNowStop is false and then sets it to true, so a second call before
    /// gameStop is ignored.
    /// </summary>
    public void gameStart()
    {
        if (!isGameNowStop)
        {
            isGameNowStop = true;
            isFirstTime = true;
            // Clears bets left over from before the restart.
            btnResetClicked();
            if (startTimerCorutine != null)
            {
                StopCoroutine(startTimerCorutine);
            }
            // Stays zero until getDrawTime loads the real remaining seconds.
            remain_sec = 0;
            if (getDrawTimeRutine != null)
            {
                StopCoroutine(getDrawTimeRutine);
            }
            if (getResultRutine != null)
            {
                StopCoroutine(getResultRutine);
            }

            // Both requests start fresh, and the draw-time reply is what starts the countdown.
            getDrawTimeRutine = StartCoroutine(getDrawTime());
            getResultRutine = StartCoroutine(getResults());
        }
    }

    /// <summary>
    /// Lists every printer PrintLib reports. When there is at least one, it shows the system
    /// default printer name; with none, printersname and its label keep their old values.
    /// </summary>
    public void setPrinterName()
    {
        int printerCount = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < printerCount; i++)
        {
            String printerName = printer.GetPrinterName(i);
            printers.Add(printerName);
        }
        if (printerCount > 0)
        {
            String defaultPrinter = printer.GetDefaultPrinterName();
            printersname = defaultPrinter;
            printerNameText.text = printersname;
        }
    }
    public void joinGameRoom()
    {
        print("Join New Room");
        var message = new
        {
            roomId = "BullRace",
            message = "join BullRace"
        };
        // The anonymous object goes through a JSON round trip, so EmitData receives a Newtonsoft
        // JSON object instead of an anonymous type.
        string jsonString = JsonConvert.SerializeObject(message);
        var data = JsonConvert.DeserializeObject(jsonString);
        gameSocketf.EmitData("joinRoom", data);
    }

    /// <summary>
    /// Mirrors joinGameRoom for the fixed BullRace room, using the leaveRoom event.
    /// </summary>
    public void leaveGameRoom()
    {
        var message = new
        {
            roomId = "BullRace",
            message = "leave BullRace"
        };
        string jsonString = JsonConvert.SerializeObject(message);
        var data = JsonConvert.DeserializeObject(jsonString);
        gameSocketf.EmitData("leaveRoom", data);
    }

    public void joinGameRoom2()
    {
        print("Join New Room");
        // Same round trip as joinGameRoom, but the room id and text come from variables.GAME_NAME.
        var message = new
        {
            roomId = variables.GAME_NAME,
            message = variables.GAME_NAME + " JOIN ROOM"
        };
        string jsonString = JsonConvert.SerializeObject(message);
        var data = JsonConvert.DeserializeObject(jsonString);
        gameSocketf.EmitData("joinRoom", data);
    }

    private void btnAccountClicked()
    {
        SoundManager.sm.playSound(0);
        // Each click instantiates a new dialog under DialogHolder and passes gm_id to it.
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }

    private void btnReprintClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        // Opens a new reprint dialog with gm_id and the slote_id current at click time.
        dialog.GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {
        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        // Also passes isGameStart, the betting-open flag as it stands at click time.
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id,isGameStart);
    }

    /// <summary>
    /// Clears pending bet state: play count, barcode, the bet list and each play button's play. It
    /// then recounts totalPlayText from the buttons and reloads point and balanceText from stored
    /// user data, which drops chip deductions made locally by addPlayedListForPlay.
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
            playButtons[i].transform.GetComponent<BNumButtons>().resetPlay();
        }
        resetCounter();
        setPlayerINfo();
    }

    /// <summary>
    /// Submits the chips on the play buttons as a bet. The steps run in order: connectivity check,
    /// betting-open check, one PlayModel per button with a nonzero playValue under a fresh barcode,
    /// a balance check, then playGameNow. Each refusal writes a message to betInfoText and turns
    /// the print button back on.
    /// </summary>
    private void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        // The print button stays disabled until playGameNow finishes, or until the submit is
        // refused or the connectivity check fails.
        btnPrint.interactable = false;


        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (isConnected)
            {
                if (isGameStart)
                {
                    // Each submit gets a new nine-digit barcode, shared by all of its entries.
                    barcode = NextBarcodeNumber().ToString();
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();
                    int totalpoint = 0;
                    PlayerModel userInfo = localStorage.getUsers();
                    // Entries are built from the buttons, not from the running list kept by
                    // addPlayedListForPlay, so the submit matches exactly what the buttons hold.
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        int value = playButtons[i].transform.GetComponent<BNumButtons>().playValue;
                        if (value != 0)
                        {
                            string predictedBull = playButtons[i].transform.GetComponent<BNumButtons>().cardName;
                            var playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = userInfo.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = predictedBull;
                            playModel.point = value.ToString();
                            // Here date and time take the draw date and time, while
                            // addPlayedListForPlay fills them from the local clock.
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;
                            playedGameList.Add(playModel);
                            totalpoint += value;
                        }
                    }

                    // An empty list means no button held points. Example: buttons holding 10 and
                    // 20 give totalpoint 30, so a saved balance of "30" passes and "25" is
                    // refused.
                    if (playedGameList.Count > 0)
                    {
                        // totalpoint is the sum of the points on the play buttons; the saved
                        // balance must cover it.
                        if (int.Parse(userInfo.point) >= totalpoint)
                        {
                            btnPrint.interactable = false;
                            // The entries already hold their own barcode, so clearing the field
                            // here does not change what is submitted.
                            barcode = "";
                            isGameStart = false;
                            // The play buttons stay off until playGameNow turns them back on after
                            // any reply.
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
                    betInfoText.text = "Sorry Timer Over";
                    btnPrint.interactable = true;
                }
            }
            else
            {
                openInternetPopup();
                betInfoText.text = "Sorry No Internet Connection..";
                btnPrint.interactable = true;
            }

        }));
    }

    /// <summary>
    /// Returns a uniform random integer from 111111111 to 999999998, drawn from the cryptographic
    /// generator. range is 888888888, and limit is the largest multiple of range not above
    /// uint.MaxValue: 4 × 888888888 = 3555555552. Any 32-bit draw at or above limit is drawn again,
    /// so value % range has no bias toward small remainders. Example: a draw of 1000000000 gives
    /// 111111111 + 111111112 = 222222223.
    /// </summary>
    private static int NextBarcodeNumber()
    {
        const uint range = 999999999u - 111111111u;
        uint limit = uint.MaxValue - (uint.MaxValue % range);
        byte[] bytes = new byte[4];
        using (var rng = RandomNumberGenerator.Create())
        {
            uint value;
            do
            {
                rng.GetBytes(bytes);
                value = BitConverter.ToUInt32(bytes, 0);
            } while (value >= limit);
            // The largest possible result is below int.MaxValue, so the cast cannot overflow.
            return (int)(111111111u + value % range);
        }
    }

    public void disableAllButton()
    {
        // Only the play buttons are switched here; the print button is handled separately.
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
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());

    }

    /// <summary>
    /// Asks the server to claim every win for this user and game. Only a "success" code changes the
    /// screen: the win total goes to 0, the All popup shows and user data reloads. Errors are only
    /// printed, and other codes change nothing.
    /// </summary>
    IEnumerator drawAllClaim()
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                print("All Draw Info: " + w.downloadHandler.text);
                Response resInfo = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                if (resInfo.code == "success")
                {
                    totalWinText.text = "0";
                    betInfoText.text = "";
                    openPopup("All", "All Claim Success !", "", "");
                    sgetUserInfo();
                }
            }
        }
    }

    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        // Leaves for the Lobby scene after the sound call.
        SceneManager.LoadScene("Lobby");
    }

    public void btnClaimClicked()
    {
        // Starts a claim only when the typed barcode's length equals barcodelen, for example 17
        // characters with the default value.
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
    /// Keeps each name once: a name already present is removed before it is appended, so it moves
    /// to the end. Example: [A, B] plus A gives [B, A].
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
    /// Takes points off the pending entry for pred and off totalPlayCount, and drops an entry that
    /// would fall to zero or below. Example: "30" minus "10" leaves "20" with the current date and
    /// time, while "10" minus "10" removes the entry. totalPlayText is then recounted from the
    /// buttons.
    /// </summary>
    public void removeInPlayedList(string pred, string point)
    {
        var now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");

        PlayerModel userInfo = localStorage.getUsers();
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                totalPlayCount -= int.Parse(point);
                if ((int.Parse(playedGameList[i].point) - int.Parse(point)) <= 0)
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
        resetCounter();
    }

    /// <summary>
    /// Records chips placed on pred. point and the balance label drop by points, and totalPlayCount
    /// rises by the same amount. The amount is merged into the existing entry for pred, or a new
    /// entry is added. Example: an entry of "20" plus "10" becomes "30". points must parse as an
    /// integer.
    /// </summary>
    public void addPlayedListForPlay(string pred, string points)
    {
        var now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");

        point -= int.Parse(points);

        totalPlayCount += int.Parse(points);

        PlayerModel userInfo = localStorage.getUsers();

        int index = 0;
        bool isPresent = false;
        // The first chip of a round creates the barcode, and later chips reuse it until a reset
        // clears it.
        if (barcode == "")
        {
            barcode = NextBarcodeNumber().ToString();
        }
        // Only the first matching entry is updated; the loop stops there.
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
            var playModel = new PlayModel();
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
    /// Shows the sum of every play button's playValue, so totalPlayText follows the buttons and not
    /// playedGameList or totalPlayCount.
    /// </summary>
    public void resetCounter()
    {
        int total = 0;
        if (playButtons.Length > 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                total += playButtons[i].transform.GetComponent<BNumButtons>().playValue;
            }
        }
        totalPlayText.text = total.ToString();
    }

    /// <summary>
    /// Tells every chip button to refresh its selected state.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<BChipButtons>().setSelectedButton();
        }
    }

    /// <summary>
    /// Posts the pending bets as one JSON array in the playData field. The array is serialized
    /// before btnResetClicked runs, because that reset empties playedGameList; the reset also
    /// clears the buttons and reloads the balance before the request is sent. A transport error or
    /// a non-success code shows a failure message and turns printing and the play buttons back on.
    /// </summary>
    IEnumerator playGameNow()
    {
        barcode = "";
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";
        var jsonData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", jsonData);

        print(variables.baseUrl + variables.userClient + "playGameNows/");
        btnResetClicked();
        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm))
        {
            yield return w.SendWebRequest();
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
                Response infoResponse = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                // On success, betting reopens and the buttons come back. The ticket is fetched for
                // printing when printing is enabled, and user data is refreshed to pick up the new
                // balance.
                if (infoResponse.code == "success")
                {
                    isPlayedGame = true;
                    betInfoText.text = "Bet Submit Success";
                    btnResetClicked();
                    isGameStart = true;
                    btnPrint.interactable = true;
                    enableAllButton();
                    if (localStorage.getPrint())
                    {
                        if (getPrintRutine != null)
                        {
                            StopCoroutine(getPrintRutine);
                        }
                        // The reply's message, extaData and extraInfo are passed on as barcode,
                        // round id and print date for the reprint request.
                        getPrintRutine = StartCoroutine(getPrintInfo(infoResponse.message, infoResponse.extaData, infoResponse.extraInfo));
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
    }

    /// <summary>
    /// Requests the stored ticket lines for one barcode, round and print date, and passes the raw
    /// reply to ReprintTicket. On a transport error the error is only printed and no ticket is
    /// produced.
    /// </summary>
    IEnumerator getPrintInfo(string bar_codes, string slotes_id, string pdate)
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("bar_code", bar_codes);
        wWWForm.AddField("slote_id", slotes_id);
        wWWForm.AddField("p_date", pdate);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm))
        {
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
    }

    /// <summary>
    /// Prints a ticket straight from playedGameList with PrintLib, then clears the barcode and
    /// resets the bets. It reads playedGameList[0], so the list must hold at least one entry. Each
    /// line is placed at absolute coordinates: header lines first, then the bet grid, the barcode
    /// image and its digits.
    /// </summary>
    public void PrintTicket()
    {

        PlayerModel userInfo = localStorage.getUsers();
        BarcodeGenerator generator = new BarcodeGenerator();
        // The barcode image is generated at 500 by 30 and printed below the grid at size 40 by 7.
        Texture2D barcodeTexture = generator.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");
        var cur = DateTime.Now;
        string currentdate = cur.ToString("yyyy-MM-dd");
        string curTime = cur.ToString("HH:mm:ss");
        // Ticket time uses a 12-hour clock with no AM/PM marker.
        string printDate = cur.ToString("dd-MM-yyyy") + " " + cur.ToString("hh:mm:ss");

        int total = 0;

        for (int i = 0; i < playedGameList.Count; i++)
        {
            total += int.Parse(playedGameList[i].point);
        }
        {
            printer.StartDocument();
            printer.SetPrintPosition(1, 5);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 9f);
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
            printer.PrintText("GAME NAME: BULL RACE", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 21);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + draw_date + " " + draw_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 25);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + printDate, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 30);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + total.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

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

            // Lays entries out three per row as name and points pairs at columns 1/7, 14/21 and
            // 28/35, matching the headers above. After three entries the row moves down 4 and the
            // column returns to 1.
            int row = 40;
            int column = 1, cnt = 0;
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

                // Trace: the first entry prints its name at 1, then column becomes 0 and then 7
                // for the points, then 14. The second entry uses 14, 21 and 28, and the third uses
                // 28, 35 and 42. Without turning 1 into 0, the first pair would sit at 1/8 instead
                // of 1/7.
                if (column == 1)
                {
                    column = 0;
                }

                column += 7;
                printer.SetPrintPosition(column, row);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(playedGameList[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                column += 7;

                cnt++;

            }

            // The barcode image starts 9 below the last grid row, its digits 7 below that, and a
            // closing marker 15 further down.
            row += 9;
            printer.SetPrintPosition(1, row);
            printer.PrintTexture(barcodeTexture, 40, 7);

            row += 7;
            printer.SetPrintPosition(8, row);
            printer.SetTextFontSize(2);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[0].barcode, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            row += 15;
            printer.SetPrintPosition(5, row);
            printer.SetTextFontSize(2);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();
        }
        barcode = "";
        btnResetClicked();
    }

    /// <summary>
    /// Prints a ticket from server data and then reloads the scene, whether or not printing is
    /// enabled. Header fields come from the first entry. The layout matches PrintTicket but sits 5
    /// units lower, to make room for an extra round id line.
    /// </summary>
    public void ReprintTicket(string printData)
    {

        if (localStorage.getPrint())
        {
            // JsonUtility cannot read a top-level array, so the reply array is wrapped as the
            // betInfoModels field first.
            var data = "{\"betInfoModels\":" + printData + "}";

            betInfoModelList betInfoModelList = JsonUtility.FromJson<betInfoModelList>(data);
            PlayerModel userInfo = localStorage.getUsers();
            BarcodeGenerator generator = new BarcodeGenerator();
            Texture2D barcodeTexture = generator.GenerateBarcode(betInfoModelList.betInfoModels[0].bar_code, 500, 30);
            Debug.Log("Why on earh is this never called?");
            // p_date and p_time are read with DateTime.Parse under the current culture, and a
            // value it cannot read throws before anything is printed.
            DateTime pDate = DateTime.Parse(betInfoModelList.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(betInfoModelList.betInfoModels[0].p_time);
            string uploadDate = pDate.ToString("yyyy-MM-dd") + "Z";
            string uplaodTime = pTime.ToString("HH:mm:ss") + "Z";
            // Unlike PrintTicket, this ticket time includes the AM/PM marker.
            string printDate = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");
            int total = 0;

            for (int i = 0; i < betInfoModelList.betInfoModels.Length; i++)
            {
                total += int.Parse(betInfoModelList.betInfoModels[i].point);
            }

            {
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
                printer.PrintText("GAME ID : BULL RACE", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                printer.SetPrintPosition(1, 21);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Regular);
                printer.PrintText("GAME ID :  " + betInfoModelList.betInfoModels[0].slote_id, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                printer.SetPrintPosition(1, 25);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Regular);
                printer.PrintText("DRAW TIME :  " + betInfoModelList.betInfoModels[0].p_date_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                printer.SetPrintPosition(1, 30);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Regular);
                printer.PrintText("TICKET TIME :  " + printDate, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                printer.SetPrintPosition(1, 35);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText("Total Point :  " + total.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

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

                // Same grid of three pairs per row as PrintTicket, starting at row 45.
                int row = 45;
                int column = 1, cnt = 0;
                for (int i = 0; i < betInfoModelList.betInfoModels.Length; i++)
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
                    printer.PrintText(betInfoModelList.betInfoModels[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    if (column == 1)
                    {
                        column = 0;
                    }

                    column += 7;
                    printer.SetPrintPosition(column, row);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(TextFontStyle.Bold);
                    printer.PrintText(betInfoModelList.betInfoModels[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    column += 7;

                    cnt++;

                }

                row += 9;
                printer.SetPrintPosition(1, row);
                printer.PrintTexture(barcodeTexture, 40, 7);

                row += 7;
                printer.SetPrintPosition(8, row);
                printer.SetTextFontSize(2);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(betInfoModelList.betInfoModels[0].bar_code, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                row += 15;
                printer.SetPrintPosition(5, row);
                printer.SetTextFontSize(2);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
                printer.EndDocument();
            }
        }

        // Reloads the active scene by its build index once the print step is done.
        RestartGame();
    }

    /// <summary>
    /// Prints a summary slip from totals the caller has already formatted as strings, only when
    /// printing is enabled. The values are printed as passed, without parsing, at fixed positions
    /// down to a closing marker at 65.
    /// </summary>
    public void TotalPrintTicket(string dateFrom, string dateTo, string totalPlay, string totalWin, string comm, string net, string netTotal)
    {
        if (localStorage.getPrint())
        {
            PlayerModel userInfo = localStorage.getUsers();
            printer.StartDocument();
            printer.SetPrintPosition(1, 5);
            printer.SetTextFontFamily("Times New Roman");
            printer.SetTextFontSize(2.2f);
            printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 9f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1f, 13f);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Bull Race", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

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

            printer.SetPrintPosition(1, 65);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            printer.EndDocument();
        }
    }


    /// <summary>
    /// Restarts getUserInfo, stopping any earlier run that is still waiting.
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
    /// Fetches the user by userid, saves the reply to local storage and refreshes the balance
    /// fields from it. A blocked flag of "1" sends the app to the Login scene. Errors are only
    /// logged, and stored data stays as it was.
    /// </summary>
    IEnumerator getUserInfo()
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm))
        {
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
                PlayerModel infoResponse = JsonUtility.FromJson<PlayerModel>(w.downloadHandler.text);
                // Saved before setPlayerINfo, because that method reads the balance back from
                // storage.
                localStorage.saveUsers(infoResponse);
                setPlayerINfo();

                if (infoResponse.is_blocked == "1")
                {
                    SceneManager.LoadScene("Login");
                }

                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
            }
        }
    }

    /// <summary>
    /// Stores the code field of the reply as text in barcodelen. On a transport error the earlier
    /// value stays.
    /// </summary>
    IEnumerator getBarcodeLength()
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getBarcodeLen/", wWWForm))
        {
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
                barcodelen = response.code;

                StopCoroutine(getBarcodeLenRutine);

            }
        }
    }
    /// <summary>
    /// Reloads point and balanceText from stored user data and sets draw_date to today in
    /// dd-MM-yyyy form; changeTimer and nowGameStart later replace draw_date with server values. A
    /// stored point that is not an integer makes int.Parse throw.
    /// </summary>
    public void setPlayerINfo()
    {
        localStorage = new LocalStorage();
        var cur = DateTime.Now;
        draw_date = cur.ToString("dd-MM-yyyy");
        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        point = int.Parse(userInfo.point);

    }

    /// <summary>
    /// Loads recent results, asking for 8 records, and rebuilds resultContainer with one ResBox per
    /// result in reply order.
    /// </summary>
    IEnumerator getResults()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("record", "8");

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getResults/", wWWForm))
        {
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
                // The reply array is wrapped as the gameResultData field, because JsonUtility
                // cannot read a top-level array.
                var data = "{\"gameResultData\":" + w.downloadHandler.text + "}";

                GameResultModel gResultModel = JsonUtility.FromJson<GameResultModel>(data);
                // Destroy takes effect at the end of the frame, so childCount and the indexes stay
                // stable while this loop runs.
                for (int i = 0; i < resultContainer.transform.childCount; i++)
                {
                    Destroy(resultContainer.transform.GetChild(i).gameObject);
                }

                for (int i = 0; i < gResultModel.gameResultData.Length; i++)
                {
                    GameObject resBox = Instantiate(this.ResBox, resultContainer.transform);
                    print("Game Ex: " + gResultModel.gameResultData[i].ex);
                    resBox.transform.GetComponent<ResBox>().setImage(gResultModel.gameResultData[i].result_no, gResultModel.gameResultData[i].ex, gResultModel.gameResultData[i].date_g);
                }
                if (getResultRutine != null)
                {
                    StopCoroutine(getResultRutine);
                }

            }
        }
    }

    /// <summary>
    /// Handles a new round from the socket. It clears bets and button plays, takes the round id and
    /// draw date and time from the message, opens betting and refreshes user data. timerText shows
    /// "00" until the next timer update.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();
        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<BNumButtons>().clearPlay();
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
        betInfoText.text = "Place your chip";

    }
    /// <summary>
    /// Applies a socket timer update. sec holds whole seconds as text and is shown as mm:ss; for
    /// example "75" gives 1 minute 15 seconds, shown as "01:15". Above 10 betting opens, at exactly
    /// "10" betting closes and the play buttons are disabled, and below 10 betting stays closed.
    /// </summary>
    public void changeTimer(string sec, string slot_ids, string draw_dates, string draw_times)
    {
        // Only the first update after gameStart chooses a sound based on whether fewer than 10
        // seconds remain.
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
        string displaySec = minutes.ToString("00") + ":" + seconds.ToString("00");

        // The round id label is rewritten only when the id actually changes.
        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
        // Compared as text, so only the exact string "10" disables the buttons; other values at or
        // below 10 only clear isGameStart.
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
        // With fewer than 10 seconds left, a sound plays on every update.
        if (int.Parse(sec) < 10)
        {
            SoundManager.sm.playSound(1);
        }
        timerText.text = displaySec;
    }

    /// <summary>
    /// Closes betting when a round-end message arrives; the play buttons keep their current state.
    /// </summary>
    public void gameEnd(GameResponse gameResponse)
    {
        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }

    /// <summary>
    /// Handles a result message. It stores the number and the ex value, checks wins for that round,
    /// and plays the race animation for the result. resultNo must be an integer string for
    /// int.Parse.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {
        string resultNo = gameResultResponse.result_no;
        string slotId = gameResultResponse.slote_id;
        predNum = int.Parse(resultNo);
        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }

        StartCoroutine(checkWin(slotId));
        GameObject bullObj = Instantiate(BullRaceBox, gameObject.transform);
        bullObj.transform.GetComponent<BullRaceAnimation>().setAnimation(resultNo);
    }


    /// <summary>
    /// Reads a JSON message whose code holds a userid and whose message holds a device id. When the
    /// userid is this user's and the device id differs from this device's, local login data is
    /// cleared and the Login scene loads; any other pair is ignored.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);

        string userid = localStorage.getUsers().userid;
        string device_id = SystemInfo.deviceUniqueIdentifier;
        if (userid == response.code && device_id != response.message)
        {

            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    /// <summary>
    /// Restarts the results request, stopping any earlier run first.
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
    /// Asks for the current draw. It retries every 0.5 seconds after a transport error, an empty
    /// draw_time, or "not_start", which also shows "Game Closed". On a real draw it stores the
    /// round id, remaining seconds and draw time, opens betting, enables the buttons and restarts
    /// startTimer. remain_sec must parse as an integer.
    /// </summary>
    IEnumerator getDrawTime()
    {
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawTime/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null)
                {
                    StopCoroutine(getDrawTimeRutine);
                }
                // The retry runs as a new coroutine and is stored in the same handle, so later
                // stops can find it.
                getDrawTimeRutine = StartCoroutine(getDrawTime());
            }
            else
            {
                print(w.downloadHandler.text);
                DrawModel drawModel = JsonUtility.FromJson<DrawModel>(w.downloadHandler.text);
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
                    remain_sec = int.Parse(drawModel.remain_sec);
                    isGameStart = true;
                    draw_time = drawModel.draw_time;
                    enableAllButton();
                    if (startTimerCorutine != null)
                    {
                        StopCoroutine(startTimerCorutine);
                    }
                    startTimerCorutine = StartCoroutine(startTimer());

                }

            }
        }
    }

    /// <summary>
    /// Counts remain_sec down once per second on timerText as mm:ss. With 10 seconds or fewer left,
    /// betting closes, the buttons turn off and a sound plays on each pass; the pass that reaches
    /// exactly 10 also clears the bets. After the loop it asks for this round's result and starts
    /// the next getDrawTime.
    /// </summary>
    IEnumerator startTimer()
    {
        // Stops any stored draw-time run, so polling and the countdown are not active together.
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        // Example: a remain_sec of 25 makes 26 passes, showing 00:25 down to 00:00. The pass at i
        // = 24 shows 00:01 and skips its wait, so 00:00 follows in the same frame, and remain_sec
        // ends at -1.
        int final_sec = remain_sec;
        for (int i = 0; i <= final_sec; i++)
        {
            String display_mins = "00";
            String display_sec = "00";

            // TimeSpan splits the seconds: 75 gives Minutes 1 and Seconds 15, padded below to "01"
            // and "15".
            String mins = TimeSpan.FromSeconds(remain_sec).Minutes.ToString();

            if (mins.Length == 1)
            {
                display_mins = "0" + mins;
            }
            else
            {
                display_mins = mins;
            }


            String sec = TimeSpan.FromSeconds(remain_sec).Seconds.ToString();

            if (sec.Length == 1)
            {
                display_sec = "0" + sec;
            }
            else
            {
                display_sec = sec;
            }

            timerText.text = display_mins + ":" + display_sec;
            remain_sec -= 1;
            if (remain_sec <= 10)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);
            }

            if (remain_sec == 10)
            {
                btnResetClicked();
            }
            if (i != (final_sec - 1))
            {
                yield return new WaitForSeconds(1);
            }
        }

        if (startTimerCorutine != null)
        {
            StopCoroutine(startTimerCorutine);
        }
        // Uses slote_id as it stands when the countdown ends.
        StartCoroutine(getRewinRes(slote_id));
        if (getDrawTimeRutine != null)
        {
            StopCoroutine(getDrawTimeRutine);
        }
        getDrawTimeRutine = StartCoroutine(getDrawTime());


    }

    /// <summary>
    /// Polls this user's result for the round. A "waiting" code starts another request right away,
    /// with no delay. Any other code goes to the race animation as the result, and extaData appears
    /// as the win total through ShowResultWin. A transport error ends the poll.
    /// </summary>
    IEnumerator getRewinRes(string sl_id)
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getRewinRes/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                print(w.downloadHandler.text);
                Response resInfo = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                if (resInfo.code == "waiting")
                {
                    StartCoroutine(getRewinRes(sl_id));
                }
                else
                {
                    GameObject bullObj = Instantiate(BullRaceBox, gameObject.transform);
                    bullObj.transform.GetComponent<BullRaceAnimation>().setAnimation(resInfo.code);
                    if (sowResultRutine != null)
                    {
                        StopCoroutine(sowResultRutine);
                    }
                    sowResultRutine = StartCoroutine(ShowResultWin(resInfo.extaData));
                }
            }
        }
    }

    /// <summary>
    /// Shows the win total after a fixed 14-second wait. getRewinRes stops the stored handle before
    /// starting a new run, so a newer total replaces a pending older one.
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

    /// <summary>
    /// Asks the server for this user's win in the given round, shows the reply's code field as the
    /// win total and refreshes user data.
    /// </summary>
    IEnumerator checkWin(string sl_id)
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", userInfo.ur_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("slote_id", sl_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkWin/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                Response infoResponse = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                print("Win Text:- " + infoResponse.code);
                totalWinText.text = infoResponse.code;

                if (getUserInfoRutine != null)
                {
                    StopCoroutine(getUserInfoRutine);
                }
                getUserInfoRutine = StartCoroutine(getUserInfo());
            }
        }
    }

    public void drawClaimIn()
    {
        // Starts a claim only for a typed barcode of exactly 9 characters, the length
        // NextBarcodeNumber produces.
        if (barcodeInput.text != "" && barcodeInput.text.Length == 9)
        {
            StartCoroutine(drawClaim());
        }
    }

    /// <summary>
    /// Claims one barcode for this user and clears the input after any reply. The code chooses the
    /// text: "success" shows the win popup with the message as winning points. Every other code
    /// shows the claim popup, with message and extaData as the prize and date lines. A code not
    /// listed here leaves the text empty.
    /// </summary>
    IEnumerator drawClaim()
    {

        PlayerModel userInfo = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("bar_code", barcodeInput.text);
        wWWForm.AddField("ur_id", userInfo.ur_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                Response resInfo = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                barcodeInput.text = "";
                string messageInfo = "";
                if (resInfo.code == "success")
                {
                    sgetUserInfo();
                    messageInfo = "Wining Point : " + resInfo.message;
                }
                else if (resInfo.code == "exist")
                {
                    messageInfo = "Barcode Already Claimed";
                }
                else if (resInfo.code == "invalid")
                {
                    messageInfo = "Invalid Barcode.. try another";
                }
                else if (resInfo.code == "waiting")
                {
                    messageInfo = "Waiting For Result";
                }
                else if (resInfo.code == "loss")
                {
                    messageInfo = "Better luck Next time..";
                }
                else if (resInfo.code == "cancel")
                {
                    messageInfo = "Ticket Cancel";
                }

                if (resInfo.code == "success")
                {
                    openPopup("Win", messageInfo, "", "");
                }
                else
                {
                    openPopup("Claim", messageInfo, resInfo.message, resInfo.extaData);
                }
            }
        }
    }

    /// <summary>
    /// Regaining focus reloads the active scene. Losing focus stops the countdown and clears
    /// pending bets.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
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
    /// Reports connectivity by fetching a public page with the legacy WWW class; any error counts
    /// as offline. The callback runs once, after the request finishes.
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

    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);

    }

    /// <summary>
    /// Shows the offline popup: the backdrop fades to half opacity and the panel scales up, with z
    /// set to 0.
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
    /// Scales the bet popup away and fades its backdrop, then hides it after 0.5 seconds, once the
    /// 0.3-second tween has finished.
    /// </summary>
    IEnumerator closeInternetPoupBet()
    {
        NetPopupBet.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0, 0.1f);

        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);
    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());

    }

    /// <summary>
    /// Same close sequence as the bet popup, applied to the offline popup.
    /// </summary>
    IEnumerator closeInternetPoup()
    {
        NetPopup.transform.DOScale(new Vector3(0f, 0f, 0f), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0, 0.1f);

        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }

    /// <summary>
    /// info picks the panel: "All" for the all-claim panel, "Win" for the win panel, and anything
    /// else for the claim panel with optional prize and date lines.
    /// </summary>
    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// Shows the chosen panel for 2 seconds, then scales it down and fades the backdrop. After 0.5
    /// more seconds, the prize and date lines and the whole popup are hidden.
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
            // An empty prizeval or datetime hides its line, so the claim panel shows only the
            // values that were given.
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
        PopupImg.DOFade(0, 0.1f);
        yield return new WaitForSeconds(0.5f);
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }



}
