/*
 * Tracks what stands inside the trigger. inspectingPlayer follows the Player's entry and exit, and
 * a running count of Girl colliders sets inspectingGirl each frame.
 */
using UnityEngine;

public class InspectionTrigger : MonoBehaviour
{
    public bool inspectingPlayer;
    public bool inspectingGirl;
    protected int numberOfGirls;
    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {   
            inspectingPlayer = true;
            
        }
        if (other.tag == "Girl")
        {
            // The count is per collider, so a girl with two colliders adds two. Exits subtract the
            // same way.
            numberOfGirls ++;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {   
            inspectingPlayer = false;
        }
        if (other.tag == "Girl")
        {
            numberOfGirls --;
        }
    }

    void Update()
    {   
        
        inspectingGirl = numberOfGirls > 0;
    }
}
