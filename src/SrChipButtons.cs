/*
 * A stake chip: a click plays a sound, makes its chipValue the selected value on SoratManager.sm
 * and calls SoratManager.sm.setSelectedButton; each frame the selected chip is drawn enlarged, lit
 * and spinning.
 */
using UnityEngine;
using UnityEngine.UI;

public class SrChipButtons : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] private float spinSpeed = 100f;
    [SerializeField] private int chipValue;
    [SerializeField] private bool isSelected;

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

    void btnChipClicked()
    {
        SoundManager.sm.playSound(11);
        // The value is set before setSelectedButton so that the refresh sees the new value.
        SoratManager.sm.selectedValue = chipValue;
        SoratManager.sm.setSelectedButton();
        SoratManager.sm.isRemovePlat = false;
    }

    private void Update()
    {
        if (isSelected)
        {
            chip.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            light.SetActive(true);
            // spinSpeed is degrees per second about z; 100 at 30 frames per second turns about 3.3
            // degrees a frame.
            chip.transform.Rotate(Vector3.forward * spinSpeed * Time.deltaTime);
        }
        else
        {
            chip.transform.localScale = new Vector3(1f, 1f, 1f);
            light.SetActive(false);
            // Zeroing the angle each frame snaps a deselected chip back upright.
            chip.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        }
    }

    public void setSelectedButton()
    {
        if(SoratManager.sm.selectedValue == chipValue)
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
