/*
 * A trigger volume that, when a Player-tagged collider enters, sends its configured integer to
 * MusicManager.SetMusicParameter under the key that matches the chosen enum value.
 */
using UnityEngine;

public class MusicParameterTrigger : MonoBehaviour 
{
    //MUSIC
    public enum TargetMusic
    {
        Escape,
        Outside
    }

    private MusicManager musicmanager;

    public TargetMusic SelectMusic;

    [Space(10f)]
    public int setParameterOnTriggerEnter; //set parameter when player enters trigger

    private void Start()
    {
        // Looked up once, at Start, on the object tagged SoundBank.
        musicmanager = GameObject.FindWithTag("SoundBank").GetComponent<MusicManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            // Each enum member maps to the string key of the same name. Entering again sends the
            // value again.
            switch (SelectMusic)
            {
                case TargetMusic.Escape:
                    musicmanager.SetMusicParameter("Escape",setParameterOnTriggerEnter);
                    break;
                case TargetMusic.Outside:
                    musicmanager.SetMusicParameter("Outside", setParameterOnTriggerEnter);
                    break;
                default:
                    break;
            }
        }
    }
}
