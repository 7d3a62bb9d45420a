/*
 * Plays one race round on its own GameObject. Start runs a five-second countdown, and
 * startHorseRace runs the race for a result code and multiplier: after 5.5 seconds it swaps
 * raceFirst for raceSecond and sets the matching Animator bool, 16 seconds later shows the result
 * image and multiplier, then calls the manager's getResult and RestartGame. The object destroys
 * itself at the end, so each round needs a new instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class HorseRaceAnimation : MonoBehaviour
{
    [Header("[-- TEXT --]")]
    [SerializeField]
    private TMP_Text counterText;

    [SerializeField]
    private TMP_Text resEx;


    [Header("[-- GAMEOBJECT --]")]
    [SerializeField]
    private GameObject CounterT;
    [SerializeField]
    private GameObject raceFirst;

    [SerializeField]
    private GameObject raceSecond;

    [SerializeField]
    private GameObject resBox;

    [Header("[-- IMAGE --]")]
    [SerializeField]
    public Image resImage;

    [Header("[-- LIST --]")]
    [SerializeField]
    public List<Sprite> resList = new List<Sprite>();

    [Header("[-- Animator --]")]
    [SerializeField]
    private Animator raceAnimator;

    [Header("[-- AUDIO --]")]
    [SerializeField]
    public AudioSource bullRaceAudio;

    void Start()
    {
        StartCoroutine(startCounter());
    }

    public void startHorseRace(string res, string ex)
    {
        StartCoroutine(startRace(res, ex));
    }


    IEnumerator startCounter()
    {
        // Five ticks one second apart show 4, 3, 2, 1, 0, and the looping race audio starts after
        // the last.
        int count = 4;
        for(int i = 0; i < 5; i++)
        {
            SoundManager.sm.playSound(1);
            counterText.text = count.ToString();
            // The zero-duration tween sets 1.3 at once so each tick pops back to normal size over
            // 0.25 seconds.
            CounterT.transform.DOScale(new Vector3(1.3f, 1.3f, 0f), 0);
            CounterT.transform.DOScale(new Vector3(1f,1f,0f), 0.25f);
            
            count--;
            yield return new WaitForSeconds(1f);

        }
        counterText.text = "";
        playAudioLoop();
    }


    IEnumerator startRace(string res, string ex)
    {
        yield return new WaitForSeconds(5.5f);

        raceFirst.SetActive(false);
        raceSecond.SetActive(true);

        // Each code sets one Animator bool; any other code sets none, though the race scene is
        // still switched in.
        if(res == "1")
        {
            raceAnimator.SetBool("One", true);

        } else if(res == "2")
        {
            raceAnimator.SetBool("Two", true);
        } else if (res == "3")
        {
            raceAnimator.SetBool("Tree", true);
        } else if (res == "4")
        {
            raceAnimator.SetBool("Four", true);
        } else if (res == "5")
        {
            raceAnimator.SetBool("Five", true);
        } else if (res == "6")
        {
            raceAnimator.SetBool("Six", true);
        } else if (res == "7")
        {
            raceAnimator.SetBool("Seven", true);
        } else if (res == "8")
        {
            raceAnimator.SetBool("Eight", true);
        } else if (res == "9")
        {
            raceAnimator.SetBool("Nine", true);
        } else if (res == "10")
        {
            raceAnimator.SetBool("Ten", true);
        } else if (res == "11")
        {
            raceAnimator.SetBool("Eleven", true);
        } else if (res == "12")
        {
            raceAnimator.SetBool("Twelve", true);
        }

        yield return new WaitForSeconds(16f);

        stopAudioLoop();
        resBox.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f);

        // res must parse to 1 through 12 here: "3" gives index 2 in resList.
        int resIndex = Int32.Parse(res) - 1;
        resImage.sprite = resList[resIndex];

        if(ex == "" || ex == "0")
        {
            resEx.text = "1x";

        } else
        {
            resEx.text = ex + "x";

        }

        // The result box stays open four seconds before shrinking and handing back to the manager.
        yield return new WaitForSeconds(4f);

        resBox.transform.DOScale(new Vector3(0f, 0f, 0f), 0.2f);

        HorseRaceManager.hrm.getResult();
        SoundManager.sm.playSound(6);
        // getResult and RestartGame are one second apart.
        yield return new WaitForSeconds(1f);
        HorseRaceManager.hrm.RestartGame();

        // Destroying the object also stops its coroutines.
        Destroy(this.gameObject);
    }


    public void playAudioLoop()
    {
        bullRaceAudio.loop = true;
        bullRaceAudio.Play();
    }

    public void stopAudioLoop()
    {
        bullRaceAudio.loop = false;
        bullRaceAudio.Stop();
    }
}
