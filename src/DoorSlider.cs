/*
 * Moves one door leaf to follow its DoorManager's open state and plays the door's sliding and slam
 * sounds. currentPos runs from the manager's offPos toward OnPos at manager.speed while
 * ActivateDoors is true, and back while it is false. The sliding loop plays only while the leaf
 * moves, and a slam plays once when a closing motion ends. Invert mirrors the leaf and picks the
 * left-door sound.
 */
using UnityEngine;

public class DoorSlider : MonoBehaviour
{


    public bool Invert;
    public DoorManager manager;


    /// /////SOUND/////
    float currentPos;
    bool posCorrected;
    FMOD.Studio.EventInstance soundInstance, doorSlamInstance;
    FMOD.Studio.ParameterInstance soundParameter, slamParameter;

    
    SoundManager audioManager;

    string slamReference;

    bool isPlaying;
    bool slamPlayed;

    // Start is called before the first frame update
    void Start()
    {
        currentPos = manager.offPos;
        audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();

        doorSlamInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.doorSlamEvent);

        if (Invert) soundInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.leftDoorEvent);
        else soundInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.rightDoorEvent);

        soundInstance.getParameter("roomSize", out soundParameter);
        doorSlamInstance.getParameter("roomSize", out slamParameter);

        // The slam sound is fixed 1.25 units toward negative x from the door's starting position
        // and is not moved afterwards.
        FMOD.ATTRIBUTES_3D doorslamPos = FMODUnity.RuntimeUtils.To3DAttributes(new Vector3(transform.position.x - 1.25f, transform.position.y, transform.position.z));
        doorSlamInstance.set3DAttributes(doorslamPos);
    }

    // Update is called once per frame
    void Update()
    {
        FMOD.ATTRIBUTES_3D soundPos = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        soundInstance.set3DAttributes(soundPos);
        soundParameter.setValue(audioManager.roomSize);


        if (manager.ActivateDoors) {
            if (currentPos < manager.OnPos) {

                currentPos += Time.deltaTime * manager.speed;
                slamPlayed = false;

                // The loop starts only on the first moving frame. isPlaying also tells the closed
                // branch that a movement has just ended.
                if (!isPlaying) {
                    soundInstance.start();
                    isPlaying = true;
                }
            }
            else {
                if (isPlaying) {
                    soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    isPlaying = false;
                }
            }

        }
        else {
            if (currentPos > manager.offPos) {

                currentPos -= Time.deltaTime * manager.speed;

                if (!isPlaying) {
                    soundInstance.start();
                    isPlaying = true;
                }
            }
            else {
                // A door that starts closed never set isPlaying, so it does not slam when the
                // scene starts. slamPlayed is cleared again when the door next opens.
                if (isPlaying) {

                    soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                    isPlaying = false;

                    if (!slamPlayed) {
                        soundInstance.set3DAttributes(soundPos);
                        doorSlamInstance.start();

                        slamParameter.setValue(audioManager.roomSize);

                        slamPlayed = true;

                    }
                }
            }
        }



        // An unturned door uses currentPos directly as world x, and a turned door uses it as an
        // offset from the manager's z. For example, currentPos 1.5 with Invert puts the leaf at x
        // = -1.5, or at z = manager z - 1.5 when turned.
        transform.position = manager.isTurned == false ?
            (Invert == false ?
            new Vector3(currentPos, transform.position.y, transform.position.z) :
            new Vector3(-currentPos, transform.position.y, transform.position.z)) :
            (Invert == false ?
            new Vector3(transform.position.x, transform.position.y, currentPos + manager.transform.position.z) :
            new Vector3(transform.position.x, transform.position.y, -currentPos + manager.transform.position.z));



    }
}
