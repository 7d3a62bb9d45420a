/*
 * Holds the stake on one numbered betting slot and moves chip values between it and
 * BullRaceManager.brm.point. A left click adds the selected chip value and a right click takes it
 * back, but only while isGameStart is set and the button is interactable. Each change updates the
 * slot text and calls resetCounter. clearPlay keeps the last stake so playRepeat can place it once
 * more, while resetPlay throws it away.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class BNumButtons : MonoBehaviour, IPointerClickHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string cardName;
    /// <summary>
    /// Holds the stake saved by clearPlay for playRepeat; zero means there is nothing to repeat.
    /// </summary>
    [SerializeField] int oldPlay;
    [SerializeField] public int playValue;


    [Header("[-- BUTTONS --]")]
    [SerializeField] private UnityEngine.UI.Button btnNumber;


    [Header("[-- TEXT --]")]
    [SerializeField] TMP_Text playValueText;


    void Start()
    {
        btnNumber.onClick.AddListener(cardButtonClicked);
    }

    public void cardButtonClicked()
    {
    }



    public void PlayNo()
    {
        SoundManager.sm.playSound(12);
        if (BullRaceManager.brm.isGameStart)
        {
            // Both checks must pass before anything moves: the balance must cover one chip, and
            // the stake must stay at most 5000. For example, a 4800 stake with a 500 chip would
            // reach 5300, so it is refused with Bet Limit Over.
            if (BullRaceManager.brm.point >= BullRaceManager.brm.selectedValue)
            {
                if (playValue + BullRaceManager.brm.selectedValue <= 5000)
                {
                    playValue = playValue + BullRaceManager.brm.selectedValue;
                    BullRaceManager.brm.point = BullRaceManager.brm.point - BullRaceManager.brm.selectedValue;
                    playValueText.text = "" + playValue;
                    BullRaceManager.brm.resetCounter();
                }
                else
                {
                    BullRaceManager.brm.betInfoText.text = "Bet Limit Over";
                   
                }
            }
            else {
                BullRaceManager.brm.betInfoText.text = "Insufficient Balance";
            }
        }
    }

    public void RemoveNo()
    {
        SoundManager.sm.playSound(12);
        if (BullRaceManager.brm.isGameStart)
        {
            // A chip is taken back only while the stake still holds its full value. For example, a
            // 100 stake with a 500 chip selected is left unchanged. When the chip is taken back,
            // its value returns to the balance.
            if (playValue >= BullRaceManager.brm.selectedValue)
            {
                playValue = playValue - BullRaceManager.brm.selectedValue;
                BullRaceManager.brm.point = BullRaceManager.brm.point + BullRaceManager.brm.selectedValue;

                // An empty text instead of 0 marks a slot with no stake.
                if (playValue > 0)
                {
                    playValueText.text = "" + playValue;
                }
                else
                {
                    playValueText.text = "";
                }
                BullRaceManager.brm.resetCounter();
            }
        }
    }


    /// <summary>
    /// Re-places the stake saved by clearPlay once, if the bet stays at most 5000. The saved value
    /// is zeroed first, so a second call does nothing even when the balance was short.
    /// </summary>
    public void playRepeat()
    {
        if (oldPlay>0)
        {
            int playVal = oldPlay;
            oldPlay = 0;
            if (BullRaceManager.brm.isGameStart)
            {
                if (BullRaceManager.brm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        BullRaceManager.brm.point = BullRaceManager.brm.point - playVal;
                        playValueText.text = "" + playValue;
                        BullRaceManager.brm.resetCounter();
                    }
                    else
                    {
                        BullRaceManager.brm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    BullRaceManager.brm.betInfoText.text = "Insufficient Balance";

                }
                BullRaceManager.brm.resetCounter();
            }
        }
    }

    /// <summary>
    /// Adds the current bet again, doubling it, if the balance covers the extra amount and the bet
    /// stays at most 5000.
    /// </summary>
    public void playDouble()
    {
        // Example: a 2000 stake with a balance of 2500 becomes 4000 and leaves 500. A 3000 stake
        // would reach 6000, so it is refused.
        int playVal = playValue;
        if (playValue>0 && BullRaceManager.brm.isGameStart)
        {
            if (BullRaceManager.brm.point >= playVal)
            {
                if (playValue + playVal <= 5000)
                {
                    playValue = playValue + playVal;
                    BullRaceManager.brm.point = BullRaceManager.brm.point - playVal;
                    playValueText.text = "" + playValue;
                    BullRaceManager.brm.resetCounter();
                }
                else
                {
                    BullRaceManager.brm.betInfoText.text = "Bet Limit Over";
                }
            }
            else
            {
                BullRaceManager.brm.betInfoText.text = "Insufficient Balance";

            }
            BullRaceManager.brm.resetCounter();
        }
    }

    public void clearPlay()
    {
        // The current stake is kept for playRepeat, and its value is not returned to the balance
        // here.
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }

    public void resetPlay()
    {
        // Unlike clearPlay, this also drops the saved stake, so a later playRepeat does nothing.
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }


    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clicks on a non-interactable button are ignored, and middle clicks do nothing.
        if (btnNumber.interactable)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                print("Left Button Clicked " + cardName);
                PlayNo();
            }

            if (eventData.button == PointerEventData.InputButton.Right)
            {
                print("Right Button Clicked " + cardName);
                RemoveNo();
            }
        }
    }

}
