using UnityEngine;

/// <summary>
/// The trigger flag the managers read: OnTriggerEnterBool's isActive under the name triggerActive,
/// cleared again by ResetToInit.
/// </summary>
public class TriggerZoneBool : OnTriggerEnterBool
{
    public bool triggerActive { get { return isActive; } }

    public void ResetToInit()
    {
        isActive = false;
    }
}
