/*
 * One betting spot tied to HorseRaceManager.hrm: playValue is its stake, raised or lowered by the
 * manager's selectedValue while the same amount leaves or returns to the shared point balance,
 * with playValueText showing it. Left clicks place and right clicks remove through the pointer
 * handler; playRepeat and playDouble restake the previous or current amount. clearPlay keeps the
 * stake in oldPlay for a repeat, and resetPlay drops both. Staking needs isGameStart, and each
 * adding path caps a spot at 5000.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HNumButtons : MonoBehaviour,IPointerClickHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string cardName;
    [SerializeField] private int oldPlay;
    [SerializeField]
    public int playValue;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnNumber;

    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text playValueText;
    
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


        if (HorseRaceManager.hrm.isGameStart)
        {

            //Play value is less then wallpt
            if (HorseRaceManager.hrm.point >= HorseRaceManager.hrm.selectedValue)
            {


                // Example: stake 4900 plus chip 200 is 5100, over the cap, so stake and point stay
                // unchanged.
                if (playValue + HorseRaceManager.hrm.selectedValue <= 5000)
                {
                    playValue = playValue + HorseRaceManager.hrm.selectedValue;
                    HorseRaceManager.hrm.point = HorseRaceManager.hrm.point - HorseRaceManager.hrm.selectedValue;
                    playValueText.text = playValue.ToString();
                    HorseRaceManager.hrm.resetCounter();
                }
                else
                {

                    HorseRaceManager.hrm.betInfoText.text = "Bet Limit Over";
                }

            }
            else
            {
                HorseRaceManager.hrm.betInfoText.text = "Insufficient Balance";
            }

        }



    }

    public void RemoveNo()
    {
        
        SoundManager.sm.playSound(12);
        // Only whole chips come off: stake 300 with chip 100 drops to 200 and returns 100 to
        // point; with chip 500 nothing changes.
        if (HorseRaceManager.hrm.isGameStart && playValue >= HorseRaceManager.hrm.selectedValue)
        {
            playValue = playValue - HorseRaceManager.hrm.selectedValue;
            HorseRaceManager.hrm.point = HorseRaceManager.hrm.point + HorseRaceManager.hrm.selectedValue;
            // An emptied spot shows blank text instead of 0.
            if (playValue > 0)
            {
                playValueText.text = playValue.ToString();
            }
            else
            {

                playValueText.text = "";
            }
            HorseRaceManager.hrm.resetCounter();
        }

    }

    public void playRepeat()
    {
        if (oldPlay > 0)
        {
            int playVal = oldPlay;
            // oldPlay is cleared before any check, so a rejected or out-of-game repeat still uses
            // it up.
            oldPlay = 0;

            if (HorseRaceManager.hrm.isGameStart)
            {

                if (HorseRaceManager.hrm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        HorseRaceManager.hrm.point = HorseRaceManager.hrm.point - playVal;
                        playValueText.text = playValue.ToString();
                        HorseRaceManager.hrm.resetCounter();
                    }
                    else
                    {
                        HorseRaceManager.hrm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    HorseRaceManager.hrm.betInfoText.text = "Insufficient Balance";
                }

            }

        }
    }

    /// <summary>
    /// Doubles the stake using the balance, within the 5000 per-spot limit.
    /// </summary>
    public void playDouble()
    {

        int playVal = playValue;
        // An empty spot has nothing to double, so no message is shown.
        if (playValue > 0)
        {

            if (HorseRaceManager.hrm.isGameStart)
            {

                if (HorseRaceManager.hrm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        HorseRaceManager.hrm.point = HorseRaceManager.hrm.point - playVal;
                        playValueText.text = playValue.ToString();
                        HorseRaceManager.hrm.resetCounter();
                    }
                    else
                    {
                        HorseRaceManager.hrm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    HorseRaceManager.hrm.betInfoText.text = "Insufficient Balance";
                }

            }


        }
    }

    public void clearPlay()
    {
        // Saving the stake before zeroing it is what gives playRepeat an amount to place.
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }

    public void resetPlay()
    {
        // Unlike clearPlay, oldPlay is also zeroed, so a following playRepeat does nothing.
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {

        // A non-interactable button ignores clicks; left places a chip through PlayNo, right takes
        // one off through RemoveNo.
        if(btnNumber.interactable)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                print("Left Button Clicked " + cardName);
                this.PlayNo();
            }

            if (eventData.button == PointerEventData.InputButton.Right)
            {
                print("Right Button Clicked " + cardName);
                RemoveNo();

            }
        }

    }
}
