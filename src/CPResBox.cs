/*
 * Fills one result row with the draw time, the result and a multiplier. An empty multiplier shows
 * as "1x", and any other value gets an "x" suffix, so "2" becomes "2x".
 */
using TMPro;
using UnityEngine;

public class CPResBox : MonoBehaviour
{
    [Header("[-- TEXT --]")]
    [SerializeField] TMP_Text resText;
    [SerializeField] TMP_Text drawTime;
    [SerializeField] TMP_Text exText;
    public void setResult(string drawTimeRes, string res, string ex)
    {
        drawTime.text = drawTimeRes;
        resText.text = res;
        if (ex != "")
        {
            exText.text = ex + "x";
        }
        else
        {
            exText.text = "1x";
        }
    }
}
