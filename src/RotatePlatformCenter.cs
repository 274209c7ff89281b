/*
 * Tilts a platform around its X and Z axes as buttons call the Rotate methods each frame, keeping
 * each tilt within about plus or minus maxAngle. Left and right moves on Z also drive an FMOD loop
 * whose "DoorAngle" parameter follows the tilt. That loop runs only while one of the two linked
 * buttons is held and ends with either an end-of-travel or a mid-stop one-shot. Update decides
 * from the buttons whether sound is allowed and stops the loop on release, while the Rotate
 * methods start it and stop it at the limits. A voice line on the sound manager plays once when
 * the Z tilt first passes 30 degrees.
 */
using UnityEngine;

public class RotatePlatformCenter : MonoBehaviour
{
    public float speed;
    public float maxAngle;
    public DoorManager door;
    public float currentPosZ;
    float currentPosX;
    Quaternion currentEular;
    public RotatePlatformButton button01;
    public RotatePlatformButton button02;

    [Header("Sounds")]
    public bool playSounds;
    private bool enablePlay;
    private bool speakerDontPointIsPlayed;
    public SoundManager audioManager;

    [FMODUnity.EventRef]
    public string moveEvent;
    private FMOD.Studio.EventInstance moveInstance;
    private FMOD.Studio.ParameterInstance angleParameter;
    private bool moveIsPlaying;

    [FMODUnity.EventRef]
    public string endMoveEvent;

    [FMODUnity.EventRef]
    public string midStopEvent;

    [Space(5)]
    public float angleParameterValue;

    // Start is called before the first frame update
    void Start()
    {
        if (playSounds)
        {
            moveInstance = FMODUnity.RuntimeManager.CreateInstance(moveEvent);
            moveInstance.getParameter("DoorAngle", out angleParameter);

            var loc = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
            moveInstance.set3DAttributes(loc);

            // Normalised tilt: for example, maxAngle 40 and a starting currentPosZ of 20 give 0.5,
            // so the range is about -1 to 1.
            angleParameterValue = currentPosZ / maxAngle;
        }
        
    }

    // Update is called once per frame
    void Update()
    {
        if (playSounds)
        {
            if (!speakerDontPointIsPlayed)
            {
                // Checked only while playSounds is on, and the flag makes the line play once per
                // object.
                if (currentPosZ > 30)
                {
                    audioManager.PlayMap05PointAtWindow();
                    speakerDontPointIsPlayed = true;
                }
            }

            // Both button fields must be set when playSounds is on. Releasing both stops a running
            // loop with the mid-stop one-shot rather than the end-of-travel one played at a limit.
            if (button01.playerOnButton || button02.playerOnButton)
            {
                enablePlay = true;
            }
            else
            {
                enablePlay = false;
                if (moveIsPlaying)
                {
                    moveInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    FMODUnity.RuntimeManager.PlayOneShot(midStopEvent, transform.position);
                    moveIsPlaying = false;
                }

            }

            if (moveIsPlaying)
            {
                // Kept updated only while the loop plays, and angleParameterValue mirrors the
                // value sent.
                angleParameter.setValue(currentPosZ / maxAngle);
                angleParameterValue = currentPosZ / maxAngle;
            }

        }

    }

    public void RotateLeft()
    {
        // The limit is checked before stepping, so the angle can pass maxAngle by one frame's step
        // (speed × deltaTime) before it stops.
        if (currentPosZ < maxAngle)
        {
            currentPosZ += Time.deltaTime * speed;

            // The loop starts only once Update has seen a button held.
            if (enablePlay && !moveIsPlaying && playSounds)
            {
                moveInstance.start();
                moveIsPlaying = true;
            }

        }
        else
        {
            // At the limit, a playing loop ends with the end-of-travel one-shot just once, because
            // moveIsPlaying is then cleared.
            if (moveIsPlaying && playSounds)
            {
                moveInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                FMODUnity.RuntimeManager.PlayOneShot(endMoveEvent, transform.position);
                moveIsPlaying = false;
            }
        }

        // The middle Euler angle keeps the platform's yaw.
        currentEular.eulerAngles = new Vector3(currentPosX, transform.rotation.eulerAngles.y, currentPosZ);
        transform.rotation = currentEular;
    }
    public void RotateRight()
    {
        if (currentPosZ > -maxAngle)
        {
            currentPosZ -= Time.deltaTime * speed;

            if(enablePlay && !moveIsPlaying)
            {
                moveInstance.start();
                moveIsPlaying = true;
            }

        }
        else
        {
            if (moveIsPlaying)
            {
                moveInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                FMODUnity.RuntimeManager.PlayOneShot(endMoveEvent, transform.position);
                moveIsPlaying = false;
            }
        }

        currentEular.eulerAngles = new Vector3(currentPosX, transform.rotation.eulerAngles.y, currentPosZ);
        transform.rotation = currentEular;
    }
    /// <summary>
    /// Tilt on X has no sound and no limit one-shot, and it shares maxAngle with Z.
    /// </summary>
    public void RotateDown()
    {
        if (currentPosX > -maxAngle)
        {
            currentPosX -= Time.deltaTime * speed;

        }

        currentEular.eulerAngles = new Vector3(currentPosX, transform.rotation.eulerAngles.y, currentPosZ);
        transform.rotation = currentEular;
    }
    public void RotateUp()
    {
        if (currentPosX < maxAngle)
        {
            currentPosX += Time.deltaTime * speed;
            
        }

        currentEular.eulerAngles = new Vector3(currentPosX, transform.rotation.eulerAngles.y, currentPosZ);
        transform.rotation = currentEular;
    }
    /// <summary>
    /// Clears both tilts but keeps the current yaw.
    /// </summary>
    public void ResetToInit()
    {
        currentPosX = 0;
        currentPosZ = 0;

        currentEular.eulerAngles = new Vector3(currentPosX, transform.rotation.eulerAngles.y, currentPosZ);
        transform.rotation = currentEular;
    }

    void OnDestroy()
    {
        moveInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        moveInstance.release();
    }
}
