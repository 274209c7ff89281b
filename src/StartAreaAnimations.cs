/*
 * Runs the opening sequence as a small state machine in Update. Each stage waits for a flag owned
 * by another component, then schedules timed coroutines for animations, sounds, object activations
 * and destroys, and advances animationState so that the stage fires only once. Stage 1 waits for
 * the cell door to be up, stage 2 for the transporter to arrive, and stage 3 for the trigger that
 * closes the shuttle doors; state 4 has no case, so the sequence then idles. Every delay is
 * counted in seconds from the frame its stage fires.
 */
using System.Collections;
using UnityEngine;

public class StartAreaAnimations : MonoBehaviour
{
    int animationState = 0;
    bool setFalseOnPlay;

    public OperatorScript script;
    public Animator transporter;
    public Animator playerCellDoors;

    public AnimationComplete transporterComplete;
    public AnimationComplete cellDoorUpComplete;
    public GameObject invisibleDoor;

    public OnTriggerEnterBool shuttleDoorsShouldClose;

    [Header("Sound Players")]
    public SoundPlayer emptyPlayer;
    public SoundPlayer cellGlassDoorOpenSoundL;
    public SoundPlayer cellGlassDoorOpenSoundR;
    public SoundPlayer transporterArriving;
    public SoundPlayer transporterIdleHum;
    public SoundPlayer transporterCloseSound;
    public SoundPlayer transporterDepart;
    public SoundPlayer transporterArrivedAtHallway;
    public SoundPlayer hallwayAtmos01;

    [Header("Parent Objects")]
    public GameObject startUpParent;
    public GameObject playerCellUpDoor;
    public GameObject hallway;
    public GameObject tutorialMap;
    public GameObject doorMap02Entrance;
    public GameObject midwayObject;



    [Space(10)]
    public float startTransporterAfterSecs;
    public float openDoorsAfterSecs;
    public float closeDoorsAfterSecs;
    public float openTransportDoorsAfterSecs;
    public float destroyStartAreaAfterSecs;
    public SoundManager audioManager;

    void Start()
    {
        
        animationState = 1;
        // When the operator script's flag is set, the map02 door and the midway object start
        // hidden, and stage 3 reactivates them later.
        setFalseOnPlay = script.setFalseOnPlay;

        if(setFalseOnPlay == true) {
            doorMap02Entrance.SetActive(false);
            midwayObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        switch (animationState) {
            case (1):
                if (cellDoorUpComplete.animation01) {
                    StartCoroutine(StartAnimation(transporter, "transporterToCell", startTransporterAfterSecs, emptyPlayer, emptyPlayer, emptyPlayer));
                    // The arriving loop starts 2 s after the transporter animation and keeps
                    // playing, since nothing in this class stops it.
                    StartCoroutine(PlaySoundAfter(startTransporterAfterSecs + 2f, transporterArriving, true));
                    animationState += 1;
                    audioManager.PlayTransporterEnRoute();

                }
                break;

            case (2):
                if (transporterComplete.animation01) {
                    StartCoroutine(StartAnimation(playerCellDoors, "playerCellDoorsOpening", openDoorsAfterSecs, cellGlassDoorOpenSoundL, cellGlassDoorOpenSoundR, emptyPlayer));
                    StartCoroutine(PlayTransporterAtLocation(openDoorsAfterSecs));
                    StartCoroutine(PlaySoundAfter(openDoorsAfterSecs + 1f, transporterIdleHum, true));
                    animationState += 1;
                }
                break;

            case (3):
                if (shuttleDoorsShouldClose.isActive) {
                    // Worked timing with close 2, open 20 and destroy 5: the doors close and the
                    // depart loop starts at 2 s, the arrival one-shot fires at 8 s, the loop stops
                    // and the doors open at 20 s, the hallway appears at 7 s with each following
                    // object 0.1 s later, and the start area is destroyed at 7 s.
                    StartCoroutine(StartAnimation(transporter, "transporterClosingDoors", closeDoorsAfterSecs, emptyPlayer, emptyPlayer, emptyPlayer));
                    StartCoroutine(PlaySoundAfter(closeDoorsAfterSecs, transporterDepart, true));
                    StartCoroutine(StopSoundAfter(openTransportDoorsAfterSecs, transporterDepart));
                    StartCoroutine(PlaySoundAfter(openTransportDoorsAfterSecs -12f, transporterArrivedAtHallway, false));
                    StartCoroutine(PlaySoundAfter(openDoorsAfterSecs, hallwayAtmos01, true));
                    StartCoroutine(StartAnimation(transporter, "transporterOpeningDoors", openTransportDoorsAfterSecs, emptyPlayer, emptyPlayer, emptyPlayer));
                    StartCoroutine(ActivateAfter(hallway, closeDoorsAfterSecs + destroyStartAreaAfterSecs));
                    StartCoroutine(ActivateAfter(tutorialMap, closeDoorsAfterSecs + destroyStartAreaAfterSecs + 0.1f));
                    StartCoroutine(ActivateAfter(doorMap02Entrance, closeDoorsAfterSecs + destroyStartAreaAfterSecs + 0.2f));
                    StartCoroutine(ActivateAfter(midwayObject, closeDoorsAfterSecs + destroyStartAreaAfterSecs + 0.3f));

                    Destroy(startUpParent, closeDoorsAfterSecs + destroyStartAreaAfterSecs);
                    Destroy(playerCellUpDoor, closeDoorsAfterSecs + destroyStartAreaAfterSecs);
                    // The invisible door is removed as soon as the doors close, ahead of the rest
                    // of the start area.
                    Destroy(invisibleDoor, closeDoorsAfterSecs);

                    animationState += 1;
                }
                break;
        }
    }

    IEnumerator StartAnimation(Animator animator, string animationName, float time, SoundPlayer player01, SoundPlayer player02, SoundPlayer player03) {
        yield return new WaitForSeconds(time);
        animator.Play(animationName);
        // Slots equal to emptyPlayer are skipped, compared by reference, so callers pass
        // emptyPlayer for any slot that should stay silent.
        if (player01 != emptyPlayer) {
            player01.PlayOneShotSound();
        }
        if (player02 != emptyPlayer) {
            player02.PlayOneShotSound();
        }
        if (player03 != emptyPlayer) {
            player03.PlayOneShotSound();
        }

        // The hallway ambience is tied to this animation name, and SoundManager's own flag keeps a
        // repeat call from restarting it.
        if(animationName =="transporterOpeningDoors") {
            audioManager.PlayHalwayAmbience();
        }
    }

    IEnumerator PlaySoundAfter(float time, SoundPlayer player01, bool isLoop) {
        yield return new WaitForSeconds(time);
        // Looping sounds use the position-tracking instance and need a later StopSoundAfter, while
        // the rest play as one-shots.
        if (isLoop == true) {
            player01.PlayDynamicPos();
        }
        else {
            player01.PlayOneShotSound();
        }
    }

    IEnumerator StopSoundAfter(float time, SoundPlayer player) {
        yield return new WaitForSeconds(time);
        player.StopDynamicPosPlay();
    }

    IEnumerator ActivateAfter(GameObject target, float time) {
        yield return new WaitForSeconds(time);
        target.SetActive(true);
    }

    IEnumerator PlayTransporterAtLocation(float time) {
        yield return new WaitForSeconds(time);
        audioManager.PlayGetInsideTransporter();
    }
}
