/*
 * Turns the object every frame to face target, and does nothing while target is unassigned.
 */
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{

    public Transform target;
    void Update()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
