/*
 * Result tile that shows a drawn result as a picture plus a number sprite, with an optional
 * multiplier badge and the draw time.
 */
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
    /// Maps predRes "1" through "10" onto indexes 0 through 9, so "7" becomes 6; any other value
    /// keeps index 0. Both sprite lists use the same index, so each needs at least 10 entries in
    /// matching order.
    /// </summary>
    public void setImage(string predRes, string ex, string drawTime)
    {
        int spriteNo = 0;

        if (predRes == "1")
        {
            spriteNo = 0;
        }
        else if (predRes == "2")
        {
            spriteNo = 1;
        }
        else if (predRes == "3")
        {
            spriteNo = 2;
        }
        else if (predRes == "4")
        {
            spriteNo = 3;
        }
        else if (predRes == "5")
        {
            spriteNo = 4;
        }
        else if (predRes == "6")
        {
            spriteNo = 5;
        }
        else if (predRes == "7")
        {
            spriteNo = 6;
        }
        else if (predRes == "8")
        {
            spriteNo = 7;
        }
        else if (predRes == "9")
        {
            spriteNo = 8;
        }
        else if (predRes == "10")
        {
            spriteNo = 9;
        }

        resImg.sprite = ResultSprits[spriteNo];

        numImg.sprite = ResultNumSprits[spriteNo];

        // An empty or "0" multiplier counts as 1x and hides the badge. Otherwise a value such as
        // "3" shows as "3x" with the badge visible.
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
