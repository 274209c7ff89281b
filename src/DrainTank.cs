/*
 * Lowers a tank to targetPos after ActivateDrain is called, then, after a further delay, triggers
 * the linked water tank's action. An idle loop plays until draining starts. A start one-shot, a
 * movement loop while the tank sinks and an end sound follow, each tagged with the tank's color.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrainTank : MonoBehaviour
{
    public float targetPos;
    public float speed;
    [Space(5)]
    public float startWaterTankLiftAfterSecs;
    public MoveObjectVertically waterTank;

    [Header("Sound")]
    public bool isBlue;

    [FMODUnity.EventRef]
    public string idleEvent;
    FMOD.Studio.EventInstance idleInstance;
    FMOD.Studio.ParameterInstance colorParameter;
    bool idleIsPlaying;

    [FMODUnity.EventRef]
    public string startMovementEvent;
    [FMODUnity.EventRef]
    public string movementEvent;
    FMOD.Studio.EventInstance movementInstance;
    [FMODUnity.EventRef]
    public string endMovementEvent;
    FMOD.Studio.EventInstance endMovementInstance;

    float currentpos, tpos;

    // Start is called before the first frame update
    void Start()
    {
        // currentpos and tpos both start at the current height, so Update moves nothing until
        // Drain sets tpos to targetPos.
        currentpos = transform.position.y;
        tpos = transform.position.y;

        idleInstance = FMODUnity.RuntimeManager.CreateInstance(idleEvent);

        FMOD.ATTRIBUTES_3D idleEventPos = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        idleInstance.set3DAttributes(idleEventPos);

        idleInstance.start();
        // 1 selects blue and 0 the other tank color; each instance gets it.
        idleInstance.getParameter("TankColor", out colorParameter);
        colorParameter.setValue(isBlue ? 1f : 0);

        movementInstance = FMODUnity.RuntimeManager.CreateInstance(movementEvent);
        movementInstance.getParameter("TankColor", out colorParameter);
        colorParameter.setValue(isBlue ? 1f : 0);
        movementInstance.set3DAttributes(idleEventPos);

        endMovementInstance = FMODUnity.RuntimeManager.CreateInstance(endMovementEvent);
        endMovementInstance.getParameter("TankColor", out colorParameter);
        colorParameter.setValue(isBlue ? 1f : 0);
        endMovementInstance.set3DAttributes(idleEventPos);


        idleIsPlaying = true;
    }

    // Update is called once per frame
    void Update()
    {
        // Only downward motion is handled, so if targetPos is not below the start height the tank
        // never moves.
        if (currentpos > tpos) {
            currentpos -= Time.deltaTime * speed;
            FMOD.ATTRIBUTES_3D movementEventPos = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
            movementInstance.set3DAttributes(movementEventPos);

            // The end sequence starts on the one frame that crosses below targetPos, since the
            // next frame fails currentpos > tpos. With start 5, target 4 and a step of 0.6, the
            // heights are 5, 4.4, then 3.8, which starts it. A step that lands exactly on 4 stops
            // the tank without starting it.
            if (currentpos < targetPos) {
                StartCoroutine(StartMethodAfter(startWaterTankLiftAfterSecs));
            }
        }

        transform.position = new Vector3(transform.position.x, currentpos, transform.position.z);
    }

    public void ActivateDrain() {
        // idleIsPlaying doubles as a once-only guard, so later calls do nothing.
        if (idleIsPlaying) {
            StartCoroutine("Drain");
            FMODUnity.RuntimeManager.PlayOneShot(startMovementEvent, transform.position);
            idleInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            idleIsPlaying = false;
        }
    }

    IEnumerator StartMethodAfter(float time) {
        movementInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        endMovementInstance.start();
        yield return new WaitForSeconds(time);
        waterTank.ActivateAction();
    }

    IEnumerator Drain() {
        // The tank waits two seconds after the start one-shot before it moves and the movement
        // loop begins.
        yield return new WaitForSeconds(2);
        tpos = targetPos;
        movementInstance.start();

    }
}
