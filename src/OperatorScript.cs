/*
 * Runs the game's progression as a numbered state machine in Update. Each state waits for a
 * trigger zone, a section script's flag or a timer, then activates or destroys areas, stores a new
 * checkpoint, switches ambience through SoundManager and advances gameState. State 100 is a
 * holding state: the state that enters it starts ChangeGameStateToAfter, which writes the next
 * state later, so that setup runs only once. Separately, a dead-player edge on PlayerLife.isAlive
 * starts ResetForSecs, which resets the current section and returns the player to the stored
 * checkpoint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class OperatorScript : MonoBehaviour
{
    /// <summary>
    /// When true, Awake and Start set up a full run from the intro. When false, the inspector's
    /// gameState is kept and a fixed player name is used, so play can begin mid-game.
    /// </summary>
    public bool setFalseOnPlay = false;

    /// <summary>
    /// Game States:
    /// 0 = Start State
    /// 1 = Find name
    /// 2 = Tutorial Hallway
    /// 3 = Tutorial Map
    /// 4 = Entrance Map02
    /// 5 = Map02
    /// 6 = Map03 intro -> Map03Start
    /// 7 = Map03 Puzzle
    /// 8 = Map03
    /// 9 = Pre Map04
    /// 10 = Door to Map04
    /// 11 = Map04 Intro -> Map04 Start
    /// 12 = Map04
    /// 13 = Finale Map04 -> Map05 Intro
    /// 14 = Map05
    /// 15 = Map05 End -> Escape 2
    /// 16 = Door to Escape 3
    /// 17 = Escape 2
    /// 18 = Escape 3
    /// 19 = Escape 3 End -> Outside 1
    /// 20 = Start Outside
    /// 21 = Outside 1
    /// 22 = Outside 2
    /// 23 = Outside 2: Boat Coast
    /// 24 = Set Credits
    /// 25 = Credits 1, boat on
    /// 26 = boat sails+
    /// </summary>
    [Space(5f)]
    public int gameState; //Starts the game

    [Space(10f)]
    public float startSequenceTime;

    public bool fadeToBlack;
    public float fadeSpeed;

    /// <summary>
    /// True only in the middle of ResetForSecs, between the section reset and the fade back in.
    /// </summary>
    public bool reset; //Resets everything back
    public float resetInterval;

    [Header("Player")]
    public PlayerLife playerLife;
    public Transform playerTransform;
    public PlayerMovement movement;
    public MouseLook mouse;
    public Rigidbody playerRb;
    public Camera playerCam;
    public Color outsideSkyColor;

    [Header("Areas")]
    public GameObject hallway;
    public GameObject transporter;

    public GameObject tutorialMap;
    public GameObject midway01;
    public GameObject map02;
    public GameObject midway02;
    public GameObject map03;
    public GameObject midway03;
    public GameObject map04;
    public GameObject midWay04;
    public GameObject map05;

    public GameObject escape01;
    public GameObject escape02;
    public GameObject escape03;

    public GameObject outside01;
    public GameObject outside02Ocean;
    
    [Header("Gates")]
    public DoorManager map02EntranceGate;
    public DoorManager map04EntranceGate;

    public GameObject EscapeDoor;
    public DoorManager gateToEscape03;

    [Header("Area Triggers")]
    public TriggerZoneBool isInsideTutorialArea;
    public TriggerZoneBool tutorialMapComplete;
    public TriggerZoneBool isInsideMap02;
    public TriggerZoneBool map02Complete;
    public TriggerZoneBool isInsideMap03;
    public TriggerZoneBool map03Complete;
    public TriggerZoneBool midWay03WaitTrigger;
    public TriggerZoneBool isInsideMap04;
    public TriggerZoneBool map04Complete;
    public TriggerZoneBool isInsideMap05;
    public TriggerZoneBool startEscape02;
    public TriggerZoneBool doorToEscape3;
    public TriggerZoneBool StartEscape03;
    public TriggerZoneBool escape03AtBeltTrigger;
    public TriggerZoneBool startOutside02Trigger;
    public TriggerZoneBool goOnBoatTrigger;

    [Header("Scripts")]
    public DynamicTextScreen CellScript;
    public NeonSpawner spawnerMap01;
    public StartAreaAnimations startAreaAnimations;
    public Map02Manager map02Script;
    public SequencerX5Manager map03Puzzle;
    public Map03Manager map03Scipt;
    public Map04Manager map04Script;
    public Map05Manager map05Script;
    public EscapePart3Manager escape03Script;
    public GoToBlackTrigger goToBlack;

    public SoundManager audioManager;
    public MusicManager music;

    public LookAtTarget startSpeaker;
    public GameObject intro;
    public EndCredits credits;

    [Header("Checkpoints")]
    public Transform startPoint;
    public Transform checkpointMap01;
    public Transform checkpointMap02;
    public Transform checkpointMap03Start;
    public Transform checkpointMap03PuzzleComplete;
    public Transform checkpointMap04;
    public Transform checkpointMap05;
    public Transform checkpointMap05EscapeStart;
    public Transform checkpointEscape02;
    public Transform checkpointEscape03;
    public Transform checkpointEscape03AtBelt;
    public Transform outsidePoint;

    [Header("Outside")]
    public float goOutsideAfterSecs;
    public float desiredFogDensity;
    public float fogTime;
    public GameObject sailorGirl;
    public Camera sailorCam;
    public BoatController boatControls;
    public GameObject outsideFactoryEmitter;

    /// <summary>
    /// The respawn pose, overwritten as states advance. It keeps its default value until state 2
    /// stores the first one.
    /// </summary>
    Vector3 checkPointPosition;
    Quaternion checkPointRotation;

    string nameOfPlayer;
    bool nameIsFound = false;

    /// <summary>
    /// The last seen alive state, so a death starts ResetForSecs once rather than every frame.
    /// </summary>
    bool previouslyAlive;

    /// <summary>
    /// Starting point of the fog fade. State 21 captures it from RenderSettings and state 23 lowers
    /// it.
    /// </summary>
    public float currentFogIntensity;

    [Space(15f)]
    public bool gameEnded;

    void Awake()
    {
       // Awake runs before Start and any Update, so the hidden areas and the jump to state 1 are
       // in place before the first frame's switch.
       if(setFalseOnPlay == true)
        {
            hallway.SetActive(false);
          
            tutorialMap.SetActive(false);

            map02.SetActive(false);

            map03.SetActive(false);

            gameState = 1;
      }
    }

    // Start is called before the first frame update
    void Start()
    {
        previouslyAlive = true;
        playerLife.isAlive = true;

        // Full-run setup: the player is placed at the start with movement locked and the audio
        // muted and faded, until IntroComplete and StartGameSequence release them.
        if(setFalseOnPlay == true) {

            playerTransform.position = startPoint.position;

            movement.allowMovement = false;

            audioManager.StartMute();

            fadeToBlack = true;

            audioManager.desiredRoomSize = 2;

            intro.SetActive(true);

            outside02Ocean.SetActive(true);
        } else
        {
            // State 1 is skipped in this mode, so the name is pushed to audio and credits directly
            // here.
            nameOfPlayer = "Lily";
            audioManager.SetNameValue(2);
            credits.SetCorrectNameOnCredits(nameOfPlayer);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Conditioned states check each frame, do their setup once when the condition is met and
        // move on. States 20, 21, 24, 25 and 26 run on their first frame with no condition.
        switch (gameState)
        {
            case 0:
                break;
            case 1: //Find name
                // GetName polls the cell screen each frame until a name appears. The name goes to
                // the credits before the state advances.
                if (nameIsFound) { 
                    startAreaAnimations.enabled = true; 

                    credits.SetCorrectNameOnCredits(nameOfPlayer); //Set Name for credits

                    gameState += 1; 
                } else
                {
                    GetName();
                }
                break;
            case 2:
                if (isInsideTutorialArea.triggerActive == true) {

                    // The delayed destroys keep the hallway and transporter around for a few
                    // seconds after the player reaches the tutorial area.
                    Destroy(hallway, 4);
                    Destroy(transporter, 5);

                    checkPointPosition = checkpointMap01.position;
                    // Zero Euler angles give the identity rotation. The other checkpoints copy
                    // their transform's rotation instead.
                    checkPointRotation.eulerAngles = new Vector3(0, 0, 0);

                    audioManager.StopHallwayAmbience();
                    audioManager.Play2DLargeHall(1);

                    gameState += 1;
                }
                break;
            case 3: 
                if (tutorialMapComplete.triggerActive == true) {

                    Destroy(tutorialMap, 1.5f);
                    // map02 appears after the same 1.5 s delay that destroys tutorialMap, so one
                    // area replaces the other.
                    StartCoroutine(SetActiveStateAfter(map02, true, 1.5f));
                    map02EntranceGate.ActivateMethod(3);

                    audioManager.PlayMap01Complete();
                    audioManager.Stop2DLargeHall(1);
                    audioManager.PlayHallway2D();

                    gameState += 1;
                }
                break;
            case 4:
                if (isInsideMap02.triggerActive == true)
                {

                    Destroy(midway01, 3);

                    checkPointPosition = checkpointMap02.position;
                    checkPointRotation = checkpointMap02.rotation;

                    audioManager.StopHallway2D();
                    audioManager.Play2DLargeHall(2);

                    gameState += 1;
                }
                break;
            case 5:
                if (map02Complete.triggerActive == true)
                {
                    Destroy(map02, 1.5f);
                    StartCoroutine(SetActiveStateAfter(map03, true, 1.7f));

                    audioManager.PlayMap02Complete();
                    audioManager.Stop2DLargeHall(2);
                    audioManager.PlayHallway2D();

                    gameState += 1;
                }
                break;
            case 6:
                if (isInsideMap03.triggerActive == true)
                {
                    Destroy(midway02, 2);

                    checkPointPosition = checkpointMap03Start.position;
                    checkPointRotation = checkpointMap03Start.rotation;

                    audioManager.PlayMap03Enter();
                    audioManager.StopHallway2D();

                    gameState += 1;
                }
                break;
            // Only the checkpoint moves here. map03 stays loaded and midway03 appears after 1.5 s.
            case 7:
                if(map03Puzzle.puzzleComplete == true)
                {
                    checkPointPosition = checkpointMap03PuzzleComplete.position;
                    checkPointRotation = checkpointMap03PuzzleComplete.rotation;

                    StartCoroutine(SetActiveStateAfter(midway03, true, 1.5f));

                    gameState += 1;
                }
                break;
            case 8:
                if(map03Complete.triggerActive == true)
                {
                    Destroy(map03, 1.5f);
                    StartCoroutine(SetActiveStateAfter(map04, true, 1.7f));

                    audioManager.PlayMap03Complete();
                    audioManager.PlayHallway2D();

                    gameState += 1;
                }
                break;
            case 9:
                if(midWay03WaitTrigger.triggerActive == true)
                {
                    // Leaves state 9 at once through state 100, so the sound and the coroutine
                    // start a single time; 20 s later the state becomes 10.
                    audioManager.PlayMap04Pre();
                    StartCoroutine(ChangeGameStateToAfter(10, 20));
                    gameState = 100;
                } 
                break;
            case 10:
                // This tests exact equality, so the gate opens only in a frame where the beat
                // count is 6.
                if (map04Script.beatCount == 6)
                {
                    map04EntranceGate.ActivateMethod(0.1f);
                    audioManager.StopHallway2D();
                    gameState += 1;
                }
                break; 
            case 11:
                if(isInsideMap04.triggerActive == true)
                {
                    checkPointPosition = checkpointMap04.position;
                    checkPointRotation = checkpointMap04.rotation;

                    Destroy(midway03, 2);

                    gameState += 1;

                }
                break;
            case 12:
                if(map04Complete.triggerActive == true)
                {
                    Destroy(map04, 2);
                    StartCoroutine(SetActiveStateAfter(map05, true, 1.2f));
                    StartCoroutine(SetActiveStateAfter(escape01, true, 1.3f));

                    audioManager.PlayHallway2D();

                    gameState += 1;
                }
                break;
            case 13:
                if (isInsideMap05.triggerActive == true)
                {
                    Destroy(midWay04, 2);

                    checkPointPosition = checkpointMap05.position;
                    checkPointRotation = checkpointMap05.rotation;

                    audioManager.StopHallway2D();
                    audioManager.Play2DLargeHall(2);

                    gameState += 1;
                }
                break;
            case 14:
                if(map05Script.escapeHasBegun == true)
                {
                    checkPointPosition = checkpointMap05EscapeStart.position;
                    checkPointRotation = checkpointMap05EscapeStart.rotation;
                    audioManager.Stop2DLargeHall(2);
                    gameState += 1;
                } 
                break;

            case 15:
                if(startEscape02.triggerActive == true)
                {
                    EscapeDoor.SetActive(true);

                    escape02.SetActive(true);
                    Destroy(map05, 0.2f);

                    checkPointPosition = checkpointEscape02.position;
                    checkPointRotation = checkpointEscape02.rotation;

                    // Every object tagged Door at this moment is destroyed.
                    GameObject[] doors = GameObject.FindGameObjectsWithTag("Door");
                    foreach(GameObject g in doors)
                    {
                        Destroy(g);
                    }

                    gameState += 1;
                }
                break;
            case 16:
                if(doorToEscape3.triggerActive == true)
                {
                    escape03.SetActive(true);

                    gateToEscape03.ActivateMethod(1);

                    gameState += 1;
                    // Escape music intensity goes to 4 as the player heads into Escape 3.
                    music.SetMusicParameter("Escape", 4);
                }
                break;
            case 17:
                if(StartEscape03.triggerActive == true)
                {
                    Destroy(escape02, 1.4f);
                    Destroy(escape01, 1.2f);

                    checkPointPosition = checkpointEscape03.position;
                    checkPointRotation = checkpointEscape03.rotation;

                    audioManager.StopHallway2D();
                    audioManager.PlayFactoryAtmos();

                    gameState += 1;
                }
                break;
            case 18:
                if(escape03AtBeltTrigger.triggerActive == true)
                {
                    checkPointPosition = checkpointEscape03AtBelt.position;
                    checkPointRotation = checkpointEscape03AtBelt.rotation;
                    gameState += 1;
                }
                break;
            case 19:
                if(goToBlack.goToBlackTrigger == true)
                {
                    Destroy(escape03, 3);
                    audioManager.StopFactoryAtmos();
                    StartCoroutine(SetActiveStateAfter(outside01, true, 2.5f));
                    StartCoroutine(SetActiveStateAfter(outside02Ocean, true, 2.8f));
                    fadeToBlack = true;
                    // FreezeAll holds the player still during the fade. State 20 brings back only
                    // the X and Z rotation freezes.
                    playerRb.constraints = RigidbodyConstraints.FreezeAll;
                    // Waits goOutsideAfterSecs in state 100. Meanwhile outside01 and the ocean are
                    // activated at 2.5 s and 2.8 s.
                    StartCoroutine(ChangeGameStateToAfter(20, goOutsideAfterSecs));
                    gameState = 100;
                }
                break;
            // One-frame outside setup: fog, room size 10, sky colour and a teleport to
            // outsidePoint. It then waits 1 s in state 100 before state 21.
            case 20:
                RenderSettings.fog = true;
                movement.allowPlayStopSound = false;

                outsideFactoryEmitter.SetActive(true);

                audioManager.desiredRoomSize = 10;
                playerCam.backgroundColor = outsideSkyColor;
                playerTransform.position = outsidePoint.position;
                playerRb.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

                StartCoroutine(ChangeGameStateToAfter(21, 1));
                gameState = 100;
                break;
            case 21:
                // Takes the scene's current fog density as the starting value for the fade in
                // state 23.
                currentFogIntensity = RenderSettings.fogDensity;

                audioManager.StopTube();
               
                fadeToBlack = false;
               
                audioManager.PlayOutsideAtmos();

                gameState += 1;

                break;
            case 22:
                if(startOutside02Trigger.triggerActive == true)
                {
                    movement.allowPickup = false;
                    gameState += 1;
                }
                break;
            case 23:
                // Fog keeps thinning each frame until the boat trigger fires. From state 24 on it
                // is no longer called.
                DecreaseFogDensity();

                if (goOnBoatTrigger.triggerActive == true)
                {
                    gameState += 1;
                }
                
                break;
            case 24:
                movement.allowMovement = false;
                fadeToBlack = true;

                audioManager.CutOut();

                // Five seconds of black and cut audio pass before the boat view appears in state
                // 25.
                StartCoroutine(ChangeGameStateToAfter(25, 5));
                gameState = 100;
                break;
            case 25:
                sailorGirl.SetActive(true);
                playerCam.backgroundColor = outsideSkyColor;
                // With the higher depth, sailorCam renders after the player camera, so its view is
                // the one shown.
                playerCam.depth = 0;

                sailorCam.depth = 1;

                audioManager.ChangeListenerToBoat();
                audioManager.CutIn();

                gameState += 1;
                break;
            case 26:
                fadeSpeed = 0.1f;
                fadeToBlack = false;

                audioManager.PlaySailingSnap();
                StartCoroutine(AllowSailAfter(2.5f));

                // Leaves the state at 27, which no case handles, so the state machine idles from
                // here.
                gameState += 1;
                break;
            case 100: //wait State
                break;
        }

        // Only the frame where isAlive turns false while previouslyAlive is true starts a reset,
        // so one death starts one ResetForSecs.
        if(playerLife.isAlive == false && previouslyAlive == true) {

            previouslyAlive = false;
            fadeToBlack = true;

            StartCoroutine(ResetForSecs(resetInterval));
            audioManager.FadeOut();
        }
    }

    /// <summary>
    /// Resets the scripted content of the section the current state belongs to, then moves the
    /// player to the checkpoint. Music is always reset first, and MusicManager acts only when Map
    /// 04 music has reached its end. States without a case, including 100 during a timed wait, get
    /// only the teleport.
    /// </summary>
    void ResetGameWhenDead()
    {
        music.ResetToInit();
        switch (gameState)
        {
            case 3:
                spawnerMap01.ResetToInit();
                break;
            case 5: //Map02
                map02Script.ResetToInit();
                break;
            case 7:
            case 8:
                map03Scipt.ResetToInit();
                map03Puzzle.ResetToInit();
                break;
            case 12:
                map04Script.ResetToInit();
                break;
            case 14:
                map05Script.ResetToInit();
                break ;
            case 18:
            case 19:
                escape03Script.ResetToInit();
                break;
            default:
                break;
        }

        playerTransform.position = checkPointPosition;
        playerTransform.rotation = checkPointRotation;
    }

    //NAME
    void GetName()
    {
        // Empty or one-character names are not accepted. For example, a screen holding "A" keeps
        // state 1 polling, while "Al" is taken.
        if (CellScript.nameOfPlayer.Length > 1)
        {
            nameOfPlayer = CellScript.nameOfPlayer;
            nameIsFound = true;
        }
    }

    //OUTSIDE
    void DecreaseFogDensity()
    {
        // A linear fade: each frame lowers density by deltaTime * fogTime until it is no longer
        // above desiredFogDensity, and the last step can go slightly below it. From 0.05 to 0.01
        // with fogTime 0.02, it takes (0.05 - 0.01) / 0.02 = 2 s.
        if (currentFogIntensity > desiredFogDensity)
        {
            currentFogIntensity -= Time.deltaTime * fogTime;
            RenderSettings.fogDensity = currentFogIntensity;
        }
    }

    //COROUTINES
    //Animation
    IEnumerator StartAnimation(Animator animator, string animationName, float time)
    {
        // Plays the named animator state after the delay.
        yield return new WaitForSeconds(time);
        animator.Play(animationName);
    }


    /// <summary>
    /// A delayed SetActive. The states use it to bring in the next area shortly after the previous
    /// one starts being destroyed.
    /// </summary>
    IEnumerator SetActiveStateAfter(GameObject target, bool state, float time)
    {
        yield return new WaitForSeconds(time);
        target.SetActive(state);
    }

    //RESET AND HANDLE STATES

    //when Player dies
    IEnumerator ResetForSecs(float time)
    {
        // Death sequence: input is locked, audio cuts after 0.5 s, the section resets and the
        // player teleports after resetInterval, and after another resetInterval the screen fades
        // in and control returns. With resetInterval 1, control returns 2.5 s after death.
        movement.allowMovement = false;
        mouse.allowMouseInput = false;
        

        yield return new WaitForSeconds(0.5f);

        audioManager.CutOut();

        yield return new WaitForSeconds(time);
        reset = true;

        ResetGameWhenDead();

        playerTransform.position = checkPointPosition;
        playerTransform.rotation = checkPointRotation;

        yield return new WaitForSeconds(time);
        fadeToBlack = false;
        reset = false;

        // Both flags are restored together, which arms the death check in Update again for the
        // next death.
        playerLife.isAlive = true;
        previouslyAlive = true;

        audioManager.FadeIn();
        audioManager.CutIn();

        movement.allowMovement = true;
        mouse.allowMouseInput = true;
    }

    /// <summary>
    /// Pairs with state 100: the caller parks there, and this writes the next state after the
    /// delay.
    /// </summary>
    IEnumerator ChangeGameStateToAfter(int targetState, float time)
    {
        yield return new WaitForSeconds(time);
        gameState = targetState;
    }


    //BOAT SAIL
    IEnumerator AllowSailAfter(float time)
    {
        // Hands control to the boat once the delay after the sailing sound in state 26 has passed.
        yield return new WaitForSeconds(time);
        boatControls.playerIsSailing = true;
    }

    //Play Game Method -> activates when Intro ends
    public void IntroComplete()
    {
        // Hides the ocean shown during the intro and starts the game after startSequenceTime.
        outside02Ocean.SetActive(false);

        StartCoroutine(StartGameSequence(startSequenceTime));
    }

    IEnumerator StartGameSequence(float time)
    {
       
        yield return new WaitForSeconds(time);
        audioManager.StartGame();

        audioManager.PlayStartSpeak();
        
        // Movement and the fade are released 0.3 s after the start audio and speech begin.
        yield return new WaitForSeconds(0.3f);
        movement.allowMovement = true;
        fadeToBlack = false;
    }

    //CREDITS
    public void StartCredits()
    {
        // Ends the run: gameEnded is set, boat control stops, the screen fades to black and the
        // credits start.
        gameEnded = true;
        boatControls.playerIsSailing = false;
        fadeToBlack = true;
        credits.PlayEndCredits();
    }
}
