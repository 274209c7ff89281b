/*
 * Destroys any object with the configured tag one second after it enters this trigger.
 */
using UnityEngine;

public class DestroyWithTagTrigger : MonoBehaviour
{
    public string tagName;
    private void OnTriggerEnter(Collider other) {
        if (other.tag == tagName) Destroy(other.gameObject, 1f);
    }
}
