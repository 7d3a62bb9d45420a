/*
 * One row of the reprint list. It holds a ticket's barcode, draw date, time, points and stored
 * print data; ReprintBox fills these before calling setInfo to display them. Pressing the print
 * button hands printData to whichever game managers have a live static instance, and nothing is
 * sent to the server for that. drawClaim posts a claim for this ticket's barcode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class ReprintRow : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string trasactionID = "";
    [SerializeField] public string drawDate = "";
    [SerializeField] public string drawTime = "";
    [SerializeField] public string point = "";
    /// <summary>
    /// Raw print payload, passed unchanged to each manager's ReprintTicket.
    /// </summary>
    [SerializeField] public string printData = "";
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public string gm_id = "";
    [SerializeField] public string slote_id = "";

    [SerializeField] public Variables variables;
    [SerializeField] public LocalStorage localStorage;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text trasactionIDText;
    [SerializeField] public TMP_Text drawDateText;
    [SerializeField] public TMP_Text drawTimeText;
    [SerializeField] public TMP_Text pointText;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnPrint;


    // Start is called before the first frame update
    void Start()
    {
        // setInfo runs right after Instantiate, before Start, so it does not use these helpers.
        // drawClaim does use them, so it needs Start to have run.
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();

        btnPrint.onClick.AddListener(btnPrintClicked);
    }

    private void btnPrintClicked()
    {
        // Each manager is checked through its own static instance. If several are non-null, every
        // one of them reprints the same data.
        if (BullRaceManager.brm != null)
        {
            BullRaceManager.brm.ReprintTicket(printData);
        }
        if (SoratManager.sm != null)
        {
            SoratManager.sm.ReprintTicket(printData);
        }
        if (FruitGameManager.fgm != null)
        {
            FruitGameManager.fgm.ReprintTicket(printData);
        }
        if (HorseRaceManager.hrm != null)
        {
            HorseRaceManager.hrm.ReprintTicket(printData);
        }
        if (GreenChakriManager.gcm != null)
        {
            GreenChakriManager.gcm.ReprintTicket(printData);
        }
        if (GoldenChakriManager.gcm != null)
        {
            GoldenChakriManager.gcm.ReprintTicket(printData);
        }
        if (ColorPeductionManager.cpm != null)
        {
            ColorPeductionManager.cpm.ReprintTicket(printData);
        }
        if (RashiFalManager.sfm != null)
        {
            RashiFalManager.sfm.ReprintTicket(printData);
        }
    }

    private void btnClaimClicked()
    {
        StartCoroutine(drawClaim());
    }

    /// <summary>
    /// Copies the already-assigned fields into the texts, so those fields must be set before this
    /// call.
    /// </summary>
    public void setInfo(string gm_ids, string slote_ids)
    {
        trasactionIDText.text = trasactionID;
        drawDateText.text = drawDate;
        drawTimeText.text = drawTime;
        pointText.text = point;
        gm_id = gm_ids;
        slote_id = slote_ids;
    }

    /// <summary>
    /// Posts gm_id, the stored user's ur_id and the ticket barcode to drawClaim/. A transport error
    /// is only logged.
    /// </summary>
    IEnumerator drawClaim()
    {
        PlayerModel userModel = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userModel.ur_id);
        wWWForm.AddField("bar_code", trasactionID);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaim/", wWWForm))
        {

            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                Response response = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                if (response.code == "success")
                {

                }
            }
        }
    }
}
