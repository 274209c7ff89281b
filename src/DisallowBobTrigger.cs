/*
 * Turns off the player's bobbing while the player is in this trigger. Other colliders leave the
 * flag unchanged.
 */
using UnityEngine;

public class DisallowBobTrigger : MonoBehaviour
{
    public PlayerMovement player;
    void OnTriggerEnter(Collider other) {
        player.allowBob &= other.tag != "Player";
    }

    void OnTriggerExit(Collider other) {
        player.allowBob |= other.tag == "Player";
    }
}
