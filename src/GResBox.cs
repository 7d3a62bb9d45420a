/*
 * Writes the given predNo, exs and drawTime strings unchanged into its three text fields.
 */
using TMPro;
using UnityEngine;

public class GResBox : MonoBehaviour
{
	public TMP_Text predNoText;

	public TMP_Text ex;

	public TMP_Text drawTimeText;

	public void setResult(string predNo, string exs, string drawTime)
	{
		predNoText.text = predNo;
		ex.text = exs;
		drawTimeText.text = drawTime;
	}
}
