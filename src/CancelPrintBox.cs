/*
 * A popup that lists the current player's cancellable tickets for one game slot. The caller sets
 * the game id, the slot and the started flag through setGameID. That call posts to the server's
 * getReprintAndCancelInfo endpoint with option "cancel" and rebuilds the list from the reply. Each
 * row gets a CancelPrintRow that carries the same game context. After a successful cancel, a row
 * calls getDrawInfo to reload the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
public class CancelPrintBox : MonoBehaviour
{
    /// <summary>
    /// Static handle that rows use to reach this popup. Only the first instance to wake sets it.
    /// </summary>
    public static CancelPrintBox cpb;
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string gm_id;
    [SerializeField] public string slote_id;
    [SerializeField] public bool isGameStart;
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Variables variables;
    [SerializeField] public LocalStorage localStorage;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose;

    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject resultContainer;
    [SerializeField] public GameObject resultBox;

    void Awake()
    {
        if (cpb == null)
        {
            cpb = this;
        }
    }
    void Start()
    {
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();
        btnClose.onClick.AddListener(btnCloseClicked);
    }
    /// <summary>
    /// Loads the list immediately only when the game has started. Otherwise it just stores the
    /// context.
    /// </summary>
    public void setGameID(string gm_ids, string slote_ids, bool isGameStartIn)
    {
        gm_id = gm_ids;
        slote_id = slote_ids;
        isGameStart = isGameStartIn;
        if (isGameStart == true)
        {
            getReprintInfoData();
        }
    }
    public void getReprintInfoData()
    {
        if (isGameStart == true)
        {
            StartCoroutine(getReprintInfo());
        }
    }
    void btnCloseClicked()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Unlike getReprintInfoData, this reloads without checking isGameStart. It is the entry point
    /// used by rows after a cancel.
    /// </summary>
    public void getDrawInfo()
    {
        StartCoroutine(getReprintInfo());
    }
    /// <summary>
    /// The form and helpers are rebuilt on each run, so a request never reuses fields from an
    /// earlier one. The player id comes from the values stored by LocalStorage.
    /// </summary>
    IEnumerator getReprintInfo()
    {
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();
        PlayerModel playerdata = localStorage.getUsers();
        print("GameID: " + gm_id);
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", playerdata.ur_id);
        wWWForm.AddField("slote_id", slote_id);
        wWWForm.AddField("option", "cancel");
        print(variables.baseUrl + variables.userClient + "getReprintAndCancelInfo/");
        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getReprintAndCancelInfo/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                // On a network error the old list is left as it was.
                print(w.error);
            }
            else
            {
                // The reply is a bare JSON array, which JsonUtility cannot read at the top level.
                // The array is wrapped in an object whose key matches the list field.
                RePrintOrCancelModelList reprintModelItems = JsonUtility.FromJson<RePrintOrCancelModelList>("{\"rePrintOrCancelModelList\":" + w.downloadHandler.text + "}");
                print(w.downloadHandler.text);
                if (resultContainer.transform.childCount > 0)
                {
                    // Unity's Destroy is deferred to the end of the frame, so childCount and the
                    // indices stay stable while this loop walks the old rows.
                    for (int i = 0; i < resultContainer.transform.childCount; i++)
                    {
                        Destroy(resultContainer.transform.GetChild(i).gameObject);
                    }
                }
                if (reprintModelItems.rePrintOrCancelModelList.Length > 0)
                {
                    for (int j = 0; j < reprintModelItems.rePrintOrCancelModelList.Length; j++)
                    {
                        // The row's data fields must be filled before setInfo, because setInfo
                        // copies them into the row's text.
                        GameObject resultBox = Instantiate(this.resultBox, resultContainer.transform);
                        resultBox.transform.GetComponent<CancelPrintRow>().drawDate = reprintModelItems.rePrintOrCancelModelList[j].draw_date;
                        resultBox.transform.GetComponent<CancelPrintRow>().drawTime = reprintModelItems.rePrintOrCancelModelList[j].draw_time;
                        resultBox.transform.GetComponent<CancelPrintRow>().point = reprintModelItems.rePrintOrCancelModelList[j].point;
                        resultBox.transform.GetComponent<CancelPrintRow>().trasactionID = reprintModelItems.rePrintOrCancelModelList[j].bar_code;
                        resultBox.transform.GetComponent<CancelPrintRow>().setInfo(gm_id, slote_id, isGameStart);
                    }
                }
            }
        }
    }
}
