/*
 * One ticket row in the cancel popup. It shows the ticket's transaction code, draw date, draw time
 * and points, and can ask the server to cancel that ticket. The popup fills the data fields and
 * then calls setInfo, which copies them to the text and stores the game context. A successful
 * cancel reloads the popup's list and refreshes the user info of every game manager that currently
 * exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
public class CancelPrintRow : MonoBehaviour
{
    [SerializeField] public string gm_id;
    [SerializeField] public string slote_id;
    [SerializeField] public bool isGameStart;
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Variables variables;
    [SerializeField] public LocalStorage localStorage;
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string trasactionID = "";
    [SerializeField] public string drawDate = "";
    [SerializeField] public string drawTime = "";
    [SerializeField] public string point = "";
    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text trasactionIDText;
    [SerializeField] public TMP_Text drawDateText;
    [SerializeField] public TMP_Text drawTimeText;
    [SerializeField] public TMP_Text pointText;
    [SerializeField] public Button btnCancel;
    void Start()
    {
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();
        btnCancel.onClick.AddListener(btnCancelClicked);
    }
    /// <summary>
    /// Cancelling is allowed only when the popup passed isGameStart as true.
    /// </summary>
    void btnCancelClicked()
    {
        if (isGameStart == true)
        {
            StartCoroutine(drawCancel());
        }
    }
    public void setInfo(string gm_ids, string slote_ids, bool isGameStarts)
    {
        trasactionIDText.text = trasactionID;
        drawDateText.text = drawDate;
        drawTimeText.text = drawTime;
        pointText.text = point;
        gm_id = gm_ids;
        slote_id = slote_ids;
        isGameStart = isGameStarts;
    }
    /// <summary>
    /// Posts the game id, the stored player id and the ticket code to the drawCancel endpoint. A
    /// network error is only printed, and a reply whose code is not "success" changes nothing.
    /// </summary>
    IEnumerator drawCancel()
    {
        PlayerModel playerdata = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", playerdata.ur_id);
        wWWForm.AddField("bar_code", trasactionID);
        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawCancel/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                Response responseData = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                if (responseData.code == "success")
                {
                    // Reloading the list destroys this row as part of the rebuild.
                    CancelPrintBox.cpb.getDrawInfo();
                    // Only the managers whose static handle is set are refreshed, so whichever
                    // game scene is loaded updates its shown balance.
                    if (BullRaceManager.brm != null)
                    {
                        BullRaceManager.brm.sgetUserInfo();
                    }
                    if (SoratManager.sm != null)
                    {
                        SoratManager.sm.sgetUserInfo();
                    }
                    if (HorseRaceManager.hrm != null)
                    {
                        HorseRaceManager.hrm.sgetUserInfo();
                    }
                    if (FruitGameManager.fgm != null)
                    {
                        FruitGameManager.fgm.sgetUserInfo();
                    }
                    if (GreenChakriManager.gcm != null)
                    {
                        GreenChakriManager.gcm.sgetUserInfo();
                    }
                    if (GoldenChakriManager.gcm != null)
                    {
                        GoldenChakriManager.gcm.sgetUserInfo();
                    }
                    if (ColorPeductionManager.cpm != null)
                    {
                        ColorPeductionManager.cpm.sgetUserInfo();
                    }
                    if (RashiFalManager.sfm != null)
                    {
                        RashiFalManager.sfm.sgetUserInfo();
                    }
                }
            }
        }
    }
}
