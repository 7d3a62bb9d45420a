/*
 * One betting spot tied to GreenChakriManager.gcm: playValue is the stake, moved up or down by
 * selectedValue while point pays or receives the same amount, and playValueText shows it. The
 * pointer handler maps left clicks to PlayNo and right clicks to RemoveNo. clearPlay parks the
 * stake in oldPlay for playRepeat, and resetPlay forgets it; playDouble stakes the current amount
 * again. Every adding path needs isGameStart and keeps a spot at 5000 or less.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class NumButton : MonoBehaviour, IPointerClickHandler
{

    public string cardName;

    public int playValue;

    [SerializeField]
    public TMP_Text playValueText;

    public int oldPlay;
    // Start is called before the first frame update
    void Start()
    {
        Button btn = transform.GetComponent<Button>();

        btn.onClick.AddListener(cardButtonClicked);


    }

    public void cardButtonClicked()
    {
       
 
    }



    public void PlayNo()
    {

        SoundManager.sm.playSound(17);

         if (GreenChakriManager.gcm.isGameStart)
        {
           
            //Play value is less then wallpt
            if(GreenChakriManager.gcm.point >= GreenChakriManager.gcm.selectedValue)
            {


                // Example: stake 4800 with chip 500 gives 5300, so the bet is refused as Bet Limit
                // Over and nothing changes.
                if (playValue + GreenChakriManager.gcm.selectedValue <= 5000)
                {
                    playValue = playValue + GreenChakriManager.gcm.selectedValue;
                    GreenChakriManager.gcm.point = GreenChakriManager.gcm.point - GreenChakriManager.gcm.selectedValue;
                    playValueText.text = playValue.ToString();
                    GreenChakriManager.gcm.resetCounter();
                } else
                {

                    GreenChakriManager.gcm.betInfoText.text  = "Bet Limit Over";
                }
                
            }
            else
            {
                GreenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
            }

        }

       

    }

    public void RemoveNo()
    {
        // Unlike PlayNo, no sound plays; stake 200 with chip 500 is left alone, while chip 100
        // leaves 100 and refunds 100.
        if (GreenChakriManager.gcm.isGameStart && playValue >= GreenChakriManager.gcm.selectedValue)
        {
            playValue = playValue - GreenChakriManager.gcm.selectedValue;
            GreenChakriManager.gcm.point = GreenChakriManager.gcm.point + GreenChakriManager.gcm.selectedValue;
            // Zero shows as empty text.
            if (playValue > 0)
            {
                playValueText.text = playValue.ToString();
            }
            else
            {

                playValueText.text = "";
            }
            GreenChakriManager.gcm.resetCounter();
        }

    }

    public void playRepeat()
    {
        if(oldPlay > 0)
        {
            int playVal = oldPlay;
            // Cleared before the checks, so a refused repeat or one outside a game still discards
            // the saved stake.
            oldPlay = 0;

            if (GreenChakriManager.gcm.isGameStart)
            {

                // Here the saved amount, not selectedValue, is checked against point and the cap.
                if (GreenChakriManager.gcm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        playValueText.text = playValue.ToString();
                        GreenChakriManager.gcm.point = GreenChakriManager.gcm.point - playVal;
                        GreenChakriManager.gcm.resetCounter();
                    }
                    else
                    {
                        GreenChakriManager.gcm.betInfoText.text = "Bet Limit Over";
                    }
                }
                else
                {
                    GreenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
                }

            }

        }
    }

    /// <summary>
    /// Doubles the current stake, for example 300 to 600 with 300 taken from the balance, within
    /// the 5000 per-spot limit used by PlayNo.
    /// </summary>
    public void playDouble()
    {

        int playVal = playValue;
        // A zero stake returns silently.
        if (playValue > 0)
        {
          

            if(GreenChakriManager.gcm.isGameStart)
            {

                if(GreenChakriManager.gcm.point >= playVal)
                {
                    if (playValue + playVal <= 5000)
                    {
                        playValue = playValue + playVal;
                        GreenChakriManager.gcm.point = GreenChakriManager.gcm.point - playVal;
                        playValueText.text = playValue.ToString();
                        GreenChakriManager.gcm.resetCounter();
                    }
                    else
                    {
                        GreenChakriManager.gcm.betInfoText.text = "Bet Limit Over";
                    }
                } else
                {
                    GreenChakriManager.gcm.betInfoText.text = "Insufficient Balance";
                }
                
            }



        }
    }

    public void clearPlay()
    {
        // The stake is copied before zeroing so playRepeat can place it later.
        oldPlay = playValue;
        playValue = 0;
        playValueText.text = "";
    }

    public void resetPlay()
    {
        // oldPlay is dropped too, so playRepeat has nothing to place.
        oldPlay = 0;
        playValue = 0;
        playValueText.text = "";
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {

        // The Button is looked up on every click; when it is not interactable both mouse buttons
        // are ignored.
        if (transform.GetComponent<Button>().interactable)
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
