/*
 * Lets a chip pick the stake amount: a click sets GoldenChakriManager's selectedValue to
 * chipValue, asks the manager to refresh the selection and clears isRemovePlat. setSelectedButton
 * then lights the glow only on the chip whose value matches.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GLChipButton : MonoBehaviour
{
    public int chipValue;
    public GameObject glow;
    // Start is called before the first frame update
    void Start()
    {
        transform.GetComponent<Button>().onClick.AddListener(ClickMe);
    }

    void ClickMe() {
        SoundManager.sm.playSound(11);
        GoldenChakriManager.gcm.selectedValue = chipValue;
        GoldenChakriManager.gcm.setSelectedButton();
        GoldenChakriManager.gcm.isRemovePlat = false;
    }

    public void setSelectedButton() {
        if(GoldenChakriManager.gcm.selectedValue == chipValue) {
            glow.SetActive(true);
        }else{
            glow.SetActive(false);
        }
    }

    public void removeGlow() {
        glow.SetActive(false);
    }
}
