/*
 * Sets isTriggered to true timeInterval seconds after something tagged tagName collides with this
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollisionBool : MonoBehaviour
{
    public bool isTriggered;
    public string tagName;
    public float timeInterval;
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == tagName)
        {
            // Each matching collision starts its own delay. Nothing here ever sets the flag back
            // to false.
            StartCoroutine(TriggerAfter(timeInterval));
        }
    }

    IEnumerator TriggerAfter(float time)
    {
        yield return new WaitForSeconds(time);
        isTriggered = true;
    }
}
