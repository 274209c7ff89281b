/*
 * Judges an inspection checkpoint each frame. While InspectionTrigger reports the player inside,
 * the player passes only if the girlOff and PlayerInLine triggers are both active and no movement
 * or jump key is used. Otherwise an alarm plays and a delayed kill is scheduled. It also alarms
 * when girls are being inspected and the head and feet triggers count different numbers, after an
 * 8-second grace period following ResetToInit. Inspection sounds start and stop with the player's
 * presence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InspectDetector01 : MonoBehaviour
{

    public TriggerZoneBool girlOff;
    public TriggerZoneBool PlayerInLine;
    public InspectionTrigger inspectionTrigger01;
    public Transform player;

    public float killAfter;

    public TagTrigger feetTrigger;
    public TagTrigger headTrigger;

    public float angle1;
    public float angle2;

    bool rotationIsGood;

    bool checkGirls;

    public bool inspectionPassed;

    public PlayerLife life;
    public PlayerMovement movement;

    public bool debugging;

    /// <summary>
    /// Limits the alarm sound to one play until ResetToInit clears it.
    /// </summary>
    bool alarmPlayed;

    bool noInput;

    [FMODUnity.EventRef]
    public string alarmEvent;

    [FMODUnity.EventRef]
    public string inspectSnapEvent;
    FMOD.Studio.EventInstance inspectSnapInstance;

    [FMODUnity.EventRef]
    public string heartbeatEvent;
    FMOD.Studio.EventInstance heartbeatInstance;
    bool inspectSoundsArePlaying;

    void Start()
    {
        ResetToInit();

        inspectSnapInstance = FMODUnity.RuntimeManager.CreateInstance(inspectSnapEvent);
        heartbeatInstance = FMODUnity.RuntimeManager.CreateInstance(heartbeatEvent);
    }


    void Update()
    {
        if (inspectionTrigger01.inspectingPlayer == true)
        {
            rotationIsGood = CheckPlayerRotation();
        }

        // True only when no WASD or arrow key is held and Space was not pressed this frame.
        noInput = !Input.GetKey(KeyCode.W) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.S) && !Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.A) && !Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.D) && !Input.GetKey(KeyCode.RightArrow) && !Input.GetKeyDown(KeyCode.Space);

        inspectionPassed = Inspect();


        if (inspectionTrigger01.inspectingPlayer == true && inspectionPassed == true && life.isAlive == true)
        {
            if(debugging) Debug.Log("Pass");
        }

        if (inspectionTrigger01.inspectingPlayer == true && inspectionPassed == false && life.isAlive == true)
        {
            if(debugging) Debug.Log("Decline - ALARM! ALARM!");
            if (!alarmPlayed)
            {
                FMODUnity.RuntimeManager.PlayOneShot(alarmEvent);
                alarmPlayed = true;
            }
            // The kill lands killAfter seconds after the first failing frame.
            StartCoroutine(KillAfterSecs(killAfter));
        }

        // Unequal head and feet counts mean some girl is inside one trigger but not the other.
        // checkGirls stays false for 8 s after each reset.
        if (checkGirls == true &&  inspectionTrigger01.inspectingGirl == true && headTrigger.numberOfGirlsInZone != feetTrigger.numberOfGirlsInZone && life.isAlive == true)
        {
            if(debugging) Debug.Log("ALARM! ALARM! GIRL IS DOWN!!");
            if (!alarmPlayed)
            {
                FMODUnity.RuntimeManager.PlayOneShot(alarmEvent);
                alarmPlayed = true;
            }
            StartCoroutine(KillAfterSecs(killAfter));
        }

        if (inspectionTrigger01.inspectingPlayer == true)
        {
            // inspectSoundsArePlaying makes start and stop run once per entry and exit, rather
            // than every frame.
            if(!inspectSoundsArePlaying)
            {
                inspectSnapInstance.start();
                heartbeatInstance.start();
                inspectSoundsArePlaying = true;
            }
        }
        else if (inspectSoundsArePlaying == true)
        {
            heartbeatInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            inspectSnapInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);

            inspectSoundsArePlaying = false;
        }
    }

    public void ResetToInit()
    {
        checkGirls = false;
        alarmPlayed = false;
        // Each reset starts a new 8-second delay before the girl checks resume.
        StartCoroutine("DontCheckGirlsFor");
    }

    bool CheckPlayerRotation()
    {
        // Euler y lies in 0 to 360, so with angle1 200 and angle2 160 the player must face within
        // 20 degrees of 180.
        return (player.rotation.eulerAngles.y < angle1 && player.rotation.eulerAngles.y > angle2);
    }

    bool Inspect()
    {
        return (girlOff.triggerActive == true && PlayerInLine.triggerActive == true) && noInput == true;
    }


    IEnumerator DontCheckGirlsFor()
    {
        yield return new WaitForSeconds (8);
        
        checkGirls = true;
        

    }

    IEnumerator KillAfterSecs(float time)
    {
        yield return new WaitForSeconds (time);
        life.isAlive = false;
    }

    void OnDestroy()
    {
        inspectSnapInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        inspectSnapInstance.release();
        heartbeatInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        heartbeatInstance.release();
    }
}
