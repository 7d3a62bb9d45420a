/*
 * Plays one bull race. setAnimation picks the animator flag for the winning bull, enables the
 * Animator and starts two coroutines. A three-beat countdown sound plays while startAnimation
 * waits. Then the counter is hidden, the race audio loops and BullRaceManager.brm.getResult is
 * called. The whole object is destroyed about 19.8 seconds after the start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class BullRaceAnimation : MonoBehaviour
{
    [Header("[-- GAMEOBJECT --]")]
    [SerializeField] public GameObject Counter;

    [Header("[-- ANIMATOR --]")]
    [SerializeField] public Animator RaceAnimation;

    [Header("[-- CORUTINE --]")]
    [SerializeField] public Coroutine raceCorutine;


    [Header("[-- AUDIO --]")]
    [SerializeField] public AudioSource bullRaceAudio;

    public void setAnimation(string predGame)
    {
        // Only "1" to "10" set a flag. Any other value sets no bull flag but still enables the
        // Animator and runs both coroutines.
        if (predGame == "1")
        {
            RaceAnimation.SetBool("BullOne",true);
        }
        else if (predGame == "2")
        {
            RaceAnimation.SetBool("BullTwo",true);
        }
        else if (predGame == "3")
        {
            RaceAnimation.SetBool("BullTree",true);
        }
        else if (predGame == "4")
        {
            RaceAnimation.SetBool("BullFour",true);
        }
        else if (predGame == "5")
        {
            RaceAnimation.SetBool("BullFive",true);
        }
        else if (predGame == "6")
        {
            RaceAnimation.SetBool("BullSix",true);
        }
        else if (predGame == "7")
        {
            RaceAnimation.SetBool("BullSeven",true);
        }
        else if (predGame == "8")
        {
            RaceAnimation.SetBool("BullEight",true);
        }
        else if (predGame == "9")
        {
            RaceAnimation.SetBool("BullNine",true);
        }
        else if (predGame == "10")
        {
            RaceAnimation.SetBool("BullTen",true);
        }



        RaceAnimation.enabled = true;
        raceCorutine = StartCoroutine(startAnimation(predGame));
        StartCoroutine(startCountDown());

    }


    IEnumerator startCountDown()
    {
        // The sounds play at 0, 1 and 2 seconds, so all of them come before the counter hides at
        // 2.8 seconds.
        for (int i = 0; i < 3; i++)
        {
            SoundManager.sm.playSound(1);
            yield return new WaitForSeconds(1f);
        }
    }


    IEnumerator startAnimation(string predGame )
    {
        // Timeline: a 2.8 second countdown, then 15 seconds of looped race audio, then 2 seconds
        // before the object is destroyed. Destroying the object also ends any coroutine still
        // running on it.
        yield return new WaitForSeconds(2.8f);
        Counter.SetActive(false);
        playAudioLoop();
        BullRaceManager.brm.getResult();
        yield return new WaitForSeconds(15f);
        stopAudioLoop();
        yield return new WaitForSeconds(2f);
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
