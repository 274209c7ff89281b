/*
 * Drives a repeating eight-beat cycle for an escape sequence. A coroutine advances lightState
 * every beatInterval seconds, and beats 1, 2 and 8 set the light targets and start or stop FMOD
 * events. Update eases the light toward those targets each frame. During beat 7 it kills the
 * player if they move faster than 0.8 while trigger01 is active. Both blast instances are created
 * in Start and stopped and released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class EscapePart2Manager : MonoBehaviour
{

    bool allowAlarmPlay = true;

    public float beatInterval;
    public Light flashingLight;
    public Color color01;
    public Color color02;
    public float lightLerpTime;
    public float colorLerpTIme;

    public TriggerZoneBool trigger01;
    public TriggerZoneBool trigger02;

    public PlayerMovement movement;
    public PlayerLife life;

    /// <summary>
    /// Holds 0 until the first beat has elapsed, then cycles through 1 to 8.
    /// </summary>
    int lightState;
    Color currentColor;
    Color dColor;
    float currentIntensity;
    float dIntensity;

    float actualLerpTime;
    float actualColorLerpTime;

    [Header("Sound")]
    public Transform glassPos;
    [Space(5)]
    [FMODUnity.EventRef]
    public string blast2DEvent;
    private FMOD.Studio.EventInstance blast2DInstance;

    [FMODUnity.EventRef]
    public string blast3DEvent;
    private FMOD.Studio.EventInstance blast3DInstance;

    [FMODUnity.EventRef]
    public string riserEvent;
    
    [FMODUnity.EventRef]
    public string alarmEvent;


    void Start()
    {
        blast2DInstance = FMODUnity.RuntimeManager.CreateInstance(blast2DEvent);
        blast3DInstance = FMODUnity.RuntimeManager.CreateInstance(blast3DEvent);

        blast3DInstance.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(glassPos.position));
        StartCoroutine(Counter(beatInterval));
    }

    // Update is called once per frame
    void Update()
    {
        PerformLighting();
        PerformSnap();

        if (lightState == 7)
        {
            CheckIfPlayerShouldDie();
        }

    }

    /// <summary>
    /// Beats not listed here keep the previous targets, so the light holds whatever beat 1, 2 or 8
    /// last set.
    /// </summary>
    void PerformCorrectAction(int i)
    {
        switch(i)
        {
            case 1:
                // Beat 1 eases four times slower toward a bright intensity of 50. Beat 2 eases
                // twice as fast back down to 2.
                actualLerpTime = lightLerpTime * 4;
                actualColorLerpTime = colorLerpTIme * 4;
                dIntensity = 50;
                dColor = color01;
                blast3DInstance.start();
                break;
            case 2:
                actualLerpTime = lightLerpTime * 0.5f;
                actualColorLerpTime = colorLerpTIme * 0.5f;
                dIntensity = 2;
                dColor = color02;
                break;
			case 8:
                blast2DInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                blast3DInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                dIntensity = 1;
                FMODUnity.RuntimeManager.PlayOneShot(riserEvent, glassPos.position);
                break;
        }
    }

    void PerformLighting()
    {
        // A lerp with a fixed factor moves a share of the remaining gap each frame, so the value
        // approaches its target exponentially and at a rate that depends on frame rate. For
        // example, with factor 0.1, an intensity of 2 heading to 50 becomes 6.8 after one frame.
        currentIntensity = Mathf.Lerp(currentIntensity,dIntensity,actualLerpTime);
        flashingLight.intensity = currentIntensity;

        currentColor = Color.Lerp(currentColor,dColor,actualColorLerpTime);
        flashingLight.color = currentColor ;
    }

    void CheckIfPlayerShouldDie()
    {
        if (movement.currentSpeed > .8f && trigger01.triggerActive == true)
        {
            life.isAlive=false;

            // allowAlarmPlay limits the alarm to once per 4 seconds while the player keeps failing
            // the check.
            if (allowAlarmPlay)
            {
                FMODUnity.RuntimeManager.PlayOneShot(alarmEvent);
                allowAlarmPlay = false;
                StartCoroutine(SetTrueAfter(4));
            }
        }
    }

    void PerformSnap()
    {
        
    }

    IEnumerator Counter(float time)
    {
        while(true)
        {
            yield return new WaitForSeconds(time);
            // After 8 the state wraps to 1, so beat 1 follows beat 8 one interval later.
            if (lightState < 8)
            {
                lightState ++;
            }
            else
            {
                lightState = 1;
            }
            PerformCorrectAction(lightState);
        }
    }

    IEnumerator SetTrueAfter(float time)
    {
        yield return new WaitForSeconds(time);
        allowAlarmPlay = true;
    }

    void OnDestroy()
    {
        blast3DInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        blast3DInstance.release();
        blast2DInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        blast2DInstance.release();
    }

}
