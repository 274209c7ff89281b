/*
 * Moves its object along world y toward a target at constant speed, with a positional loop sound
 * while moving and an end cue on arrival. The target starts at the object's starting height, so
 * nothing moves until activate is set or ActivateAction is called, which makes targetPos the
 * target; ResetToInit clears that and snaps the height back.
 */
using FMODUnity;
using UnityEngine;

public class MoveObjectVertically : MonoBehaviour
{
    /// <summary>
    /// Absolute world height, not an offset from the start.
    /// </summary>
    public float targetPos;
    public float speed;
    public bool activate;

    /// <summary>
    /// Direction of travel; the object moves only while the target lies that way, so a target on
    /// the other side leaves it still.
    /// </summary>
    [Header("Default: Up")]
    public bool moveDown;

    private float currentPos;
    private float tPos;
    private float startPos;

    [Header("Sound")]
    [EventRef]
    public string moveEvent;
    FMOD.Studio.EventInstance moveInstance;
    bool moveIsPlaying;

    [EventRef]
    public string endEvent;

    void Start()
    {
        startPos = gameObject.transform.position.y;

        ResetToInit();

        moveInstance = RuntimeManager.CreateInstance(moveEvent);
        var objectPosition = RuntimeUtils.To3DAttributes(transform.position);
        moveInstance.set3DAttributes(objectPosition);
    }

    // Update is called once per frame
    void Update()
    {
        // The last step isn't clamped, so the object can end past the target by up to speed ×
        // deltaTime.
        if (moveDown)
        {
            if (currentPos > tPos)
            {
                currentPos -= Time.deltaTime * speed;
                PlaySound();
            }
            else
            {
                // On arrival the loop is cut and the end cue plays once, guarded by moveIsPlaying.
                if(moveIsPlaying)
                {
                    moveInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    RuntimeManager.PlayOneShot(endEvent, transform.position);
                    moveIsPlaying = false;
                }
            }
        }
        else
        {
            if (currentPos < tPos)
            {
                currentPos += Time.deltaTime * speed;
                PlaySound();
            }
            else
            {
                if (moveIsPlaying)
                {
                    moveInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    RuntimeManager.PlayOneShot(endEvent, transform.position);
                    moveIsPlaying = false;
                }
            }
        }

        // Height is written every frame, so a height set by ResetToInit shows on the next Update.
        transform.position = new Vector3(transform.position.x, currentPos, transform.position.z);

        // Reapplied every frame while set; clearing activate alone doesn't return the object, only
        // ResetToInit does.
        if (activate)
        {
            ActivateAction();
        }
    }

    void PlaySound()
    {
        if(!moveIsPlaying)
        {
            moveInstance.start();
            moveIsPlaying = true;
        }

        // The loop's 3D position follows the object on every moving frame.
        var objectPosition = RuntimeUtils.To3DAttributes(transform.position);
        moveInstance.set3DAttributes(objectPosition);
    }

    public void ActivateAction()
    {
        tPos = targetPos;
    }

    /// <summary>
    /// Depends on startPos, which Start sets; a call before Start would use 0.
    /// </summary>
    public void ResetToInit()
    {
        activate = false;
        currentPos = startPos;
        tPos = startPos;
    }

    void OnDestroy()
    {
        moveInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        moveInstance.release();
    }
}
