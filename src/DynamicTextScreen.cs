/*
 * Runs an intro on an in-game computer screen. Text is typed out in pieces and indicator dots
 * flash. The player then picks one of three names with the arrow or W/S keys, and the scene hands
 * control back and opens a cell door. Text01 raises counter once per interval, and Update maps
 * counter values to text pieces and state flags, so that one shared counter times the whole
 * sequence. Start locks movement and mouse look, and EndProgram releases them; it is reached by
 * confirming a name or, with skipSequence, started three seconds in.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DynamicTextScreen : MonoBehaviour {

    /// <summary>
    /// When true, StartProgram cuts the typed sequence short and the first name is used without
    /// asking.
    /// </summary>
    public bool skipSequence = false;
    [Space(10)]

    SoundManager audioManager;
    [FMODUnity.EventRef]
    public string beepSound;
    FMOD.Studio.EventInstance beepInstance;

    [FMODUnity.EventRef]
    public string flashSound;
    FMOD.Studio.EventInstance flashInstance;

    [FMODUnity.EventRef]
    public string startFanSound;
    FMOD.Studio.EventInstance fanInstance;

    [FMODUnity.EventRef]
    public string keyDownSoundLow;
    FMOD.Studio.EventInstance keyDownLowInstance;

    [FMODUnity.EventRef]
    public string keyDownSoundMid;
    FMOD.Studio.EventInstance keyDownMidInstance;

    [FMODUnity.EventRef]
    public string keyDownSoundHigh;
    FMOD.Studio.EventInstance keyDownHighInstance;

    [FMODUnity.EventRef]
    public string keyUpSoundLow;
    FMOD.Studio.EventInstance keyUpLowInstance;

    [FMODUnity.EventRef]
    public string keyUpSoundMid;
    FMOD.Studio.EventInstance keyUpMidInstance;

    [FMODUnity.EventRef]
    public string keyUpSoundHigh;
    FMOD.Studio.EventInstance keyUpHighInstance;
     
    public Text screenText, nameChosenText;
    public GameObject textDot01, textDot02, textDot03;

    public GameObject name01, namePanel01, name02, namePanel02, name03, namePanel03, nameChosenObject;
    public GameObject textGroup, pcDisplayText;
    public Animator doorLift;
    public float interval;

    /// <summary>
    /// playerName stays 0 until a name is confirmed. nameCounter is the highlighted entry, from 1
    /// to 3.
    /// </summary>
    int playerName;
    int nameCounter = 1;

    /// <summary>
    /// counter is the sequence clock, and each odd value listed in Update's switch triggers one
    /// step.
    /// </summary>
    int counter;
    string textMess, nameChosenMess;
    bool flashDot01Active;
    bool flashDot02Active;
    bool flashdot03Active;
    bool choosingName;
    bool nameChosen;
    /// <summary>
    /// writingLetters gates the beep in Text01 and is on while a sentence is being typed.
    /// </summary>
    bool writingLetters;
    bool programEnded;

    bool enterIsDown;

    public Text name01Text, name02Text, name03Text;

    public PlayerMovement movement;
    public MouseLook mouse;
    [Space(5)]
    public SoundPlayer cellDoorSound;
    [Space(20)]
    public string nameOfPlayer;

    /// <summary>
    /// Ticks until EndProgram stops it by name. The beep plays on ticks where letters are being
    /// written.
    /// </summary>
    IEnumerator Text01() {

        while (true) { 
            counter++;
            if(writingLetters)
                beepInstance.start();
            yield return new WaitForSeconds(interval);
        }
    }

    /// <summary>
    /// Shows a dot for interval times multiplier seconds with a flash sound. Update starts a new
    /// one each time counter hits a multiple of 4 or 8.
    /// </summary>
    IEnumerator FlashDot(GameObject targetDot, float multiplier) {
        targetDot.SetActive(true);
        flashInstance.start();
        yield return new WaitForSeconds(interval * multiplier);
        targetDot.SetActive(false);
    }

    IEnumerator StartProgram() {
        textGroup.SetActive(true);
        // The sequence clock starts three seconds after the text group appears.
        yield return new WaitForSeconds(3);
        StartCoroutine("Text01");

        // With skipSequence, EndProgram runs four seconds after the clock starts, without any name
        // being chosen.
        if(!programEnded && skipSequence) {
            StartCoroutine(EndProgram(4));
            programEnded = true;
        }
    }

    IEnumerator EndProgram(float time) {
        fanInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        yield return new WaitForSeconds(time);
        mouse.allowMouseInput = true;
        movement.allowMovement= true;
        // Stopping by string works because Text01 and FlashChoosenName were started with their
        // names as strings.
        StopCoroutine("Text01");
        textGroup.SetActive(false);
        pcDisplayText.SetActive(false);
        // Update looks up the sound manager only after a name is chosen, so on the skip path it
        // may still be unset here.
        if (audioManager == null)
            audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
        audioManager.PlayNameChoosen();

        // No name was picked on the skip path, so the first of the three fixed names is set here.
        if(skipSequence)
            nameOfPlayer = "Alice";

        StopCoroutine("FlashChoosenName");
        // After input is restored, the chosen name is hidden 3 s later, the cell door sound
        // follows 5 s after that, and the lift animation plays 0.8 s later, 12.8 s after
        // EndProgram began.
        yield return new WaitForSeconds(3);
        nameChosenObject.SetActive(false);
        yield return new WaitForSeconds(5);
        cellDoorSound.PlayOneShotSound();
        yield return new WaitForSeconds(.8f);
        doorLift.Play("cellDoorLift");
        // Disabling the component ends the per-frame Update logic once the door has been lifted.
        this.enabled = false;
        

    }

    void Start() {
        //fmod setup
        beepInstance = FMODUnity.RuntimeManager.CreateInstance(beepSound);
        flashInstance = FMODUnity.RuntimeManager.CreateInstance(flashSound);
        fanInstance = FMODUnity.RuntimeManager.CreateInstance(startFanSound);
        keyDownLowInstance = FMODUnity.RuntimeManager.CreateInstance(keyDownSoundLow);
        keyDownMidInstance = FMODUnity.RuntimeManager.CreateInstance(keyDownSoundMid);
        keyDownHighInstance = FMODUnity.RuntimeManager.CreateInstance(keyDownSoundHigh);
        keyUpLowInstance = FMODUnity.RuntimeManager.CreateInstance(keyUpSoundLow);
        keyUpMidInstance = FMODUnity.RuntimeManager.CreateInstance(keyUpSoundMid);
        keyUpHighInstance = FMODUnity.RuntimeManager.CreateInstance(keyUpSoundHigh);

        // Only the fan starts now. The sequence and key presses start the other instances.
        fanInstance.start();


        textDot01.SetActive(false);
        textDot02.SetActive(false);
        textDot03.SetActive(false);
        flashDot01Active = false;
        flashDot02Active = false;
        flashdot03Active = false;

        name01.SetActive(false);
        name02.SetActive(false);
        name03.SetActive(false);
        namePanel01.SetActive(false);
        namePanel02.SetActive(false);
        namePanel03.SetActive(false);

        choosingName = false;

        StartCoroutine("StartProgram");
        // Input stays locked from here until EndProgram turns it back on.
        mouse.allowMouseInput = false;
        movement.allowMovement= false; 

    }
    void Update() {

        if (!nameChosen) {
            // Each listed case adds one to counter, making it even. The next Text01 tick makes it
            // odd again and reaches the following case, so one piece is appended per interval. For
            // example, case 1 sets counter to 2, the tick gives 3, and case 3 appends the next
            // piece.
            switch (counter) {
                case 1:
                    writingLetters = true;
                    textMess = "ha";
                    counter += 1;
                    break;
                case 3:
                    textMess += "pp";
                    counter += 1;
                    break;
                case 5:
                    textMess += "y ";
                    counter += 1;
                    break;
                case 7:
                    textMess += "bi";
                    counter += 1;
                    break;
                case 9:
                    textMess += "rt";
                    counter += 1;
                    break;
                case 11:
                    textMess += "hd";
                    counter += 1;
                    break;
                case 13:
                    textMess += "ay";
                    counter += 1;
                    break;
                case 15:
                    textMess += " t";
                    counter += 1;
                    break;
                case 17:
                    textMess += "es";
                    counter += 1;
                    break;
                case 19:
                    textMess += "t s";
                    counter += 1;
                    break;
                case 21:
                    textMess += "ub";
                    counter += 1;
                    break;
                case 23:
                    textMess += "je";
                    counter += 1;
                    break;
                case 25:
                    textMess += "ct";
                    counter += 1;
                    break;
                case 27:
                    textMess += " 9";
                    counter += 1;
                    break;
                case 29:
                    textMess += "40";
                    counter += 1;
                    break;
                // Case 31 leaves counter at 32, and the dot check below runs in the same frame,
                // flashing at once and moving it to 33. No case matches again until 55, so the dot
                // flashes in the pause between sentences.
                case 31:
                    writingLetters = false;
                    counter += 1;
                    flashDot01Active = true;
                    break;

                case 55:
                    writingLetters = true;
                    flashDot01Active = false;
                    textMess = "as";
                    counter += 1;
                    break;
                case 57:
                    textMess += " a";
                    counter += 1;
                    break;
                case 59:
                    textMess += " g";
                    counter += 1;
                    break;
                case 61:
                    textMess += "if";
                    counter += 1;
                    break;
                case 63:
                    textMess += "t ";
                    counter += 1;
                    break;
                case 65:
                    textMess += "fr";
                    counter += 1;
                    break;
                case 67:
                    textMess += "om";
                    counter += 1;
                    break;
                case 69:
                    textMess += " t";
                    counter += 1;
                    break;
                case 71:
                    textMess += "he";
                    counter += 1;
                    break;
                case 73:
                    textMess += " t";
                    counter += 1;
                    break;
                case 75:
                    textMess += "es";
                    counter += 1;
                    break;
                // There is no case 77, so after case 75 the clock passes 76, 77 and 78 before
                // reaching 79, a pause two intervals longer than usual.
                case 79:
                    textMess += "t ";
                    counter += 1;
                    break;
                case 81:
                    textMess += "fa";
                    counter += 1;
                    break;
                case 83:
                    textMess += "ci";
                    counter += 1;
                    break;
                case 85:
                    textMess += "li";
                    counter += 1;
                    break;
                case 87:
                    textMess += "ty";
                    counter += 1;
                    break;
                case 89:
                    textMess += " y";
                    counter += 1;
                    break;
                case 91:
                    textMess += "ou";
                    counter += 1;
                    break;
                case 93:
                    textMess += " g";
                    counter += 1;
                    break;
                case 95:
                    textMess += "et";
                    counter += 1;
                    break;
                case 97:
                    textMess += " t";
                    counter += 1;
                    break;
                case 99:
                    textMess += "o ";
                    counter += 1;
                    break;
                case 101:
                    textMess += "ha";
                    counter += 1;
                    break;
                case 103:
                    textMess += "ve";
                    counter += 1;
                    break;
                case 105:
                    textMess += " a";
                    counter += 1;
                    break;
                case 107:
                    textMess += " n";
                    counter += 1;
                    break;
                case 109:
                    textMess += "am";
                    counter += 1;
                    break;
                case 111:
                    textMess += "e";
                    counter += 1;
                    break;
                case 113:
                    writingLetters = false;
                    flashDot02Active = true;
                    counter += 1;
                    break;
                // Case 135 only ends the second dot's flashing and turns beeps back on. The next
                // text starts at 137.
                case 135:
                    writingLetters = true;
                    flashDot02Active = false;
                    counter += 1;
                    break;

                case 137:
                    textMess = "ch";
                    counter += 1;
                    break;
                case 139:
                    textMess += "oo";
                    counter += 1;
                    break;
                case 141:
                    textMess += "se";
                    counter += 1;
                    break;
                case 143:
                    textMess += " a";
                    counter += 1;
                    break;
                case 145:
                    textMess += " n";
                    counter += 1;
                    break;
                case 147:
                    textMess += "am";
                    counter += 1;
                    break;
                case 149:
                    textMess += "e";
                    counter += 1;
                    break;
                case 151:
                    writingLetters = false;
                    flashdot03Active = true;
                    counter += 1;
                    break;

                // choosingName turns on a few ticks after the last sentence. counter keeps rising
                // afterwards with no further cases and only drives the third dot's flashing.
                case 155:
                    choosingName = true;
                    counter += 1;
                    break;
            }
        }

        // Each dot check adds one to counter, so a flash never repeats on the same value. With the
        // first dot active, 52 becomes 53, then ticks give 54 and 55, so the clock still lands on
        // the next odd case.
        if (flashDot01Active && counter % 4 == 0) {
            StartCoroutine(FlashDot(textDot01, 2));
            counter += 1;
        }
        if (flashDot02Active && counter % 4 == 0) {
            StartCoroutine(FlashDot(textDot02, 2));
            counter += 1;
        }

        // The third dot uses every eighth value and a doubled multiplier, so it flashes half as
        // often for twice as long.
        if (flashdot03Active && counter % 8 == 0) {
            StartCoroutine(FlashDot(textDot03, 4));
            counter += 1;
        }



        if (choosingName) {
            name01.SetActive(true);
            name02.SetActive(true);
            name03.SetActive(true);

            // Up moves the highlight toward entry 1 and Down toward entry 3, held at the ends.
            // Each press and release has its own sound.
            if (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W)) {
                keyDownHighInstance.start();
                if (nameCounter > 1) nameCounter -= 1;
            }

            if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.W)) {
                keyUpHighInstance.start();
            }

            if (Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S)) {
                keyDownLowInstance.start();

                if (nameCounter < 3)
                    nameCounter += 1;
            }

            if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.S)) {
                keyUpLowInstance.start();

            }

            // The highlighted entry gets its panel and black text. The other two are shown in
            // white without panels.
            switch (nameCounter) {
                case 1:
                    namePanel01.SetActive(true);
                    namePanel02.SetActive(false);
                    namePanel03.SetActive(false);
                    name01Text.color = Color.black;
                    name02Text.color = Color.white;
                    name03Text.color = Color.white;
                    break;
                case 2:
                    namePanel01.SetActive(false);
                    namePanel02.SetActive(true);
                    namePanel03.SetActive(false);
                    name01Text.color = Color.white;
                    name02Text.color = Color.black;
                    name03Text.color = Color.white;
                    break;
                case 3:
                    namePanel01.SetActive(false);
                    namePanel02.SetActive(false);
                    namePanel03.SetActive(true);
                    name01Text.color = Color.white;
                    name02Text.color = Color.white;
                    name03Text.color = Color.black;
                    break;
            }

            // Return or Space confirms the choice: the highlighted entry becomes playerName and
            // the screen text is blanked.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
                keyDownMidInstance.start();
                enterIsDown = true;
                playerName = nameCounter;
                choosingName = false;
                nameChosen = true;
                textMess = " ";
            }
        }
        else {
            // Outside name choice, all entries and panels are hidden every frame, both before
            // choosing begins and after a name is confirmed.
            name01.SetActive(false);
            name02.SetActive(false);
            name03.SetActive(false);
            namePanel01.SetActive(false);
            namePanel02.SetActive(false);
            namePanel03.SetActive(false);
        }

        if (nameChosen) {
            // programEnded keeps the flashing and EndProgram from starting more than once,
            // whichever of this path or skipSequence gets there first.
            if (!programEnded) {
                StartCoroutine("FlashChoosenName");
                StartCoroutine(EndProgram(4));
                programEnded = true;
                flashdot03Active = false;
                textDot03.SetActive(false);
            }
            // Each confirmed index from 1 to 3 maps to a fixed name and greeting, and the name is
            // stored in the public nameOfPlayer.
            switch (playerName) {
                case 1:
                    nameChosenMess = "congratulations Alice";
                    nameOfPlayer = "Alice";
                    break;
                case 2:
                    nameChosenMess = "congratulations Lily";
                    nameOfPlayer = "Lily";
                    break;
                case 3:
                    nameChosenMess = "congratulations Sophie";
                    nameOfPlayer = "Sophie";
                    break;
            }

            // After confirmation, the sound manager is looked up and given the chosen index every
            // frame, not just once.
            audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
            audioManager.SetNameValue(playerName);
        }
        // Only releasing Return plays the key-up sound and clears enterIsDown, so a confirmation
        // by Space leaves the flag set.
        if (enterIsDown && Input.GetKeyUp(KeyCode.Return)) {
            keyUpMidInstance.start();
            enterIsDown = false;
        }

        // textMess is null before the first piece is typed, so a single space is shown instead.
        screenText.text = textMess == null ? " " : textMess;
        nameChosenText.text = nameChosenMess;
    }

    /// <summary>
    /// Loops until EndProgram stops it. In each one-second cycle the name is visible for 0.75 s and
    /// hidden for 0.25 s.
    /// </summary>
    IEnumerator FlashChoosenName() {

        while (true) {
            flashInstance.start();
            nameChosenObject.SetActive(true);
            yield return new WaitForSeconds(.75f);
            nameChosenObject.SetActive(false);
            yield return new WaitForSeconds(.25f);
        }
    }
}
