/*
 * Runs a laser-and-glass puzzle and the escape it sets off. Each frame Update checks three
 * buttons: with all pressed both beams and the laser loop run, its DoorAngle parameter following
 * soundPlatform, and releasing any one turns them off. While the player isn't escaping, aiming the
 * reflector past glassDestroyAngle runs a glass timer down, partway through which a scientist
 * flees, and at zero StartEscape drops a wall, sounds the alarm and switches music; aiming below
 * -40 instead opens a door once. ResetToInit restores the puzzle only until the escape has begun.
 */
using System.Collections;
using UnityEngine;
using FMODUnity;


public class Map05Manager : MonoBehaviour
{
    /// <summary>
    /// Set when the glass timer runs out; from then on ResetToInit does nothing.
    /// </summary>
    public bool escapeHasBegun;
    public bool testBool;
    /// <summary>
    /// Seconds the beam must stay on the glass; the timer pauses, without resetting, while the beam
    /// is off it.
    /// </summary>
    public float timeBeforeGlassExplosion;
    /// <summary>
    /// Threshold on reflectBeamPlatform.currentPosZ; values above it count as aiming at the glass.
    /// </summary>
    public float glassDestroyAngle;
    private float glassTime;

    /// <summary>
    /// Seconds of beam-on-glass time before the one-off warning line; the timer is set in Start
    /// only and not restored by ResetToInit.
    /// </summary>
    public float speakInterval;
    private float speakTime;

    public ParticleSystem laserParticle;
    public float particleHeightMultiplier;
    public float particleHeightAdder;

    [Header("Buttons")]
    public ButtonPressDown button01;
    public ButtonPressDown button02;
    public ButtonPressDown button03;

    [Header("Cubes")]
    public Transform cubeBlue;
    public Transform cubeRed;
    public Transform cubeBlueSpawnPoint;
    public Transform cubeRedSpawnPoint;

    [Header("Beams")]
    public GameObject mainBeam;
    public GameObject beamReflection;
    public RotatePlatformCenter mainBeamPlatform;
    public RotatePlatformCenter reflectBeamPlatform;


    [Header("Animations")]
    public Animator manEscape;
    public Animator fallWall;
    public Animator escapeDoor;
    public float openDoorAfter;



    [Header("Misc Scripts")]
    public TriggerZoneBool glassTrigger;
    public SequencerX5Manager map05Seq;
    public MoveObjectVertically cubeGlass;

    public DoorManager door;

    public AnimationComplete doorAnimC;
    private bool playerIsEscaping;

    /// <summary>
    /// Recomputed every frame from the buttons; drives both beams and gates the glass and door
    /// checks.
    /// </summary>
    private bool allButtonsTriggered;
    private bool scientistHasEscaped;
    /// <summary>
    /// Latches the door opening; ResetToInit leaves it set, so the door opens at most once.
    /// </summary>
    private bool doorOpened;

    private bool speakPlayed;

    [Header("Sound")]
    public SoundManager audioManager;
    public MusicManager music;
    [EventRef]
    public string laserEvent;
    FMOD.Studio.EventInstance laserInstance;
    /// <summary>
    /// Fetched by name once in Start; its value is pushed every frame while the beam is on.
    /// </summary>
    FMOD.Studio.ParameterInstance laserAngleParameter;
    bool laserIsPlaying;

    [EventRef]
    public string laserStopEvent;

    [EventRef]
    public string glassLaserCrackleEvent;
    FMOD.Studio.EventInstance glassLaserInstance;
    bool glassLaserIsPlaying;

    [EventRef]
    public string glassFallEvent;
    FMOD.Studio.EventInstance glassFallInstance;
    bool fallIsPlaying;

    public RotatePlatformCenter soundPlatform;

    void Start()
    {
        // ResetToInit uses no sound instance, so it can run before they are created below.
        ResetToInit();

        laserInstance = RuntimeManager.CreateInstance(laserEvent);

        laserInstance.getParameter("DoorAngle", out laserAngleParameter);


        glassFallInstance = RuntimeManager.CreateInstance(glassFallEvent);
        // The glass-fall sound is placed at doorAnimC, whose animation01 flag later ends it.
        var glassPosition = RuntimeUtils.To3DAttributes(doorAnimC.transform.position);
        glassFallInstance.set3DAttributes(glassPosition);

        var platformPosition = RuntimeUtils.To3DAttributes(reflectBeamPlatform.transform.position);
        laserInstance.set3DAttributes(platformPosition);

        glassLaserInstance = RuntimeManager.CreateInstance(glassLaserCrackleEvent);
        var particlePosition = RuntimeUtils.To3DAttributes(laserParticle.transform.position);
        glassLaserInstance.set3DAttributes(particlePosition);

        speakTime = speakInterval;

    }

    void Update()
    {
        // Set every frame once the sequencer reports completion; cubeGlass then moves toward its
        // target.
        if(map05Seq.puzzleComplete)
        {
            cubeGlass.activate = true;
        }

        if (button01.TriggerActive && button02.TriggerActive && button03.TriggerActive)
        {
            allButtonsTriggered = true;
            laserAngleParameter.setValue(soundPlatform.angleParameterValue);
            if (!laserIsPlaying)
            {
                laserInstance.start();
                laserIsPlaying = true;
            }

        }
        else
        {
            allButtonsTriggered = false;

            if (laserIsPlaying)
            {
                laserInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                // The stop cue plays only on the frame the beam goes from on to off, at the
                // reflector's position.
                RuntimeManager.PlayOneShot(laserStopEvent, reflectBeamPlatform.transform.position);
                laserIsPlaying = false;
            }
        }

        mainBeam.SetActive(allButtonsTriggered);
        beamReflection.SetActive(allButtonsTriggered);

        // Once escape starts, the glass timer and door check stop running.
        if (!playerIsEscaping)
        {
            DestroyGlassWhenCorrectAngle();

            // Aiming the reflector below -40 with the beam on opens the door, passing 3 to
            // ActivateMethod, and plays the hit cue, once.
            if (reflectBeamPlatform.currentPosZ < -40 && allButtonsTriggered && !doorOpened)
            {
                door.ActivateMethod(3f);
                audioManager.PlayMap05OrangeCubeHit();
                doorOpened = true;
            }
        }

        if(fallIsPlaying && doorAnimC.animation01)
        {
            glassFallInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            fallIsPlaying = false;
        }

    }

    private void StartEscape()
    {
        escapeHasBegun = true;
        playerIsEscaping = true;
        StartCoroutine(StartAnimationAfter(fallWall, "wallFallAction", 1f));
        StartCoroutine(PlayAlarmAfter(3f));
        StartCoroutine(SetParticleStateAfter(false, 1.5f));
        music.PlayEscapeMusic();
    }

    private void DestroyGlassWhenCorrectAngle()
    {
        // Beam on and aimed past glassDestroyAngle counts down; any other state stops the particle
        // and fades the crackle out.
        if (reflectBeamPlatform.currentPosZ > glassDestroyAngle && allButtonsTriggered)
        {
            if (glassTime > 0)
            {
                if (!glassLaserIsPlaying)
                {
                    glassLaserInstance.start();
                    glassLaserIsPlaying = true;
                }


                glassTime -= Time.deltaTime;

                // Shares the beam-on-glass time with the glass timer; the warning plays once, when
                // it first reaches zero.
                speakTime -= Time.deltaTime;
                if(!speakPlayed && speakTime <= 0)
                {
                    audioManager.PlayMap05StopIt();
                    speakPlayed = true;
                }

                if (glassTime < 0 && glassLaserIsPlaying)
                {
                    glassLaserInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    glassLaserIsPlaying = false;
                }


                // Fires once a quarter of the time has passed: with 8 s it triggers below 6 s
                // left, and the escape door opens openDoorAfter seconds later.
                if (glassTime < timeBeforeGlassExplosion * 0.75f && scientistHasEscaped == false)
                {
                    manEscape.Play("manEscape01Escape");

                    StartCoroutine(StartAnimationAfter(escapeDoor, "escapeDoorNewOpen", openDoorAfter));

                    scientistHasEscaped = true;
                }


                // Checked after the decrement, so escape starts on the frame the timer reaches
                // zero; playerIsEscaping then keeps Update from calling this method again.
                if (glassTime <= 0)
                {

                    StartEscape();
                }

                // Height follows the reflector: currentPosZ -24, multiplier 2 and adder 0 give 90
                // + 2 × 2 = 94.
                float particleHeight = 90 + ((-reflectBeamPlatform.currentPosZ / 12) * particleHeightMultiplier) + particleHeightAdder;
                laserParticle.transform.position = new Vector3(laserParticle.transform.position.x, particleHeight, laserParticle.transform.position.z);

                if (laserParticle.isPlaying == false)
                {
                    laserParticle.Play();
                }
            }
            else
            {
                // Timer spent but beam still on the glass: the particle is held off.
                if (laserParticle.isPlaying == true)
                {
                    laserParticle.Stop();
                }
            }
        }
        else
        {
            if (laserParticle.isPlaying == true)
            {
                laserParticle.Stop();
            }

            if(glassLaserIsPlaying)
            {
                glassLaserInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                glassLaserIsPlaying = false;
            }
        }
    }

    /// <summary>
    /// Restores both cubes, the sequencer, glass lift, timer, both platforms and the scientist's
    /// idle pose; speak and door latches and sound states keep their values.
    /// </summary>
    public void ResetToInit()
    {
        if (escapeHasBegun == false)
        {
            cubeRed.position = cubeRedSpawnPoint.position;
            cubeRed.rotation = cubeRedSpawnPoint.rotation;

            cubeBlue.position = cubeBlueSpawnPoint.position;
            cubeBlue.rotation = cubeBlueSpawnPoint.rotation;

            map05Seq.ResetToInit();

            cubeGlass.ResetToInit();

            glassTime = timeBeforeGlassExplosion;

            mainBeamPlatform.ResetToInit();
            reflectBeamPlatform.ResetToInit();

            scientistHasEscaped = false;

            if (laserParticle.isPlaying == true)
            {
                laserParticle.Stop();
            }

            manEscape.Play("manEscape01Idle");

        }
    }

    IEnumerator SetParticleStateAfter(bool target, float time)
    {
        yield return new WaitForSeconds(time);
        if (target)
        {
            if (laserParticle.isPlaying == false)
            {
                laserParticle.Play();
            }
        }
        else
        {
            if (laserParticle.isPlaying == true)
            {
                laserParticle.Stop();
            }
        }
    }

    IEnumerator StartAnimationAfter(Animator animator, string animationName, float time)
    {
        yield return new WaitForSeconds(time);
        animator.Play(animationName);

        // Only the wall-fall animation starts the glass-fall sound, and only if it isn't already
        // playing.
        if(animator == fallWall && !fallIsPlaying)
        {
            glassFallInstance.start();
            fallIsPlaying = true;
        }
    }

    IEnumerator PlayAlarmAfter(float time)
    {
        yield return new WaitForSeconds(time);
        audioManager.PlayMap05Alarm();
    }
}
