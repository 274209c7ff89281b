/*
 * Decides each frame whether a set of doors should be open and stores the answer in ActivateDoors
 * for other components to read. The value comes from up to three trigger sources. A deactivation
 * zone can latch the doors shut for good, and ActivateMethod can open them after a delay. When the
 * doors open, an optional one-time sound action picked by stringName runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorManager : MonoBehaviour
{
    public ButtonPressDown trigger01; 
    public TriggerZoneBool trigger02;
    public BoolCombiner trigger03;

    [Space(10)]
    public TriggerZoneBool deactivateWhenTrue;

    [Space(10)]
    public bool ActivateDoors;

    [Space(10)]
    public float offPos;
    public float OnPos;
    public float speed;

    [Space(5)]
    public bool isTurned;

    bool deactivationBool;

    [Space(10)]
    public bool startAtmosOnOpen;
    public string stringName;
    [Space(5)]
    public SoundManager audiomManager;
    bool soundActionComplete;

    // Update is called once per frame
    void Update()
    {

        RunMainProgram();
        // soundActionComplete makes the chosen action run once. An unmatched stringName leaves it
        // false, so the switch is tried again every frame.
        if (startAtmosOnOpen && ActivateDoors && !soundActionComplete) {
            switch(stringName) {
                case "map05Atmos01":
                        audiomManager.Play3DAmbience01();
                        soundActionComplete = true;
                    break;
                case "escapeMusicStop":
                    GameObject.FindWithTag("SoundBank").GetComponent<MusicManager>().StopEscapeMusic();
                    soundActionComplete = true;
                    break;
                default:
                    break;
            }
        }
    }

    void RunMainProgram() {
        if (deactivateWhenTrue != null && deactivateWhenTrue.triggerActive) {
            deactivationBool = true;
            ActivateDoors = false;
        }

        // The triggers are checked in order, and each assigned one overwrites ActivateDoors, so
        // the last non-null trigger decides. With none assigned, the value is left as it was.
        if (!deactivationBool) {

            if (trigger01 != null) {
                if (trigger01.TriggerActive) {
                    ActivateDoors = true;
                }
                else {
                    ActivateDoors = false;
                }
            }

            if (trigger02 != null) {
                if (trigger02.triggerActive) {
                    ActivateDoors = true;
                }
                else {
                    ActivateDoors = false;
                }
            }
            if (trigger03 != null) {
                if (trigger03.triggerActive) {
                    ActivateDoors = true;
                }
                else {
                    ActivateDoors = false;
                }
            }
        }
    }

    public void ActivateMethod(float waitForSecs) {
        if (!deactivationBool)
            StartCoroutine(ActivateAfter(waitForSecs));
    }

    /// <summary>
    /// When any trigger is assigned, the next RunMainProgram overwrites this value, so the delayed
    /// opening only lasts when no triggers are set.
    /// </summary>
    IEnumerator ActivateAfter(float time) {
        yield return new WaitForSeconds(time);
        ActivateDoors = true;
    }
}
