/*
 * One betting spot for a named card, with its stake kept in playValue and its funds taken from the
 * manager's point balance. A left click adds the manager's selected chip amount, and a right click
 * takes the same amount off and credits it back. Bets are accepted only while the manager reports
 * isGameStart, and each spot is capped at 5000. clearPlay saves the stake into oldPlay so that
 * playRepeat can place it again in the next round, and playDouble adds the current stake once
 * more. Every accepted change calls resetCounter on the manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CPNumberButton : MonoBehaviour, IPointerClickHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string cardName;
    /// <summary>
    /// Stake saved by clearPlay for playRepeat; zero means there is nothing to repeat.
    /// </summary>
    [SerializeField] int oldPlay = 0;
    [SerializeField] public int playValue;
    [Header("[-- BUTTONS --]")]
    [SerializeField] Button btnNumber;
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
            if (ColorPeductionManager.cpm.isGameStart)
            {
                if (ColorPeductionManager.cpm.point >= ColorPeductionManager.cpm.selectedValue)
                {
                    // The cap applies to the total on this spot: with 4800 placed and a 500 chip
                    // selected, 5300 exceeds 5000, so nothing changes and "Bet Limit Over" is
                    // shown.
                    if (playValue + ColorPeductionManager.cpm.selectedValue <= 5000)
                    {
                        playValue = playValue + ColorPeductionManager.cpm.selectedValue;
                        ColorPeductionManager.cpm.point -= ColorPeductionManager.cpm.selectedValue;
                        playValueText.text = playValue.ToString();
                        ColorPeductionManager.cpm.resetCounter();
                    }
                    else
                    {
                        ColorPeductionManager.cpm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    ColorPeductionManager.cpm.betInfoText.text = "Insufficient Balance";
                }
            }
    }
    /// <summary>
    /// Removal is all or nothing per click: with 300 placed and a 500 chip selected, the check
    /// fails and nothing is refunded.
    /// </summary>
    public void RemoveNo()
    {
            SoundManager.sm.playSound(12);
            if (ColorPeductionManager.cpm.isGameStart)
            {
                if (playValue >= ColorPeductionManager.cpm.selectedValue)
                {
                    playValue = playValue - ColorPeductionManager.cpm.selectedValue;
                    ColorPeductionManager.cpm.point += ColorPeductionManager.cpm.selectedValue;
                    if (playValue > 0)
                    {
                        playValueText.text = playValue.ToString();
                    }
                    else
                    {
                        // A zero stake shows as blank text rather than "0", matching clearPlay and
                        // resetPlay.
                        playValueText.text = "";
                    }
                    ColorPeductionManager.cpm.resetCounter();
                }
            }
      
    }

    /// <summary>
    /// oldPlay is zeroed before any check, so the saved amount can be used at most once. A rejected
    /// attempt (game not started, low balance or over the cap) also discards it.
    /// </summary>
    public void playRepeat()
    {
        if (oldPlay > 0)
        {
            int playVal = oldPlay;
            oldPlay = 0;
            if (ColorPeductionManager.cpm.isGameStart)
            {
                if (ColorPeductionManager.cpm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        playValueText.text = playValue.ToString();
                        ColorPeductionManager.cpm.point -= playVal;
                        ColorPeductionManager.cpm.resetCounter();
                    }
                    else
                    {
                        ColorPeductionManager.cpm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    ColorPeductionManager.cpm.betInfoText.text = "Insufficient Balance";
                }
            }

        }
    }
    /// <summary>
    /// Doubling needs a balance at least equal to the current stake. For example, 3000 placed needs
    /// 3000 points and gives 6000, which is over 5000 and is rejected.
    /// </summary>
    public void playDouble()
    {
        int playVal = playValue;
        if (playValue > 0)
        {
            if (ColorPeductionManager.cpm.isGameStart)
            {
                if (ColorPeductionManager.cpm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        ColorPeductionManager.cpm.point -= playVal;
                        playValueText.text = playValue.ToString();
                        ColorPeductionManager.cpm.resetCounter();
                    }
                    else
                    {
                        ColorPeductionManager.cpm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    ColorPeductionManager.cpm.betInfoText.text = "Insufficient Balance";
                }
            }

        }
    }
    /// <summary>
    /// Keeps the stake for playRepeat before zeroing it, unlike resetPlay, which forgets it.
    /// </summary>
    public void clearPlay()
    {
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }
    public void resetPlay()
    {
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }

    /// <summary>
    /// Clicks are ignored while the button is not interactable. Buttons other than left and right
    /// do nothing.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (btnNumber.interactable == true)
        {
            if (eventData.button == PointerEventData.InputButton.Left) // check for left mouse button
            {
                print("Left Button Clicked " + cardName);
                PlayNo();
            }
            if (eventData.button == PointerEventData.InputButton.Right) // check for right mouse button
            {
                print("Right Button Clicked " + cardName);
                RemoveNo();
            }
        }
    }
}
