/*
 * Clicking stores this chip's chipValue as the shared selected value on GreenChakriManager.gcm and
 * asks the manager to refresh selection; setSelectedButton lights the glow only when the selection
 * matches this chip.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipButton : MonoBehaviour
{
	public int chipValue;

	public GameObject glow;

	private void Start()
	{
		transform.GetComponent<Button>().onClick.AddListener(ClickMe);
	}

	private void ClickMe()
	{
		SoundManager.sm.playSound(11);
		GreenChakriManager.gcm.selectedValue = chipValue;
		GreenChakriManager.gcm.setSelectedButton();
		// Choosing a chip also clears the isRemovePlat flag on the manager.
		GreenChakriManager.gcm.isRemovePlat = false;
	}

	public void setSelectedButton()
	{
		if (GreenChakriManager.gcm.selectedValue == chipValue)
		{
			glow.SetActive(true);
		}
		else
		{
			glow.SetActive(false);
		}
	}

	public void removeGlow()
	{
		glow.SetActive(false);
	}
}
