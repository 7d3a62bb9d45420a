/*
 * Makes one betting chip selectable. A click records its value as the selection on
 * BullRaceManager.brm, and Update shows the result each frame by spinning, enlarging and lighting
 * the chip while isSelected holds.
 */
using UnityEngine;
using UnityEngine.UI;


public class BChipButtons : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] private int chipValue;
    [SerializeField] private bool isSelected;
    [SerializeField] private float spinSpeed = 100f;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnChip;

    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] private GameObject light;
    [SerializeField] private GameObject chip;
    void Start()
    {
        btnChip = GetComponent<Button>();
        btnChip.onClick.AddListener(btnChipClicked);
    }

    private void btnChipClicked()
    {
        SoundManager.sm.playSound(11);
        BullRaceManager.brm.selectedValue = chipValue; 
        BullRaceManager.brm.setSelectedButton();
        BullRaceManager.brm.isRemovePlat = false;
    }

    void Update()
    {
        // A selected chip is scaled to 1.3 and turns spinSpeed degrees per second about Z. An
        // unselected chip is set back to scale 1 and zero rotation on every frame.
        if (isSelected)
        {
            chip.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            light.SetActive(true);
            chip.transform.Rotate(Vector3.forward * spinSpeed * Time.deltaTime);
        }
        else {

            chip.transform.localScale = new Vector3(1f, 1f, 1f);
            light.SetActive(false);
            chip.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        }
    }

    public void setSelectedButton()
    {
        // The chip is selected exactly when the manager's chosen value equals its own, so chips
        // with the same value light up together.
        if (BullRaceManager.brm.selectedValue == chipValue)
        {
            isSelected = true;
            
        }
        else
        {
            isSelected = false;       
        }
    }

    public void removeGlow()
    {
        isSelected = false;
    }
}
