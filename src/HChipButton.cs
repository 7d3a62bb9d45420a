/*
 * A chip choice: a click stores chipValue as the manager's selectedValue and calls the manager's
 * setSelectedButton, while this chip's own setSelectedButton flags it when selectedValue equals
 * chipValue. Update then enlarges and spins the flagged chip each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HChipButton : MonoBehaviour
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] private int chipValue;
    [SerializeField] private bool isSelected;
    [SerializeField] private float spinSpeed = 100;


    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnChip;

    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] private GameObject chip;
    void Start()
    {
        // Fetched from this object at Start, overriding any Inspector reference.
        btnChip = GetComponent<Button>();
        btnChip.onClick.AddListener(btnChipClicked);
    }

    private void btnChipClicked()
    {
        SoundManager.sm.playSound(11);
        HorseRaceManager.hrm.selectedValue = chipValue;
        HorseRaceManager.hrm.setSelectedButton();

        HorseRaceManager.hrm.isRemovePlat = false;

    }

    private void Update()
    {
        // Resetting every frame while unselected makes a chip that loses its flag snap back
        // upright at normal size.
        if (isSelected)
        {
            chip.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
            chip.transform.Rotate(Vector3.forward * spinSpeed * Time.deltaTime);
        }
        else
        {
            chip.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            chip.transform.eulerAngles = new Vector3(0, 0, 0);
        }
    }


    public void setSelectedButton()
    {
        if(HorseRaceManager.hrm.selectedValue == chipValue)
        {
            isSelected = true;
        } else
        {
            isSelected = false;
        }
    }

    public void removeGlow()
    {
        isSelected = false;
    }
}
