/*
 * Any collider entering the trigger switches the music to its Outside state, plays the outro
 * snapshot and starts the credits, unless OperatorScript reports the game has ended. Start finds
 * the sound bank and the controller by tag.
 */
using UnityEngine;

public class EndGameTrigger : MonoBehaviour
{
    private MusicManager music;
    private SoundManager audioManager;
    private OperatorScript script;
    // Start is called before the first frame update
    void Start()
    {
        GameObject bank =  GameObject.FindWithTag("SoundBank");
        music = bank.GetComponent<MusicManager>();
        audioManager = bank.GetComponent<SoundManager>();
        script = GameObject.FindWithTag("GameController").GetComponent<OperatorScript>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (!script.gameEnded)
        {
            music.SetMusicParameter("Outside", 1);

            audioManager.PlayOutroSnap();

            script.StartCredits();
        } 
        
        
    }

}
