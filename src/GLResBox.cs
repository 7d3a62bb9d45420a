/*
 * Displays only the predicted number; setResult ignores the other two arguments.
 */
using UnityEngine;
using TMPro;

public class GLResBox : MonoBehaviour
{
    public TMP_Text predNoText;
    public void setResult(string predNo, string exs, string time) {
        predNoText.text = predNo;
    }
}
