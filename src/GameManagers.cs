/*
 * Top-level controller of the app. It publishes itself as the static gms and builds the login
 * screen under DialogHolder at start. It moves between screens by instantiating prefabs into
 * DialogHolder. Update polls connectivity, and only a change of state makes it tell each game
 * manager that exists to stop or restart. logOutGame and ConnectionInternet reach the game
 * managers in the same way. It also opens and closes the setting, internet and claim popups with
 * DOTween fades and scales, and deactivates their objects once the closing tweens end.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class GameManagers : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake sets this, and later instances leave it unchanged.
    /// </summary>
    public static GameManagers gms;

    [SerializeField] private SpriteAtlas atlas;
    [SerializeField] private string bgName;
    public Image backgroundImage;
    public Transform DialogHolder;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnAdd;
    [SerializeField] public Button btnOk;
    [SerializeField] public Button btnOkBet;

    [Header("[-- IMAGE --]")]
    [SerializeField] public Image PopupImg;
    [SerializeField] public Image InternetPopupImg;
    [SerializeField] public Image InternetPopupBetImg;
    [SerializeField] public Image settingPopupImg;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text winMessage;
    [SerializeField] public TMP_Text ClaimMessage;
    [SerializeField] public TMP_Text prizeValue;
    [SerializeField] public TMP_Text dateTime;

    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject LoginObj;
    [SerializeField] public GameObject Lobby;
    [SerializeField] public GameObject BullRaceGame;
    [SerializeField] public GameObject SoratGame;
    [SerializeField] public GameObject FruitGame;
    [SerializeField] public GameObject HorseRaceGame;
    [SerializeField] public GameObject GreenChakriGame;
    [SerializeField] public GameObject GoldenChakriGame;
    [SerializeField] public GameObject ColorPreductionGame;
    [SerializeField] public GameObject RashFalGame;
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
    [SerializeField] public GameObject settingInfo;
    [SerializeField] public GameObject settingInfoBox;

    [Header("[-- OPEN GAMEOBJECTS --]")]
    [SerializeField] public GameObject OpenLoginObj;
    [SerializeField] public GameObject OpenLobby;
    [SerializeField] public GameObject OpenBullRaceGame;
    [SerializeField] public GameObject OpenSoratGame;
    [SerializeField] public GameObject OpenFruitGame;
    [SerializeField] public GameObject OpenHorseRaceGame;
    [SerializeField] public GameObject OpenGreenChakriGame;
    [SerializeField] public GameObject OpenGoldenChakriGame;
    [SerializeField] public GameObject OpenColorPreductionGame;
    [SerializeField] public GameObject OpenRashFalGame;
    [SerializeField] public GameObject OpenPingPongGame;

    public bool isInternet;
    public bool isTimeToCheckInternet;
    /// <summary>
    /// Seconds since the last check attempt. It returns to zero each time it reaches checkInterval,
    /// even while a check is still running.
    /// </summary>
    private float timer;
    private float checkInterval = 3f;

    /// <summary>
    /// Update sets this handle, and the end of CheckInternetCon clears it to null. A non-null value
    /// means a check is in progress.
    /// </summary>
    public Coroutine internetConnectionCorutine;

    void Awake()
    {
        if (gms == null)
            gms = this;
        Screen.fullScreen = true;
    }

    void Start()
    {
        // The login screen is kept in OpenLoginObj so that openLobby can destroy it.
        OpenLoginObj = Instantiate(LoginObj, DialogHolder);
        btnOk.onClick.AddListener(btnOkButtonClicked);
        btnOkBet.onClick.AddListener(btnOkBetButtonClicked);
    }

    /// <summary>
    /// Starts a new connectivity check every checkInterval seconds (3 by default) when the last one
    /// has finished, so only one request runs at a time and a slow answer still reaches its test.
    /// </summary>
    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= checkInterval)
        {
            if (internetConnectionCorutine == null)
            {
                internetConnectionCorutine = StartCoroutine(CheckInternetCon());
            }
            timer = 0f;
        }
    }

    private IEnumerator CheckInternetCon()
    {
        // The request's result is read only after the yield, when the download has finished. Any
        // request error counts as being offline.
        WWW www = new WWW("http://google.com");
        yield return www;
        if (www.error != null)
        {
            print("internet Not Connect..");
            // isTimeToCheckInternet marks the offline state. GameStop runs on the first failed
            // check after being online, not on every failed check.
            if (!isTimeToCheckInternet)
            {
                isTimeToCheckInternet = true;
                GameStop();
            }
            if (internetConnectionCorutine != null)
            {
                StopCoroutine(internetConnectionCorutine);
            }
        }
        else
        {
            print("internet Connected..");
            // When connectivity returns, the offline flag is cleared and the games restart once.
            if (isTimeToCheckInternet)
            {
                isTimeToCheckInternet = false;
                GameStart();
            }
            if (internetConnectionCorutine != null)
            {
                StopCoroutine(internetConnectionCorutine);
            }
        }
        www.Dispose();
        internetConnectionCorutine = null;
    }

    /// <summary>
    /// Each game manager is reached through its static instance. Any game whose instance is null is
    /// skipped, so calling this with no games open does nothing.
    /// </summary>
    public void GameStop()
    {
        // Bull Game
        if (BullRaceManager.brm != null)
        {
            BullRaceManager.brm.gameStop();
        }
        // Sorat Game
        if (SoratManager.sm != null)
        {
            SoratManager.sm.gameStop();
        }
        // Fruit Game
        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.gameStop();
        }
        // Horse Game
        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.gameStop();
        }
        // Green Chakri
        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.gameStop();
        }
        // Color Pediction
        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.gameStop();
        }
        // Golden Chakri
        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.gameStop();
        }
        // Star Fortune
        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.gameStop();
        }
    }

    /// <summary>
    /// The counterpart of GameStop, called by CheckInternetCon when connectivity returns. It uses
    /// the same null checks on each static manager instance.
    /// </summary>
    public void GameStart()
    {
        // Bull Game
        if (BullRaceManager.brm != null)
        {
            BullRaceManager.brm.gameStart();
        }
        // Sorat Game
        if (SoratManager.sm != null)
        {
            SoratManager.sm.gameStart();
        }
        // Fruit Game
        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.gameStart();
        }
        // Horse Game
        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.gameStart();
        }
        // Green Chakri
        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.gameStart();
        }
        // Color Pediction
        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.gameStart();
        }
        // Golden Chakri
        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.gameStart();
        }
        // Star Fortune
        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.gameStart();
        }
    }

    /// <summary>
    /// Asks each game manager that exists to reconnect its socket. Null instances are skipped, as
    /// in GameStop.
    /// </summary>
    public void ConnectionInternet()
    {
        // Bull Game
        if (BullRaceManager.brm != null)
        {
            BullRaceManager.brm.ConnectionSocket();
        }
        // Sorat Game
        if (SoratManager.sm != null)
        {
            SoratManager.sm.ConnectionSocket();
        }
        // Fruit Game
        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.ConnectionSocket();
        }
        // Horse Game
        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.ConnectionSocket();
        }
        // Green Chakri
        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.ConnectionSocket();
        }
        // Color Pediction
        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.ConnectionSocket();
        }
        // Golden Chakri
        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.ConnectionSocket();
        }
        // Star Fortune
        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.ConnectionSocket();
        }
    }

    void btnAddClicked()
    {
        // info is neither "All" nor "Win", so this shows the draw-claim box, and both optional
        // rows are hidden because prizeval and datetime are empty.
        openPopup("gg", "Already Claimbed","", "");
    }

    public void openSettingPopup()
    {
        settingInfo.SetActive(true);
        // The backdrop fades to half opacity over 0.25 s while the box scales to full size over
        // 0.3 s.
        settingPopupImg.DOFade(0.5f, 0.25f);
        settingInfoBox.transform.DOScale(new Vector3(1, 1, 0), .3f).SetEase(Ease.OutQuad);
    }

    public void closeSettingBox()
    {
        StartCoroutine(closeSettingPoup());
    }

    private IEnumerator closeSettingPoup()
    {
        // The box shrinks and the backdrop fades before the 0.5 s wait, so the object is
        // deactivated only after both tweens (0.3 s and 0.1 s) have finished.
        settingInfoBox.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
        settingPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        settingInfo.SetActive(false);
    }

    public void openInternetPopup()
    {
        // The container is activated first so that the fade and scale tweens play on a visible
        // object.
        InternetPopupInfo.SetActive(true);
        InternetPopupImg.DOFade(0.5f, 0.25f);
        NetPopup.transform.DOScale(new Vector3(1, 1, 0), .3f).SetEase(Ease.OutQuad);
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
        // Closing uses the same timing as the setting popup: the tweens finish within 0.3 s and
        // the object is deactivated after 0.5 s.
        NetPopupBet.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
        InternetPopupBetImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupBetInfo.SetActive(false);
    }

    public void btnOkButtonClicked()
    {
        StartCoroutine(closeInternetPoup());
    }

    private IEnumerator closeInternetPoup()
    {
        NetPopup.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
        InternetPopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        InternetPopupInfo.SetActive(false);
    }

    public void openPopup(string info, string message, string prizeval, string datetime)
    {
        // Each call starts its own coroutine, so overlapping popups animate the same shared
        // objects.
        StartCoroutine(claimAnimation(info, message, prizeval, datetime));
    }

    private IEnumerator claimAnimation(string info, string message, string prizeval, string datetime)
    {
        PopupInfo.SetActive(true);
        PopupImg.DOFade(0.5f, 0.25f);
        // info picks the box. "All" and "Win" each have their own box, and any other value shows
        // the draw-claim box with optional prize and date rows.
        if(info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(1, 1, 0), .3f).SetEase(Ease.OutQuad);
        }else if(info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(1, 1, 0), .3f).SetEase(Ease.OutQuad);
            winMessage.text = message;
        }
        else
        {
            // An empty prize or date string hides its row. For example, an empty prizeval with a
            // non-empty datetime shows only the date row.
            if(prizeval == "")
            {
                prizeValueOBJ.SetActive(false);
            }
            else
            {
                prizeValueOBJ.SetActive(true);
            }
            if(datetime == "")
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
            DrawCliam.transform.DOScale(new Vector3(1, 1, 0), .3f).SetEase(Ease.OutQuad);
        }
        // The popup stays open for 2 s and then closes the box that info opened, so one popup
        // takes about 2.5 s in all.
        yield return new WaitForSeconds(2f);
        if (info == "All")
        {
            AllClaim.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
        }
        else if (info == "Win")
        {
            WinBoxInfo.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
        }
        else
        {
            DrawCliam.transform.DOScale(new Vector3(0, 0, 0), .3f).SetEase(Ease.InQuad);
            // The claim texts are cleared so that old values do not show in the next draw-claim
            // popup.
            prizeValue.text = "";
            dateTime.text = "";
        }
        PopupImg.DOFade(0f, 0.1f);
        yield return new WaitForSeconds(0.5f);
        // Both optional rows are hidden again so the next popup starts with them off, whatever
        // info was used.
        prizeValueOBJ.SetActive(false);
        dateTimeOBJ.SetActive(false);
        PopupInfo.SetActive(false);
    }

    public void openLogin()
    {
        // Login and lobby replace each other: each open method destroys the other screen's
        // instance before creating its own.
        Destroy(OpenLobby);
        OpenLoginObj = Instantiate(LoginObj, DialogHolder);
    }

    public void openLobby()
    {
        Destroy(OpenLoginObj);
        OpenLobby = Instantiate(Lobby, DialogHolder);
    }
    public void openBullGame()
    {
        // Game prefabs are added beside the lobby without destroying it. Each call creates a new
        // instance and overwrites the stored reference.
        OpenBullRaceGame = Instantiate(BullRaceGame, DialogHolder);
    }

    public void openSoratGame()
    {
        OpenSoratGame = Instantiate(SoratGame, DialogHolder);
    }

    public void openFruitGame()
    {
        OpenFruitGame = Instantiate(FruitGame, DialogHolder);
    }

    public void openHorseRaceGame()
    {
        OpenHorseRaceGame = Instantiate(HorseRaceGame, DialogHolder);
    }

    public void openGreenChakriGame()
    {
        OpenGreenChakriGame = Instantiate(GreenChakriGame, DialogHolder);
    }

    public void openGoldenChakriGame()
    {
        OpenGoldenChakriGame = Instantiate(GoldenChakriGame, DialogHolder);
    }

    public void openColorPreductionGame()
    {
        OpenColorPreductionGame = Instantiate(ColorPreductionGame, DialogHolder);
    }

    public void openRashiFalGame()
    {
        OpenRashFalGame = Instantiate(RashFalGame, DialogHolder);
    }

    /// <summary>
    /// Every game whose manager exists runs its own close handler, and then the app returns to the
    /// login screen, which also destroys the lobby.
    /// </summary>
    public void logOutGame()
    {
        // Bull Game
        if (BullRaceManager.brm != null)
        {
            BullRaceManager.brm.btnCloseClicked();
        }
        // Sorat Game
        if (SoratManager.sm != null)
        {
            SoratManager.sm.btnCloseClicked();
        }
        // Fruit Game
        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.btnCloseClicked();
        }
        // Horse Game
        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.btnCloseClicked();
        }
        // Green Chakri
        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.btnCloseClicked();
        }
        // Color Pediction
        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.btnCloseClicked();
        }
        // Golden Chakri
        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.btnCloseClicked();
        }
        // Star Fortune
        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.btnCloseClicked();
        }
        openLogin();
    }

    public void CloseApp()
    {
        print("Application Closed !");
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }
}
