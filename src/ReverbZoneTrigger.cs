/*
 * When the player enters this trigger, sets the sound manager's desired room size; the manager is
 * found through the object tagged "SoundBank".
 */
using UnityEngine;

public class ReverbZoneTrigger : MonoBehaviour
{
    public float roomSizeOnTriggerEnter;
    public bool targetCurrent;
    private SoundManager audioManager;

    private void Start()
    {
        audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
    }
    private void OnTriggerEnter(Collider other)
    {

        if (other.tag == "Player")
        {
            if (targetCurrent)
            {
                // With targetCurrent on and no positive size set, the manager's room size at first
                // entry is stored in the field, so later entries reuse that captured value.
                if (roomSizeOnTriggerEnter <= 0)
                {
                    roomSizeOnTriggerEnter = audioManager.roomSize;
                }
            }
            audioManager.desiredRoomSize = roomSizeOnTriggerEnter;
        }
    }
}
