/*
 * Shows the text object while the linked trigger zone is active and hides it otherwise, checked
 * every frame.
 */
using UnityEngine;

public class SimpleSeqComputer : MonoBehaviour
{
    public TriggerZoneBool trigger;
    public GameObject text;

    // Update is called once per frame
    void Update()
    {
        if (trigger.triggerActive)
        {
            text.SetActive(true);
        }
        else
        {
            text.SetActive(false);
        }
    }
}
