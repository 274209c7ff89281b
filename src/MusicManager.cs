/*
 * Owns the FMOD event instances for the intro, Map 04, escape and outro music, creating them and
 * fetching their parameter handles in Start through InitializeSounds, so every play or parameter
 * call has to come after Start. Update polls OperatorScript.gameState and, in states 12 to 14,
 * runs the Map 04 logic. That logic uses trigger zones and the Map04Manager beat count to start,
 * stop and step the music through map04Progress. While the escape track plays, Update copies
 * SoundManager.roomSize into its roomSize parameter every frame. Other scripts drive the rest
 * through the public play, stop and SetMusicParameter methods.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class MusicManager : MonoBehaviour
{
    public OperatorScript script;
    private SoundManager audioManager;

    //////////////// Intro

    [FMODUnity.EventRef]
    [Header("Intro")]
    public string introMusicEvent;
    FMOD.Studio.EventInstance introMusicInstance;

    [FMODUnity.EventRef]
    public string introRiserEvent;
    FMOD.Studio.EventInstance introRiserInstance;

    //////////////// Map 04

    [FMODUnity.EventRef]
    [Header("Map 04")]
    public string musicMap04Event;
    FMOD.Studio.EventInstance musicMap04Instance;
    /// <summary>
    /// Handle for the map04Music parameter, which receives map04Progress: 0 at start, 2 after the
    /// bass trigger and 3 after the end trigger.
    /// </summary>
    FMOD.Studio.ParameterInstance musicMap04Parameter;

    public bool map04MusicIsPlaying;
    /// <summary>
    /// Starts at 0. Below 1 the start and stop trigger logic runs; at 2 or more the value is only
    /// pushed to the parameter each frame. ResetToInit checks it for 3.
    /// </summary>
    float map04Progress;

    public TriggerZoneBool map04StartTrigger;
    public TriggerZoneBool map04StartBass;
    public TriggerZoneBool map04End;

    public Map04Manager map04Script;

    /////////////// Escape

    [FMODUnity.EventRef]
    [Header("Escape")]
    public string musicEscapeEvent;
    FMOD.Studio.EventInstance musicEscapeInstance;
    FMOD.Studio.ParameterInstance escapeIntensityParameter;
    FMOD.Studio.ParameterInstance escapeRoomSize;

    /// <summary>
    /// Set by PlayEscapeMusic and never cleared here, so once escape music starts, room size keeps
    /// being sent every frame.
    /// </summary>
    bool escapeMusicPlaying;

    ////////////// Outro

    [FMODUnity.EventRef]
    [Header("Outro")]
    public string outroEvent;
    FMOD.Studio.EventInstance outroInstance;
    FMOD.Studio.ParameterInstance outroProgressParameter;

    void Start()
    {
        // Expects a SoundManager on the same GameObject; Update reads roomSize from it.
        audioManager = this.gameObject.GetComponent<SoundManager>();
        InitializeSounds();
    }

    // Update is called once per frame
    void Update()
    {
        //Music Parameters
        switch (script.gameState)
        {
            // The Map 04 logic keeps running after the state moves on to 13 and 14, so its
            // triggers still take effect there.
            case 12:
            case 13:
            case 14:
                PlayMap04Music();
                break;
        }

        if (escapeMusicPlaying)
        {
            // Sent every frame so the parameter tracks SoundManager.roomSize as it changes.
            escapeRoomSize.setValue(audioManager.roomSize);
        }
    }

    //INTRO
    public void PlayIntroMusic()
    {
         introMusicInstance.start();
    }

    public void StopIntroMusic()
    {
        introMusicInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    //INTRO ANIM
    public void PlayIntroRiser()
    {
        introRiserInstance.start();
    }

    //GAME
    void PlayMap04Music() //Game State 12
    {
        // While progress is below 1, the music starts once, when the player is in the start zone
        // and the beat count is exactly 1, and fades out whenever the player leaves the zone. The
        // bass trigger sets progress to 2, after which this branch is skipped and the else branch
        // sends 2 each frame. The end trigger later raises it to 3.
        if(map04Progress < 1)
        {
            if(map04StartTrigger.triggerActive == true)
            {
                if(map04MusicIsPlaying == false)
                {
                    if(map04Script.beatCount == 1) //Musik spielt nicht und Map gerade geladen >> Musik starten
                    {
                        musicMap04Instance.start();
                        // Sends the current progress, which is 0 here, right after start.
                        musicMap04Parameter.setValue(map04Progress);
                        map04MusicIsPlaying = true;
                    }
                }
            } else { //Musik spielt, aber Spielfigur ist nicht mehr im Raum >> Musik stoppen
                if (map04MusicIsPlaying == true)
                {
                    musicMap04Instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    map04MusicIsPlaying = false;

                }
            }
            if(map04StartBass.triggerActive == true)
            {
                map04Progress = 2;
            }
        } else
        {
            musicMap04Parameter.setValue(map04Progress);
        }

        // The end trigger is optional. Progress 3 is what ResetToInit uses to decide on an
        // immediate stop.
        if(map04End != null){
            if (map04End.triggerActive == true) { map04Progress = 3; }
        }
    }

    //ESCAPE
    public void PlayEscapeMusic()
    {
        // Intensity is reset to 0 before start, so every start begins at 0; SetMusicParameter
        // supplies later values.
        escapeIntensityParameter.setValue(0);
        musicEscapeInstance.start();
        escapeMusicPlaying = true;
    }

    /// <summary>
    /// Raises intensity to 1 without stopping the instance, and escapeMusicPlaying stays true.
    /// </summary>
    public void StopEscapeMusic()
    {
        escapeIntensityParameter.setValue(1);
    }

    /// <summary>
    /// Routes an int by key: "Escape" sets escape intensity, "Outside" sets outro progress, and any
    /// other key is ignored. OperatorScript, for example, sends ("Escape", 4) on the door to Escape
    /// 3.
    /// </summary>
    public void SetMusicParameter(string s, int i)
    {
        switch (s)
        {
            case "Escape":
                escapeIntensityParameter.setValue(i);
                break;
            case "Outside":
                outroProgressParameter.setValue(i);
                break;
            default:
                break;
        }
    }

    //OUTRO
    IEnumerator PlayOutro()
    {
        // Delays the outro start by 2.5 seconds, and only runs when started as a coroutine.
        yield return new WaitForSeconds(2.5f);
        outroInstance.start();
    }

    public void StopOutro()
    {
        outroInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    //INIT
    void InitializeSounds()
    {
        // Parameter handles are looked up by name on each new instance. Map 04, escape and outro
        // have one or more; intro and riser have none. Outro progress starts at 0.
        musicMap04Instance = RuntimeManager.CreateInstance(musicMap04Event);
        musicMap04Instance.getParameter("map04Music", out musicMap04Parameter);

        musicEscapeInstance = RuntimeManager.CreateInstance(musicEscapeEvent);
        musicEscapeInstance.getParameter("musicIntensity", out escapeIntensityParameter);
        musicEscapeInstance.getParameter("roomSize", out escapeRoomSize);

        introMusicInstance = RuntimeManager.CreateInstance(introMusicEvent);

        introRiserInstance = RuntimeManager.CreateInstance(introRiserEvent);

        outroInstance = RuntimeManager.CreateInstance(outroEvent);
        outroInstance.getParameter("Progress", out outroProgressParameter);
        outroProgressParameter.setValue(0);
    }

    /// <summary>
    /// Only a Map 04 run that reached its end (progress 3) is cut immediately. At lower progress
    /// the instance is left to the trigger logic.
    /// </summary>
    public void ResetToInit()
    {
        if (map04Progress >= 3)
        {
            musicMap04Instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }
}
