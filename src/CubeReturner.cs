/*
 * Gives a physics cube a positional wind loop that starts once it falls below a set height, and
 * sends it back to a fixed transform after it touches an object tagged Deadly. Update keeps the
 * wind's 3D position on the cube every frame. The collision stops the wind, plays an impact sound
 * and starts a delayed reset.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubeReturner : MonoBehaviour {

    [Space(5)]
    public Transform returnTo;
    public float returnAfterSecs;
    [Space(5)]

    public float StartWindSoundBelow;
    SoundManager audioManager;
    FMOD.Studio.EventInstance windInstance;
    bool windIsPlaying = false;
    public bool componentIsActive = true;



    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindWithTag("SoundBank").GetComponent<SoundManager>();
        windInstance = FMODUnity.RuntimeManager.CreateInstance(audioManager.cubeWindEvent);
    }

    // Update is called once per frame
    void Update()
    {
        if(transform.position.y < StartWindSoundBelow && !windIsPlaying) {
            windInstance.start();
            windIsPlaying = true;
        }
        // Clearing the flag once the cube is back above y = 5 lets the wind start again on its
        // next fall.
        if (windIsPlaying && transform.position.y > 5f) windIsPlaying = false;

        FMOD.ATTRIBUTES_3D windPos = FMODUnity.RuntimeUtils.To3DAttributes(transform.position);
        windInstance.set3DAttributes(windPos);
    }

    void OnCollisionEnter(Collision collision) {
        if (componentIsActive && collision.gameObject.tag == "Deadly") {
            FMODUnity.RuntimeManager.PlayOneShot(audioManager.CubeLoudImpactEvent, transform.position);
            StartCoroutine(ReturnAfter(returnAfterSecs));
            windInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        }
    } 

    IEnumerator ReturnAfter(float time) {
        yield return new WaitForSeconds(time);
        transform.position = returnTo.position;
        transform.rotation = returnTo.rotation;

    }
}
