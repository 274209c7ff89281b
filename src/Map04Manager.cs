/*
 * Drives a looping level hazard on a fixed beat. A coroutine ticks every beatIntervalSeconds and
 * steps two counters. A six-step cube cycle spins and scales the cube, tints the camera background
 * and fires the blast, while a four-step cycle, half a beat plus wallTimeAdder later, picks which
 * group of five safe walls is active. Each beat only changes targets and rates, and Update eases
 * the cube's spin, scale and background colour toward them while switching mix snapshots and the
 * ambient loop from trigger zones, door states and the player's position. All FMOD instances are
 * created in Start and released in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using UnityEngine;

public class Map04Manager : MonoBehaviour
{
    /// <summary>
    /// Seconds between beats; the wall delay is derived from it, so walls change half a beat plus
    /// wallTimeAdder after each cube step.
    /// </summary>
    public float beatIntervalSeconds;

    public int modulo;

    /// <summary>
    /// Position in the six-step cube cycle, 1 to 6; Start overwrites any Inspector value with 5, so
    /// the first beat lands on step 6, the pre-blast.
    /// </summary>
    public int beatCount;

    /// <summary>
    /// Extra seconds added to the half-beat wall delay; e.g. an interval of 2 and an adder of 0.1
    /// switch walls 1.1 s after each beat.
    /// </summary>
    public float wallTimeAdder;


    /// <summary>
    /// Position in the four-step wall cycle, 1 to 4; starting at 3 makes the first beat show group
    /// 4. With cycles of 6 and 4 beats, the same cube step and wall group meet again every 12
    /// beats.
    /// </summary>
    private int counter;

    [Header("Cube")]
    public GameObject cubeObject;

    [Header("Blast Zone")]
    public BlastZoneTrigger blastArea;

    /// <summary>
    /// Base spin rate; each beat sets the target spin to 2, 8, 20 or 30 times this, which Update
    /// applies as degrees per second on all three Euler axes.
    /// </summary>
    [Header("Rotation")]
    [Space(5)]
    public float cubeRotaionSpeed;
    /// <summary>
    /// Base easing factor for spin changes, multiplied by 1, 3, 6 or 8 per beat. Mathf.Lerp clamps
    /// its factor to 0–1, so any product of 1 or more makes the spin jump to its target in one
    /// frame.
    /// </summary>
    public float cubeRotaionLerpTime;

    private Quaternion currentCubeRotation;

    /// <summary>
    /// Accumulated angle in degrees, applied equally to x, y and z; it grows without wrapping.
    /// </summary>
    private float currentCubeRotationValue;

    /// <summary>
    /// Current spin rate, eased toward dCubeRotaionValue; both start at 0, so the cube stays still
    /// until the first beat.
    /// </summary>
    private float cubeRotaionValue;
    private float dCubeRotaionValue;
    private float currentLerpTime;

    [Header("Scaling")]
    public float scaleLerpTime;
    /// <summary>
    /// Current uniform scale, eased toward dCubeScale. It and its easing factor start at 0, so the
    /// cube has zero scale until the first beat sets a target.
    /// </summary>
    private float currenCubeScale;
    private float dCubeScale;
    private float currentScaleLerpTime;

    /// <summary>
    /// Twenty walls in four groups of five (00–04, 05–09, 10–14, 15–19); WallActions leaves exactly
    /// one group active.
    /// </summary>
    [Header("Walls")]
    public SafeWallParent wall00;
    public SafeWallParent wall01;
    public SafeWallParent wall02;
    public SafeWallParent wall03;
    public SafeWallParent wall04;
    [Space(5)]
    public SafeWallParent wall05;
    public SafeWallParent wall06;
    public SafeWallParent wall07;
    public SafeWallParent wall08;
    public SafeWallParent wall09;
    [Space(5)]
    public SafeWallParent wall10;
    public SafeWallParent wall11;
    public SafeWallParent wall12;
    public SafeWallParent wall13;
    public SafeWallParent wall14;
    [Space(5)]
    public SafeWallParent wall15;
    public SafeWallParent wall16;
    public SafeWallParent wall17;
    public SafeWallParent wall18;
    public SafeWallParent wall19;

    /// <summary>
    /// Zone whose triggerActive state gates the safe mix snapshot in HandleSnapShots.
    /// </summary>
    [Space(10)]
    public TriggerZoneBool playerIsSafe;

    /// <summary>
    /// Camera whose background is eased toward blastColor, preBlastColor or the colour it had at
    /// Start, following the cube cycle.
    /// </summary>
    [Header("Background Color Shift")]
    public Camera playerCam;
    public Color blastColor;
    public Color preBlastColor;
    /// <summary>
    /// Background colour read in Start; restored after each blast and again in OnDestroy.
    /// </summary>
    private Color orignColor;
    private Color currentColor;
    private Color dColor;

    /// <summary>
    /// Per-frame easing factor for the background, set each beat from colorLerpMultiplier; with a
    /// multiplier of 1 the blast tint covers a quarter of the remaining gap per frame, the return
    /// to the original only 1 percent.
    /// </summary>
    private float colorLerpTime;
    public float colorLerpMultiplier;

    /// <summary>
    /// While map04MusicIsPlaying is true, the horn, riser, cool-down and distant cues are skipped.
    /// </summary>
    [Header("Sound")]
    public MusicManager music;

    [Space(10)]
    [EventRef]
    public string coolDownEvent;
    FMOD.Studio.EventInstance coolDownInstance;

    [EventRef]
    public string hornEvent;

    [EventRef]
    public string riserEvent;
    FMOD.Studio.EventInstance riserInstance;

    [EventRef]
    public string impactEvent;
    FMOD.Studio.EventInstance impactInstance;

    [EventRef]
    public string distantEvent;
    FMOD.Studio.EventInstance distantInstance;

    [EventRef]
    public string earlyEvent;
    FMOD.Studio.EventInstance earlyInstance;

    [EventRef]
    public string safe2DEvent;
    [EventRef]
    public string impact2DEvent;


    /// <summary>
    /// Snapshot held while the player is in the safe zone; created in Start but only started from
    /// HandleSnapShots.
    /// </summary>
    [EventRef]
    public string safeSnapEvent;
    FMOD.Studio.EventInstance safeSnapInstance;
    bool safeSnapIsActive;
    public Transform player;

    /// <summary>
    /// Snapshot running from Start until openDoors reports ActivateDoors, when the atmosphere loop
    /// takes over.
    /// </summary>
    [EventRef]
    public string preDoorsSnapEvent;
    FMOD.Studio.EventInstance preDoorsSnapInstance;
    bool preDoorSnapIsActive;
    public DoorManager openDoors;

    [Space(5)]
    [EventRef]
    public string lowVolSnapEvent;

    FMOD.Studio.EventInstance lowVolSnapInstance;
    bool lowVolSnapIsActive;
    public TriggerZoneBool lowVolTrigger;

    /// <summary>
    /// Ambient loop started when the pre-door snapshot ends and cut once map04CompleteDoorTrigger
    /// reports ActivateDoors.
    /// </summary>
    [EventRef]
    public string atmosEvent;
    FMOD.Studio.EventInstance atmosInstance;
    bool atmosIsPlaying;
    public DoorManager map04CompleteDoorTrigger;


    void Start()
    {
        beatCount = 5;
        counter = 3;
        // Started by name, so StopCoroutine("Beat") can end it; the first beat fires only after
        // one full interval.
        StartCoroutine("Beat");

        currentLerpTime = cubeRotaionLerpTime;

        preDoorsSnapInstance = RuntimeManager.CreateInstance(preDoorsSnapEvent);
        preDoorsSnapInstance.start();
        preDoorSnapIsActive = true;

        lowVolSnapInstance = RuntimeManager.CreateInstance(lowVolSnapEvent);
        lowVolSnapInstance.start();
        lowVolSnapIsActive = true;

        safeSnapInstance = RuntimeManager.CreateInstance(safeSnapEvent);

        // The cube's position is read once; every 3D instance below plays from that point and is
        // not moved later.
        var cubePosition = RuntimeUtils.To3DAttributes(cubeObject.transform.position);

        coolDownInstance = RuntimeManager.CreateInstance(coolDownEvent);
        riserInstance = RuntimeManager.CreateInstance(riserEvent);
        impactInstance = RuntimeManager.CreateInstance(impactEvent);
        earlyInstance = RuntimeManager.CreateInstance(earlyEvent);
        distantInstance = RuntimeManager.CreateInstance(distantEvent);

        atmosInstance = RuntimeManager.CreateInstance(atmosEvent);


        coolDownInstance.set3DAttributes(cubePosition);
        riserInstance.set3DAttributes(cubePosition);
        impactInstance.set3DAttributes(cubePosition);
        earlyInstance.set3DAttributes(cubePosition);
        distantInstance.set3DAttributes(cubePosition);

        // Seeding the target with the original colour and a factor of 1 makes the first Update
        // snap the background from currentColor's default value back to it.
        orignColor = playerCam.backgroundColor;
        dColor = orignColor;
        colorLerpTime = 1f;
    }



    void Update()
    {

        // Each frame closes the fraction currentLerpTime of the remaining gap, so easing speed
        // depends on frame rate; e.g. from 0 toward 40 with 0.5 the rate reads 20, 30, 35.
        cubeRotaionValue = Mathf.Lerp(cubeRotaionValue, dCubeRotaionValue, currentLerpTime);

        currentCubeRotationValue += Time.deltaTime * cubeRotaionValue;
        // A fresh quaternion from Euler angles replaces the rotation outright each frame, so
        // Update owns the cube's rotation and scale.
        currentCubeRotation = new Quaternion();
        currentCubeRotation.eulerAngles = new Vector3(currentCubeRotationValue, currentCubeRotationValue, currentCubeRotationValue);
        cubeObject.transform.rotation = currentCubeRotation;

        // Same easing for scale; e.g. on a blast with factor 0.5 from 0.5 toward 30 it reads
        // 15.25, 22.6, 26.3.
        currenCubeScale = Mathf.Lerp(currenCubeScale, dCubeScale, currentScaleLerpTime);
        cubeObject.transform.localScale = new Vector3(currenCubeScale, currenCubeScale, currenCubeScale);

        // Snapshots are handled before the atmosphere check below, so if both door triggers turn
        // true in one frame the loop starts and stops within that frame.
        HandleSnapShots();

        currentColor = Color.Lerp(currentColor, dColor, colorLerpTime);
        playerCam.backgroundColor = currentColor;

        if (atmosIsPlaying && map04CompleteDoorTrigger.ActivateDoors)
        {
            atmosInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            atmosIsPlaying = false;
        }
    }


    /// <summary>
    /// Loops for the object's lifetime; each tick advances both cycles, runs the cube step at once
    /// and schedules the wall step.
    /// </summary>
    IEnumerator Beat()
    {
        while (true)
        {
            yield return new WaitForSeconds(beatIntervalSeconds);

            // counter cycles 1, 2, 3, 4, 1…; beatCount below cycles 1 to 6 the same way.
            if (counter < 4)
            {
                counter++;
            }
            else
            {
                counter = 1;
            }

            if (beatCount < 6)
            {
                beatCount++;
            }
            else
            {
                beatCount = 1;
            }

            CubeAction(beatCount);

            // counter is passed by value, so the delayed wall change uses this beat's group even
            // if another beat fires before the delay ends.
            StartCoroutine(StartWallMethodAfter(beatIntervalSeconds * 0.5f + wallTimeAdder, counter));



        }
    }

    /// <summary>
    /// Delays one wall switch; when the delay exceeds the beat interval several can be pending at
    /// once, and with a constant delay they fire in the order scheduled.
    /// </summary>
    IEnumerator StartWallMethodAfter(float time, int i)
    {
        yield return new WaitForSeconds(time);
        WallActions(i);
    }

    /// <summary>
    /// Sets targets and easing rates for one cube step: 6 charges (shrink to 0.5, fast spin, riser,
    /// pre-blast tint), 1 blasts, 2 cools down (scale 2, original colour), 3 and 4 change spin
    /// only, 5 sounds the horn; any other value does nothing.
    /// </summary>
    void CubeAction(int i)
    {
        switch (i)
        {
            case 1:
                // The blast zone fires on the beat the cube starts growing to 30; the early cue
                // started below ends in PlayImpactSoundDead or PlayImpactSoundSafe.
                blastArea.Blast();
                dCubeRotaionValue = cubeRotaionSpeed * 20f;

                currentLerpTime = scaleLerpTime * 30f;
                currentScaleLerpTime = 0.5f;
                dCubeScale = 30f;

                // Charge-up and cool-down loops from earlier steps are cut so neither overlaps the
                // blast.
                coolDownInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                riserInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                earlyInstance.start();

                if (!music.map04MusicIsPlaying)
                {
                    distantInstance.start();
                }


                dColor = blastColor;
                colorLerpTime = 0.25f * colorLerpMultiplier;
                break;

            case 2:
                currentLerpTime = cubeRotaionLerpTime * 3f;
                dCubeRotaionValue = cubeRotaionSpeed * 8f;

                currentScaleLerpTime = scaleLerpTime * 0.3f;
                dCubeScale = 2f;

                if (!music.map04MusicIsPlaying)
                {
                    coolDownInstance.start();
                }


                dColor = orignColor;
                colorLerpTime = 0.01f * colorLerpMultiplier;
                break;

            case 3:
                currentLerpTime = cubeRotaionLerpTime * 1f;
                dCubeRotaionValue = cubeRotaionSpeed * 2f;
                break;

            case 4:
                currentLerpTime = cubeRotaionLerpTime * 6f;
                dCubeRotaionValue = cubeRotaionSpeed * 20f;
                break;



            case 5:
                if (!music.map04MusicIsPlaying)
                {
                    RuntimeManager.PlayOneShot(hornEvent, cubeObject.transform.position);
                }
                break;
            case 6:
                currentLerpTime = cubeRotaionLerpTime * 8f;
                dCubeRotaionValue = cubeRotaionSpeed * 30f;

                currentScaleLerpTime = scaleLerpTime * 4f;
                dCubeScale = 0.5f;


                // Impact and distant cues left from the last blast are cut here, one beat before
                // the next blast.
                impactInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                distantInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

                if (!music.map04MusicIsPlaying)
                {
                    riserInstance.start();
                }

                dColor = preBlastColor;
                colorLerpTime = 0.125f * colorLerpMultiplier;
                break;
        }
    }

    /// <summary>
    /// Clears all twenty walls, then enables the group for i (1 gives wall00–04, 4 gives
    /// wall15–19); any other i changes nothing, not even the clearing.
    /// </summary>
    void WallActions(int i)
    {
        switch (i)
        {
            case 1:
                DeactivateWalls();
                wall00.ActivateWall = true;
                wall01.ActivateWall = true;
                wall02.ActivateWall = true;
                wall03.ActivateWall = true;
                wall04.ActivateWall = true;
                break;

            case 2:
                DeactivateWalls();
                wall05.ActivateWall = true;
                wall06.ActivateWall = true;
                wall07.ActivateWall = true;
                wall08.ActivateWall = true;
                wall09.ActivateWall = true;
                break;

            case 3:
                DeactivateWalls();
                wall10.ActivateWall = true;
                wall11.ActivateWall = true;
                wall12.ActivateWall = true;
                wall13.ActivateWall = true;
                wall14.ActivateWall = true;
                break;

            case 4:
                DeactivateWalls();
                wall15.ActivateWall = true;
                wall16.ActivateWall = true;
                wall17.ActivateWall = true;
                wall18.ActivateWall = true;
                wall19.ActivateWall = true;
                break;
        }
    }

    void DeactivateWalls()
    {
        wall00.ActivateWall = false;
        wall01.ActivateWall = false;
        wall02.ActivateWall = false;
        wall03.ActivateWall = false;
        wall04.ActivateWall = false;
        wall05.ActivateWall = false;
        wall06.ActivateWall = false;
        wall07.ActivateWall = false;
        wall08.ActivateWall = false;
        wall09.ActivateWall = false;
        wall10.ActivateWall = false;
        wall11.ActivateWall = false;
        wall12.ActivateWall = false;
        wall13.ActivateWall = false;
        wall14.ActivateWall = false;
        wall15.ActivateWall = false;
        wall16.ActivateWall = false;
        wall17.ActivateWall = false;
        wall18.ActivateWall = false;
        wall19.ActivateWall = false;
    }

    /// <summary>
    /// Each block checks a flag so a snapshot is started or stopped once per change, not every
    /// frame.
    /// </summary>
    void HandleSnapShots()
    {
        if (playerIsSafe.triggerActive)
        {
            // The safe snapshot starts on a frame where the player is in the zone and below z 282;
            // once running it stays while the zone is active whatever z is, and stops as soon as
            // the zone is left.
            if (!safeSnapIsActive && player.position.z < 282)
            {
                safeSnapInstance.start();
                safeSnapIsActive = true;
            }
        }
        else if (safeSnapIsActive)
        {
            safeSnapInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            safeSnapIsActive = false;
        }

        // A one-way change: the pre-door snapshot ends and the atmosphere loop begins, and neither
        // is reversed here.
        if (preDoorSnapIsActive && openDoors.ActivateDoors)
        {
            preDoorsSnapInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            preDoorSnapIsActive = false;

            atmosInstance.start();
            atmosIsPlaying = true;
        }

        if (lowVolSnapIsActive && lowVolTrigger.triggerActive)
        {
            lowVolSnapInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            lowVolSnapIsActive = false;
        }
    }

    /// <summary>
    /// Non-positional one-shot, unlike the cube-placed instances.
    /// </summary>
    public void Play2DImpact()
    {
        RuntimeManager.PlayOneShot(impact2DEvent);
    }

    /// <summary>
    /// Death outcome of a blast: starts the positional impact, which is cut on the next step 6, and
    /// ends the early cue.
    /// </summary>
    public void PlayImpactSoundDead()
    {
        impactInstance.start();
        earlyInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Safe outcome: a 2D one-shot plays instead of the positional impact; the early cue ends
    /// either way.
    /// </summary>
    public void PlayImpactSoundSafe()
    {
        RuntimeManager.PlayOneShot(safe2DEvent);
        earlyInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Resets only the blast zone; beat position, walls and cube state carry on.
    /// </summary>
    public void ResetToInit()
    {
        blastArea.ResetToInit();
    }

    /// <summary>
    /// Camera background colour would otherwise keep the last blast tint after this object is
    /// destroyed, and the level's loops and snapshots would outlive it.
    /// </summary>
    private void OnDestroy()
    {
        // Unity's overloaded null check also catches a camera already destroyed during scene
        // teardown.
        if (playerCam != null)
        {
            playerCam.backgroundColor = orignColor;
        }

        // Every instance created in Start is stopped and released here, whether or not it was ever
        // started.
        foreach (FMOD.Studio.EventInstance instance in new[] { coolDownInstance, riserInstance, impactInstance, distantInstance, earlyInstance, safeSnapInstance, preDoorsSnapInstance, lowVolSnapInstance, atmosInstance })
        {
            instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            instance.release();
        }
    }
}
