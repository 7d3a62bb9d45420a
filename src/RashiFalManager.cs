/*
 * Runs one betting screen against a web API, with a wheel animation and a ticket printer. Start
 * builds the helper objects, wires the buttons and fetches the user, the recent results and the
 * claim barcode length; gameStart then asks for the current draw and runs a one-second countdown
 * coroutine. Bets are the playValue held by each number button: printing turns them into PlayModel
 * records, checks the stored balance, posts them as JSON and, when printing is enabled, fetches
 * the ticket and prints it. When the countdown ends, getRewinRes polls for the slot's result, the
 * wheel animates, wins are fetched and getDrawTime starts the next round. Shared state includes
 * isGameStart as the betting gate, slote_id, draw_date and draw_time, playedGameList, one WWWForm
 * field rebuilt by each request, and coroutine handle fields that are stopped before a coroutine
 * is restarted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;
using TMPro;
using PrintLib;
using Newtonsoft.Json;
using UnityEngine.Networking;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;

public class RashiFalManager : MonoBehaviour
{

    [Header("[-- INSTANCE --]")]    
    [SerializeField] public  int selectedValue = 10;
    /// <summary>
    /// Game id sent as gm_id in most request forms and passed to the account, reprint and cancel
    /// dialogs.
    /// </summary>
    [SerializeField] public string gm_id = "10";
    /// <summary>
    /// Room name emitted by joinGameRoom and leaveGameRoom.
    /// </summary>
    [SerializeField] public string roomId = "RashiFal";
    /// <summary>
    /// Shared instance, set by Awake only while it is still null, so a later instance does not
    /// replace the first.
    /// </summary>
    [SerializeField] public static RashiFalManager sfm;
    /// <summary>
    /// Picks the opening sound on the first changeTimer call. gameStart clears it, and so does that
    /// first call.
    /// </summary>
    [SerializeField] public bool isFirstTime = true;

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
    [SerializeField] public List<string> playedList;
    /// <summary>
    /// Bet records for the current ticket, one per prediction. btnPrintClicked rebuilds the list
    /// from the buttons before it submits.
    /// </summary>
    [SerializeField] public List<PlayModel> playedGameList;

    [Header("[-- VERIABLES --]")]
    [SerializeField] public int predNum;
    [SerializeField] public string bonus;
    [SerializeField] public bool isGameStart;
    [SerializeField] public bool isRemovePlat;
    /// <summary>
    /// Balance in points, loaded from the stored user by setPlayerINfo and lowered locally by
    /// addPlayedListForPlay.
    /// </summary>
    [SerializeField] public int point;
    [SerializeField] public int playGame;
    /// <summary>
    /// Current draw slot, set from getDrawTime, changeTimer or nowGameStart and copied into each
    /// bet record.
    /// </summary>
    [SerializeField] public string slote_id;
    [SerializeField] public bool isTimerStart;
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public Variables variables;
    /// <summary>
    /// Each request coroutine creates a new form here and hands it to UnityWebRequest.Post before
    /// its first yield, so overlapping requests do not share form contents.
    /// </summary>
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public RawImage barcodeImage;
    [SerializeField] public string barcode;
    /// <summary>
    /// Required claim barcode length, as text. getBarcodeLength replaces it with the server's code
    /// field, and btnClaimClicked parses it as an integer.
    /// </summary>
    [SerializeField] public string barcodelen = "17";
    [SerializeField] public string draw_time;
    [SerializeField] public string draw_date;
    /// <summary>
    /// Seconds left in the draw. startTimer counts it down and gameStart sets it to 0.
    /// </summary>
    [SerializeField] public int remain_sec;
    [SerializeField] public bool isPlayedGame;
    [SerializeField] DateTime startTime;
    [SerializeField] public int totalPlayCount;
    /// <summary>
    /// Guard for gameStart: while true, further gameStart calls do nothing; gameStop sets it back
    /// to false.
    /// </summary>
    [SerializeField] public bool isGameNowStop = false;


    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject infoBoxes;
    [SerializeField] public GameObject resultContainer;
    [SerializeField] public GameObject ResBox;
    [SerializeField] public GameObject AccountDialogBox;
    [SerializeField] public GameObject ReprintDialogBox;
    [SerializeField] public GameObject CancelDialogBox;
    [SerializeField] public GameObject winDialogBox;
    [SerializeField] public Transform DialogHolder;
    [SerializeField] GameObject spinWheelAnim;
    [SerializeField] GameObject spinWheel;
    [SerializeField] GameObject arrowAnim;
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
    [SerializeField] TMP_Text drawTimeText;


    [Header("[-- PRINTERS --]")]
    [SerializeField] public Printer printer;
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




    /// <summary>
    /// Runs before Start, so the bet buttons begin disabled. The reset inside gameStop reaches
    /// setPlayerINfo, which builds its own LocalStorage because the field is only created in Start.
    /// </summary>
    void Awake()
    {
        if (sfm == null)
        {
            sfm = this;
        }
        gameStop();
        
        
    }

    /// <summary>
    /// The helper objects must exist before the coroutines below read localStorage and variables;
    /// the clock label is then refreshed once a second.
    /// </summary>
    void Start()
    {
        localStorage = new LocalStorage();
        variables = new Variables();
        wWWForm= new WWWForm();
        printer = new Printer();
        startTime = DateTime.Now;
        InvokeRepeating("UpdateDateTimeAndTimer", 0, 1);


        btnAccountInfo.onClick.AddListener(() => btnAccountClicked());
        btnCancelInfo.onClick.AddListener(() => btnCancelClicked());
        btnReprintInfo.onClick.AddListener(() => btnReprintClicked());
        btnPrint.onClick.AddListener(()=> btnPrintClicked());
        btnReset.onClick.AddListener(()=> btnResetClicked());
        btnAllClaim.onClick.AddListener(() => btnAllClaimClicked());
        btnClose.onClick.AddListener(() => btnCloseClicked());


        // These three requests run at the same time; each builds its own form and they finish in
        // any order.
        getUserInfoRutine=StartCoroutine(getUserInfo());
        getResultRutine =StartCoroutine(getResults());
        getBarcodeLenRutine = StartCoroutine(getBarcodeLength());
        setPrinterName();

        // isGameNowStop is still false after Awake, so this call clears the bets and starts the
        // draw-time and results requests.
        gameStart();
       
    }

    /// <summary>
    /// Creates a new socket and connects it, then joins the fixed room and the game-name room; the
    /// join emits need gameSocketf to be set first.
    /// </summary>
    public void ConnectionSocket()
	{
        gameSocketf = new GameSocket();
        gameSocketf.ConnectSocket();

        joinGameRoom();
        joinGameRoom2();

    }
   

    public void gameStop()
    {
        // Closes betting: buttons off, gate false and the gameStart guard cleared, so the next
        // gameStart call runs in full.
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
    /// Acts only when isGameNowStop is false and then sets it, so repeated calls do nothing until
    /// gameStop clears it. It clears the bets, stops any countdown, zeroes remain_sec and restarts
    /// the draw-time and results requests. getDrawTime in turn starts the timer.
    /// </summary>
    public void gameStart()
    {
        if (isGameNowStop == false)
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
    /// Rebuilds the printer name list on each call. The default printer's name is shown only when
    /// at least one printer is found; otherwise the label keeps its text.
    /// </summary>
    public void setPrinterName()
    {
        int totalPrinter = printer.GetPrinterCount();
        printers = new List<string>();
        for (int i = 0; i < totalPrinter; i++)
        {
            string name = printer.GetPrinterName(i);
            printers.Add(name);
        }

        if (totalPrinter > 0)
        {
            string defaultPrinter = printer.GetDefaultPrinterName();
            printersname = defaultPrinter;
            printerNameText.text = printersname;
        }
    }


    /// <summary>
    /// Called each second by InvokeRepeating. Only the wall-clock time in 12-hour form, such as
    /// 02:05 PM, reaches the label.
    /// </summary>
    private void UpdateDateTimeAndTimer()
    {
        TimeSpan elapsedTime = DateTime.Now - startTime;
        string currentTime = DateTime.Now.ToString("hh:mm tt");
        string formattedTimer = string.Format("{0:D2}:{1:D2}", elapsedTime.Minutes, elapsedTime.Seconds);
        drawTimeText.text = currentTime;
    }

    void btnScrollClicked()
    {
        // The integer Random.Range excludes its upper bound, so resultNumber is 1 to 11 and
        // resultEx is 0 to 9.
        int resultNumber = UnityEngine.Random.Range(1, 12);
        int resultEx = UnityEngine.Random.Range(0, 10);
        print("Result Number : " + resultNumber + " Result Ex: " + resultEx);
        if(spinScrollRutine != null)
        {
            StopCoroutine(spinScrollRutine);
        }


    }


    public void joinGameRoom()
    {
        print("Join New Room");
		// The RoomData is serialized and then parsed back without a type, which gives Newtonsoft's
		// untyped JSON object for EmitData in place of the typed class.
		string data_string = JsonConvert.SerializeObject(new RoomData
		{
			roomId = roomId,
			message = "join BullRace",
		});
		object game_obj = JsonConvert.DeserializeObject(data_string);

		gameSocketf.EmitData("joinRoom", game_obj);
	}


	public void leaveGameRoom()
	{

		string data_string = JsonConvert.SerializeObject(new RoomData
		{
			roomId = roomId,
			message = "leave BullRace",
		});
		object game_obj = JsonConvert.DeserializeObject(data_string);

		gameSocketf.EmitData("leaveRoom", game_obj);
	}


	/*
	 * 
	 * 
	 * New Join Room For Game
	 * 
	 * 
	 */
	public void joinGameRoom2()
	{
		// Joins a second room named after variables.GAME_NAME, with that name in the message text.
		print("Join New Room");
		string data_string = JsonConvert.SerializeObject(new RoomData
		{
			roomId = variables.GAME_NAME,
			message = variables.GAME_NAME + " JOIN ROOM",
		});
		object game_obj = JsonConvert.DeserializeObject(data_string);

		gameSocketf.EmitData("joinRoom", game_obj);
	}


	private void btnAccountClicked()
    {

        SoundManager.sm.playSound(0);
        // Each click instantiates a new dialog under DialogHolder and passes it the game id.
        GameObject dialog = Instantiate(AccountDialogBox, DialogHolder);
        dialog.GetComponent<AccountInfo>().setGameID(gm_id);
    }
    private void btnReprintClicked()
    {

        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(ReprintDialogBox, DialogHolder);
        // The reprint dialog also receives the current slot.
        dialog.GetComponent<ReprintBox>().setGameID(gm_id, slote_id);
    }

    private void btnCancelClicked()
    {

        SoundManager.sm.playSound(0);
        GameObject dialog = Instantiate(CancelDialogBox, DialogHolder);
        // The cancel dialog also receives isGameStart, that is, whether betting is open right now.
        dialog.GetComponent<CancelPrintBox>().setGameID(gm_id, slote_id, isGameStart);
    }

    /// <summary>
    /// Clears the current bet: zero count, no barcode, empty record list and every number button
    /// reset. It then recomputes the total label and reloads the balance from storage. Many paths
    /// call it, and it plays sound 0 each time.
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
            playButtons[i].transform.GetComponent<RsiNumberButton>().resetPlay();
        }

        resetCounter();
        setPlayerINfo();
    }

   




    /// <summary>
    /// Print is disabled first so repeated taps cannot start a second submission while the
    /// connectivity check runs. Each branch that does not submit turns it back on.
    /// </summary>
    void btnPrintClicked()
    {
        SoundManager.sm.playSound(0);
        btnPrint.interactable = false;
        StartCoroutine(checkInternetConnection((isConnected) =>
        {
            if (isConnected)
            {
                // check game is on
                if (isGameStart == true)
                {
                    barcode = NextBarcodeNumber().ToString();
                    playedGameList.Clear();
                    playedGameList = new List<PlayModel>();


                    int total = 0;
                    PlayerModel userInfo = localStorage.getUsers();
                    for (int i = 0; i < playButtons.Length; i++)
                    {
                        // A button with playValue 0 adds no record, so the ticket holds only
                        // predictions that carry points.
                        int val = playButtons[i].transform.GetComponent<RsiNumberButton>().playValue;
                        if (val != 0)
                        {
                            string pred = playButtons[i].transform.GetComponent<RsiNumberButton>().cardName;

                            PlayModel playModel = new PlayModel();
                            playModel.barcode = barcode;
                            playModel.ur_id = userInfo.ur_id;
                            playModel.gm_id = gm_id;
                            playModel.slote_id = slote_id;
                            playModel.pred_game = pred;
                            playModel.point = val.ToString();
                            playModel.date = draw_date;
                            playModel.time = draw_time;
                            playModel.draw_date = draw_date;
                            playModel.draw_time = draw_time;


                            playedGameList.Add(playModel);
                            total += val;
                        }
                    }
                    if (playedGameList.Count > 0)
                    {
                        // total is the sum just read from the buttons. The ticket goes ahead only
                        // when the saved balance covers it.
                        if (int.Parse(userInfo.point) >= total)
                        {
                            btnPrint.interactable = false;
                            barcode = "";

                            // Betting is closed and the buttons disabled while the ticket is
                            // submitted. playGameNow turns them back on when the server answers
                            // with a code, or when the request fails.
                            isGameStart = false;
                            disableAllButton();
                            
                            if (getPlayGameRutine != null) StopCoroutine(getPlayGameRutine);
                            getPlayGameRutine = StartCoroutine(playGameNow());
                        }
                        else
                        {
                            // The balance is not enough; nothing is sent and the button selections
                            // are kept.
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
                // The connectivity check failed: nothing is sent and the buttons are re-enabled.
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnPrint.interactable = true;
                enableAllButton();
            }
        })); 
    }
    
    /// <summary>
    /// Returns a uniformly random nine-digit number from the system RNG by rejection sampling.
    /// range is 999999999 − 111111111 = 888888888. uint.MaxValue % range is 739411743, so limit is
    /// 3555555552, exactly four whole ranges. Draws at or above limit are repeated, so value %
    /// range is uniform over 0 to 888888887 and the result lies between 111111111 and 999999998,
    /// which always fits in an int.
    /// </summary>
    private static int NextBarcodeNumber()
    {
        const uint min = 111111111u;
        const uint range = 999999999u - min;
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
        return (int)(min + value % range);
    }

    /// <summary>
    /// Only the number buttons are switched; the print, reset and claim buttons keep their state.
    /// </summary>
    public void disableAllButton()
    {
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


    void btnAllClaimClicked()
    {
        SoundManager.sm.playSound(0);
        betInfoText.text = "Wait For Draw Claim ..";
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Posts the game and user ids to claim every pending win at once. On "success" it clears the
    /// win total and the info line, shows the "All" popup and refreshes the balance. Any other code
    /// leaves the waiting text on screen; a network error is only logged.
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
            print("All Draw Info: " + www.downloadHandler.text);
            var drawResponse = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (drawResponse.code == "success")
            {
                totalWinText.text = "0";
                betInfoText.text = "";
                openPopup("All", "All Claim Success !", "", "");
                sgetUserInfo();
            }
        }
    }

    public void btnCloseClicked()
    {
        SoundManager.sm.playSound(10);
        // Leaves this screen by loading the Lobby scene.
        SceneManager.LoadScene("Lobby");
    }

    public void btnClaimClicked()
    {
        // Claims only when the input length equals barcodelen. int.Parse throws a FormatException
        // if the server's value stored there is not numeric.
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
    /// Removes each entry equal to pred and then appends pred, so that prediction ends up last in
    /// the list.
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
    /// Removes points from the record for pred and from totalPlayCount. A record holding 30 points
    /// drops to 20 when 10 is removed, and is deleted when 30 or more is removed. The local balance
    /// and its label are not changed here, and the total label is recomputed from the buttons, not
    /// from this list.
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
                // int.Parse throws if point is not an integer, before any record changes.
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
    /// Adds a stake for pred: the points come off the local balance, go onto totalPlayCount and are
    /// merged into the record for pred, or a new record is created. A record holding "20" for pred
    /// becomes "30" after 10 more points. A barcode is drawn the first time a stake is placed after
    /// a reset.
    /// </summary>
    public void addPlayedListForPlay(string pred,string points)
    {

        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");

        point -= int.Parse(points);
        totalPlayCount += int.Parse(points);

        PlayerModel userInfo = localStorage.getUsers();


        int index = 0;
        bool isPresent = false;
       
        if (barcode == "")
        {
            barcode = NextBarcodeNumber().ToString();
        }

        // Stops at the first matching record, so only that one is updated.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            if (playedGameList[i].pred_game == pred)
            {
                isPresent = true;
                index = i;
                break;
            }
        }

        if (isPresent == true)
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
        // Shows the locally reduced balance; the stored balance is unchanged until getUserInfo
        // saves a fresh one.
        balanceText.text = point.ToString();       
        resetCounter();
    }



    /// <summary>
    /// Sums playValue across all number buttons, so the total label follows the buttons even when
    /// playedGameList holds different values.
    /// </summary>
    public void resetCounter()
    {
        int total = 0;
        if (playButtons.Length != 0)
        {
            for (int i = 0; i < playButtons.Length; i++)
            {
                total += playButtons[i].transform.GetComponent<RsiNumberButton>().playValue;
            }
        }

        totalPlayText.text = total.ToString();

    }


    /// <summary>
    /// Lets each chip button update its own selected state.
    /// </summary>
    public void setSelectedButton()
    {
        for (int i = 0; i < chipButtons.Count; i++)
        {
            chipButtons[i].transform.GetComponent<RsiChipButton>().setSelectedButton();
        }
    }


    /// <summary>
    /// Submits the current ticket. The records are serialized before btnResetClicked replaces
    /// playedGameList, so the post carries the bets while the screen is already cleared. On
    /// "success" the ticket is printed when storage says printing is on, using message, extaData
    /// and extraInfo as barcode, slot and date, and the balance is refreshed.
    /// </summary>
    IEnumerator playGameNow()
    {
        barcode = "";
        isGameStart = false;
        betInfoText.text = "Please Wait For Bet Submit";

        // Serialized as a JSON array of PlayModel objects under the single form field playData.
        string jsonData = JsonConvert.SerializeObject(playedGameList.ToArray());
        wWWForm = new WWWForm();
        wWWForm.AddField("playData", jsonData);
        print(variables.baseUrl + variables.userClient + "playGameNows/");
        //to clear game
        btnResetClicked();
        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "playGameNows", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
            betInfoText.text = "Slow Internet Connection ! Bet Failed !";
            btnPrint.interactable = true;
            enableAllButton();
            if (getPlayGameRutine != null) StopCoroutine(getPlayGameRutine);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            if (response.code == "success")
            {
                
				isPlayedGame = true;
                betInfoText.text = "Bet Submit Success";
                btnResetClicked();
                // Betting reopens only on the success path; after a failed code, isGameStart stays
                // false until the timer, changeTimer or getDrawTime sets it again.
                isGameStart = true;
                btnPrint.interactable = true;
                enableAllButton();

                if (localStorage.getPrint() == true)
                {
                    if (getPrintRutine != null) StopCoroutine(getPrintRutine);
                    getPrintRutine = StartCoroutine(getPrintInfo(response.message, response.extaData, response.extraInfo));
                }

                if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);
                StartCoroutine(getUserInfo());

                if (getPlayGameRutine != null) StopCoroutine(getPlayGameRutine);
            }
            else
            {
                // Any code other than "success" is reported with the same text as a network
                // failure.
                betInfoText.text = "Slow Internet Connection ! Bet Failed !";
                btnPrint.interactable = true;
                enableAllButton();
            }
        }
    }


    /// <summary>
    /// Asks the server for the rows of a ticket by barcode, slot and date, then hands the raw
    /// response text to ReprintTicket. A network error is only logged and nothing is printed.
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

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getDrawRePrint/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            print(www.error);
            if (getPrintRutine != null) StopCoroutine(getPrintRutine);
        }
        else
        {
            ReprintTicket(www.downloadHandler.text);
            if (getPrintRutine != null) StopCoroutine(getPrintRutine);
        }
    }



    /// <summary>
    /// Prints the current ticket from playedGameList; the list must not be empty, since entry 0
    /// supplies the barcode. Text is placed at fixed x, y positions in the printer's units, with
    /// bold column headers at y 35 and bet rows from y 40.
    /// </summary>
    public void PrintTicket()
    {

        PlayerModel userInfo = localStorage.getUsers();
        BarcodeGenerator barcodeGenerate = new BarcodeGenerator();
        Texture2D texture2D = barcodeGenerate.GenerateBarcode(playedGameList[0].barcode, 500, 30);
        Debug.Log("Why on earh is this never called?");
        DateTime now = DateTime.Now;
        string curDate = now.ToString("yyyy-MM-dd");
        string curTime = now.ToString("HH:mm:ss");
        string printDate = now.ToString("dd-MM-yyyy") + " " + now.ToString("hh:mm:ss");

        int total = 0;
        for (int i = 0; i < playedGameList.Count; i++)
        {
            total += int.Parse(playedGameList[i].point);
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
        printer.PrintText(variables.GAME_NAMES, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 13);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

        printer.SetPrintPosition(1, 17);
        printer.SetTextFontSize(1.8f);
        printer.SetTextFontStyle(TextFontStyle.Regular);
        printer.PrintText("GAME NAME: TITLI SORAT", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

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


        int top = 40;
        int start = 1;
        int count = 0;

        // Lays out three number and point pairs per row, matching the headers. For the first pair
        // start 1 gives the number at 1; start then becomes 0 + 7 = 7 for the points and 14 for
        // the next pair, so pairs sit at 1/7, 14/21 and 28/35. After three pairs the row moves
        // down 4 and start goes back to 1.
        for (int i = 0; i < playedGameList.Count; i++)
        {

            if (count == 3)
            {
                count = 0;
                top += 4;
                start = 1;
            }





            printer.SetPrintPosition(start, top);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            if (start == 1)
            {
                start = 0;
            }
            start += 7;
            printer.SetPrintPosition(start, top);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(playedGameList[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
            start += 7;

            count++;



        }





        // Space below the last bet row. With four bets the rows sit at 40 and 44, the barcode
        // image at 53, its number at 60 and the closing mark at 75.
        top += 9;





        //barcode
        printer.SetPrintPosition(1, top);
        // The barcode texture is generated at 500 by 30 pixels and printed into a 40 by 7 area.
        printer.PrintTexture(texture2D, 40, 7);


        top += 7;

        //Barcode Number
        printer.SetPrintPosition(8, top);
        printer.SetTextFontSize(2);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText(playedGameList[0].barcode, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);







        top += 15;
        //sign
        printer.SetPrintPosition(5, top);
        printer.SetTextFontSize(2);
        printer.SetTextFontStyle(TextFontStyle.Bold);
        printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);



        printer.EndDocument();


        barcode = "";

        // Only the date, time and draw fields take new values here; the other fields are assigned
        // to themselves.
        for (int i = 0; i < playedGameList.Count; i++)
        {
            playedGameList[i].barcode = playedGameList[i].barcode;
            playedGameList[i].ur_id = playedGameList[i].ur_id;
            playedGameList[i].gm_id = playedGameList[i].gm_id;
            playedGameList[i].slote_id = playedGameList[i].slote_id;
            playedGameList[i].pred_game = playedGameList[i].pred_game;
            playedGameList[i].point = playedGameList[i].point;
            playedGameList[i].date = curDate;
            playedGameList[i].time = curTime;
            playedGameList[i].draw_date = draw_date;
            playedGameList[i].draw_time = draw_time;
        }


        btnResetClicked();


    }


    /// <summary>
    /// Prints a ticket from the server's JSON array of rows. The array is wrapped as a
    /// betInfoModels field because JsonUtility cannot parse a top-level array. Row 0 supplies the
    /// barcode, slot and times. Whether printing is on or off, the method ends by reloading the
    /// scene.
    /// </summary>
    public void ReprintTicket(string printData)
    {
        if (localStorage.getPrint() == true)
        {
            betInfoModelList printModelList = JsonUtility.FromJson<betInfoModelList>("{\"betInfoModels\":" + printData + "}");
            PlayerModel userInfo = localStorage.getUsers();
            BarcodeGenerator barcodeGenerate = new BarcodeGenerator();
            Texture2D texture2D = barcodeGenerate.GenerateBarcode(printModelList.betInfoModels[0].bar_code, 500, 30);
            Debug.Log("Why on earh is this never called?");


            DateTime pDate = DateTime.Parse(printModelList.betInfoModels[0].p_date);
            DateTime pTime = DateTime.Parse(printModelList.betInfoModels[0].p_time);

            string uploadDate = pDate.ToString("yyyy-MM-dd\\Z");
            string uploadTime = pTime.ToString("HH:mm:ss\\Z");


            // The ticket time combines the stored date and time in 12-hour form, such as
            // 05-03-2024 02:05:09 PM.
            string printDate = pDate.ToString("dd-MM-yyyy") + " " + pTime.ToString("hh:mm:ss tt");


            int total = 0;
            for (int i = 0; i < printModelList.betInfoModels.Length; i++)
            {
                total += int.Parse(printModelList.betInfoModels[i].point);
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
            printer.PrintText(variables.GAME_NAMES, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 13);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("PLAYER ID :" + userInfo.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 17);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME NAME : RASHI FAL GAME", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 21);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("GAME ID : " + printModelList.betInfoModels[0].slote_id, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 25);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("DRAW TIME :  " + printModelList.betInfoModels[0].p_date_time, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 30);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Regular);
            printer.PrintText("TICKET TIME :  " + printDate, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 35);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Total Point :  " + total.ToString(), 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);



            // An extra GAME ID line sits above, so the column headers here sit at y 40 and the bet
            // rows start at y 45, five lower than in PrintTicket.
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


            int top = 45;
            int start = 1;
            int count = 0;

            for (int i = 0; i < printModelList.betInfoModels.Length; i++)
            {

                if (count == 3)
                {
                    count = 0;
                    top += 4;
                    start = 1;
                }





                printer.SetPrintPosition(start, top);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(printModelList.betInfoModels[i].pred_game, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                if (start == 1)
                {
                    start = 0;
                }
                start += 7;
                printer.SetPrintPosition(start, top);
                printer.SetTextFontSize(1.8f);
                printer.SetTextFontStyle(TextFontStyle.Bold);
                printer.PrintText(printModelList.betInfoModels[i].point, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
                start += 7;

                count++;



            }





            top += 9;





            //barcode
            printer.SetPrintPosition(1, top);
            printer.PrintTexture(texture2D, 40, 7);


            top += 7;

            //Barcode Number
            printer.SetPrintPosition(8, top);
            printer.SetTextFontSize(2);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText(printModelList.betInfoModels[0].bar_code, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);







            top += 15;
            //sign
            printer.SetPrintPosition(5, top);
            printer.SetTextFontSize(2);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);



            printer.EndDocument();
        }
        // Reloading the active scene discards this object's state and builds the screen again from
        // Awake and Start.
        RestartGame();

    }

    /// <summary>
    /// Prints a sales summary from strings the caller has already formatted; nothing is computed
    /// here. Nothing prints when storage says printing is off.
    /// </summary>
    public void TotalPrintTicket(string dateFrom,string dateTo,string totalPlay,string totalWin,string comm,string net,string netTotal)
    {
        if (localStorage.getPrint() == true)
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
            printer.PrintText(variables.GAME_NAMES, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

            printer.SetPrintPosition(1, 13);
            printer.SetTextFontFamily("Arial");
            printer.SetTextFontSize(2.7f);
            printer.SetTextColor(Color.black);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("Rashi Fal Game", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);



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

            //sign
            printer.SetPrintPosition(1, 65);
            printer.SetTextFontSize(1.8f);
            printer.SetTextFontStyle(TextFontStyle.Bold);
            printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


            printer.EndDocument();
        }
    }



    /// <summary>
    /// Restarts the user-info request, stopping any request still running.
    /// </summary>
    public void sgetUserInfo()
    {
        if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);
        getUserInfoRutine = StartCoroutine(getUserInfo());
    }



    /// <summary>
    /// Fetches the user record by userid, saves it to storage and refreshes the balance from it.
    /// The record is saved before the blocked check, and a value of "1" sends the player to the
    /// Login scene.
    /// </summary>
    IEnumerator getUserInfo()
    {
        PlayerModel userInfo = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("userid", userInfo.userid);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
        yield return www.SendWebRequest();
        if (www.error != null)
        {
            Debug.Log(www.error);
            if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);
        }
        else
        {
            PlayerModel infoResponse = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
            localStorage.saveUsers(infoResponse);
            setPlayerINfo();

            if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);

            if (infoResponse.is_blocked == "1")
            {
                SceneManager.LoadScene("Login");
            }
        }
    }

    /// <summary>
    /// Fetches the claim barcode length; the server returns it in the response's code field.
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
            if (getBarcodeLenRutine != null) StopCoroutine(getBarcodeLenRutine);
        }
        else
        {
            Response response = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodelen = response.code;
            StopCoroutine(getBarcodeLenRutine);
        }
    }

    /// <summary>
    /// Reloads the balance from storage into both the label and point. It also sets draw_date to
    /// today's date as dd-MM-yyyy, replacing any draw date received earlier. int.Parse throws if
    /// the stored point is not an integer.
    /// </summary>
    public void setPlayerINfo()
    {
        localStorage = new LocalStorage();
        DateTime dt = DateTime.Now;
        draw_date = dt.ToString("dd-MM-yyyy");

        PlayerModel userInfo = localStorage.getUsers();
        balanceText.text = userInfo.point;
        point = int.Parse(userInfo.point);
    }

    /// <summary>
    /// Fetches recent results for this game, sending record as 10, and rebuilds the results strip
    /// from them.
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
            if (getResultRutine != null) StopCoroutine(getResultRutine);
        }
        else
        {
            // The response is a JSON array, so it is wrapped as a gameResultData field for
            // JsonUtility.
            GameResultModel gameResultModel = JsonUtility.FromJson<GameResultModel>("{\"gameResultData\":" + www.downloadHandler.text + "}");

            for (int i = 0; i < resultContainer.transform.childCount; i++)
            {
                // Destroy takes effect at the end of the frame, so childCount and the indexes stay
                // stable during this loop.
                Destroy(resultContainer.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < gameResultModel.gameResultData.Length; i++)
            {
                Transform resBox = Instantiate(ResBox, resultContainer.transform).transform;

                resBox.GetComponent<RsiResBox>().setResult(gameResultModel.gameResultData[i].date_g,
                                                              gameResultModel.gameResultData[i].result_no,
                                                              gameResultModel.gameResultData[i].ex,
                                                              i);
                // The first entry snaps the wheel to that result's angle with no animation
                // (duration 0); its result_no must lie between 1 and the number of angles.
                if (i == 0)
                {
                    float angle = float.Parse(spinAngleList[int.Parse(gameResultModel.gameResultData[i].result_no) - 1]);
                    spinWheel.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);

                }
            }


            if (getResultRutine != null) StopCoroutine(getResultRutine);
        }
    }

    /// <summary>
    /// Starts a new round from a server message: clears the records and button bets, sets slot and
    /// draw time from gameResponse, opens betting and re-enables the buttons. It also refreshes the
    /// balance.
    /// </summary>
    public void nowGameStart(GameResponse gameResponse)
    {
        playedGameList.Clear();
        playedGameList = new List<PlayModel>();

        for (int i = 0; i < playButtons.Length; i++)
        {
            playButtons[i].transform.GetComponent<RsiNumberButton>().clearPlay();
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
      
        if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);
            getUserInfoRutine = StartCoroutine(getUserInfo());
    
        enableAllButton();
        betInfoText.text = "Place your chip";

    }




    /// <summary>
    /// Applies a countdown tick given as whole seconds in text. For "75": 75 / 60 = 1 and 75 % 60 =
    /// 15, shown as 01:15. The slot label changes only when the slot id differs.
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



        draw_date = draw_dates;
        draw_time = draw_times;

        int minutes = int.Parse(sec) / 60;
        int seconds = int.Parse(sec) % 60;

        string displaySec = minutes.ToString("00") + ":" + seconds.ToString("00");

        if (slote_id != slot_ids)
        {
            slote_id = slot_ids;
            gameIdText.text = slote_id;
        }
                
        // Matched as text, so only exactly "10" closes betting and disables the buttons here.
        // Above 10 the gate opens, but the buttons are not re-enabled in this method. Below 10, or
        // for a string such as "09", betting is closed without touching the buttons.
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

        // Below 10 seconds the tick sound plays on every call.
        if (int.Parse(sec) < 10)
        {
            SoundManager.sm.playSound(1);
        }

        timerText.text = displaySec;
    }

    /// <summary>
    /// Closes betting without touching the buttons or the timer.
    /// </summary>
    public void gameEnd(GameResponse gameResponse)
    {
        isGameStart = false;
        betInfoText.text = "No More Bet Please";
    }

    /// <summary>
    /// Turns 24-hour "HH:mm:ss" text into 12-hour form, so "14:05:00" becomes "02:05 PM". Text in
    /// any other shape, such as "14:05", returns the fixed invalid message. The null format
    /// provider means the current culture supplies the AM or PM text.
    /// </summary>
    public class TimeFormatConverter
    {
        public static string ConvertToAMPM(string timeString)
        {
            if (DateTime.TryParseExact(timeString, "HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out DateTime time))
            {
                return time.ToString("hh:mm tt");
            }
            return "Invalid Time Format";
        }
    }


    /// <summary>
    /// Starts the result animation from a pushed result. bonus keeps ex unless ex is "0". The
    /// multiplier defaults to 1 when ex is empty or "0"; int.Parse throws on any other non-numeric
    /// text.
    /// </summary>
    public void updateResult(GameResultResponse gameResultResponse)
    {

        string result = gameResultResponse.result_no;
        string result_ex = gameResultResponse.ex;
        string sl_id = gameResultResponse.slote_id;

        predNum = int.Parse(result);

        if (gameResultResponse.ex != "0")
        {
            bonus = gameResultResponse.ex;
        }
        else
        {
            bonus = "";
        }


        int res_ex = 1;

        if (gameResultResponse.ex == "" || gameResultResponse.ex=="0")
        {
            res_ex = 1;
        }
        else
        {
            res_ex = int.Parse(gameResultResponse.ex);
        }

        // Any spin still running is stopped so two animations never run at once from this path.
        if (spinScrollRutine != null) StopCoroutine(spinScrollRutine);
        spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(gameResultResponse.result_no), res_ex, sl_id));
    }

    /// <summary>
    /// Plays the wheel animation for a result, then settles the wheel and refreshes wins and
    /// results. Numbers 1 to 12 set the matching animator bool; any other number sets "zero".
    /// </summary>
    IEnumerator resultScrollAnimation(int resultNumber, int multiplier , string sl_id)
    {
        SoundManager.sm.playSound(16);
        spinWheelAnim.SetActive(true);


        string animBoolName = "zero";

        if (resultNumber==1)
        {
            animBoolName = "one";
        }
        else if (resultNumber == 2)
        {
            animBoolName = "two";
        }
        else if (resultNumber == 3)
        {
            animBoolName = "three";
        }
        else if (resultNumber == 4)
        {
            animBoolName = "four";
        }
        else if (resultNumber == 5)
        {
            animBoolName = "five";
        }
        else if (resultNumber == 6)
        {
            animBoolName = "six";
        }
        else if (resultNumber == 7)
        {
            animBoolName = "seven";
        }
        else if (resultNumber == 8)
        {
            animBoolName = "eight";
        }
        else if (resultNumber == 9)
        {
            animBoolName = "nine";
        }
        else if (resultNumber == 10)
        {
            animBoolName = "ten";
        }
        else if (resultNumber == 11)
        {
            animBoolName = "eleven";
        }
        else if (resultNumber == 12)
        {
            animBoolName = "twelve";
        }


        spinWheelAnim.transform.GetComponent<Animator>().SetBool(animBoolName, true);
        arrowAnim.SetActive(true);

        // The animation runs for eight seconds before the wheel is snapped to its final angle and
        // the overlay is hidden.
        yield return new WaitForSeconds(8f);
        
        float angle = float.Parse(spinAngleList[resultNumber - 1]);
        spinWheel.transform.DORotate(new Vector3(0f, 0f, angle), 0f, RotateMode.Fast);
        spinWheelAnim.SetActive(false);
        arrowAnim.SetActive(false);

        // Wins are checked for the slot captured when the result arrived, not the current
        // slote_id.
        StartCoroutine(checkWin(sl_id));
        if (getResultRutine != null) StopCoroutine(getResultRutine);
        getResultRutine = StartCoroutine(getResults());

        if (spinScrollRutine != null) StopCoroutine(spinScrollRutine);
    }

    /// <summary>
    /// Expects JSON whose code is a user id and whose message is a device id. The stored login is
    /// cleared and the Login scene opened only when the id matches the local user and the device id
    /// differs from this machine's.
    /// </summary>
    public void logOut(string message)
    {
        Response response = JsonUtility.FromJson<Response>(message);
        string userid = localStorage.getUsers().userid;
        string deviceId = SystemInfo.deviceUniqueIdentifier;
        if (userid == response.code && deviceId != response.message)
        {
            localStorage.logOut();
            SceneManager.LoadScene("Login");
        }
    }

    public void getResult()
    {
        if (getResultRutine != null) StopCoroutine(getResultRutine);
        getResultRutine = StartCoroutine(getResults());
    }

    /// <summary>
    /// Asks the server for this user's win in the given slot and shows the response code as the win
    /// total, then refreshes the balance. Errors are only logged.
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

            totalWinText.text = response.code;

            if (getUserInfoRutine != null) StopCoroutine(getUserInfoRutine);
            getUserInfoRutine = StartCoroutine(getUserInfo());
        }

    }


    /// <summary>
    /// Checks the input against a fixed length of 9, unlike btnClaimClicked, which uses barcodelen.
    /// </summary>
    public void drawClaimIn()
    {
        if (barcodeInput.text != "" && barcodeInput.text.Length == 9)
        {
            StartCoroutine(drawClaim());
        }
    }
    /// <summary>
    /// Claims one barcode typed by the user. The input is cleared once any response is parsed. Each
    /// known code maps to a message; an unknown code leaves the message empty and still opens the
    /// claim popup.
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
            var drawResponse = JsonUtility.FromJson<Response>(www.downloadHandler.text);
            barcodeInput.text = "";
            string message = "";
            if (drawResponse.code == "success")
            {
                sgetUserInfo();
                message = "Wining Point : " + drawResponse.message;

                
            }
            else if (drawResponse.code == "exist")
            {
                message = "Barcode Already Claimed";
            }
            else if (drawResponse.code == "invalid")
            {
                message = "Invalid Barcode.. try another";
            }
            else if (drawResponse.code == "waiting")
            {
                message = "Waiting For Result";
            }
            else if (drawResponse.code == "loss")
            {
                message = "Better luck Next time..";
            }
            else if (drawResponse.code == "cancel")
            {
                message = "Ticket Cancel";
            }

            if (drawResponse.code == "success")
            {
                openPopup("Win", message, "", "");
            }
            else
            {
                // The claim popup also shows the server's message and extaData as its prize and
                // date rows, each hidden when empty.
                openPopup("Claim", message, drawResponse.message, drawResponse.extaData);
            }
        }
    }

    /// <summary>
    /// Fetches the current draw. On a network error, an empty draw_time or "not_start" it waits
    /// half a second and starts itself again, showing "Game Closed" in the not-started case.
    /// Otherwise it opens betting for the returned slot and starts the countdown.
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
            if (getDrawTimeRutine != null) StopCoroutine(getDrawTimeRutine);
            getDrawTimeRutine = StartCoroutine(getDrawTime());
        }
        else
        {

           
            print(www.downloadHandler.text);
            DrawModel drawModel = JsonUtility.FromJson<DrawModel>(www.downloadHandler.text);

            if (drawModel.draw_time == "")
            {

                yield return new WaitForSeconds(0.5f);
                if (getDrawTimeRutine != null) StopCoroutine(getDrawTimeRutine);
                getDrawTimeRutine = StartCoroutine(getDrawTime());

            }
            else if (drawModel.draw_time == "not_start")
            {
                yield return new WaitForSeconds(0.5f);
                timerText.text = "Game Closed";
                if (getDrawTimeRutine != null) StopCoroutine(getDrawTimeRutine);
                getDrawTimeRutine = StartCoroutine(getDrawTime());           
            }
            else
            {
                slote_id = drawModel.slote_id;
                gameIdText.text = slote_id;
                // int.Parse throws if remain_sec is not an integer, and then the countdown never
                // starts.
                remain_sec = int.Parse(drawModel.remain_sec);
                isGameStart = true;
                draw_time = drawModel.draw_time;
                enableAllButton();
                if (startTimerCorutine != null) StopCoroutine(startTimerCorutine);
                startTimerCorutine = StartCoroutine(startTimer());
            }
        }
    }



    /// <summary>
    /// Counts remain_sec down to zero once a second, closes betting near the end, then asks for the
    /// slot's result and starts the next draw-time request.
    /// </summary>
    IEnumerator startTimer()
    {

        if (getDrawTimeRutine != null) StopCoroutine(getDrawTimeRutine);


        // remain_sec changes inside the loop, so the bound is fixed from its starting value. The
        // slot is kept too: the next draw's slot can reach slote_id before the countdown ends.
        int final_sec = remain_sec;
        string sl_id = slote_id;

        // The loop runs final_sec + 1 times. With 20 it shows 20 down to 00. The wait is skipped
        // after the pass that shows 01, so 00 follows in the same frame; one second after 00 the
        // result request starts.
        for (int i = 0; i <= final_sec; i++)
        {
            string ho = TimeSpan.FromSeconds(remain_sec).Hours.ToString().Length == 1 ? "0" + TimeSpan.FromSeconds(remain_sec).Hours.ToString() : TimeSpan.FromSeconds(remain_sec).Hours.ToString();
            string mi = TimeSpan.FromSeconds(remain_sec).Minutes.ToString().Length == 1 ? "0" + TimeSpan.FromSeconds(remain_sec).Minutes.ToString() : TimeSpan.FromSeconds(remain_sec).Minutes.ToString();
            string se = TimeSpan.FromSeconds(remain_sec).Seconds.ToString().Length == 1 ? "0" + TimeSpan.FromSeconds(remain_sec).Seconds.ToString() : TimeSpan.FromSeconds(remain_sec).Seconds.ToString();


            // Values under 10 get a leading zero, so 7 shows as 07. Larger values stay in raw
            // seconds, so 120 shows as 120.
            if (remain_sec <= 9)
            {
                timerText.text = "0" + remain_sec.ToString();
            }
            else
            {
                timerText.text = remain_sec.ToString();
            }

            remain_sec -= 1;

            // The check follows the decrement, so betting closes right after 15 is shown. Buttons
            // are disabled and the tick sound plays on each later second.
            if (remain_sec <= 14)
            {
                disableAllButton();
                isGameStart = false;
                SoundManager.sm.playSound(1);

            }
            // Reached right after 11 is shown: any bet not yet submitted is cleared.
            if (remain_sec == 10)
            {
                btnResetClicked();
            }

            if (i != (final_sec - 1)) yield return new WaitForSeconds(1f);
        }

        if (startTimerCorutine != null) StopCoroutine(startTimerCorutine);
        // Uses the slot saved at the start, because getDrawTime may already have stored the next
        // slot in slote_id.
        StartCoroutine(getRewinRes(sl_id));
        if (getDrawTimeRutine != null) StopCoroutine(getDrawTimeRutine);
        getDrawTimeRutine = StartCoroutine(getDrawTime());

    }

    /// <summary>
    /// Polls for the slot's result, requesting again as soon as each "waiting" reply arrives.
    /// Otherwise code is the result number, message the multiplier ("" or "0" means 1) and extaData
    /// the win total shown later. A network error ends the polling for that slot.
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

                int res_ex = 1;

                if (response.message == "" || response.message=="0")
                {
                    res_ex = 1;
                }
                else
                {
                    res_ex = int.Parse(response.message);
                }

                spinScrollRutine = StartCoroutine(resultScrollAnimation(int.Parse(response.code), res_ex, sl_id));

                if (sowResultRutine != null) StopCoroutine(sowResultRutine);
                sowResultRutine = StartCoroutine(ShowResultWin(response.extaData));
            }
        }
    }
    /// <summary>
    /// Seven seconds falls inside the eight-second spin, so the win total appears just before the
    /// wheel settles.
    /// </summary>
    IEnumerator ShowResultWin(string totalWin)
    {
        yield return new WaitForSeconds(7f);
        totalWinText.text = totalWin;
        if (sowResultRutine != null) StopCoroutine(sowResultRutine);
    }
    

    /// <summary>
    /// Losing focus stops the countdown and clears bets that are not yet submitted; regaining focus
    /// reloads the whole scene, which fetches the draw again.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus == true)
        {
            print("Come in ");
            RestartGame();
        }
        else
        {
            print("Come Out " );
            if (startTimerCorutine != null)StopCoroutine(startTimerCorutine);
            btnResetClicked();        
        }
    }

    /// <summary>
    /// Checks connectivity by fetching a fixed external web address and reports the outcome through
    /// the callback: false on any error, true otherwise.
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
    /// Reloads the active scene by build index.
    /// </summary>
    public void RestartGame()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }


    


    /// <summary>
    /// Shows the network popup: the backdrop fades to half alpha over 0.25 s while the box scales
    /// to full size over 0.3 s.
    /// </summary>
    public void openInternetPopup()
    {
       
            InternetPopupInfo.SetActive(true);
            InternetPopupImg.DOFade(0.5f, 0.25f);
            NetPopup.transform.DOScale(new Vector3(1f, 1f, 0), 0.3f).SetEase(Ease.OutQuad);
       
      
    }

    public void openInternetPopupBet()
    {
       
    }
   

    public void btnOkBetButtonClicked()
    {
        StartCoroutine(closeInternetPoupBet());
    }

   

    /// <summary>
    /// Waits 0.5 s, longer than the 0.3 s scale and 0.1 s fade, so both tweens finish before the
    /// panel is deactivated.
    /// </summary>
    IEnumerator closeInternetPoupBet()
    {

        NetPopupBet.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InQuad);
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

        NetPopup.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }


    /// <summary>
    /// info selects the panel: "All" for the claim-all box, "Win" for the win box, and any other
    /// value for the claim box with prize and date rows.
    /// </summary>
    public void openPopup(string info,string message,string prizeval,string datetime)
    {
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    /// <summary>
    /// Shows the chosen panel for two seconds, then shrinks it, fades the backdrop and, after
    /// another half second, hides the prize and date rows and the popup itself.
    /// </summary>
    IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, 0.25f);


       
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(1f, 1f, 0), 0.3f).SetEase(Ease.OutQuad);
        }else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(1f, 1f, 0), 0.3f).SetEase(Ease.OutQuad);
            winMessage.text = message;
        }
        else
        {
            // An empty prize or date string hides its row, so only the rows carrying data appear.
            if(prizeval == "")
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
            DrawCliam.transform.DOScale(new Vector3(1f, 1f, 0), 0.3f).SetEase(Ease.OutQuad);
        }

        yield return new WaitForSeconds(2f);

        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InQuad);
        }else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InQuad);
        }
        else
        {
            DrawCliam.transform.DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.InQuad);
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
