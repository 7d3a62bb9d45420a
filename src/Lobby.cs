    /*
     * Awake claims the static instance, creates storage, config, socket and printer helpers, wires
     * button listeners, and starts three concurrent requests: user data, lobby message text and
     * per-game open flags. Each game button plays a tap sound and then loads its scene, unless its
     * flag is exactly "no", which opens a coming-soon popup instead. Once setPlayerINfo has stored
     * a ur_id, Update polls every three seconds and returns to Login when the reply code is not
     * this device's identifier. It also prints a totals ticket and animates two popups with
     * DOTween.
     */
    using System.Collections;
    using System.Collections.Generic;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Networking;
    using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Diagnostics;

using UnityEngine.Diagnostics;
using Button = UnityEngine.UI.Button;

using DG.Tweening;
using System.Runtime.ConstrainedExecution;
using PrintLib;

    public class Lobby : MonoBehaviour
    {
        /// <summary>
        /// Static instance, set only by the first Lobby to wake while it is unset; later instances
        /// leave it unchanged.
        /// </summary>
        public static Lobby lm;
        
        [Header("[-- TEXT --]")]
        [SerializeField] public TMP_Text balanceText;
        [SerializeField] public TMP_Text useridText;
        [SerializeField] public TMP_Text lobbyMessageText;

        [Header("[-- BUTTONS --]")]
        [SerializeField] public Button btnChangePassword;
        [SerializeField] public Button btnAccountInfo;
        [SerializeField] public Button btnClose;
        [SerializeField] public Button btnSettings;
        [SerializeField] public Button btnMinimize;
        [SerializeField] public Button btnBullRace;
        [SerializeField] public Button btnSoratGame;
        [SerializeField] public Button btnFruitGame;
        [SerializeField] public Button btnHorseRaceGame;
        [SerializeField] public Button btnGreenChakriGame;
        [SerializeField] public Button btnGoldenChakriGame;
        [SerializeField] public Button btnColorPreductionGame;
        [SerializeField] public Button btnRashFalGame;


        [Header("[-- VERIABLES --]")]
        [SerializeField] public LocalStorage localStorage;
        [SerializeField] public Variables variables;
        [SerializeField] public Transform DialogHolder;
        [SerializeField] public WWWForm wWWForm;

        [Header("[-- GAMEOBJECTS --]")]
        [SerializeField] public GameObject changePassDialog;
        [SerializeField] public GameObject accountInfo;
        [SerializeField] public GameObject settingInfo;
        [SerializeField] public GameObject settingInfoBox;
        [SerializeField] public GameObject comingSoonInfo;
        [SerializeField] public GameObject comingSoonInfoBox;

        [Header("[-- IMAGE --]")]
        [SerializeField] public Image settingPopupImg;
        [SerializeField] public Image comingSoonPopupImg;

        [Header("[-- PRINTERS --]")]
        [SerializeField] public Printer printer;
        /// <summary>
        /// Rebuilt by setPrinterName with one name per printer index, replaced rather than appended
        /// to on each call.
        /// </summary>
        [SerializeField] public List<string> printers;
        /// <summary>
        /// Default printer name; it keeps its previous value when no printers are found.
        /// </summary>
        [SerializeField] public string printersname;
        [SerializeField] public TMP_Text printerNameText;



        //check-game-play-info
        [SerializeField] public string BullRaceInfo = "no";
        /// <summary>
        /// These flags start as "no", so every game opens the coming-soon popup until
        /// checkGameStartInfo overwrites them. The check compares only with "no", so any other
        /// value the server sends lets the scene load.
        /// </summary>
        [SerializeField] public string SoratGameInfo = "no";
        [SerializeField] public string FruitGameInfo = "no";
        [SerializeField] public string HorseRaceInfo = "no";
        [SerializeField] public string FunTargetTimerInfo = "no";
        [SerializeField] public string FunTargetInfo = "no";
        [SerializeField] public string SpinToWinInfo = "no";
        [SerializeField] public string RashiFalGameInfo = "no";
        [Header("[-- GAMESOCKET --]")]
        public GameSocket gameSocketf;

        /// <summary>
        /// Empty until setPlayerINfo copies it from stored user data; CheckUserLogin does nothing
        /// while it is empty.
        /// </summary>
        public string ur_id = "";

        // Timer to track interval
        private float timer = 0f;

        // Define the interval in seconds (adjust as needed)
    private float checkInterval = 3f; // Check login status every 3 seconds




        /// <summary>
        /// The steps run in order: helpers are created before the coroutines that read them, and
        /// the printer exists before setPrinterName queries it. This runs on every load of the
        /// scene that holds this object.
        /// </summary>
        private void Awake()
        {
            // set singleton
            if (lm == null)
            {
            // A second Lobby does not take the slot but still runs the rest of Awake, including
            // its own socket and requests.
            lm = this;
            }
            // localStorage must exist before getUserInfo and getLobbyMessage read the stored user
            // at their start.
            wWWForm = new WWWForm();
            localStorage = new LocalStorage();
            variables = new Variables();

            // A new socket is created and connected on each Awake.
            gameSocketf = new GameSocket();
            gameSocketf.ConnectSocket();

            // add event listener
            btnClose.onClick.AddListener(btnCloseClicked);
            btnChangePassword.onClick.AddListener(btnChangePasswordClicked);
            btnBullRace.onClick.AddListener(btnBullRaceClicked);
            btnSoratGame.onClick.AddListener(btnSoratGameClicked);
            btnFruitGame.onClick.AddListener(btnFruitGameClicked);
            btnHorseRaceGame.onClick.AddListener(btnHorseRaceGameClicked);
            btnGreenChakriGame.onClick.AddListener(btnGreenChakriGameClicked);
            btnGoldenChakriGame.onClick.AddListener(btnGoldenChakriGameClicked);
            btnColorPreductionGame.onClick.AddListener(btnColorPreductionGameClicked);
            btnRashFalGame.onClick.AddListener(btnRashFalGameClicked);
            btnAccountInfo.onClick.AddListener(btnAccountInfoClicked);
            btnSettings.onClick.AddListener(btnSettingsClicked);

            // This must come before setPrinterName, which calls methods on this object.
            printer = new Printer();

            setPrinterName();

            // Call Function
            StartCoroutine(getUserInfo());
            // The three requests run concurrently and may finish in any order, so game flags can
            // still hold their starting values when the first buttons are clicked.
            StartCoroutine(getLobbyMessage());
            StartCoroutine(checkGameStartInfo());
        }

        /// <summary>
        /// Builds the list by index from 0 to count-1 and, when at least one printer exists, shows
        /// the default printer's name. With zero printers the list is emptied but printersname and
        /// its label keep their old values.
        /// </summary>
        public void setPrinterName()
        {

            int count = printer.GetPrinterCount();

            printers = new List<string>();

            for (int i = 0; i < count; i++)
            {
                // Get the printer name
                string printerName = printer.GetPrinterName(i);

                // Add the printer name to the list
                printers.Add(printerName);
            }
            // Example: with count 0 the loop is skipped and this block too, so the label is not
            // cleared.
            if (count > 0)
            {
                string defaultName = printer.GetDefaultPrinterName();
                
                printersname = defaultName;
                printerNameText.text = printersname;
            }


        }



        void btnMinimizeClicked(){
            Screen.fullScreen = false;
        }

        void MinimizeWindow()
        {
            Process process = new Process();
            ProcessStartInfo info = new ProcessStartInfo();
            info.WindowStyle = ProcessWindowStyle.Minimized;
            info.FileName = Application.dataPath + "/../LuckyGold.exe";
            info.UseShellExecute = true;
            process.StartInfo = info;
            process.Start();
            Application.Quit();
        }




        void btnSettingsClicked()
        {
            // play sound for tap
            SoundManager.sm.playSound(10);

            openSettingPopup();
        }

        /// <summary>
        /// Each click instantiates a new AccountInfo dialog under DialogHolder and passes it an
        /// empty game ID.
        /// </summary>
        void btnAccountInfoClicked()
        {

            SoundManager.sm.playSound(10);
            
            GameObject accountInfoObj = Instantiate(accountInfo, DialogHolder);
            AccountInfo accountInfoObjComp = accountInfoObj.GetComponent<AccountInfo>();
            accountInfoObjComp.setGameID("");

        }

          /// <summary>
          /// Prints only when the stored print option is true, and refreshes the printer list
          /// first. Each line sets its own position before printing, with y rising 5, 9, 13, 17,
          /// 21, 25, then 30 to 50 in steps of 5, and a last line at 65. The lines from the player
          /// ID on set no font family or color, so they do not change them. A false option prints
          /// nothing and logs nothing beyond the option.
          /// </summary>
          public void TotalPrintTicket(string dateFrom,string dateTo,string totalPlay,string totalWin,string comm,string net, string netTotal)
        {
            bool option = localStorage.getPrint();
            setPrinterName();
            print("Printer Option: " + option);
            if (option == true)
            {

                PlayerModel user = localStorage.getUsers();

                // Every PrintText call sits between StartDocument and EndDocument, so new lines
                // must be added before EndDocument.
                printer.StartDocument();

                    printer.SetPrintPosition(1, 5);
                    printer.SetTextFontFamily("Times New Roman");
                    printer.SetTextFontSize(2.2f);
                    printer.PrintText("For Amusement Only", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    printer.SetPrintPosition(1, 9);
                    printer.SetTextFontFamily("Arial");
                    printer.SetTextFontSize(2.7f);
                    printer.SetTextColor(Color.black);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    // ?? swaps a null game name for an empty string before it reaches PrintText.
                    printer.PrintText(variables.GAME_NAMES ?? "", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    printer.SetPrintPosition(1, 13);
                    printer.SetTextFontFamily("Arial");
                    printer.SetTextFontSize(2.7f);
                    printer.SetTextColor(Color.black);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("All Game", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    // Size 1.8 and Regular style apply from here; the Win Point line and those
                    // after it switch to Bold.
                    printer.SetPrintPosition(1, 17);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
                    printer.PrintText("PLAYER ID :" + user.userid, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    printer.SetPrintPosition(1, 21);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
                    printer.PrintText("From Date :  " + dateFrom, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    printer.SetPrintPosition(1, 25);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
                    printer.PrintText("To Date :  " +  dateTo, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    

                      printer.SetPrintPosition(1, 30);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Regular);
                    printer.PrintText("Sales Point :  " + totalPlay, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);


                    printer.SetPrintPosition(1, 35);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("Win Point :  " + totalWin, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
                    
                    
                    printer.SetPrintPosition(1, 40);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("Net Total :  " + netTotal, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    printer.SetPrintPosition(1, 45);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("Comm Point :  " + comm, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    // The net argument prints as "NTP Point", while netTotal prints earlier as
                    // "Net Total", so callers must pass them in that parameter order.
                    printer.SetPrintPosition(1, 50);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("NTP Point :  " + net, 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);

                    printer.SetPrintPosition(1, 65);
                    printer.SetTextFontSize(1.8f);
                    printer.SetTextFontStyle(PrintLib.TextFontStyle.Bold);
                    printer.PrintText("..", 0, 0, TextHorizAlignment.Left, TextVertAlignment.Top);
                    printer.EndDocument();

                    print("Come Printer:");


            }
        }
        
        /// <summary>
        /// Every game handler uses this pattern: tap sound, then the coming-soon popup if the flag
        /// equals "no", otherwise load the named scene. LoadScene by name needs that scene in the
        /// build settings.
        /// </summary>
        void btnHorseRaceGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound
             if(HorseRaceInfo == "no"){
                openComingSoonPopup();
                return;
            }else{

               SceneManager.LoadScene("HorseRace");
            }
            
        }
        /// <summary>
        /// Button name and game differ here: this button checks FunTargetTimerInfo and loads the
        /// FunTargetTimer scene.
        /// </summary>
        void btnGreenChakriGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound

            if(FunTargetTimerInfo == "no"){
                openComingSoonPopup();
                return;
            }else{

                SceneManager.LoadScene("FunTargetTimer");
            }
            
        }
        void btnGreenChakriClicked(){
            SceneManager.LoadScene("GreenChakri");
        }
        /// <summary>
        /// This button checks FunTargetInfo and loads the FunTarget scene.
        /// </summary>
        void btnGoldenChakriGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound

            if(FunTargetInfo == "no"){
                openComingSoonPopup();
                return;
            }else{
                 SceneManager.LoadScene("FunTarget");
            }
           
        }
        /// <summary>
        /// This button checks SpinToWinInfo and loads the SpinToWin scene.
        /// </summary>
        void btnColorPreductionGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound

            if(SpinToWinInfo == "no"){
                openComingSoonPopup();
                return;
            }else{
                 SceneManager.LoadScene("SpinToWin");
            }
           
        }

         /// <summary>
         /// Checks RashiFalGameInfo and loads the RashiFalGame scene.
         /// </summary>
         void btnRashFalGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound
             if(RashiFalGameInfo == "no"){
                openComingSoonPopup();
                return;
            }else{
               SceneManager.LoadScene("RashiFalGame");
            }
            
        }

        void btnFruitGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound

            if(FruitGameInfo == "no"){
                openComingSoonPopup();
                return;
            }else{

                SceneManager.LoadScene("FruitGame");
            }
            
        }

        void btnSoratGameClicked(){
            SoundManager.sm.playSound(10); //play tap sound
            if(SoratGameInfo == "no"){
                openComingSoonPopup();
                return;
            }else{

                SceneManager.LoadScene("SoratGame");
            }
            
        }

        


        void btnBullRaceClicked(){
            SoundManager.sm.playSound(10); //play tap sound
            if(BullRaceInfo == "no"){
                openComingSoonPopup();
                return;
            }else{

                SceneManager.LoadScene("BullRace");
            }
            
        }

        

        void btnChangePasswordClicked()
        {
            // play sound for tap
            SoundManager.sm.playSound(10);

            // open changepassword dialog
            Instantiate(changePassDialog, DialogHolder);
        }

        /// <summary>
        /// Application.Quit has no effect in the Unity editor; in a build the app may close before
        /// the tap sound finishes.
        /// </summary>
        void btnCloseClicked()
        {
            // play sound for tap
            SoundManager.sm.playSound(10);

            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// Public wrapper that runs getUserInfo as a coroutine on this lobby, so the request lives
        /// only while this object is active.
        /// </summary>
        public void getUserInfos(){
            StartCoroutine(getUserInfo());
        }

        /// <summary>
        /// Posts the stored userid, replaces the stored user with the reply, refreshes the labels,
        /// and sends the player to Login when is_blocked is "1". On a network or HTTP error it only
        /// logs and leaves the stored user and labels unchanged.
        /// </summary>
        IEnumerator getUserInfo()
        {
            PlayerModel userInfo = localStorage.getUsers();
            // The shared wWWForm field is replaced and handed to Post before the first yield, so
            // the coroutines started together in Awake do not interleave on it.
            wWWForm = new WWWForm();
            wWWForm.AddField("userid", userInfo.userid);

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                UnityEngine.Debug.Log(www.error);
            }
            else
            {
                // JsonUtility throws on a body that is not valid JSON, so a malformed reply ends
                // this coroutine before Dispose.
                PlayerModel resInfo = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
                localStorage.saveUsers(resInfo);
                // setPlayerINfo reads back from storage, so it must run after saveUsers.
                setPlayerINfo();

                // Only the exact string "1" counts as blocked.
                if(resInfo.is_blocked == "1"){

                    SceneManager.LoadScene("Login");
                }
                
            }
            // LoadScene takes effect after the current frame, so Dispose still runs after a
            // redirect above.
            www.Dispose();
        }



         /// <summary>
         /// Shows the raw response body as the lobby message with no JSON parsing; on error the
         /// label keeps its existing text.
         /// </summary>
         IEnumerator getLobbyMessage()
        {
            PlayerModel userInfo = localStorage.getUsers();
            wWWForm = new WWWForm();
            wWWForm.AddField("userid", userInfo.userid);

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getLobbyMessage/", wWWForm);
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                UnityEngine.Debug.Log(www.error);
            }
            else
            {
                string resInfo = www.downloadHandler.text;
                
                // Example: a reply body of Welcome appears verbatim in the label.
                lobbyMessageText.text = resInfo;
                
            }
            www.Dispose();
        }





        /// <summary>
        /// Copies point, userid and ur_id from stored user data; storing ur_id here is what turns
        /// on the periodic login check.
        /// </summary>
        public void setPlayerINfo()
        {
            PlayerModel userINfo = localStorage.getUsers();
            balanceText.text = userINfo.point;
            useridText.text = userINfo.userid;
            ur_id = userINfo.ur_id;
        }




        // Check login status periodically
    void Update()
    {
        // Increment the timer
        timer += Time.deltaTime;

        // Check if the defined interval has passed
        if (timer >= checkInterval)
        {
            // Run the login check
            CheckUserLogin();

            // Reset the timer
            timer = 0f;
        }
    }

    // Login check logic
   void CheckUserLogin()
    {   
        
        // No check runs until ur_id is non-empty, that is, after a successful getUserInfo has
        // called setPlayerINfo.
        if(ur_id != ""){

            string deviceID = SystemInfo.deviceUniqueIdentifier;

           UnityEngine.Debug.Log("Device ID: " + deviceID);

           // A new request starts each interval even if the previous one has not returned, so slow
           // replies can overlap, and each may load Login.
           StartCoroutine(checkLoginStatus());


        }
        
    }

    /// <summary>
    /// Sends ur_id and this device's identifier, then compares the reply's code with that
    /// identifier. A network or HTTP error only logs, so the player stays in the lobby.
    /// </summary>
    IEnumerator checkLoginStatus()
        {
            string deviceID = SystemInfo.deviceUniqueIdentifier;
            PlayerModel userInfo = localStorage.getUsers();
            wWWForm = new WWWForm();
            wWWForm.AddField("ur_id", ur_id);
            wWWForm.AddField("device_id", deviceID);

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkUserInfo/", wWWForm);
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                UnityEngine.Debug.Log(www.error);
            }
            else
            {
                Response resInfo = JsonUtility.FromJson<Response>(www.downloadHandler.text);
                
                
                // Example: if this device is "A", a reply code "A" keeps the lobby, while "B" or
                // an empty code loads Login.
                if(resInfo.code != deviceID ){
                    SceneManager.LoadScene("Login");
                }
                
            }
            www.Dispose();
        }




      /// <summary>
      /// Activates the popup, fades the backdrop image to alpha 0.5 over 0.25 s and grows the box
      /// to full size over 0.3 s with OutQuad. The grow is only visible if the box starts at scale
      /// 0, which the close coroutine leaves it at.
      /// </summary>
      public void openSettingPopup()
    {
      
        // stating popup
         settingInfo.SetActive(true);
        // sont set effect for lable
        settingPopupImg.DOFade(0.5f,0.25f);
        // add effect
        settingInfoBox.transform.DOScale(new Vector3(1, 1,0f), 0.3f).SetEase(Ease.OutQuad);
    }

    public void closeSettingBox()
    {
        StartCoroutine(closeSettingPoup());
       
    }
    /// <summary>
    /// Shrinks the box over 0.3 s and fades the backdrop over 0.1 s before deactivating the popup.
    /// </summary>
    IEnumerator closeSettingPoup()
    {
        
         settingInfoBox.transform.DOScale(new Vector3(0, 0,0f), 0.3f).SetEase(Ease.InQuad);
        // sont set effect for lable
        settingPopupImg.DOFade(0,0.1f);
       

        // The 0.5 s wait outlasts both tweens, so the close animation is seen before
        // SetActive(false). If the popup is opened again during this wait, the pending
        // deactivation still hides it.
        yield return new WaitForSeconds(0.5f);

        // end popup
        settingInfo.SetActive(false);
        

    }


      /// <summary>
      /// Same open pattern as the settings popup, applied to the coming-soon objects; the game
      /// handlers call it when a game's flag is "no".
      /// </summary>
      public void openComingSoonPopup()
    {
      
        // stating popup
         comingSoonInfo.SetActive(true);
        // sont set effect for lable
        comingSoonPopupImg.DOFade(0.5f,0.25f);
        // add effect
        comingSoonInfoBox.transform.DOScale(new Vector3(1, 1,0f), 0.3f).SetEase(Ease.OutQuad);
    }

    public void closeComingSoonBox()
    {
        StartCoroutine(closeComingSoonPoup());
       
    }
    /// <summary>
    /// Same close timing as the settings popup: 0.3 s shrink, 0.1 s fade, then deactivation after
    /// 0.5 s.
    /// </summary>
    IEnumerator closeComingSoonPoup()
    {
        
         comingSoonInfoBox.transform.DOScale(new Vector3(0, 0,0f), 0.3f).SetEase(Ease.InQuad);
        // sont set effect for lable
        comingSoonPopupImg.DOFade(0,0.1f);
       

        yield return new WaitForSeconds(0.5f);

        // end popup
        comingSoonInfo.SetActive(false);
        

    }


    /// <summary>
    /// Sends only the device identifier and overwrites all eight game flags from the reply in one
    /// step. On error the flags keep the values they started with, so games stay gated by whatever
    /// those were.
    /// </summary>
    IEnumerator checkGameStartInfo()
        {
            wWWForm = new WWWForm();
            wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);
            

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "checkGamePlayInfo/", wWWForm);
            yield return www.SendWebRequest();

            if (www.error != null)
            {
                UnityEngine.Debug.Log(www.error);
            }
            else
            {
                // A key missing from the reply does not yield "no", so that game's button will
                // load its scene.
                GamePlayInfo resInfo = JsonUtility.FromJson<GamePlayInfo>(www.downloadHandler.text);

                BullRaceInfo = resInfo.bullRace;
                SoratGameInfo = resInfo.soratGame;
                FruitGameInfo = resInfo.fruitGame;
                HorseRaceInfo = resInfo.horseRace;
                FunTargetTimerInfo = resInfo.funTargetTimer;
                FunTargetInfo = resInfo.funTarget;
                SpinToWinInfo = resInfo.spinToWin;
                RashiFalGameInfo = resInfo.rashiFalGame;

            }
            www.Dispose();
        }






    }
