/*
 * Slides two doors apart along world x while a button is held and back together when it is
 * released, placing them at -currenValue and +currenValue.
 */
using UnityEngine;

public class DoorOnBool : MonoBehaviour
{
    public Transform doorL;
    public Transform doorR;

    [Space(10)]
    public float onValue;
    public float offValue;
    public float timeMultiplier;

    float currenValue;
    public ButtonPressDown button;

    // Update is called once per frame
    void Update()
    {

        Debug.Log(currenValue);
        if (button.TriggerActive) {
            // There is no clamp, so the value can pass onValue or offValue by up to one frame's
            // step.
            if (currenValue < onValue) currenValue += timeMultiplier * Time.deltaTime;

        }
        else {
            if (currenValue > offValue) currenValue -= timeMultiplier * Time.deltaTime;

        }

        doorL.position = new Vector3(-currenValue, doorL.position.y, doorL.position.z);
        doorR.position = new Vector3(currenValue, doorR.position.y, doorR.position.z);

    }
}
