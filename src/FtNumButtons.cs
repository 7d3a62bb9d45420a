/*
 * One betting spot of the fruit game. It keeps its own stake in playValue and moves chip values
 * between that stake and the shared balance FruitGameManager.fgm.point. Left and right clicks
 * arrive through OnPointerClick and add or remove the selected chip value, while playDouble and
 * playRepeat add larger amounts. Every addition checks, in order, that the game has started, that
 * the balance covers the amount and that the stake stays at most 5000. A failed balance or limit
 * check writes a message to betInfoText. Each accepted change updates the label and calls
 * resetCounter. clearPlay keeps the stake in oldPlay for one later repeat, and resetPlay forgets
 * it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FtNumButtons : MonoBehaviour, IPointerClickHandler
{
    [Header("[-- VERIABLES --]")]
    [SerializeField] public string cardName;
    /// <summary>
    /// Stake saved by clearPlay. playRepeat places it once, and resetPlay clears it.
    /// </summary>
    [SerializeField] private int oldPlay;
    [SerializeField] public int playValue;

    [Header("[-- BUTTONS --]")]
    [SerializeField] private Button btnNumber;

    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text playValueText;

    void Start()
    {
        btnNumber.onClick.AddListener(cardButtonClicked);
    }

    /// <summary>
    /// The onClick listener does nothing here, because bets arrive through OnPointerClick.
    /// </summary>
    public void cardButtonClicked()
    { }

    public void PlayNo()
    {
        SoundManager.sm.playSound(12);
        if (FruitGameManager.fgm.isGameStart)
        {
            if (FruitGameManager.fgm.point >= FruitGameManager.fgm.selectedValue)
            {
                // Example: a stake of 4900 with chip 100 reaches 5000 and is accepted. Chip 500
                // would reach 5400, so it is refused and neither the stake nor the balance
                // changes.
                if ((playValue + FruitGameManager.fgm.selectedValue) <= 5000)
                {
                    playValue = playValue + FruitGameManager.fgm.selectedValue;
                    FruitGameManager.fgm.point = FruitGameManager.fgm.point - FruitGameManager.fgm.selectedValue;
                    playValueText.text = playValue.ToString();
                    FruitGameManager.fgm.resetCounter();
                }
                else
                {
                    FruitGameManager.fgm.betInfoText.text = "Bet Limit Over";
                }
            }
            else
            {
                FruitGameManager.fgm.betInfoText.text = "Insufficient Balance";
            }
        }
    }

    public void RemoveNo()
    {
        SoundManager.sm.playSound(12);
        if (FruitGameManager.fgm.isGameStart)
        {
            // A removal needs the stake to cover a whole chip, so a stake of 50 with chip 100 is
            // left as it is. The removed value goes back to point.
            if (playValue >= FruitGameManager.fgm.selectedValue)
            {
                playValue = playValue - FruitGameManager.fgm.selectedValue;
                FruitGameManager.fgm.point = FruitGameManager.fgm.point + FruitGameManager.fgm.selectedValue;
                if (playValue > 0)
                {
                    playValueText.text = playValue.ToString();
                }
                else
                {
                    // A zero stake shows a blank label instead of "0".
                    playValueText.text = "";
                }
                FruitGameManager.fgm.resetCounter();
            }
        }
    }

    public void playRepeat()
    {
        if (oldPlay > 0)
        {
            int playVal = oldPlay;
            // oldPlay is zeroed before the checks, so each remembered stake is offered only once,
            // whether it is accepted or not.
            oldPlay = 0;
            if (FruitGameManager.fgm.isGameStart)
            {
                if (FruitGameManager.fgm.point >= playVal)
                {
                    // The repeated amount is added to any current stake while the stake stays at
                    // most 5000.
                    if ((playValue + playVal) <= 5000)
                    {
                        playValue = playValue + playVal;
                        FruitGameManager.fgm.point = FruitGameManager.fgm.point - playVal;
                        playValueText.text = playValue.ToString();
                        FruitGameManager.fgm.resetCounter();
                    }
                    else
                    {
                        FruitGameManager.fgm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    FruitGameManager.fgm.betInfoText.text = "Insufficient Balance";
                }
            }
        }
    }

    /// <summary>
    /// Doubles the current stake by charging it again; for example, 300 becomes 600 and costs 300.
    /// A stake that would pass 5000 is refused with "Bet Limit Over".
    /// </summary>
    public void playDouble()
    {
        int playVal = playValue;
        // A zero stake is not doubled.
        if ((playValue > 0) && (FruitGameManager.fgm.isGameStart))
        {
            if (FruitGameManager.fgm.point >= playVal)
            {
                if ((playValue + playVal) <= 5000)
                {
                    playValue = playValue + playVal;
                    FruitGameManager.fgm.point = FruitGameManager.fgm.point - playVal;
                    playValueText.text = playValue.ToString();
                    FruitGameManager.fgm.resetCounter();
                }
                else
                {
                    FruitGameManager.fgm.betInfoText.text = "Bet Limit Over";
                }
            }
            else
            {
                FruitGameManager.fgm.betInfoText.text = "Insufficient Balance";
            }
        }
    }

    public void clearPlay()
    {
        // The stake is saved here so that playRepeat can place it again.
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

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // Clicks on a non-interactable button are ignored, so setting interactable to false turns
        // off betting on this spot.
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
