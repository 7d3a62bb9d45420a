    /*
     * Handles the login screen. It requires both inputs to be non-empty, posts userid, password
     * and device identifier, and shows a message for each known reply code. On success it fetches
     * the full user record by the typed userid, stores it, waits half a second and loads the Lobby
     * scene. If a user is already stored, that user's ID is prefilled on start.
     */
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using TMPro;
    using UnityEngine.Networking;
    using UnityEngine.UI;
    using UnityEngine.SceneManagement;

    public class LoginManager : MonoBehaviour
    {
        [Header("[-- INPUT BOX --]")]
        [SerializeField] public TMP_InputField userid;
        [SerializeField] public TMP_InputField password;
        
        [Header("[-- TEXT --]")]
        [SerializeField] public TMP_Text message;

        [Header("[-- BUTTONS --]")]
        [SerializeField] public Button btnLogin;
        [SerializeField] public Button btnClose;

        [Header("[-- VERIABLES --]")]
        public WWWForm wWWForm;
        public LocalStorage localStorage;
        public Variables variables;





        // Start is called before the first frame update
        void Start()
        {
            // touch phone not off
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            // localStorage must exist before the isLogged check below.
            wWWForm = new WWWForm();
            localStorage = new LocalStorage();
            variables = new Variables();

            // check for subscribe user
            if (localStorage.isLogged())
            {
                PlayerModel user = localStorage.getUsers();
                userid.text = user.userid;
            }


            // add event listners
            btnLogin.onClick.AddListener(loginButtonClicked);
            btnClose.onClick.AddListener(closeButtonClicked);

        }


        void closeButtonClicked()
        {
            // play sound for tap
            SoundManager.sm.playSound(10);

            // close app
            Application.Quit();
        }

         /// <summary>
         /// Rejects empty fields before any request, then disables the button so it cannot be
         /// pressed again until userAuthenticate re-enables it.
         /// </summary>
         void loginButtonClicked()
        {
            SoundManager.sm.playSound(10);

            // Only an exactly empty string is rejected; input of spaces alone passes.
            if (userid.text == "")
            {
                message.text = "Userid Required";
                return;
            }

            if (password.text == "")
            {

                message.text = "Password Required";
                return;
            }

            message.text = "";
            btnLogin.interactable = false;
            

            StartCoroutine(userAuthenticate());


        }


       

        /// <summary>
        /// The button is re-enabled as soon as any reply arrives and disabled again only on
        /// success, so the user can retry after an error or a failure code. A code other than the
        /// five checked leaves the message blank, since it was cleared before the request.
        /// </summary>
        IEnumerator userAuthenticate()
        {
            wWWForm = new WWWForm();
            wWWForm.AddField("userid", userid.text);
            wWWForm.AddField("password", password.text);
            wWWForm.AddField("device_id", SystemInfo.deviceUniqueIdentifier);

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "authenticateUser/", wWWForm);
            yield return www.SendWebRequest();
            
            btnLogin.interactable = true;

            if (www.error != null)
            {
                print(www.error);
                message.text = www.error;
            }
            else
            {
                Response resInfo = JsonUtility.FromJson<Response>(www.downloadHandler.text);

                // Example: a reply {"code":"success"} turns the message green and starts
                // getUserInfo.
                if (resInfo.code == "success")
                {
                    print("Login Success");
                    message.text = "Login Success";
                    message.color = Color.green;

                    btnLogin.interactable = false;

                    StartCoroutine(getUserInfo());


                }

                if (resInfo.code == "not_match")
                {
                    print("Login Failed !");
                    message.text = "Login Failed";
                    message.color = Color.red;
                }
                if (resInfo.code == "not_found")
                {
                    print("User Not Found !");
                    message.text = "User Not Found !";
                    message.color = Color.red;
                }
                if (resInfo.code == "block")
                {
                    print("Your Account Blocked By Admin !");
                    message.text = "Your Account Blocked By Admin !";
                    message.color = Color.red;
                }

                // The "request" code shows "Contact Office !" on screen, though the log line reads
                // as the blocked-account message.
                if(resInfo.code == "request"){
                    print("Your Account Blocked By Admin !");
                    message.text = "Contact Office !";
                    message.color = Color.red;
                }
                
            }

            www.Dispose();

        }





        /// <summary>
        /// Looks the user up by the typed userid, not by anything in the login reply. On error the
        /// message shows the error text and the player stays on this screen with the button enabled
        /// again.
        /// </summary>
        IEnumerator getUserInfo()
        {
            wWWForm = new WWWForm();
            wWWForm.AddField("userid", userid.text);

            UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getUserByUserid/", wWWForm);
            yield return www.SendWebRequest();
            btnLogin.interactable = true;

            if (www.error != null)
            {
                print(www.error);
                message.text = www.error;
            }
            else
            {
                PlayerModel resInfo = JsonUtility.FromJson<PlayerModel>(www.downloadHandler.text);
                // Lobby reads the stored user as soon as it starts, so saving must come before the
                // scene load.
                localStorage.saveUsers(resInfo);
                // The half-second pause keeps the green success message visible before Lobby
                // replaces this scene.
                yield return new WaitForSeconds(0.5f);
                SceneManager.LoadScene("Lobby");
            }
            www.Dispose();
        }





    }
