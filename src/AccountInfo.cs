/*
 * Shows a player's account totals for a date range and passes them on for printing. Awake wires
 * the three buttons and sets both date pickers to today. setGameID should run before a search,
 * because its value is posted as gm_id. A search fills any blank date field and then
 * getAccountInfo posts the range. The returned totals are stored in the string fields that
 * btnPrintClicked later reads, so printing before a successful search sends whatever those fields
 * already held.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI.Dates;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class AccountInfo : MonoBehaviour
{
    
    /// <summary>
    /// Awake sets this only while it is null, so the first instance to wake keeps it and later
    /// instances leave it alone.
    /// </summary>
    public static AccountInfo aib;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public UnityEngine.UI.Button btnClose;
    [SerializeField] public UnityEngine.UI.Button btnSearch;
    [SerializeField] public UnityEngine.UI.Button btnPrint;


    [Header("[-- INPUTBOX --]")]
    [SerializeField] public TMP_InputField dateFroms;
    [SerializeField] public TMP_InputField dateTos;

    [Header("[-- INPUTBOX --]")]
    [SerializeField] public TMP_Text snoText;
    [SerializeField] public TMP_Text totalPlayText;
    [SerializeField] public TMP_Text totalWinText;
    [SerializeField] public TMP_Text totalText;
    [SerializeField] public TMP_Text commisionText;
    [SerializeField] public TMP_Text netText;

    [Header("[-- VARIABLES --]")]
    [SerializeField] public string sno;
    [SerializeField] public string totalPlay;
    [SerializeField] public string totalWin;
    [SerializeField] public string commision;
    [SerializeField] public string net;
    [SerializeField] public string netTotal;
    [SerializeField] public string gm_id;
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Variables variables;
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public DatePicker datePickerFrom;
    [SerializeField] public DatePicker datePickerTo;


    /// <summary>
    /// Only setGameID sets this, and only to true, when it gets an empty id; while true, printing
    /// also goes to Lobby.lm.
    /// </summary>
    public bool isFromLobby =false;


    private void Awake()
    {
        if(aib == null)
        {
            aib = this;
        }

        // New helpers are created here instead of being taken from the Inspector, so any
        // serialized values in these fields are replaced.
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();

        btnClose.onClick.AddListener(btnCloseClicked);
        btnSearch.onClick.AddListener(btnSearchClicked);
        btnPrint.onClick.AddListener(btnPrintClicked);
        datePickerFrom.SelectedDate = System.DateTime.Today;
        datePickerTo.SelectedDate = System.DateTime.Today;

    }


    public void setGameID (string gm_ids)
    {
        gm_id = gm_ids;
        // An empty id marks the panel as opened from the lobby; a non-empty id leaves the flag as
        // it was.
        if(gm_ids == "")
        {
            isFromLobby = true;
        }
    }

    private void btnCloseClicked()
    {
        Destroy(gameObject);
    }

    private void btnSearchClicked()
    {
        System.DateTime today = System.DateTime.Now;
        // A blank date field defaults to today as day-month-year, with a two-digit day and month.
        string dataToday = today.ToString("dd-MM-yyyy");

        if(dateFroms.text == "")
        {
            dateFroms.text = dataToday;
        }

        if(dateTos.text == "")
        {
            dateTos.text = dataToday;
        }


        StartCoroutine(getAccountInfo(dateFroms.text,dateTos.text));
    }


    private void btnPrintClicked()
    {
        // The same stored totals go to every game manager whose static instance is non-null, so
        // several can print from one click. The lobby also prints when isFromLobby is set.
        if( BullRaceManager.brm != null)
        {
            BullRaceManager.brm.TotalPrintTicket(dateFroms.text, dateTos.text, totalPlay, totalWin, commision, net,netTotal);
        }

        if (SoratManager.sm != null)
        {
            SoratManager.sm.TotalPrintTicket(dateFroms.text, dateTos.text,totalPlay, totalWin, commision, net,netTotal);
        }

        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.TotalPrintTicket(dateFroms.text, dateTos.text, totalPlay, totalWin, commision, net,netTotal);
        }

        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.TotalPrintTicket(dateFroms.text, dateTos.text,totalPlay, totalWin, commision, net,netTotal);
        }

        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.TotalPrintTicket(dateFroms.text, dateTos.text,totalPlay, totalWin, commision, net,netTotal);
        }

        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.TotalPrintTicket(dateFroms.text, dateTos.text,totalPlay, totalWin, commision, net,netTotal);
        }

        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.TotalPrintTicket(dateFroms.text, dateTos.text, totalPlay, totalWin, commision, net,netTotal);
        }

        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.TotalPrintTicket(dateFroms.text, dateTos.text, totalPlay, totalWin, commision, net,netTotal);
        }

        if (isFromLobby)
        {
             Lobby.lm.TotalPrintTicket(dateFroms.text,dateTos.text,totalPlay,totalWin,commision,net,netTotal);
        }

    }

    IEnumerator getAccountInfo(string dateFrom, string dateTo)
    {
        PlayerModel playerModel = localStorage.getUsers();
        // A new form for each request keeps fields from an earlier search from building up in the
        // shared wWWForm.
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", playerModel.ur_id);
        wWWForm.AddField("date_from", dateFrom);
        wWWForm.AddField("date_to", dateTo);

        UnityWebRequest www = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getAccountInfo/", wWWForm);

        yield return www.SendWebRequest();

        // On an error the message is only logged, and the shown totals and stored fields keep
        // their earlier values.
        if (www.error != null)
        {
            print(www.error);
        }
        else
        {
            // The reply is parsed as JSON into AccountInfoModel, and its totals arrive as strings
            // that are shown as given.
            AccountInfoModel accountInfoModel = JsonUtility.FromJson<AccountInfoModel>(www.downloadHandler.text);

            sno = "1";
            totalPlay = accountInfoModel.total_play;
            totalWin = accountInfoModel.total_win;
            commision = accountInfoModel.commission;
            net = accountInfoModel.net;
            // The total is plays minus wins. For example, total_play "500" and total_win "320"
            // give 180, which is shown in totalText and kept in netTotal for printing. The
            // server's net value is shown separately in netText.
            float total = float.Parse(totalPlay) - float.Parse(totalWin);

            snoText.text = sno;
            totalPlayText.text = totalPlay;
            totalWinText.text = totalWin;
            totalText.text = total.ToString();
            commisionText.text = commision;
            netText.text = net;
            netTotal = total.ToString();

        }
        www.Dispose();
    }
}
