/*
 * Raises rb's drag to 12 when a Cube-tagged collider enters this trigger, and drops it to 1 when
 * one leaves.
 */
using UnityEngine;

public class ChangeDragTrigger : MonoBehaviour
{
    public Rigidbody rb;

    private bool isInsideTrigger;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Cube")
        {
            rb.drag = 12;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Cube")
        {
            rb.drag = 1;
        }
    }
}
