using System.Collections.Generic;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager sm;

    [Header("[-- AUDIO --]")]
    [SerializeField] public AudioSource audioSource;
    [SerializeField] public List<AudioClip> audioClips;

    [Header("[-- VERIABLES --]")]
    public LocalStorage localStorage;

    private void Awake()
    {
        // set singleton; the first one lives on through every scene
        if (sm == null)
        {
            sm = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
        localStorage = new LocalStorage();
    }

    public void playSound(int index)
    {
        // play only when the sound setting is on
        if (localStorage.getSound())
        {
            audioSource.clip = audioClips[index];
            audioSource.Play();
        }
    }
}
