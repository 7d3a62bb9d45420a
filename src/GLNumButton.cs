/*
 * Tracks the stake on one number of the board and moves points between it and the shared balance
 * GoldenChakriManager.gcm.point. A left click adds the manager's selectedValue through PlayNo and
 * a right click takes it back through RemoveNo. playDouble and playRepeat add the current or the
 * previous stake in one step. Each adding path needs isGameStart, a balance covering the amount
 * and a total of at most 5000, and calls resetCounter after a change.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GLNumButton : MonoBehaviour, IPointerClickHandler
{
    public string cardName;
    public int playValue;
    public TMP_Text playValueText;
    /// <summary>
    /// Stake saved by clearPlay; playRepeat reads it once and sets it back to 0.
    /// </summary>
    public int oldPlay;
    

    public Image btnImage;
    public Sprite normalImage;
    public Sprite glowImage;
    public Button btnNumber;

    void Awake() {
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void cardButtonClicked() {
        
    }

    public void playRepeat() {
        if(oldPlay > 0) {
            int playVal = oldPlay;
            // oldPlay is zeroed before the checks, so the previous stake can be repeated at most
            // once, even when the checks below turn it down.
            oldPlay =0;
            if(GoldenChakriManager.gcm.isGameStart) {
                // The full previous stake is re-added only when the balance covers all of it and
                // the total stays within the 5000 cap of PlayNo.
                if(GoldenChakriManager.gcm.point >= playVal) {
                    if(playValue + playVal <= 5000) {
                        playValue += playVal;
                        GoldenChakriManager.gcm.point = GoldenChakriManager.gcm.point - playVal;
                        playValueText.text = playValue.ToString();
                        GoldenChakriManager.gcm.resetCounter();
                    }else {
                        GoldenChakriManager.gcm.betInfoText.text = "Bet Limit Over";
                    }
                }else{
                    GoldenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
                }
                SoundManager.sm.playSound(0);
            }
        }
        
    }

    public void playDouble() {
        // Doubling adds the current stake again: playValue 300 with point 1000 becomes 600,
        // leaving point 700. With playValue 3000 and enough points, 6000 is over 5000, so only the
        // limit message is shown.
        int playVal = playValue;

        if(playValue > 0) {
            if(GoldenChakriManager.gcm.isGameStart) {
                if(GoldenChakriManager.gcm.point >= playVal) {
                    if(playValue + playVal <= 5000) {
                        playValue += playVal;
                        GoldenChakriManager.gcm.point = GoldenChakriManager.gcm.point - playVal;
                        playValueText.text = playValue.ToString();
                        GoldenChakriManager.gcm.resetCounter();
                    }else {
                        GoldenChakriManager.gcm.betInfoText.text = "Bet Limit Over";
                    }
                }else{
                    GoldenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
                }
                SoundManager.sm.playSound(0);
            }
        }
        

    }

    public void showGlow() {
        
    }

    public void hideGlow() {
        
    }

    /// <summary>
    /// Saves the stake into oldPlay for playRepeat, then zeroes it and blanks the label; no points
    /// go back to the balance here.
    /// </summary>
    public void clearPlay() {
        oldPlay = playValue;
        playValue =0;
        playValueText.text = "";
    }

    public void showPlay() {
        
    }

    public void hidePlay() {
        
    }

    public void HideButton() {
        btnNumber.interactable = false;
    }

    public void ShowButton() {
        btnNumber.interactable = true;
    }

    public void changeImageWhenMouseIn() {
        btnImage.sprite = glowImage;
    }

    public void changeImageWhenMouseOut() {
        btnImage.sprite = normalImage;
    }

    public void PlayNo() {
        SoundManager.sm.playSound(12);
        if(GoldenChakriManager.gcm.isGameStart) {
            // Example: with selectedValue 100, point 250 and playValue 4950, the balance check
            // passes, but 5050 is over 5000, so only "Bet Limit Over" is shown and nothing is
            // deducted.
            if(GoldenChakriManager.gcm.point >= GoldenChakriManager.gcm.selectedValue) {
                if(playValue + GoldenChakriManager.gcm.selectedValue <= 5000) {
                    playValue += GoldenChakriManager.gcm.selectedValue;
                    GoldenChakriManager.gcm.point = GoldenChakriManager.gcm.point - GoldenChakriManager.gcm.selectedValue;
                    playValueText.text = playValue.ToString();
                    GoldenChakriManager.gcm.resetCounter();
                }else {
                    GoldenChakriManager.gcm.betInfoText.text = "Bet Limit Over";
                }
            }else {
                GoldenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
            }
        }

    }

    public void RemoveNo() {
        SoundManager.sm.playSound(12);
        if(GoldenChakriManager.gcm.isGameStart) {
            // Removal works in whole steps of selectedValue: with playValue 150 and selectedValue
            // 100, the stake becomes 50 and 100 returns to point. With playValue 50, nothing
            // happens and no message is shown.
            if(playValue >= GoldenChakriManager.gcm.selectedValue) {
                playValue -= GoldenChakriManager.gcm.selectedValue;
                GoldenChakriManager.gcm.point = GoldenChakriManager.gcm.point + GoldenChakriManager.gcm.selectedValue;
                if(playValue > 0) {
                    playValueText.text = playValue.ToString();
                }else{
                    // An emptied stake shows a blank label rather than 0, as clearPlay does.
                    playValueText.text = "";
                }
                GoldenChakriManager.gcm.resetCounter();
            }
        }

    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while HideButton has made the button non-interactable; mouse buttons
        // other than left and right do nothing.
        if(GetComponent<Button>().interactable) {
            if(eventData.button == PointerEventData.InputButton.Left)
            {
                print("Left Button Clicked "+cardName);
                PlayNo();
            }
            if(eventData.button == PointerEventData.InputButton.Right)
            {
                print("Right Button Clicked "+cardName);
                RemoveNo();
            }
        }
    }
}
