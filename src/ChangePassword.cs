/*
 * A password change form for the logged-in player. A click checks that all three fields are
 * filled, that the new entries match, and that the old password's hash equals the hash stored
 * locally. Only then does it post the new password to the changePassword endpoint. The reply is
 * shown in lblMessage, and on success the lobby reloads the user info.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
public class ChangePassword : MonoBehaviour
{
    [Header("[-- INPUT TEXT BOX --]")]
    [SerializeField] public TMP_InputField oldPassword;
    [SerializeField] public TMP_InputField newPassword;
    [SerializeField] public TMP_InputField confirmPassword;

    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnChangePassword;
    [SerializeField] public Button btnClose;

    [Header("[-- VERIABLES --]")]
    [SerializeField] public LocalStorage localStorage;
    [SerializeField] public TMP_Text lblMessage;
    [SerializeField] public WWWForm wWWForm;
    [SerializeField] public Variables variables;
    void Start()
    {
        wWWForm = new WWWForm();
        variables = new Variables();
        localStorage = new LocalStorage();
        btnChangePassword.onClick.AddListener(btnChangePasswordClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
    }
    private void btnCloseClicked()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Checks run in order and stop at the first failure, so only one message is shown at a time.
    /// </summary>
    private void btnChangePasswordClicked()
    {
        PlayerModel playerdata = localStorage.getUsers();
        if (oldPassword.text == "")
        {
            lblMessage.text = "Old Password Required !";
            return;
        }
        if (newPassword.text == "")
        {
            lblMessage.text = "New Password Required !";
            return;
        }
        if (confirmPassword.text == "")
        {
            lblMessage.text = "Confirm Password Required !";
            return;
        }
        if (newPassword.text != confirmPassword.text)
        {
            lblMessage.text = "New Password & Confirm Password Not Match!";
            return;
        }
        // LocalStorage keeps only the hash, so the typed old password is hashed with the same
        // function before comparing.
        if (playerdata.password != LocalStorage.PasswordHash(oldPassword.text))
        {
            lblMessage.text = "Old Password Password Not Match!";
            return;
        }
        // The button stays disabled until the reply or error arrives, which blocks a second submit
        // while the request is pending.
        btnChangePassword.interactable = false;
        StartCoroutine(changePassword());
    }
    IEnumerator changePassword()
    {
        PlayerModel playerdata = localStorage.getUsers();
        wWWForm = new WWWForm();
        wWWForm.AddField("ur_id", playerdata.ur_id);
        // The new password is sent as typed. Hashing happens only when the player data is saved
        // locally.
        wWWForm.AddField("password",newPassword.text);
        using (UnityWebRequest w = UnityWebRequest.Post(variables.baseUrl + variables.userClient + "changePassword/", wWWForm))
        {
            yield return w.SendWebRequest();
            if (w.error != null)
            {
                print(w.error);
                btnChangePassword.interactable = true;
                lblMessage.text = "Change Password Failed !";
            }
            else
            {
                Response responseData = JsonUtility.FromJson<Response>(w.downloadHandler.text);
                btnChangePassword.interactable = true;
                if (responseData.code == "success")
                {
                    lblMessage.text = "Change Password Successfully Changed !";
                    Lobby.lm.getUserInfos();
                }
                else
                {
                    lblMessage.text = "Change Password Failed !";
                }
            }
        }
    }
}
