/*
 * Trigger zone that pushes the rigidbody of every collider inside it on each physics step, scaling
 * the push by playerForceMultiplier for Player-tagged colliders, and plays a one-shot when the
 * player enters. allowPlay starts false and is armed only once Update sees the player's y above 0;
 * each play disarms it until that condition holds again.
 */
using UnityEngine;

public class SpotForce : MonoBehaviour
{
    public Vector3 force;
    public float playerForceMultiplier;
    public bool playerIsInside;

    public Transform player;

    [FMODUnity.EventRef()]
    public string soundEvent;

    bool allowPlay = false;
    
    
    private void OnTriggerEnter(Collider other) {
        
        if (other.tag == "Player") {
            playerIsInside = true;
            if(allowPlay == true) {
                
                    FMODUnity.RuntimeManager.PlayOneShot(soundEvent, transform.position);
                    allowPlay = false;
                
            }
        }
    }

    private void OnTriggerStay(Collider other) {
        if (other.tag != "Player") {
            other.attachedRigidbody.AddForce(force);
        }
        
        if (other.tag == "Player") {
            // Uses the default ForceMode.Force, so the push is divided by the body's mass; a
            // multiplier of 2 doubles it for the player.
            other.attachedRigidbody.AddForce(force*playerForceMultiplier);
        }
    }

    private void OnTriggerExit(Collider other) {
        if (other.tag == "Player") {
            playerIsInside = false;
        }
    }

    private void Update() {
        if (allowPlay == false && player.position.y>0) {
            allowPlay = true;
        }
    }
}
