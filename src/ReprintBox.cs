/*
 * Popup that lists a player's reprintable tickets for one game slot. Start builds its helper
 * objects, hooks up the close button and starts a coroutine. The coroutine posts the game id, the
 * stored user's ur_id, the slot id and the option "reprint" to the server, then spawns one
 * ReprintRow per returned ticket under resultContainer. setGameID has to run before Start so the
 * request carries the right ids.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;

public class ReprintBox : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Variables variables;
    [SerializeField] public LocalStorage localStorage;
    /// <summary>
    /// Filled by setGameID and sent with each request.
    /// </summary>
    [SerializeField] public string gm_id, slote_id;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose;

    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject resultContainer;
    [SerializeField] public GameObject resultBox;
    // Start is called before the first frame update
    void Start()
    {
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();

        btnClose.onClick.AddListener(btnCloseClicked);

        // The fetch reads gm_id and slote_id now, so setGameID must be called beforehand, for
        // example right after Instantiate in the same frame.
        getReprintInfoData();
    }

    public void setGameID(string gm_ids, string slote_ids)
    {
        gm_id = gm_ids;
        slote_id = slote_ids;
    }

    private void btnCloseClicked()
    {
        Destroy(this.gameObject);
    }

    private void btnAllClaimClicked()
    {
        StartCoroutine(drawAllClaim());
    }

    /// <summary>
    /// Posts gm_id and the stored user's ur_id to drawClaimAll/. A transport error is only logged.
    /// </summary>
    IEnumerator drawAllClaim()
    {
        PlayerModel userModel = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userModel.ur_id);

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "drawClaimAll/", wWWForm))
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

    public void getReprintInfoData()
    {
        StartCoroutine(getReprintInfo());
    }
    IEnumerator getReprintInfo()
    {
        PlayerModel userModel = localStorage.getUsers();

        wWWForm = new WWWForm();
        wWWForm.AddField("gm_id", gm_id);
        wWWForm.AddField("ur_id", userModel.ur_id);
        wWWForm.AddField("slote_id", slote_id);
        wWWForm.AddField("option", "reprint");

        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "getReprintAndCancelInfo/", wWWForm))
        {

            // Yielding the request suspends the coroutine until the server replies or the request
            // fails.
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
            }
            else
            {
                // JsonUtility cannot parse a top-level JSON array. The raw reply, for example
                // [{...},{...}], is wrapped as {"rePrintOrCancelModelList":[{...},{...}]} so it
                // fits the list model.
                RePrintOrCancelModelList moderlList = JsonUtility.FromJson<RePrintOrCancelModelList>("{\"rePrintOrCancelModelList\":" + w.downloadHandler.text + "}");
                print(w.downloadHandler.text);

                // An empty array creates no rows.
                if (moderlList.rePrintOrCancelModelList.Length > 0)
                {
                    for (int i = 0; i < moderlList.rePrintOrCancelModelList.Length; i++)
                    {
                        // this.resultBox is the prefab. The local variable shadows it and holds
                        // the new instance.
                        GameObject resultBox = Instantiate(this.resultBox, resultContainer.transform);
                        resultBox.transform.GetComponent<ReprintRow>().drawDate = moderlList.rePrintOrCancelModelList[i].draw_date;
                        resultBox.transform.GetComponent<ReprintRow>().drawTime = moderlList.rePrintOrCancelModelList[i].draw_time;
                        resultBox.transform.GetComponent<ReprintRow>().point = moderlList.rePrintOrCancelModelList[i].point;
                        resultBox.transform.GetComponent<ReprintRow>().trasactionID = moderlList.rePrintOrCancelModelList[i].bar_code;
                        resultBox.transform.GetComponent<ReprintRow>().printData = moderlList.rePrintOrCancelModelList[i].printData;
                        // The fields are copied first because setInfo pushes them into the row's
                        // texts.
                        resultBox.transform.GetComponent<ReprintRow>().setInfo(gm_id, slote_id);
                    }
                }
            }
        }
    }
}
