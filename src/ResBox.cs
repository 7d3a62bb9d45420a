using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ResBox : MonoBehaviour
{
    [Header("[-- IMAGES --]")]
    [SerializeField] public Image resImg;
    [SerializeField] public Image numImg;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text exT;
    [SerializeField] public TMP_Text drawTimeText;

    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] public GameObject ExBox;

    [Header("[-- SPRITES LIST --]")]
    [SerializeField] public List<Sprite> ResultSprits;
    [SerializeField] public List<Sprite> ResultNumSprits;

    /// <summary>
    /// predRes "1" to "10" maps to sprite index 0 to 9; any other value falls back to index 0, the
    /// first sprite.
    /// </summary>
    public void setImage(string predRes, string ex, string drawTime)
    {
        int s = 0;

        if (predRes == "1")
        {
            s = 0;
        }
        else if (predRes == "2")
        {
            s = 1;
        }
        else if (predRes == "3")
        {
            s = 2;
        }
        else if (predRes == "4")
        {
            s = 3;
        }
        else if (predRes == "5")
        {
            s = 4;
        }
        else if (predRes == "6")
        {
            s = 5;
        }
        else if (predRes == "7")
        {
            s = 6;
        }
        else if (predRes == "8")
        {
            s = 7;
        }
        else if (predRes == "9")
        {
            s = 8;
        }
        else if (predRes == "10")
        {
            s = 9;
        }

        resImg.sprite = ResultSprits[s];

        numImg.sprite = ResultNumSprits[s];

        // An empty or "0" multiplier counts as no multiplier: the label reads "1x" and the box is
        // hidden.
        if (ex == "" || ex == "0")
        {
            exT.text = "1x";
            ExBox.SetActive(false);
        }
        else
        {
            exT.text = ex + "x";
            ExBox.SetActive(true);
        }

        drawTimeText.text = drawTime;
    }
}
