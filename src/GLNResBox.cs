/*
 * Shows one draw result by copying the predicted number, extra-type text and draw time into three
 * labels.
 */
using UnityEngine;
using TMPro;

public class GLNResBox : MonoBehaviour
{
    public TMP_Text predNoText;
    public TMP_Text exTypeText;
    public TMP_Text drawTimeText;
    public void setResult(string predNo, string exs, string time) {
        predNoText.text = predNo;
        drawTimeText.text = time;
        exTypeText.text = exs;
    }
}
