/*
 * A pressure button. It slides down to heightDown when an accepted object touches it and back up
 * to heightUp when that same object leaves. Each move sets TriggerActive after
 * activateTriggerAfterSecs. The ignore flags reject objects marked with RedID or BlueID. Update
 * eases the button toward its target height and drives FMOD sounds: a movement loop whose
 * buttonHeight follows the direction, one impact sound at the bottom and one up sound at the top.
 * Event paths and room size come from the SoundManager found by the SoundBank tag in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonPressDown : MonoBehaviour
{
    public float heightUp;
    public float heightDown;
    public float speed;
    /// <summary>
    /// TriggerActive lags the physical press by this delay, in both directions.
    /// </summary>
    public float activateTriggerAfterSecs;

    [Space(10)]
    public bool ignoreRed;
    public bool ignoreBlue;

    [Space(10)]
    public bool TriggerActive;

    /// <summary>
    /// True while pressed. While it is set, new contacts are ignored, so a second object cannot
    /// take over the button.
    /// </summary>
    private bool goingDown;
    /// <summary>
    /// Only this object's exit releases the button; other objects leaving do nothing.
    /// </summary>
    private GameObject currentObject;
    private float desiredHeight;

    /// <summary>
    /// When set, the movement, impact and up sounds stay silent. Instead, altEnter plays on every
    /// collision enter, including contacts that do not press the button.
    /// </summary>
    public bool loadAlternativeSounds;

    #region Sound
    private FMOD.Studio.EventInstance soundInstance;
    private FMOD.Studio.EventInstance impactInstance;
    private FMOD.Studio.EventInstance upInstance;
    private FMOD.Studio.ParameterInstance soundParameterRoomSize;
    private FMOD.Studio.ParameterInstance soundParameterPitch;
    private FMOD.Studio.ParameterInstance impactParameterRoomSize;
    private FMOD.Studio.ParameterInstance upParameterRoomSize;

    private SoundManager audioManager;

    private float currentPitch;
    private float desiredPitch;
    private bool soundPlaying;
    private bool impactSoundPlayed;
    private bool upSoundPlayed;
    #endregion

    private void OnCollisionEnter(Collision collision)
    {
        if(!goingDown)
        {
            // With both ignore flags set, the red check also skips blue objects.
            if(ignoreRed)
            {
                if(collision.gameObject.GetComponent<RedID>() == null && !(ignoreBlue && collision.gameObject.GetComponent<BlueID>() != null))
                {
                    desiredHeight = heightDown;
                    StartCoroutine(SetTrigger(true, activateTriggerAfterSecs));
                    goingDown = true;
                    currentObject = collision.gameObject;
                }
            }

            // Blue-only filter: any object without a BlueID presses the button.
            if(ignoreBlue && !ignoreRed)
            {
                if (collision.gameObject.GetComponent<BlueID>() == null)
                {
                    desiredHeight = heightDown;
                    StartCoroutine(SetTrigger(true, activateTriggerAfterSecs));
                    goingDown = true;
                    currentObject = collision.gameObject;
                }
            }

            // With no filter, any colliding object presses the button.
            if(!ignoreRed && !ignoreBlue)
            {
                desiredHeight = heightDown;
                StartCoroutine(SetTrigger(true, activateTriggerAfterSecs));
                goingDown = true;
                currentObject = collision.gameObject;
            }

        }

        if(loadAlternativeSounds)
        {
            FMODUnity.RuntimeManager.PlayOneShot(audioManager.altEnter, transform.position);
        }
    }

    /// <summary>
    /// With both ignore flags set, an unmarked object passes both checks below, so the release is
    /// requested twice, with the same result.
    /// </summary>
    private void OnCollisionExit(Collision collision)
    {
        if(currentObject == collision.gameObject)
        {
            if (ignoreRed)
            {
                if(collision.gameObject.GetComponent<RedID>() == null)
                {
                    desiredHeight = heightUp;
                    StartCoroutine(SetTrigger(false, activateTriggerAfterSecs));
                    goingDown = false;
                }

                
            }

            if (ignoreBlue)
            {
                if (collision.gameObject.GetComponent<BlueID>() == null)
                {
                    desiredHeight = heightUp;
                    StartCoroutine(SetTrigger(false, activateTriggerAfterSecs));
                    goingDown = false;
                }

                
            }

            if(!ignoreRed && !ignoreBlue)
            {
                desiredHeight = heightUp;
                StartCoroutine(SetTrigger(false, activateTriggerAfterSecs));
                goingDown = false;
            }
        }
    }

    private void Start()
    {
        // The button starts at the up height, so it rises to heightUp on the first frames.
        desiredHeight = heightUp;

        audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
        soundInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.buttonEvent);
        impactInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.buttonImpactEvent);
        upInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.buttonUpEvent);

        // Sounds are placed once here, at the button's starting position.
        FMOD.ATTRIBUTES_3D attributes = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);

        soundInstance.set3DAttributes(attributes);
        impactInstance.set3DAttributes(attributes);
        upInstance.set3DAttributes(attributes);

        soundInstance.getParameter("roomSize", out soundParameterRoomSize);
        soundInstance.getParameter("buttonHeight", out soundParameterPitch);
        impactInstance.getParameter("roomSize", out impactParameterRoomSize);
        upInstance.getParameter("roomSize", out upParameterRoomSize);
    }


    private void Update()
    {
        Vector3 ori = transform.position;
        // Only the height changes; x and z stay where they are.
        Vector3 des = new Vector3(ori.x, 0, ori.z);
        des.y = desiredHeight;
        // Lerp by speed * deltaTime closes a fixed share of the remaining gap each frame. With
        // speed 5 and a 0.02 s frame, 10% of the gap per frame, so the button slows as it nears
        // the target.
        Vector3 nextPos = Vector3.Lerp(ori, des, speed * Time.deltaTime);

        soundParameterRoomSize.setValue(audioManager.roomSize);

        if(goingDown)
        {
            // The 0.01 tolerance decides arrival: above it the movement loop runs, and within it
            // the loop stops and the impact plays once.
            if(nextPos.y > (des.y + 0.01))
            {
                if(!soundPlaying)
                {
                    if(!loadAlternativeSounds)
                    {
                        soundInstance.start();
                        soundPlaying = true;
                    }
                }
            }
            else
            {
                if (soundPlaying)
                {
                    if(!loadAlternativeSounds)
                    {
                        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        soundPlaying = false;

                        if (!impactSoundPlayed)
                        {
                            impactParameterRoomSize.setValue(audioManager.roomSize);
                            impactInstance.start();
                            impactSoundPlayed = true;
                        }
                    }
                }
            }
        }
        else
        {
            // This mirrors the downward case: the button rises until within 0.01 of heightUp, then
            // the up sound plays once.
            if(nextPos.y < (des.y - 0.01))
            {
                if(!soundPlaying)
                {
                    if(!loadAlternativeSounds)
                    {
                        soundInstance.start();
                        soundPlaying = true;
                    }
                }
            }
            else
            {
                if(soundPlaying)
                {
                    if(!loadAlternativeSounds)
                    {
                        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                        soundPlaying = false;

                        if (!upSoundPlayed)
                        {
                            if(!loadAlternativeSounds)
                            {
                                upParameterRoomSize.setValue(audioManager.roomSize);
                                upInstance.start();
                                upSoundPlayed = true;
                            }
                        }
                    }
                }
            }

            // The latches re-arm once the rising button passes half of heightUp (above 1 when
            // heightUp is 2), ready for the next press.
            if (nextPos.y > (des.y *0.5f))
            {
                //Reset sounds
                impactSoundPlayed = false;
                upSoundPlayed = false;
            }
        }

        if(soundPlaying)
        {
            // The pitch parameter eases toward 1 going down and 0 going up, at the same rate as
            // the movement.
            desiredPitch = (goingDown) ? 1 : 0;
            currentPitch = Mathf.Lerp(currentPitch, desiredPitch, speed * Time.deltaTime);
            soundParameterPitch.setValue(currentPitch);
        }

        transform.position = nextPos;
    }

    /// <summary>
    /// Each press or release starts its own coroutine with the same delay, so they finish in the
    /// order they started and the last event decides TriggerActive.
    /// </summary>
    private IEnumerator SetTrigger(bool target, float time)
    {
        yield return new WaitForSeconds(time);
        TriggerActive = target;
    }

    void OnDestroy()
    {
        // All three FMOD instances are released here, and the movement loop is stopped with
        // fade-out first.
        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        soundInstance.release();
        impactInstance.release();
        upInstance.release();
    }
}
