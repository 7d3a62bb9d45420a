/*
 * Betting spot for one number in the RashiFal game. playValue holds the stake on this spot and
 * moves to and from the shared balance RashiFalManager.sfm.point in steps of the selected chip
 * value: a left click adds and a right click removes. Every change requires the manager's
 * isGameStart flag, keeps the stake at or below 5000, and calls resetCounter. clearPlay moves the
 * stake into oldPlay so playRepeat can restore it once, while resetPlay discards both.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using UnityEngine.EventSystems;


public class RsiNumberButton : MonoBehaviour, IPointerClickHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string cardName;
    /// <summary>
    /// Stake saved by clearPlay for a later playRepeat. Zero means there is nothing to repeat.
    /// </summary>
    [SerializeField] private int oldPlay = 0;
    [SerializeField] public int playValue;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnNumber;

    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text playValueText;
    // Start is called before the first frame update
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
        if (RashiFalManager.sfm.isGameStart)
        {
            // Balance is checked first: with point 80 and a chip of 100, the bet is refused with
            // "Insufficient Balance".
            if (RashiFalManager.sfm.point >= RashiFalManager.sfm.selectedValue)
            {
                // Per-spot limit: a stake of 4900 plus a chip of 200 would be 5100, so the bet is
                // refused and nothing is deducted.
                if ((playValue + RashiFalManager.sfm.selectedValue) <= 5000)
                {
                    playValue = playValue + RashiFalManager.sfm.selectedValue;
                    RashiFalManager.sfm.point = RashiFalManager.sfm.point - RashiFalManager.sfm.selectedValue;
                    playValueText.text = playValue.ToString();

                    RashiFalManager.sfm.resetCounter();
                }
                else
                {
                    RashiFalManager.sfm.betInfoText.text = "Bet Limit Over";
                }
            }
            else
            {
                RashiFalManager.sfm.betInfoText.text = "Insufficient Balance";
            }
        }
    }

    public void RemoveNo()
    {
        SoundManager.sm.playSound(12);
        if (RashiFalManager.sfm.isGameStart)
        {
            // Only a whole chip can be removed. A stake of 100 with a 500 chip selected leaves
            // everything unchanged and shows no message.
            if (playValue >= RashiFalManager.sfm.selectedValue)
            {
                playValue = playValue - RashiFalManager.sfm.selectedValue;
                RashiFalManager.sfm.point = RashiFalManager.sfm.point + RashiFalManager.sfm.selectedValue;
                // A zero stake shows as blank text rather than "0".
                if (playValue > 0)
                {
                    playValueText.text = playValue.ToString();
                }
                else
                {
                    playValueText.text = "";
                }

                RashiFalManager.sfm.resetCounter();
            }
        }
    }
    /// <summary>
    /// oldPlay is cleared before the checks, so a repeat refused for low balance, the 5000 limit or
    /// a closed round cannot be retried.
    /// </summary>
    public void playRepeat()
    {
        // Repeat adds the saved stake on top of the current one. A stake of 0 with oldPlay 300
        // becomes 300 and costs 300 from the balance.
        if(oldPlay > 0)
        {

            int playVal = oldPlay;
            oldPlay = 0;

            if (RashiFalManager.sfm.isGameStart)
            {
                if (RashiFalManager.sfm.point >= playVal)
                {
                    if ((playValue + playVal) <= 5000)
                    {
                        playValue = playValue + playVal;
                        RashiFalManager.sfm.point = RashiFalManager.sfm.point - playVal;
                        playValueText.text = playValue.ToString();

                        RashiFalManager.sfm.resetCounter();
                    }
                    else
                    {
                        RashiFalManager.sfm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    RashiFalManager.sfm.betInfoText.text = "Insufficient Balance";
                }
            }
        }
    }
    /// <summary>
    /// Doubling stakes the current amount again. Example: 300 becomes 600 and costs 300 from
    /// balance; like PlayNo, it is refused when the stake would pass 5000.
    /// </summary>
    public void playDouble()
    {
        // The stake is read before any change, so the amount added and the amount deducted both
        // equal the stake at the moment of the call.
        int playVal = playValue;
        if (playValue > 0)
        {
            if (RashiFalManager.sfm.isGameStart)
            {
                if (RashiFalManager.sfm.point >= playVal)
                {
                    if ((playValue + playVal) <= 5000)
                    {
                        playValue = playValue + playVal;
                        RashiFalManager.sfm.point = RashiFalManager.sfm.point - playVal;
                        playValueText.text = playValue.ToString();

                        RashiFalManager.sfm.resetCounter();
                    }
                    else
                    {
                        RashiFalManager.sfm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    RashiFalManager.sfm.betInfoText.text = "Insufficient Balance";
                }
            }
        }
    }
    public void clearPlay()
    {
        // The stake is dropped without being returned to point. It is kept in oldPlay for
        // playRepeat.
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }
    public void resetPlay()
    {
        // Unlike clearPlay, this also forgets oldPlay, so a following playRepeat does nothing.
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while the button is not interactable, and mouse buttons other than
        // left and right do nothing.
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
