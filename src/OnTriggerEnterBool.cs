/*
 * Sets isActive when a matching collider enters and clears it when one exits.
 */
using UnityEngine;

public class OnTriggerEnterBool : MonoBehaviour
{

    public bool isActive = false;

    [Space(10f)]
    public string nameOfTag;

    private void OnTriggerEnter(Collider other)
    {
        // A null tag matches every collider. When several matching colliders are inside, the first
        // one to leave clears the flag.
        if(nameOfTag == null || other.tag == nameOfTag)
        {
            isActive = true;

        }

    }

    private void OnTriggerExit(Collider other)
    {
        if (nameOfTag == null || other.tag == nameOfTag)
        {
            isActive = false;

        }
    }
}
