/*
 * Plays a single FMOD event for a scene object, either as a fire-and-forget one-shot or as a
 * tracked instance that follows the object. PlayDynamicPos creates and starts the instance and
 * sets loopIsPlaying, which makes Update copy this object's position into the instance every frame
 * until StopDynamicPosPlay stops and releases it.
 */
using FMODUnity;
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    [FMODUnity.EventRef()]
    public string soundEvent;
    private FMOD.Studio.EventInstance soundInstance;
    public Transform pos;
    private FMOD.ATTRIBUTES_3D posAttribute;
    private bool loopIsPlaying;
    private bool soundLoaded;
    
    public void PlayOneShotSound() {

        // Falls back to this object's own position when pos is not assigned; the tracked path
        // below ignores pos and always uses this object's transform.
        if (pos == null) {
            FMODUnity.RuntimeManager.PlayOneShot(soundEvent, transform.position);
        }
        else {
            FMODUnity.RuntimeManager.PlayOneShot(soundEvent, pos.position);
        }
    }
    
    
    void Update()
    {
        if (loopIsPlaying) {
            posAttribute = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
            soundInstance.set3DAttributes(posAttribute);
        }
    }


    public void PlayDynamicPos() {
        soundInstance = FMODUnity.RuntimeManager.CreateInstance(soundEvent);
        posAttribute = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        soundInstance.set3DAttributes(posAttribute);
        soundLoaded = true;
        soundInstance.start();
        loopIsPlaying = true;
    }

    public void StopDynamicPosPlay() {
        soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        soundInstance.release();
        loopIsPlaying = false;
    }

    /// <summary>
    /// Stops and releases the loop if one was ever created, so it does not outlive the object.
    /// </summary>
    private void OnDestroy() {
        if (soundLoaded == true) {
            soundInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            soundInstance.release();
        }
    }
}
