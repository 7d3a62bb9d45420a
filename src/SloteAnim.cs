/*
 * Plays a slot spin animation. Clicking the spin button enables the Animator and sets its slot_img
 * integer to a random value. The Animator is disabled again after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
public class SloteAnim : MonoBehaviour
{
    [Header("BUTTONS")]
    [SerializeField] private Button btnSpin;

    [Header("ANIMATION")]
    [SerializeField] private GameObject spinAnimation;
    // Start is called before the first frame update
    void Start()
    {
        btnSpin.onClick.AddListener(btnSpinClicked);  
    }
    public void btnSpinClicked()
    {
        StartCoroutine(spinSlot());
    }

    IEnumerator spinSlot()
    {
        // The int overload of Random.Range excludes its upper bound, so randomNum falls between 1
        // and 11.
        int randomNum = Random.Range(1,12);
        spinAnimation.GetComponent<Animator>().enabled = true;
        spinAnimation.GetComponent<Animator>().SetInteger("slot_img", randomNum);
        yield return new WaitForSeconds(5);
        // Disabling the Animator stops it updating, leaving the slot on whatever frame it had
        // reached.
        spinAnimation.GetComponent<Animator>().enabled = false;
    }
}
