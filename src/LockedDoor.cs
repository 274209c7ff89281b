/*
 * Plays a locked-door sound at the door when an object with PlayerMovement collides. A coroutine
 * then blocks replays for waitFor seconds before setting the flag again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockedDoor : MonoBehaviour
{
    [FMODUnity.EventRef]
    public string lockedDoorSound;

    private bool allowPlaySound = true;

    [Space(5)]
    public float waitFor;
    void OnCollisionEnter(Collision collision)
    {   
        // This tests for the component rather than a tag, so any collider whose object has
        // PlayerMovement counts.
        if (collision.gameObject.GetComponent<PlayerMovement>() != null)
        {
            if (allowPlaySound == true)
            {
                FMODUnity.RuntimeManager.PlayOneShot(lockedDoorSound, transform.position);
                allowPlaySound = false;
                StartCoroutine(DontPlayAgainFor(waitFor));
            }

        }
    }

    IEnumerator DontPlayAgainFor(float time)
    {
        yield return new WaitForSeconds(time);
        allowPlaySound = true;
    }

}
