/*
 * Moves a wall between its starting height and heightWhenDown. SafeWallUp chooses the direction
 * each frame and speed gives units per second; SafeWallParent copies both fields in every frame.
 * While the wall moves, an up or down FMOD loop plays if the player is within
 * playWhenPlayerIsCloserThan. On arrival, the loop stops and an impact one-shot plays. The bottom
 * renderer shows materialUp or materialDown to match the current direction.
 */
using UnityEngine;

public class SafeWallHeight : MonoBehaviour
{
    public float heightWhenDown;
    public float speed;
    [Space(10)]
    public Renderer bottom;
    public Material materialUp;
    public Material materialDown;
    public bool SafeWallUp;

    Transform player;
    float currentPos;
    float startHeight;

    [Header("Sound")]
    public float playWhenPlayerIsCloserThan;

    [Space(10)]
    [FMODUnity.EventRef]
    public string upEvent;
    private FMOD.Studio.EventInstance UpInstance;

    [FMODUnity.EventRef]
    public string downEvent;
    private FMOD.Studio.EventInstance downInstance;
    bool motionSoundIsPlaying;

    [FMODUnity.EventRef]
    public string upImpactEvent;
    [FMODUnity.EventRef]
    public string downImpactEvent;




    // Start is called before the first frame update
    void Start()
    {
        currentPos = transform.position.y;
        startHeight = transform.position.y;

        // Needs an object tagged "PlayerMovement" in the scene at start, or reading its transform
        // throws.
        player = GameObject.FindWithTag("PlayerMovement").transform;

        UpInstance = FMODUnity.RuntimeManager.CreateInstance(upEvent);
        downInstance = FMODUnity.RuntimeManager.CreateInstance(downEvent);
        var loc = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        downInstance.set3DAttributes(loc);
        UpInstance.set3DAttributes(loc);
    }

    // Update is called once per frame
    void Update()
    {
        float playerDistance = Vector3.Distance(player.position, transform.position);

        if (!SafeWallUp)
        {
            if (currentPos > heightWhenDown)
            {
                currentPos -= Time.deltaTime * speed;

                // Distance is checked only when the loop would start, so a player who walks away
                // mid-move still hears it to the end. A move started with the player far off plays
                // no loop and, since the flag stays false, no impact either.
                if(!motionSoundIsPlaying && playerDistance < playWhenPlayerIsCloserThan)
                {
                    downInstance.start();
                    motionSoundIsPlaying = true;
                }
            }
            else
            {
                if (motionSoundIsPlaying)
                {
                    // Both loops stop at once, as a wall turned back mid-move still plays the first
                    // one, and the impact one-shot marks arrival.
                    downInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    UpInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    FMODUnity.RuntimeManager.PlayOneShot(downImpactEvent, transform.position);
                    
                    motionSoundIsPlaying = false;
                }
            }
            bottom.material = materialDown;
        }
        else
        {
            // Rising stops at the height recorded in Start; like descent, the last step can
            // slightly overshoot the target.
            if (currentPos < startHeight)
            {
                currentPos += Time.deltaTime * speed;

                if (!motionSoundIsPlaying && playerDistance < playWhenPlayerIsCloserThan)
                {
                    UpInstance.start();
                    motionSoundIsPlaying = true;
                }
            }
            else
            {
                if (motionSoundIsPlaying)
                {
                    UpInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    downInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                    FMODUnity.RuntimeManager.PlayOneShot(upImpactEvent, transform.position);
                    
                    motionSoundIsPlaying = false;
                }
            }
            bottom.material = materialUp;
        }

        // Keeps the playing loop at the wall's moving position.
        if (motionSoundIsPlaying)
        {
            var loc = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
            downInstance.set3DAttributes(loc);
            UpInstance.set3DAttributes(loc);
        }
       

        
        transform.position = new Vector3(transform.position.x,currentPos, transform.position.z);
    }

    void OnDestroy()
    {
        UpInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        UpInstance.release();
        downInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        downInstance.release();
    }
}
