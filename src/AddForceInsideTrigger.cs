/*
 * Pushes the rigidbody of every collider staying inside this trigger with the configured force on
 * each physics step.
 */
using UnityEngine;

public class AddForceInsideTrigger : MonoBehaviour
{
    public Vector3 force;

    private void OnTriggerStay(Collider other)
    {
        other.attachedRigidbody.AddForce(force);
    }
}
