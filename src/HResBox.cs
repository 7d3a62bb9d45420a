/*
 * Fills one result panel from a result code given as a string from "1" to "12": the code picks a
 * sprite index, a name and a red or black colour for the number text, and the draw time and a
 * multiplier label are written alongside. Each code check is a separate if, so only the matching
 * one changes the values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class HResBox : MonoBehaviour
{
    [Header("[-- IMAGES --]")]
    [SerializeField] public Image resImg;

    [Header("[-- TEXT --]")]
    [SerializeField] public TMP_Text drawTime;
    [SerializeField] public TMP_Text Res;
    [SerializeField] public TMP_Text ResName;
    [SerializeField] public TMP_Text exText;

    [Header("[-- COLOR --]")]
    [SerializeField]
    public Color redColor;
    [SerializeField]
     public Color blackColor;

    [Header("[-- SPRITES LIST --]")]
    [SerializeField]
    public List<Sprite> ResultSprits = new List<Sprite>();

    public void setImage(string predRes, string drawTimes,string ex)
    {
        // These defaults apply to any other code: sprite 0, an empty name and black, while Res
        // still shows the raw code.
        int sriteNo = 0;
        string resNames = "";
        string color = "black";
        // Each code maps to the sprite index one lower; odd codes are red and even codes black.
        if (predRes == "1")
        {
            sriteNo = 0;
            resNames = "CHETAK";
            color = "red";
        }
        if (predRes == "2")
        {
            sriteNo = 1;
            resNames = "LUCKY";
            color = "black";
        }
        if (predRes == "3")
        {
            sriteNo = 2;
            resNames = "BAAZIGAR";
            color = "red";
        }
        if (predRes == "4")
        {
            sriteNo = 3;
            resNames = "JEET";
            color = "black";
        }
        if (predRes == "5")
        {
            sriteNo = 4;
            resNames = "TIGER";
            color = "red";
        }
        if (predRes == "6")
        {
            sriteNo = 5;
            resNames = "ROCKY";
            color = "black";
        }
        if (predRes == "7")
        {
            sriteNo = 6;
            resNames = "TOOFAN";
            color = "red";
        }
        if (predRes == "8")
        {
            sriteNo = 7;
            resNames = "RANGEELA";
            color = "black";
        }
        if (predRes == "9")
        {
            sriteNo = 8;
            resNames = "ARJUN";
            color = "red";
        }
        if (predRes == "10")
        {
            sriteNo = 9;
            resNames = "ROYAL";
            color = "black";
        }
        if (predRes == "11")
        {
            sriteNo = 10;
            resNames = "TARJAN";
            color = "red";
        }
        if (predRes == "12")
        {
            sriteNo = 11;
            resNames = "STAR";
            color = "black";
        }


        // ResultSprits needs twelve sprites in code order, since indices reach 11.
        resImg.sprite = ResultSprits[sriteNo];
        ResName.text = resNames;
        Res.text = predRes;
        if (color == "red")
        {
            Res.color = redColor;

        } else
        {
            Res.color = blackColor;
        }

        drawTime.text = drawTimes;

        // An empty or "0" multiplier shows as 1x; any other value, such as 2, shows as 2x.
        if(ex == "" || ex == "0")
        {
            exText.text = "1x";

        } else
        {
            exText.text = ex + "x";

        }

    }




}
