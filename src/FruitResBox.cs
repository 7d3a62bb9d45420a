/*
 * Fills one result tile of the fruit game from a draw: setResult shows the draw time, the result
 * text and its matching sprite, the multiplier, and a green or gray top bar.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FruitResBox : MonoBehaviour
{
    [Header("[-- TEXT --]")]
    [SerializeField] private TMP_Text drawTime;
    [SerializeField] private TMP_Text resText;
    [SerializeField] private TMP_Text exText;

    [Header("[-- IMAGE --]")]
    [SerializeField] private Image resImage;
    [SerializeField] private Image topBGImage;

    [Header("[-- VERIABLES --]")]
    [SerializeField] private string resC;
    [SerializeField] private string exC;

    [Header("[-- LIST --]")]
    [SerializeField] private List<Sprite> resImageList;

    [Header("[-- SPRITES --]")]
    [SerializeField] private Sprite greenTopBg;
    [SerializeField] private Sprite grayTopBg;

    public void setResult(string drawTimeRes, string res, string ex, int pos)
    {
        resC = res;
        exC = ex;
        drawTime.text = drawTimeRes;
        resText.text = res;
        // res must parse as an integer within resImageList; for example "3" shows the fourth
        // sprite. Otherwise int.Parse or the list index throws, and the multiplier and background
        // are left unset.
        resImage.sprite = resImageList[int.Parse(res)];
        // An empty multiplier shows as "1x", and "2" shows "2x".
        if (ex != "")
        {
            exText.text = ex + "x";
        }
        else
        {
            exText.text = "1x";
        }
        // Position 0 gets the green bar and every other position gets the gray one.
        if(pos == 0)
        {
            topBGImage.sprite = greenTopBg;
        }
        else
        {
            topBGImage.sprite = grayTopBg;
        }
    }
}
