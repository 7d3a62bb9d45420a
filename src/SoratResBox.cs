/*
 * Shows one draw result: its time, a sprite chosen by the result number and, when given, a
 * multiplier box.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SoratResBox : MonoBehaviour
{
    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text drawTime;
    [SerializeField] private TMP_Text exText;

    [Header("[-- IMAGE --]")]
    [SerializeField] private Image resImage;

    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] private GameObject exBox;

    [Header("[-- LIST --]")]
    [SerializeField] private List<Sprite> resImageList;
    public void setResult(string drawTimeRes, string res, string ex, int pos)
    {

        drawTime.text = drawTimeRes;

        // res is 1-based: "1" picks the first sprite; text that is not a number throws.
        resImage.sprite = resImageList[int.Parse(res) - 1];

        if (ex != "")
        {
            exBox.SetActive(true);
            // For example, ex "2" shows "2x".
            exText.text = ex + "x";
        }
        else
        {
            exBox.SetActive(false);
        }
    }
}
