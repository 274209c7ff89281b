/*
 * Central FMOD audio hub that other scripts call to drive mixer snapshots, narrator voice lines,
 * 2D and 3D ambience loops and the active listener. Start must run first: it builds each stored
 * EventInstance from its inspector event path and parks the voice and 3D instances at the start
 * speaker. After that, the public Play and Stop methods only start, stop, move or set parameters
 * on those stored handles. Events with no stored instance are fired as one-shots, which cannot be
 * stopped or given parameters afterwards. Some handles are shared between methods, notably the
 * first 3D ambience, so starting or stopping one feature can affect another.
 */
using System.Collections;
using FMODUnity;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    /// <summary>
    /// The Range attribute only limits the inspector slider; Update overwrites this value every
    /// frame by easing it toward desiredRoomSize, so a manual edit is pulled back toward the
    /// target.
    /// </summary>
    [Range(0f, 10f)] 
    public float roomSize;
    public float desiredRoomSize;
    /// <summary>
    /// This is an interpolation factor applied each frame, not a duration: Mathf.Lerp clamps it to
    /// 0..1, where 0 freezes roomSize and 1 snaps it to the target in a single frame.
    /// </summary>
    public float roomSizeLerpTime;

    [Header("Listeners")]
    public StudioListener playerListener;
    public StudioListener boatListener;

    [Header("Snapshots")]
    [FMODUnity.EventRef()]
    public string fadeSnapEvent;
    /// <summary>
    /// Snapshot handles are kept so that a later stop call can release the snapshot that the
    /// matching start applied.
    /// </summary>
    FMOD.Studio.EventInstance fadeSnapInstance;

    [FMODUnity.EventRef()]
    public string cutSnapEvent;
    FMOD.Studio.EventInstance cutSnapInstance;

    [FMODUnity.EventRef()]
    public string startMuteSnapEvent;
    FMOD.Studio.EventInstance startMuteSnapInstance;

    [FMODUnity.EventRef()]
    public string outroSnapEvent;
    FMOD.Studio.EventInstance outroSnapInstance;

    /// <summary>
    /// These snapshot paths have no stored instance and are only fired through PlayOneShot, so this
    /// class keeps no handle to stop them.
    /// </summary>
    [FMODUnity.EventRef()]
    public string sailingSnap;
    [FMODUnity.EventRef()]
    public string outsideAtmosCreditsSnap;

    
    [Header("2D Ambience")]
    [FMODUnity.EventRef()]
    public string Hallway2DAmbEvent;
    FMOD.Studio.EventInstance Hallway2DAmbInstance;

    [FMODUnity.EventRef()]
    public string Largehall01AmbEvent;
    FMOD.Studio.EventInstance Largehall01AmbInstance;

    [FMODUnity.EventRef()]
    public string hallway2DAmbEvent;
    FMOD.Studio.EventInstance hallway2DAmbInstance;
    /// <summary>
    /// Guards the Hallway2D ambience so that repeated PlayHalwayAmbience calls do not restart it,
    /// and StopHallwayAmbience only stops it after it was started; no other ambience here has such
    /// a flag.
    /// </summary>
    bool hallwayAtmosPlaying;

    [FMODUnity.EventRef()]
    public string largehall02AmbEvent;
    FMOD.Studio.EventInstance largehall02AmbInstance;

    [FMODUnity.EventRef()]
    public string outsideAtmosEvent;
    FMOD.Studio.EventInstance outsideAtmosInstance;
    /// <summary>
    /// Handle to the Progress parameter of the outside atmosphere. It is only fetched in
    /// PlayOutsideAtmos, so SetOutsideProgress has to be called after that.
    /// </summary>
    FMOD.Studio.ParameterInstance outsideAtmosProgress;

    [FMODUnity.EventRef()]
    public string factoryAtmosEvent;
    FMOD.Studio.EventInstance factoryAtmosInstance;

    [FMODUnity.EventRef()]
    public string tubeEvent;
    FMOD.Studio.EventInstance tubeInstance;

    [FMODUnity.EventRef()]
    public string tubeImpactEvent;

    [Header("3d Ambience")]
    [FMODUnity.EventRef()]
    public string ambience3D01Event;
    FMOD.Studio.EventInstance ambience3d01Instance;
    /// <summary>
    /// Only this object's transform position is read, at the moment Play3DAmbience01 runs.
    /// </summary>
    public LocateSpeaker ambience01Position;

    [FMODUnity.EventRef()]
    public string factory3DAtmosEvent;
    FMOD.Studio.EventInstance factory3DAtmosInstance;
    public LocateSpeaker factory3DPos;
    /// <summary>
    /// Second factory position: PlayFactoryAtmos moves the shared ambience3d01Instance here instead
    /// of using an instance of its own.
    /// </summary>
    public LocateSpeaker factory3dPos02;

    [Header("Speaker")]
    [FMODUnity.EventRef()]
    public string startSpeakEvent;
    /// <summary>
    /// Default narrator position. Start places the stored voice and 3D instances here, and the
    /// start and transporter one-shots play from here.
    /// </summary>
    public Transform startSpeakPos;

    [FMODUnity.EventRef()]
    public string nameChoosenEvent;
    FMOD.Studio.EventInstance nameChoosenInstance;

    [FMODUnity.EventRef()]
    public string transporterEnRouteEvent;

    [FMODUnity.EventRef()]
    public string getInsideTransporterEvent;

    [FMODUnity.EventRef()]
    public string hallwaySpeakEvent;
    FMOD.Studio.EventInstance hallwaySpeakInstance;
    public Transform hallwaySpeakerPos;

    [FMODUnity.EventRef()]
    public string map01EnterSpeakEvent;
    public Transform map01SpeakerPos;

    [FMODUnity.EventRef()]
    public string map01ForgotCubeEvent;
    FMOD.Studio.EventInstance map01ForgotInstance;

    [FMODUnity.EventRef()]
    public string map01CompleteEvent;
    public LocateSpeaker midway01Speaker;


    [FMODUnity.EventRef()]
    public string map02EnterEvent;
    public LocateSpeaker map02SpeakerPos;

    [FMODUnity.EventRef()]
    public string map02CompleteEvent;
    FMOD.Studio.EventInstance map02CompleteInstance;
    public LocateSpeaker midway02Speaker;


    [FMODUnity.EventRef()]
    public string map03EnterEvent;
    public LocateSpeaker map03SpeakerPos;

    [FMODUnity.EventRef()]
    public string map03WrongSeqEvent;

    [FMODUnity.EventRef()]
    public string map03CorrectSeqEvent;

    [FMODUnity.EventRef()]
    public string map03CompleteEvent;

    [FMODUnity.EventRef()]
    public string map04PreEvent;
    FMOD.Studio.EventInstance map04PreInstance;
    public LocateSpeaker map04PreSpeakerPos;

    [FMODUnity.EventRef()]
    public string map04PostEvent;
    FMOD.Studio.EventInstance map04PostInstance;
    public LocateSpeaker map04PostSpeakerPos;


    [FMODUnity.EventRef()]
    public string map05EnterEvent;
    public LocateSpeaker map05SpeakerPos;

    [FMODUnity.EventRef()]
    public string map05puzzle01CompleteEvent;

    [FMODUnity.EventRef()]
    public string map05PointAtWindowEvent;

    [FMODUnity.EventRef()]
    public string map05StopItEvent;
    FMOD.Studio.EventInstance map05StopItInstance;

    [FMODUnity.EventRef()]
    public string map05OrangeCubeHitEvent;

    [FMODUnity.EventRef()]
    public string map05TroubleEvent;

    [FMODUnity.EventRef()]
    public string map05IfStopEvent;

    [FMODUnity.EventRef()]
    public string map05AlarmEvent;

    [FMODUnity.EventRef()]
    public string map05ComeBackEvent;
    FMOD.Studio.EventInstance map05ComeBackInstance;

    [Header("Sliding Doors")]
    [Header("---Sound Banks----")]

    [FMODUnity.EventRef()]
    public string leftDoorEvent;

    [FMODUnity.EventRef()]
    public string rightDoorEvent;

    [FMODUnity.EventRef()]
    public string doorSlamEvent;

    [Header("Pressure Button")]
    [FMODUnity.EventRef()]
    public string buttonEvent;

    [FMODUnity.EventRef()]
    public string buttonImpactEvent;

    [FMODUnity.EventRef()]
    public string buttonUpEvent;

    [FMODUnity.EventRef()]
    public string altEnter;
    
    [FMODUnity.EventRef()]
    public string altEnter02;

    [Header("Cube Rigidbody")]
    [FMODUnity.EventRef()]
    public string cubeImpactEvent;

    [FMODUnity.EventRef()]
    public string cubeFrictionEvent;

    [FMODUnity.EventRef()]
    public string cubeStopEvent;

    [FMODUnity.EventRef()]
    public string CubeLoudImpactEvent;

    [FMODUnity.EventRef()]
    public string cubeWindEvent;


    [Header("Computer Keys")]
    [FMODUnity.EventRef()]
    public string highKeyDownEvent;

    [FMODUnity.EventRef()]
    public string highKeyUpEvent;

    [FMODUnity.EventRef()]
    public string midKeyDownEvent;

    [FMODUnity.EventRef()]
    public string midKeyUpEvent;

    [FMODUnity.EventRef()]
    public string lowKeyDownEvent;

    [FMODUnity.EventRef()]
    public string lowKeyUpEvent;


    [Header("Sequencer Tones")]
    [FMODUnity.EventRef()]
    public string seq01A;

    [FMODUnity.EventRef()]
    public string seq01Q;

    [FMODUnity.EventRef()]
    public string seq02A;

    [FMODUnity.EventRef()]
    public string seq02Q;

    [FMODUnity.EventRef()]
    public string seq03A;
    
    [FMODUnity.EventRef()]
    public string seq03Q;

    [FMODUnity.EventRef()]
    public string seq04A;

    [FMODUnity.EventRef()]
    public string seq04Q;

    [FMODUnity.EventRef()]
    public string seq05A;

    [FMODUnity.EventRef()]
    public string seq05Q;



    /// <summary>
    /// Creates the stored instances without playing any of them. The handles are only set once this
    /// has run, so calls from other scripts into this class must come after Start.
    /// </summary>
    void Start()
    {
        fadeSnapInstance = FMODUnity.RuntimeManager.CreateInstance(fadeSnapEvent);
        cutSnapInstance = FMODUnity.RuntimeManager.CreateInstance(cutSnapEvent);
        startMuteSnapInstance = FMODUnity.RuntimeManager.CreateInstance(startMuteSnapEvent);
        outroSnapInstance = FMODUnity.RuntimeManager.CreateInstance(outroSnapEvent);
        nameChoosenInstance = FMODUnity.RuntimeManager.CreateInstance(nameChoosenEvent);
        hallwaySpeakInstance = FMODUnity.RuntimeManager.CreateInstance(hallwaySpeakEvent);
        map01ForgotInstance = FMODUnity.RuntimeManager.CreateInstance(map01ForgotCubeEvent);
        map02CompleteInstance = FMODUnity.RuntimeManager.CreateInstance(map02CompleteEvent);
        map04PreInstance = FMODUnity.RuntimeManager.CreateInstance(map04PreEvent);
        map04PostInstance = FMODUnity.RuntimeManager.CreateInstance(map04PostEvent);
        map05StopItInstance = FMODUnity.RuntimeManager.CreateInstance(map05StopItEvent);
        map05ComeBackInstance = FMODUnity.RuntimeManager.CreateInstance(map05ComeBackEvent);
        Hallway2DAmbInstance = FMODUnity.RuntimeManager.CreateInstance(Hallway2DAmbEvent);
        Largehall01AmbInstance = FMODUnity.RuntimeManager.CreateInstance(Largehall01AmbEvent);
        largehall02AmbInstance = FMODUnity.RuntimeManager.CreateInstance(largehall02AmbEvent);
        hallway2DAmbInstance = FMODUnity.RuntimeManager.CreateInstance(hallway2DAmbEvent);
        outsideAtmosInstance = FMODUnity.RuntimeManager.CreateInstance(outsideAtmosEvent);
        ambience3d01Instance = FMODUnity.RuntimeManager.CreateInstance(ambience3D01Event);
        factoryAtmosInstance = FMODUnity.RuntimeManager.CreateInstance(factoryAtmosEvent);
        factory3DAtmosInstance = FMODUnity.RuntimeManager.CreateInstance(factory3DAtmosEvent);
        tubeInstance = FMODUnity.RuntimeManager.CreateInstance(tubeEvent);

        // To3DAttributes on the Transform captures its current placement once. The instances do
        // not follow startSpeakPos afterwards, which is why several Play methods reposition an
        // instance before starting it.
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(startSpeakPos);
        nameChoosenInstance.set3DAttributes (pos);
        hallwaySpeakInstance.set3DAttributes (pos);
        map01ForgotInstance.set3DAttributes (pos);
        map02CompleteInstance.set3DAttributes(pos);
        map04PreInstance.set3DAttributes (pos);
        map04PostInstance.set3DAttributes (pos);
        map05StopItInstance.set3DAttributes (pos);
        map05ComeBackInstance.set3DAttributes (pos);
        // The two 3D ambience instances are also parked at the start speaker here;
        // Play3DAmbience01 and PlayFactoryAtmos move them before they start.
        ambience3d01Instance.set3DAttributes(pos);
        factory3DAtmosInstance.set3DAttributes(pos);

    }


    // Update is called once per frame
    void Update()
    {
        // Each frame closes a fixed fraction of the remaining gap. With roomSize 0, a target of 10
        // and a factor of 0.1, the value goes 1, 1.9, 2.71 and approaches 10 without a fixed end
        // time; the pace therefore depends on the frame rate.
        roomSize = Mathf.Lerp(roomSize, desiredRoomSize, roomSizeLerpTime);
    }

    /// <summary>
    /// Starting the snapshot instance applies its mixer changes, and FadeIn stops the same instance
    /// with a fade, so the two calls work as a pair; a second FadeOut while the snapshot is active
    /// restarts it.
    /// </summary>
    public void FadeOut() {
        fadeSnapInstance.start();
    }    
    
    public void FadeIn() {
        fadeSnapInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Works like the fade snapshot pair but on its own instance, so fade and cut can be active at
    /// the same time without affecting each other.
    /// </summary>
    public void CutOut() {
        cutSnapInstance.start();
    }    
    
    public void CutIn() {
        cutSnapInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Whatever this snapshot mutes stays muted until StartGame stops the same instance.
    /// </summary>
    public void StartMute() {
        startMuteSnapInstance.start();
    }

    public void StartGame() {
        startMuteSnapInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    /// <summary>
    /// Pushes the chosen name index into the name parameter of the eight stored voice instances, so
    /// lines played later through them use it. One-shot voice lines are created fresh and never
    /// receive it. Calling this again simply overwrites the value.
    /// </summary>
    public void SetNameValue(int i) {
        nameChoosenInstance.setParameterValue("name",i);
        hallwaySpeakInstance.setParameterValue("name", i);
        map01ForgotInstance.setParameterValue("name", i);
        map02CompleteInstance.setParameterValue("name", i);
        map04PreInstance.setParameterValue("name",i);
        map04PostInstance.setParameterValue("name",i);
        map05StopItInstance.setParameterValue("name",i);
        map05ComeBackInstance.setParameterValue("name",i);
    }

    public void PlayStartSpeak() {
        // Fire-and-forget at the start speaker's current position; no handle is kept, so this line
        // cannot be stopped or given the name parameter.
        FMODUnity.RuntimeManager.PlayOneShot(startSpeakEvent, startSpeakPos.position);
    }
    public void PlayNameChoosen() {
        // Plays at the startSpeakPos placement set in Start, because this method never moves the
        // instance.
        nameChoosenInstance.start();
    }

    public void PlayTransporterEnRoute() {
        FMODUnity.RuntimeManager.PlayOneShot(transporterEnRouteEvent, startSpeakPos.position);
    }

    public void PlayGetInsideTransporter() {
        FMODUnity.RuntimeManager.PlayOneShot(getInsideTransporterEvent, startSpeakPos.position);
    }

    /// <summary>
    /// This is a coroutine and only runs through StartCoroutine. It waits 0.2 s of scaled time,
    /// then moves the voice to the hallway speaker before starting it, so the line does not play
    /// from the start position set in Start.
    /// </summary>
    IEnumerator PlayHallWaySpeak() {
        yield return new WaitForSeconds(0.2f);
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(hallwaySpeakerPos.position);
        hallwaySpeakInstance.set3DAttributes(pos);
        hallwaySpeakInstance.start();
    }

    public void PlayMap01Enter() {
        FMODUnity.RuntimeManager.PlayOneShot(map01EnterSpeakEvent, map01SpeakerPos.position);
    }

    /// <summary>
    /// Moves the stored instance to the map01 speaker and starts it, so the line carries the name
    /// parameter; calling this again restarts the line.
    /// </summary>
    public void PlayForgotCube() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(map01SpeakerPos.position);
        map01ForgotInstance.set3DAttributes(pos);
        map01ForgotInstance.start();
    }

    public void PlayMap01Complete() {
        FMODUnity.RuntimeManager.PlayOneShot(map01CompleteEvent, midway01Speaker.transform.position);
    }

    public void PlayMap02Enter() {
        FMODUnity.RuntimeManager.PlayOneShot(map02EnterEvent, map02SpeakerPos.transform.position);
    }

    public void PlayMap02Complete() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(midway02Speaker.transform.position);
        map02CompleteInstance.set3DAttributes(pos);
        map02CompleteInstance.start();
    }

    public void PlayMap03Enter() {
        FMODUnity.RuntimeManager.PlayOneShot(map03EnterEvent, map03SpeakerPos.transform.position);
    }

    public void PlayWrongSeq() {
        FMODUnity.RuntimeManager.PlayOneShot(map03WrongSeqEvent, map03SpeakerPos.transform.position);
    }

    public void PlayCorrectSeq() {
        FMODUnity.RuntimeManager.PlayOneShot(map03CorrectSeqEvent, map03SpeakerPos.transform.position);
    }

    public void PlayMap03Complete() {
        // This line plays at the map04 pre-speaker position rather than at a map03 speaker.
        FMODUnity.RuntimeManager.PlayOneShot(map03CompleteEvent, map04PreSpeakerPos.transform.position);
    }

    public void PlayMap04Pre() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(map04PreSpeakerPos.transform.position);
        map04PreInstance.set3DAttributes(pos);
        map04PreInstance.start();
    }

    public void PlayMap04Post() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(map04PostSpeakerPos.transform.position);
        map04PostInstance.set3DAttributes(pos);
        map04PostInstance.start();
    }

    public void PlayMap05Enter() {
        FMODUnity.RuntimeManager.PlayOneShot(map05EnterEvent, map05SpeakerPos.transform.position);
    }

    public void PlayWrongSeqMap05() {
        // Reuses the map03 wrong-sequence event but plays it from the map05 speaker.
        FMODUnity.RuntimeManager.PlayOneShot(map03WrongSeqEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05CorrectSeqMap05() {
        // Both one-shots start in the same frame at the same position, so the correct-sequence
        // sound and the puzzle line overlap instead of playing in turn.
        FMODUnity.RuntimeManager.PlayOneShot(map03CorrectSeqEvent, map05SpeakerPos.transform.position);
        FMODUnity.RuntimeManager.PlayOneShot(map05puzzle01CompleteEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05PointAtWindow() {
        FMODUnity.RuntimeManager.PlayOneShot(map05PointAtWindowEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05StopIt() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(map05SpeakerPos.transform.position);
        map05StopItInstance.set3DAttributes(pos);
        map05StopItInstance.start();
    }

    public void PlayMap05OrangeCubeHit() {
        FMODUnity.RuntimeManager.PlayOneShot(map05OrangeCubeHitEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05Trouble() {
        FMODUnity.RuntimeManager.PlayOneShot(map05TroubleEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05IfStop() {
        FMODUnity.RuntimeManager.PlayOneShot(map05IfStopEvent, map05SpeakerPos.transform.position);
    }

    public void PlayMap05Alarm() {
        FMODUnity.RuntimeManager.PlayOneShot(map05AlarmEvent, map05SpeakerPos.transform.position);
    }

    /// <summary>
    /// Like PlayHallWaySpeak, this is a coroutine: it waits 0.1 s, then moves the line to the map05
    /// speaker and starts it.
    /// </summary>
    IEnumerator PlayMap05ComeBack() {
        yield return new WaitForSeconds(0.1f);
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(map05SpeakerPos.transform.position);
        map05ComeBackInstance.set3DAttributes(pos);
        map05ComeBackInstance.start();
    }

    public void PlayHalwayAmbience() {
        if(!hallwayAtmosPlaying) {
            Hallway2DAmbInstance.start();
            hallwayAtmosPlaying = true;
        }
    }

    public void StopHallwayAmbience() {
        if (hallwayAtmosPlaying) {
            Hallway2DAmbInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            hallwayAtmosPlaying = false;
        }
    }

    /// <summary>
    /// Selects hall 1 or 2, and any other value does nothing; starting a hall that is already
    /// playing restarts it.
    /// </summary>
    public void Play2DLargeHall(int i) {
        switch (i) {
            case (1):
                Largehall01AmbInstance.start(); break;
            case (2):
                largehall02AmbInstance.start(); break;
        }
    }

    public void Stop2DLargeHall(int i) {
        switch (i) {
            case (1):
                Largehall01AmbInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT); break;
            case (2):
                largehall02AmbInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT); break;
        }
    }

    public void PlayHallway2D() {
        hallway2DAmbInstance.start();
    }

    public void StopHallway2D() {
        hallway2DAmbInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void PlayOutsideAtmos() {
        // Fetches and stores the parameter handle, then resets Progress to 0 before starting, so
        // each play begins from the start of the progression instead of the last value set.
        outsideAtmosInstance.getParameter("Progress", out outsideAtmosProgress);
        outsideAtmosProgress.setValue(0);
        outsideAtmosInstance.start();
    }

    public void Play3DAmbience01() {
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(ambience01Position.transform.position);
        ambience3d01Instance.set3DAttributes(pos);
        ambience3d01Instance.start();
    }

    /// <summary>
    /// Starts three layers: the 2D factory bed, the factory 3D emitter, and the shared
    /// ambience3d01Instance moved to factory3dPos02. Because that last instance is shared, a
    /// running Play3DAmbience01 sound jumps to the factory position and restarts, and
    /// StopFactoryAtmos or Stop3DAmbience01 silence it for both uses.
    /// </summary>
    public void PlayFactoryAtmos() {
        factoryAtmosInstance.start();
        var pos = FMODUnity.RuntimeUtils.To3DAttributes(factory3DPos.transform.position);
        factory3DAtmosInstance.set3DAttributes(pos);
        factory3DAtmosInstance.start();
        pos = FMODUnity.RuntimeUtils.To3DAttributes(factory3dPos02.transform.position);
        ambience3d01Instance.set3DAttributes(pos);
        ambience3d01Instance.start();
    }

    public void StopFactoryAtmos() {
        factoryAtmosInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        factory3DAtmosInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        ambience3d01Instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
    /// <summary>
    /// This also silences the second factory layer, since it is the same instance.
    /// </summary>
    public void Stop3DAmbience01() {
        ambience3d01Instance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void PlayTube() {
        tubeInstance.start();
    }

    public void StopTube() {
        // The impact one-shot has no position argument and fires as the tube loop begins its
        // fade-out.
        FMODUnity.RuntimeManager.PlayOneShot(tubeImpactEvent);
        tubeInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void StopOutsideAtmos() {
        outsideAtmosInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    public void SetOutsideProgress(float target) {
        // The value goes to FMOD unchanged, with no clamping here.
        outsideAtmosProgress.setValue(target);
    }

    public void PlaySailingSnap() {
        FMODUnity.RuntimeManager.PlayOneShot(sailingSnap);
    }
    public void PlayOutsideCreditsSnap() {
        FMODUnity.RuntimeManager.PlayOneShot(outsideAtmosCreditsSnap);
    }

    public void ChangeListenerToBoat() {
        // The player listener is disabled before the boat listener is enabled, so the two are not
        // active together; nothing in this class switches back.
        playerListener.enabled = false;
        boatListener.enabled = true;
    }

    public void PlayOutroSnap() {
        // Starts the outro snapshot; there is no matching stop call in this class.
        outroSnapInstance.start();
    }
}
