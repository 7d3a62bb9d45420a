/*
 * Shows a message dialog with an optional date row and an optional point row, hiding each row
 * whose string is empty. The close button and the Return or keypad Enter key both destroy the
 * whole dialog object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Networking;

public class InfoBox : MonoBehaviour
{

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text infoMessage;
    [SerializeField] public TMP_Text infoDate;
    [SerializeField] public TMP_Text infoPrizeValue;
    [Header("[-- GAMEOBJECTS --]")]
    [SerializeField] public GameObject infoDateG;
    [SerializeField] public GameObject infoPrizeValueG;
    [Header("[-- BUTTONS --]")]
    [SerializeField] public Button btnClose;


    // Start is called before the first frame update
    void Start()
    {
        // add event listener
        btnClose.onClick.AddListener(btnCloseClicked);
    }

    private void btnCloseClicked()
    {
        Destroy(gameObject);
    }


    /// <summary>
    /// Only an exactly empty string hides a row; a null date or prize does not equal "" and so
    /// still shows its row, with blank text or a bare "Point: " label.
    /// </summary>
    public void setMessage(string message, string date, string prize)
    {
        infoMessage.text = message;
        
        if (date == "")
        {
            infoDateG.SetActive(false);
        }
        else
        {
            infoDateG.SetActive(true);
            infoDate.text = date;
        }


        if (prize == "")
        {
            infoPrizeValueG.SetActive(false);
        }
        else
        {
            infoPrizeValueG.SetActive(true);
            // Example: a prize of "250" is shown as "Point: 250".
            infoPrizeValue.text = "Point: " + prize;
        }


    }


    /// <summary>
    /// This runs every frame while the dialog exists, so Enter closes it without a click, and every
    /// open InfoBox reacts to the same key press.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            Debug.Log("Enter key was pressed");
            btnCloseClicked();
        }
    }


}
