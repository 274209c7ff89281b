/*
 * Each frame, sets triggerActive to true only while both referenced buttons report TriggerActive.
 */
using UnityEngine;

public class BoolCombiner : MonoBehaviour
{
    public ButtonPressDown trigger01;
    public ButtonPressDown trigger02;

    [Space(5)]
    public bool triggerActive;

    private void Update()
    {
        triggerActive = (trigger01.TriggerActive && trigger02.TriggerActive) ? true : false;
    }
}
