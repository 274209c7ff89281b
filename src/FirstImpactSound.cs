/*
 * Plays sounds for a falling object. It plays a one-shot impact on the first collision below
 * height 5 and a wind loop while the object is between heights 4 and 19. A second wind loop plays
 * below -3, and a second impact plays on hitting anything tagged Deadly. While the player carries
 * something, the first phase ends. Rising above 6 or calling ResetToInit rearms the flags so the
 * sequence can play again.
 */
using UnityEngine;

public class FirstImpactSound : MonoBehaviour
{
    /// <summary>
    /// Gates the first-phase impact and wind. It is cleared by the first low collision or by
    /// carrying, and restored by ResetToInit.
    /// </summary>
    bool allowPlay = true;
    private bool playWind;

    private bool windIsPlaying;
    public bool enableWindSound;

    public SoundManager audioManager;
    
    public PlayerMovement player;
    [FMODUnity.EventRef]
    public string soundEvent;

    [FMODUnity.EventRef]
    public string windEvent;
    private FMOD.Studio.EventInstance windInstance;

    [FMODUnity.EventRef]
    public string wind02Event;
    private FMOD.Studio.EventInstance wind02Instance;
    private bool wind02Played;

    [FMODUnity.EventRef]
    public string impact02Event;
    private bool impact02Played;

    private FMOD.ATTRIBUTES_3D posAttribute;

    // Start is called before the first frame update
    void Start()
    {
        // The wind instances are created only when enableWindSound is set.
        if (enableWindSound)
        {
            windInstance = FMODUnity.RuntimeManager.CreateInstance(windEvent);
            FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(this.transform.position);

            wind02Instance = FMODUnity.RuntimeManager.CreateInstance(wind02Event);
            
            windInstance.set3DAttributes(attributes);
            wind02Instance.set3DAttributes(attributes);
        }
            
    }

    // Update is called once per frame
    void Update()
    {
        posAttribute = FMODUnity.RuntimeUtils.To3DAttributes(this.transform.position);
        if (allowPlay)
        {
            bool stopSound;

            // This checks for any carried object, not this one in particular.
            if (player.currentlyCarrying != null)
            {   
                allowPlay = false;
                stopSound = true;
            }
            else
            {
                stopSound = false;
            }

            if (enableWindSound)
            {
                // The bounds are strict: wind plays only while y is above 4 and below 19.
                playWind = ((transform.position.y > 4) && ( transform.position.y < 19));
            }

            if (enableWindSound && playWind)
                PlayWindSound(windIsPlaying);
            else
            if (windIsPlaying)
            {
                // Carrying cuts the wind off at once, while leaving the height band lets it fade
                // out.
                if (stopSound)
                {
                    windInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);    
                }
                else
                {
                    windInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);  
                }
            }
                
                
        }

        PlayWind02WhenBelow(-3);
        
    }

    void OnCollisionEnter(Collision collision)
    {
        // Only a collision below height 5 counts as the first impact, so bumps higher up are
        // ignored.
        if (allowPlay && this.transform.position.y < 5)
        {   
            FMODUnity.RuntimeManager.PlayOneShot(soundEvent, this.transform.position);
            allowPlay = false;
        }

        if (collision.gameObject.tag == "Deadly")
        {
            ResetToInit();

            if (!impact02Played)
            {
                FMODUnity.RuntimeManager.PlayOneShot(impact02Event, this.transform.position);
                impact02Played = true;
            }

            if (wind02Played)
            {
                wind02Instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }
        }
    }

    void PlayWindSound(bool b)
    {
        // windIsPlaying is passed in, so start runs once per cycle and later frames only update
        // the 3D position.
        if (b  == false)
        {
            windInstance.start();
            windIsPlaying = true;
        }

        windInstance.set3DAttributes(posAttribute);
    }

    void PlayWind02WhenBelow(float f)
    {
        if (transform.position.y < f)
        {
            if (!wind02Played)
            {
                wind02Instance.start();
                wind02Played = true;
            }
            wind02Instance.set3DAttributes(posAttribute);
        }

        // Rising above 6 rearms both the second wind and the second impact, for example after the
        // object is carried back up.
        if (wind02Played && transform.position.y > 6)
        {
            wind02Played = false;
            impact02Played = false;
        }
    }

    public void ResetToInit()
    {
        allowPlay = true;
        windIsPlaying = false;
        playWind = false;
    }

    void OnDestroy()
    {
        windInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        windInstance.release();
        wind02Instance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        wind02Instance.release();
    }
}
