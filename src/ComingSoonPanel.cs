/*
 * Wires a close button so that a click plays sound 0 through the shared sound manager, then asks
 * the lobby to close its box.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ComingSoonPanel : MonoBehaviour
{
    [Header("BUTTONS")]
    [SerializeField] public Button btnClose;

	void Start()
    {
        // btnClose must be assigned before Start runs, or this line throws.
        btnClose.onClick.AddListener(btnCloseClicked);
    }

    private void btnCloseClicked()
    {
        SoundManager.sm.playSound(0);
        Lobby.lm.closeComingSoonBox();
    }
}
