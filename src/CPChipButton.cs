/*
 * Sets the betting chip amount on the shared ColorPeductionManager when clicked, and lights this
 * chip while it matches the manager's selected value. A click plays a sound, stores chipValue as
 * the selected value, asks the manager to refresh every chip's selection, and clears isRemovePlat.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CPChipButton : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] int chipValue;
    [SerializeField] bool isSelected = false;
    [Header("[-- BUTTONS --]")]
    [SerializeField] Button btnChip;
    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] GameObject light;
    void Start()
    {
        btnChip = GetComponent<Button>();
        btnChip.onClick.AddListener(btnChipClicked);
    }

    void btnChipClicked()
    {
        SoundManager.sm.playSound(11);
        ColorPeductionManager.cpm.selectedValue = chipValue;
        ColorPeductionManager.cpm.setSelectedButton();
        ColorPeductionManager.cpm.isRemovePlat = false;
    }
    /// <summary>
    /// Copies isSelected onto the light every frame, so changes made by setSelectedButton or
    /// removeGlow show on the next frame.
    /// </summary>
    void Update()
    {
        if (isSelected == true)
        {
            light.SetActive(true);
        }
        else
        {
            light.SetActive(false);
        }
    }
    /// <summary>
    /// isSelected becomes true only when the manager's selectedValue equals this chip's value, so
    /// two chips with the same value would both light.
    /// </summary>
    public void setSelectedButton()
    {
        if (ColorPeductionManager.cpm.selectedValue == chipValue)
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
