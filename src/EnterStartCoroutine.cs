/*
 * The first time a collider enters, this starts the coroutine named by methodName on the sound
 * bank's SoundManager, or on its MusicManager when playMusic is set. soundPlayed limits each
 * instance to one start.
 */
using UnityEngine;

public class EnterStartCoroutine : MonoBehaviour
{
    public string methodName;

    public bool playMusic;
    
    private SoundManager audioManager;
    private MusicManager music;
    private bool soundPlayed;

    void OnTriggerEnter(Collider other)
    {
        // The sound path needs the Player tag, while the music path below fires for any collider.
        if (other.tag=="Player" && playMusic == false && soundPlayed == false)
        {
            audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
            audioManager.StartCoroutine(methodName);
            soundPlayed = true;
        }

        if (playMusic == true && soundPlayed == false)
        {
            music = GameObject.FindWithTag("SoundBank").GetComponent<MusicManager>();
            music.StartCoroutine(methodName);
            soundPlayed = true;
        }
    }
}
