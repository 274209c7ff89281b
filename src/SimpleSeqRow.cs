/*
 * One row of the puzzle: a selectable tone from 1 to 3 shown by three slabs, each with off, on and
 * playing objects. While the player is in the row's trigger zone, H raises the tone, Y lowers it
 * and Space plays it once, and each key plays its own down and up click sounds. The manager loads
 * the row's FMOD tone event with LoadSounds. It calls PlayCorrectTone and GoToIdle to play the row
 * during a full sequence, reads tone to check the answer and calls ResetToInit to return it to
 * tone 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleSeqRow : MonoBehaviour
{
    /// <summary>
    /// Kept between 1 and 3 by the key handlers, and ResetToInit sets it to 2.
    /// </summary>
    public int tone;
    public bool playerIsInsideTrigger;


    [Header("Tone Cubes")]
    public GameObject toneslab01Off;
    public GameObject toneslab01On;
    public GameObject toneslab01Playing;

    public GameObject toneslab02Off;
    public GameObject toneslab02On;
    public GameObject toneslab02Playing;

    public GameObject toneslab03Off;
    public GameObject toneslab03On;
    public GameObject toneslab03Playing;


    [Space(10)]
    public float displayIntervalWhenPlayedFromComputer;

    [Space(5)]
    public TriggerZoneBool zoneTrigger;
    /// <summary>
    /// Guards the Space playback coroutine so presses during it do not start another.
    /// </summary>
    private bool isPlaying = false;


    private SoundManager audioManager;
    FMOD.Studio.EventInstance toneInstance;
    FMOD.Studio.ParameterInstance toneParameter;


    string highToneEvent;
    string midToneEvent;
    string lowToneEvent;

    string highKeyDownEvent;
    string highKeyUpEvent;
    /// <summary>
    /// Key-down flags pair each down click with one up click, so an up sound never plays without a
    /// down before it.
    /// </summary>
    bool highKeyIsDown;

    string lowKeyDownEvent;
    string lowKeyUpEvent;
    bool lowKeyIsDown;

    string enterKeyDownEvent;
    string enterKeyUpEvent;
    bool enterKeyIsDown;

    private void Start()
    {
        // Puts the row at tone 2 with its slab shown as on before any input; this step needs no
        // sound events.
        ResetToInit();


        audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
        highKeyDownEvent = audioManager.highKeyDownEvent;
        highKeyUpEvent = audioManager.highKeyUpEvent;

        lowKeyDownEvent = audioManager.lowKeyDownEvent;
        lowKeyUpEvent = audioManager.lowKeyUpEvent;

        // Space uses the sound manager's mid-key click events.
        enterKeyDownEvent = audioManager.midKeyDownEvent;
        enterKeyUpEvent = audioManager.midKeyUpEvent;
    }

    void Update()
    {
        if(zoneTrigger.triggerActive)
        {
            // H is paired with the low-key click and moves the tone up: from 2 a press gives 3,
            // and at 3 the click plays but the tone stays.
            if(Input.GetKeyDown(KeyCode.H))
            {
                if (!lowKeyIsDown)
                {
                    PlaySound(lowKeyDownEvent);
                    lowKeyIsDown = true;

                    if (tone < 3)
                    {
                        tone++;
                        SetDefault();
                        DisplayCorrectTone();
                    }
                }

                
            }
            if (Input.GetKeyUp(KeyCode.H))
            {
                if (lowKeyIsDown)
                {
                    PlaySound(lowKeyUpEvent);
                    lowKeyIsDown = false;
                }
                
            }

            if (Input.GetKeyDown(KeyCode.Y))
            {
                if (!highKeyIsDown)
                {
                    PlaySound(highKeyDownEvent);
                    highKeyIsDown = true;

                    // Y is paired with the high-key click and lowers the tone, stopping at 1.
                    if (tone > 1)
                    {
                        tone--;
                        SetDefault();
                        DisplayCorrectTone();
                    }
                }

                
            }
            if (Input.GetKeyUp(KeyCode.Y))
            {
                if (highKeyIsDown)
                {
                    PlaySound(highKeyUpEvent);
                    highKeyIsDown = false;
                }
                
            }

            if (Input.GetKeyDown(KeyCode.Space))
            {
                if (!enterKeyIsDown)
                {
                    PlaySound(enterKeyDownEvent);
                    enterKeyIsDown = true;

                    // Shows and plays the current tone for displayIntervalWhenPlayedFromComputer
                    // seconds, so LoadSounds must have run first.
                    if (!isPlaying)
                    {
                        StartCoroutine(PlayFromComputer(displayIntervalWhenPlayedFromComputer));
                    }
                }

                
            }
            if (Input.GetKeyUp(KeyCode.Space))
            {
                if (enterKeyIsDown)
                {
                    PlaySound(enterKeyUpEvent);
                    enterKeyIsDown = false;
                }
                
            }
        }

        // Published for the manager, which blocks jumping while any row has the player. Leaving
        // the zone clears the key flags so a key released outside does not block the next press.
        playerIsInsideTrigger = zoneTrigger.triggerActive;
        if(!playerIsInsideTrigger)
        {
            highKeyIsDown = false;
            lowKeyIsDown = false;
            enterKeyIsDown = false;
        }

    }

    /// <summary>
    /// Turns every slab to its off object; DisplayCorrectTone then marks the chosen slab, so the
    /// two are called together.
    /// </summary>
    void SetDefault()
    {
        toneslab01Off.SetActive(true);
        toneslab02Off.SetActive(true);
        toneslab03Off.SetActive(true);

        toneslab01On.SetActive(false);
        toneslab02On.SetActive(false);
        toneslab03On.SetActive(false);

        toneslab01Playing.SetActive(false);
        toneslab02Playing.SetActive(false);
        toneslab03Playing.SetActive(false);


    }

    /// <summary>
    /// Values outside 1–3 leave every slab off.
    /// </summary>
    void DisplayCorrectTone()
    {
        switch(tone)
        {
            case 1:
                {
                    toneslab01On.SetActive(true);
                    toneslab01Off.SetActive(false);
                    break;
                }
            case 2:
                {
                    toneslab02On.SetActive(true);
                    toneslab02Off.SetActive(false);
                    break;
                }
            case 3:
                {
                    toneslab03On.SetActive(true);
                    toneslab03Off.SetActive(false);
                    break;
                }
        }
    }

    void PlaySound(string eventName)
    {
        FMODUnity.RuntimeManager.PlayOneShot(eventName, transform.position);
    }

    /// <summary>
    /// Writes the tone number into the event's "playTone" parameter before starting it, so one
    /// instance serves every tone value.
    /// </summary>
    void PlayTone(int i)
    {
        toneParameter.setValue(i);
        toneInstance.start();
    }

    /// <summary>
    /// Swaps the chosen slab from on to playing, and GoToIdle undoes this.
    /// </summary>
    public void PlayCorrectTone()
    {
        switch(tone)
        {
            case 1:
                {
                    PlayTone(tone);
                    toneslab01On.SetActive(false);
                    toneslab01Playing.SetActive(true);
                    break;
                }
            case 2:
                {
                    PlayTone(tone);
                    toneslab02On.SetActive(false);
                    toneslab02Playing.SetActive(true);
                    break;
                }
            case 3:
                {
                    PlayTone(tone);
                    toneslab03On.SetActive(false);
                    toneslab03Playing.SetActive(true);
                    break;
                }
        }
        
    }

    public void GoToIdle()
    {
        SetDefault();
        DisplayCorrectTone();
    }

   /// <summary>
   /// Creates a new instance on each call and places it once at the row's position.
   /// </summary>
   public void LoadSounds(string toneEvent)
    {
        toneInstance = FMODUnity.RuntimeManager.CreateInstance(toneEvent);
        toneInstance.getParameter("playTone", out toneParameter);

        var loc = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        toneInstance.set3DAttributes(loc);

    }

   public void ResetToInit()
    {

        tone = 2;
        SetDefault();
        DisplayCorrectTone();
    }

    /// <summary>
    /// Holds the playing look for the given time, then returns to the idle display.
    /// </summary>
    IEnumerator PlayFromComputer(float time)
    {
        isPlaying = true;
        PlayCorrectTone();
        yield return new WaitForSeconds(time);
        GoToIdle();
        isPlaying = false;
    }
}
