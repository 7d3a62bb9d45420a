/*
 * Chip selector for the RashiFal game. Clicking sets the manager's selected bet value to this
 * chip's value and calls the manager's setSelectedButton. Each frame, the chip's light mirrors its
 * isSelected flag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RsiChipButton : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] private int chipValue;
    [SerializeField] private bool isSelected;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnChip;

    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] private GameObject light;
    [SerializeField] private GameObject chip;

    // Start is called before the first frame update
    void Start()
    {
        btnChip = GetComponent<Button>();
        btnChip.onClick.AddListener(btnChipClicked);
    }
    private void btnChipClicked()
    {
        SoundManager.sm.playSound(11);
        RashiFalManager.sfm.selectedValue = chipValue;
        RashiFalManager.sfm.setSelectedButton();

        // isRemovePlat on the manager is cleared after every chip pick.
        RashiFalManager.sfm.isRemovePlat = false;
    }
    // Update is called once per frame
    void Update()
    {
        // The light is set from isSelected on every frame, so setSelectedButton and removeGlow
        // only need to flip the flag.
        if (isSelected)
        {
            light.SetActive(true);
        }
        else
        {
            light.SetActive(false);
        }

    }

    public void setSelectedButton()
    {
        // Only a chip whose value equals the manager's selectedValue is marked. For example, with
        // chips 10, 50 and 100 and 50 selected, only the 50 chip is lit.
        if(RashiFalManager.sfm.selectedValue == chipValue)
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
    [SerializeField] private float spinSpeed = 100f;
}
