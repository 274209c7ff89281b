/*
 * Sets the player's dlyOn flag while any collider is inside this trigger and clears it when one
 * leaves.
 */
using UnityEngine;

public class DelayWhenInsideTrigger : MonoBehaviour
{
    public PlayerMovement movement;
    private void OnTriggerEnter(Collider other) {
        movement.dlyOn = true;
    }

    private void OnTriggerExit(Collider other) {
        movement.dlyOn = false;
    }
}
