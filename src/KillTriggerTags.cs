/*
 * Marks the linked PlayerLife as dead when a Player or Girl collider enters, optionally playing
 * soundEvent. A girl entering also kills the player.
 */
using UnityEngine;

public class KillTriggerTags : MonoBehaviour
{
    public PlayerLife life;

    public bool playSound;
    [FMODUnity.EventRef]
    public string soundEvent;

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" || other.tag == "Girl")
        {
            life.isAlive = false;
            if (playSound)
                FMODUnity.RuntimeManager.PlayOneShot(soundEvent);
        }
    }
}
