/*
 * Settings panel with on/off toggles for ticket printing and sound. Awake reads the stored flags
 * through LocalStorage and sets each toggle image, using onOffImages[0] for on and onOffImages[1]
 * for off. Start wires up the buttons. Each toggle saves the opposite flag as "no" or "yes", then
 * calls setSettings again so the image is redrawn from storage rather than from a local copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Networking;
public class Settings : MonoBehaviour
{
    [Header("BUTTONS")]
    [SerializeField] public Button btnTicketPrintOption;
    [SerializeField] public Button btnSoundOption;
    [SerializeField] public Button btnClose;

    [Header("IMAGE")]
    [SerializeField] public Image imgTicketPrintOption;
    [SerializeField] public Image imgSoundOption;

    [Header("LIST SPRITES")]
    [SerializeField] public List<Sprite> onOffImages;

    [Header("VERIABLES")]
    [SerializeField] public LocalStorage localStorage;
    private void Awake()
    {
        localStorage = new LocalStorage();
        // Running this in Awake sets the images before the first frame, ahead of the listener
        // wiring in Start.
        setSettings();

    }

    public void setSettings()
    {
        localStorage = new LocalStorage();
        bool isPrint = localStorage.getPrint();
        // The prints value is only logged here; no image depends on it.
        string prints = localStorage.getPrints();
        bool isSound = localStorage.getSound();

        print("Print is: " + isPrint);
        print("Sound is: " + isSound);
        print("Prints is: " + prints);

        if (isPrint)
        {
            imgTicketPrintOption.sprite = onOffImages[0];
        }
        else
        {
            imgTicketPrintOption.sprite = onOffImages[1];
        }

        if (isSound)
        {
            imgSoundOption.sprite = onOffImages[0];
        }
        else
        {
            imgSoundOption.sprite = onOffImages[1];
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        btnTicketPrintOption.onClick.AddListener(btnTicketPrintOptionClicked);
        btnSoundOption.onClick.AddListener(btnSoundOptionClicked);
        btnClose.onClick.AddListener(btnCloseClicked);
    }

    private void btnCloseClicked()
    {
        SoundManager.sm.playSound(0);
        // Closing is handed to Lobby.lm.closeSettingBox; this panel does not destroy itself.
        Lobby.lm.closeSettingBox();
    }

    private void btnSoundOptionClicked()
    {
        localStorage = new LocalStorage();
        if (localStorage.getSound())
        {
            // Writes the opposite of the current flag, using the strings "yes" and "no".
            localStorage.saveSound("no");
        }
        else
        {
            localStorage.saveSound("yes");
        }

        setSettings();
    }

    private void btnTicketPrintOptionClicked()
    {
        localStorage = new LocalStorage();
        if (localStorage.getPrint())
        {
            localStorage.savePrint("no");
        }
        else
        {
            localStorage.savePrint("yes");
        }

        setSettings();
    }
}
