/*
 * Player entry starts the hallway ambience, or stops it when turnOff is set, so paired triggers
 * can bracket an area.
 */
using UnityEngine;

public class HallwayAtmosTrigger : MonoBehaviour
{

    public SoundManager audioManager;
    public bool turnOff;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (!turnOff)
                audioManager.PlayHalwayAmbience();
            else
                audioManager.StopHallwayAmbience();
        }
        
    }
}
