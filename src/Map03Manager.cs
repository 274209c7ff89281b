/*
 * Handles the third map's ambience and reset. Update starts the atmos event and three room tones
 * when startSound's zone is active, and stops them when stopSound's zone is active. atmosIsPlaying
 * keeps each switch to one call. ResetToInit returns the cubes to their spawns only after the
 * puzzle is complete; before that, it calls the puzzle's own reset.
 */
using UnityEngine;

public class Map03Manager : MonoBehaviour
{
    public Transform redCube;
    public Transform blueCube;

    [Space(5)]
    public Transform redCubeSpawn;
    public Transform blueCubeSpawn;

    [Space(5)]
    public SequencerX5Manager puzzle;

    [Header("Sound")]
    [FMODUnity.EventRef]
    public string atmosEvent;
    FMOD.Studio.EventInstance atmosInstance;
    private bool atmosIsPlaying;

    [Space(5)]
    public SoundPlayer roomTone01;
    public SoundPlayer roomTone02;
    public SoundPlayer roomTone03;

    public TriggerZoneBool startSound;
    public TriggerZoneBool stopSound;

    void Start()
    {
        atmosInstance = FMODUnity.RuntimeManager.CreateInstance(atmosEvent);

    }

    void Update()
    {
        if (atmosIsPlaying == false && startSound.triggerActive == true)
        {
            atmosInstance.start();
            roomTone01.PlayDynamicPos();
            roomTone02.PlayDynamicPos();
            roomTone03.PlayDynamicPos();
            atmosIsPlaying = true;
        }

        // If both zones are active at once, the sound starts and stops in the same frame.
        if (atmosIsPlaying == true && stopSound.triggerActive == true)
        {
            atmosInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            roomTone01.StopDynamicPosPlay();
            roomTone02.StopDynamicPosPlay();
            roomTone03.StopDynamicPosPlay();
            atmosIsPlaying = false;
        }
    }

    public void ResetToInit()
    {
        if (puzzle.puzzleComplete == true)
        {
            redCube.position = redCubeSpawn.position;
            redCube.rotation = redCubeSpawn.rotation;

            blueCube.position = blueCubeSpawn.position;
            blueCube.rotation = blueCubeSpawn.rotation;
        }
        else
        {
            puzzle.ResetToInit();
        }
    }

    void OnDestroy()
    {
        atmosInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        atmosInstance.release();
    }
}
