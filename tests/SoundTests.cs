/*
 * Exercises the sound, music and prop scripts in a fresh scene. The constructor loads the scene,
 * takes the sound bank's SoundManager and the MusicManager on the same object, lays a floor and
 * places the player at z -20. Tests put trigger boxes in a row at z 10 with Zone and drive the
 * player through them with Visit. Assertions read the recorded FMOD instances and one-shots by
 * event path: whether they play, how often they started, their positions and their parameter
 * values.
 */
using System.Linq;
using FMODUnity;
using UnityEngine;
using Xunit;

public class SoundTests
{
    /// <summary>
    /// xUnit builds a new instance for each Fact, so every test gets its own scene, sound bank and
    /// player from the constructor.
    /// </summary>
    readonly SoundManager sound;
    readonly MusicManager music;
    readonly PlayerMovement player;

    public SoundTests()
    {
        Host.NewScene("SampleScene");
        sound = Play.SoundBank();
        music = sound.GetComponent<MusicManager>();
        Play.Floor();
        player = Play.Player(0, 0, -20);
    }

    /// <summary>
    /// Places a 2×2×2 box at (x, 1, z) and adds T to it, so Zone&lt;T&gt;(5) sits at (5, 1, 10),
    /// far from the player's start at z -20.
    /// </summary>
    T Zone<T>(float x, float z = 10) where T : MonoBehaviour
        => Play.Box("Zone", new Vector3(x, 1, z), new Vector3(2, 2, 2)).gameObject.AddComponent<T>();

    /// <summary>
    /// Moving the player in and then back out gives the zone one entry and one exit. Calling it
    /// twice is how the tests check that a trigger acts only once.
    /// </summary>
    void Visit(Component zone)
    {
        player.transform.position = zone.transform.position;
        Play.Seconds(0.05f);
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.05f);
    }

    // Room size, snapshots, ambiences and announcer lines through the triggers.
    [Fact]
    public void MixFollowsTheZonesSnapshotsAndLines()
    {
        // The room size must settle on 8 within the 0.3 s after the visit, with one decimal of
        // tolerance.
        sound.roomSizeLerpTime = 0.5f;
        ReverbZoneTrigger large = Zone<ReverbZoneTrigger>(0);
        large.roomSizeOnTriggerEnter = 8;
        ReverbZoneTrigger keep = Zone<ReverbZoneTrigger>(5);
        // With targetCurrent set, the trigger records the room size it finds on entry instead of
        // applying its own.
        keep.targetCurrent = true;
        HallwayAtmosTrigger hallOn = Zone<HallwayAtmosTrigger>(10);
        hallOn.audioManager = sound;
        HallwayAtmosTrigger hallOff = Zone<HallwayAtmosTrigger>(15);
        hallOff.audioManager = sound;
        hallOff.turnOff = true;
        EnterStartCoroutine speak = Zone<EnterStartCoroutine>(20);
        speak.methodName = "PlayHallWaySpeak";
        sound.hallwaySpeakerPos.position = new Vector3(1, 2, 3);
        Play.Frame();

        Visit(large);
        Play.Seconds(0.2f);
        Assert.Equal(8f, sound.roomSize, 1);
        // The room size is near 8 and the target is now 2. Entering keep must capture a value
        // strictly between them and make that the new desired size.
        sound.desiredRoomSize = 2;
        Play.Frame();
        Visit(keep);
        Assert.InRange(keep.roomSizeOnTriggerEnter, 2.1f, 7.9f);
        Assert.Equal(keep.roomSizeOnTriggerEnter, sound.desiredRoomSize);

        Visit(hallOn);
        // A second entry while the ambience plays must not start it again; starts stays 1.
        Visit(hallOn);
        Assert.Equal(1, Play.Instance("Hallway2DAmbEvent").starts);
        Assert.True(Play.Playing("Hallway2DAmbEvent"));
        Visit(hallOff);
        Assert.False(Play.Playing("Hallway2DAmbEvent"));

        // This cube lands at (20, 1, 10), inside the speak zone. The line must still be silent
        // until the player itself visits.
        PuzzleTests.Cube(20, 1, 10);
        Play.Seconds(0.3f);
        Assert.False(Play.Playing("hallwaySpeakEvent"));
        Visit(speak);
        Play.Seconds(0.2f);
        Assert.True(Play.Playing("hallwaySpeakEvent"));
        // The line plays at hallwaySpeakerPos, which was set to (1, 2, 3) before the first frame.
        Assert.Equal(new Vector3(1, 2, 3), Play.Instance("hallwaySpeakEvent").position);
        Visit(speak);
        Play.Seconds(0.2f);
        Assert.Equal(1, Play.Instance("hallwaySpeakEvent").starts);

        // One call sets the "name" parameter to 3 on every one of the eight announcer instances
        // listed below.
        sound.SetNameValue(3);
        string[] announcers = { "nameChoosenEvent", "hallwaySpeakEvent", "map01ForgotCubeEvent", "map02CompleteEvent",
            "map04PreEvent", "map04PostEvent", "map05StopItEvent", "map05ComeBackEvent" };
        Assert.All(announcers, path => Assert.Equal(3f, Play.Instance(path).parameters["name"]));
        sound.map01SpeakerPos.position = new Vector3(4, 5, 6);
        sound.PlayForgotCube();
        Assert.Equal(new Vector3(4, 5, 6), Play.Instance("map01ForgotCubeEvent").position);
    }

    [Fact]
    public void SnapshotsStartAndStopAndTheFactoryPlaysAtItsSpeakers()
    {
        Play.Frame();
        sound.FadeOut();
        sound.CutOut();
        sound.StartMute();
        sound.PlayOutroSnap();
        // Each of the four snapshot calls leaves its event playing.
        Assert.True(Play.Playing("fadeSnapEvent") && Play.Playing("cutSnapEvent") && Play.Playing("startMuteSnapEvent") && Play.Playing("outroSnapEvent"));
        sound.FadeIn();
        sound.CutIn();
        sound.StartGame();
        // The outro snapshot is left out here; only the three paired calls are checked for
        // stopping.
        Assert.False(Play.Playing("fadeSnapEvent") || Play.Playing("cutSnapEvent") || Play.Playing("startMuteSnapEvent"));

        // The two 3D factory layers take their x from separate speaker transforms, 1 and 2.
        sound.factory3DPos.transform.position = new Vector3(1, 0, 0);
        sound.factory3dPos02.transform.position = new Vector3(2, 0, 0);
        sound.PlayFactoryAtmos();
        Assert.True(Play.Playing("factoryAtmosEvent"));
        Assert.Equal(1f, Play.Instance("factory3DAtmosEvent").position.x);
        Assert.Equal(2f, Play.Instance("ambience3D01Event").position.x);
        Assert.True(Play.Playing("ambience3D01Event"));
        sound.StopFactoryAtmos();
        Assert.False(Play.Playing("factoryAtmosEvent") || Play.Playing("factory3DAtmosEvent") || Play.Playing("ambience3D01Event"));

        // A plain method named on the trigger is called once.
        EnterStartCoroutine tube = Zone<EnterStartCoroutine>(0);
        tube.methodName = "PlayTube";
        Visit(tube);
        Visit(tube);
        // A method named on EnterStartCoroutine runs only on the first of the two visits.
        Assert.Equal(1, Play.Instance("tubeEvent").starts);
    }

    [Fact]
    public void SoundPlayerPlaysOneShotsAndALoopThatFollowsAndStops()
    {
        // With no pos set, the first one-shot plays at the speaker's own x of 1. Once pos is set,
        // the next one plays at x 5, and the recorded order must be 1 then 5.
        SoundPlayer player1 = Play.Make<SoundPlayer>("Speaker", 1, 1, 1);
        player1.soundEvent = "speaker";
        player1.PlayOneShotSound();
        player1.pos = Play.Make<Transform>("Pos", 5, 5, 5);
        player1.PlayOneShotSound();
        Assert.Equal(new[] { 1f, 5f }, FmodRecord.oneShots.Where(s => s.path == "speaker").Select(s => s.position.x));
        player1.PlayDynamicPos();
        // The looping instance follows the speaker after one frame, so its x becomes 7.
        player1.transform.position = new Vector3(7, 0, 0);
        Play.Frame();
        Assert.True(Play.Playing("speaker"));
        Assert.Equal(7f, Play.Instance("speaker").position.x);
        player1.StopDynamicPosPlay();
        Assert.False(Play.Playing("speaker"));
        player1.PlayDynamicPos();
        // Destroying the speaker's object must also stop its loop.
        Object.Destroy(player1.gameObject);
        Play.Frame();
        Assert.False(Play.Playing("speaker"));
    }

    // The Map04 music on beat 1 and its progress; escape music; outro; parameters.
    [Fact]
    public void Map04MusicStartsOnBeatOneAndFollowsItsProgress()
    {
        // Entering the start trigger on beat 3 does not start the music. It starts in the first
        // frame where beatCount is 1, with map04Music at 0.
        music.script.gameState = 12;
        music.map04Script.beatCount = 3;
        Play.Enter(music.map04StartTrigger, player);
        Assert.False(music.map04MusicIsPlaying);
        music.map04Script.beatCount = 1;
        Play.Frame();
        Assert.True(music.map04MusicIsPlaying && Play.Playing("musicMap04Event"));
        Assert.Equal(0f, Play.Instance("musicMap04Event").parameters["map04Music"]);
        // Leaving the start trigger before reaching the bass trigger stops the music.
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        Assert.False(music.map04MusicIsPlaying || Play.Playing("musicMap04Event"));

        // The bass trigger lies inside the start trigger; past it the music stays on outside.
        music.map04StartBass.nameOfTag = "Player";
        // The bass trigger gets a trigger collider and the Player tag, then sits on the start
        // trigger. Standing there sets map04Music to 2, and a reset no longer stops the music.
        music.map04StartBass.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        music.map04StartBass.transform.position = player.transform.position = music.map04StartTrigger.transform.position;
        Play.Seconds(0.1f);
        Assert.True(Play.Playing("musicMap04Event"));
        Assert.Equal(2f, Play.Instance("musicMap04Event").parameters["map04Music"]);
        music.ResetToInit();
        Assert.True(Play.Playing("musicMap04Event"));
        // The end trigger moves map04Music to 3.
        Play.Enter(music.map04End, player);
        Assert.True(Play.Playing("musicMap04Event"));
        Assert.Equal(3f, Play.Instance("musicMap04Event").parameters["map04Music"]);
        // With the end trigger gone, ResetToInit stops the music again.
        Object.Destroy(music.map04End.gameObject);
        Play.Seconds(0.1f);
        music.ResetToInit();
        Assert.False(Play.Playing("musicMap04Event"));
    }

    [Fact]
    public void IntroEscapeAndOutroMusicWithTheirParameters()
    {
        Play.Frame();
        music.PlayIntroMusic();
        music.PlayIntroRiser();
        Assert.True(Play.Playing("introMusicEvent") && Play.Playing("introRiserEvent"));
        music.StopIntroMusic();
        Assert.False(Play.Playing("introMusicEvent"));

        // Escape music starts at intensity 0. Its roomSize parameter reads the desired size of 5
        // after 0.05 s.
        music.PlayEscapeMusic();
        sound.roomSizeLerpTime = 1;
        sound.desiredRoomSize = 5;
        Play.Seconds(0.05f);
        FmodRecord.Instance escape = Play.Instance("musicEscapeEvent");
        Assert.True(escape.playing);
        Assert.Equal(0f, escape.parameters["musicIntensity"]);
        Assert.Equal(5f, escape.parameters["roomSize"]);
        // Stopping does not end this instance; it sets musicIntensity to 1 on the same recorded
        // instance.
        music.StopEscapeMusic();
        Assert.Equal(1f, escape.parameters["musicIntensity"]);

        MusicParameterTrigger toEscape = Zone<MusicParameterTrigger>(0);
        // A parameter trigger with the default target changes the escape music's intensity;
        // Outside sends the value to the outro's Progress instead.
        toEscape.setParameterOnTriggerEnter = 4;
        MusicParameterTrigger outside = Zone<MusicParameterTrigger>(5);
        outside.SelectMusic = MusicParameterTrigger.TargetMusic.Outside;
        outside.setParameterOnTriggerEnter = 2;
        EnterStartCoroutine outro = Zone<EnterStartCoroutine>(10);
        outro.methodName = "PlayOutro";
        outro.playMusic = true;
        Play.Frame();
        Visit(toEscape);
        Assert.Equal(4f, escape.parameters["musicIntensity"]);
        Visit(outside);
        Assert.Equal(2f, Play.Instance("outroEvent").parameters["Progress"]);
        // A cube in the outro zone at (10, 1, 10) starts the outro. It is still silent after 2.4 s
        // and playing by 2.6 s.
        PuzzleTests.Cube(10, 1, 10);
        Play.Seconds(2.4f);
        Assert.False(Play.Playing("outroEvent"));
        Play.Seconds(0.2f);
        Assert.True(Play.Playing("outroEvent"));
    }

    // A cube's friction, stop and impact sounds.
    [Fact]
    public void CubeSoundsSlidingStoppingAndImpacts()
    {
        // With drag 3 the cube at rest makes no friction sound. A push to 2.5 units/s gives a
        // diceMoveSpeed between 0.4 and 0.5.
        Rigidbody cube = PuzzleTests.Cube(0, 0.5f, 0);
        cube.drag = 3;
        cube.gameObject.AddComponent<CubeAudioRb>();
        Play.Seconds(0.1f);
        Assert.False(Play.Playing("cubeFrictionEvent"));
        cube.velocity = new Vector3(2.5f, 0, 0);
        Play.Seconds(0.05f);
        Assert.True(Play.Playing("cubeFrictionEvent"));
        Assert.InRange(Play.Instance("cubeFrictionEvent").parameters["diceMoveSpeed"], 0.4f, 0.5f);
        // The loop must end within 3 s, with exactly one stop one-shot at the cube's resting x.
        Assert.True(Play.Until(() => !Play.Playing("cubeFrictionEvent"), 3));
        Assert.Equal(1, Play.OneShots("cubeStopEvent"));
        Assert.Equal(FmodRecord.oneShots.Last(s => s.path == "cubeStopEvent").position.x, cube.position.x, 1);

        Assert.Equal(0, Play.OneShots("cubeImpactEvent"));
        // Without drag, a fall from y 3 gives one impact recorded near floor height, y 0.
        cube.drag = 0;
        cube.position = new Vector3(0, 3, 0);
        Assert.True(Play.Until(() => Play.OneShots("cubeImpactEvent") == 1, 1));
        Assert.Equal(0f, FmodRecord.oneShots.Last(s => s.path == "cubeImpactEvent").position.y, 1);

        // Inside a box tagged Quiet, which spans x 8 to 12, landing adds no impact and sliding
        // starts no friction loop.
        cube.GetComponent<CubeAudioRb>().disableWhenInsideTag = "Quiet";
        Play.Box("Quiet", new Vector3(10, 1, 0), new Vector3(4, 4, 4)).tag = "Quiet";
        cube.position = new Vector3(10, 3, 0);
        Play.Seconds(1f);
        Assert.Equal(1, Play.OneShots("cubeImpactEvent"));
        cube.velocity = new Vector3(2.5f, 0, 0);
        Play.Seconds(0.05f);
        Assert.False(Play.Playing("cubeFrictionEvent"));

        // Sliding into the quiet zone ends the loop, and the stop there is silent.
        cube.drag = 3;
        // Starting at x 7, outside the box, the loop plays. After sliding in, it stops with no
        // second stop one-shot.
        cube.velocity = Vector3.zero;
        cube.position = new Vector3(7, 0.5f, 0);
        Play.Seconds(0.1f);
        cube.velocity = new Vector3(2.5f, 0, 0);
        Play.Seconds(0.05f);
        Assert.True(Play.Playing("cubeFrictionEvent"));
        Play.Seconds(3f);
        Assert.False(Play.Playing("cubeFrictionEvent"));
        Assert.Equal(1, Play.OneShots("cubeStopEvent"));
    }

    [Fact]
    public void CubeReturnsAfterADeadlyHitWithWindAndImpact()
    {
        // The cube falls from y 10 onto a Deadly box. Wind must play, then one loud impact must
        // end it.
        Rigidbody cube = PuzzleTests.Cube(0, 10, 30);
        CubeReturner returner = cube.gameObject.AddComponent<CubeReturner>();
        returner.returnTo = Play.Make<Transform>("Return", 0, 20, 0);
        returner.returnAfterSecs = 0.5f;
        returner.StartWindSoundBelow = 3;
        Play.Box("Deadly", new Vector3(0, 1.5f, 30), new Vector3(4, 1, 4), false).tag = "Deadly";
        Assert.True(Play.Until(() => Play.Playing("cubeWindEvent"), 2));
        Assert.True(Play.Until(() => Play.OneShots("CubeLoudImpactEvent") == 1, 1));
        Assert.False(Play.Playing("cubeWindEvent"));
        // At 0.4 s of the 0.5 s delay the cube is still at z 30. By 0.6 s it stands at the return
        // height of 20.
        Play.Seconds(0.4f);
        Assert.Equal(30f, cube.position.z);
        Play.Seconds(0.2f);
        Assert.InRange(cube.position.y, 19.5f, 20);
    }

    [Fact]
    public void PropsPushSpinLookPickAndDisable()
    {
        // Gravity is off, so only the trigger's force changes the velocity. Over 0.2 s, 10 × 0.2
        // gives the expected gain of 2 in z.
        var push = Play.Box("Push", new Vector3(0, 5, 40), new Vector3(4, 4, 4)).gameObject.AddComponent<AddForceInsideTrigger>();
        push.force = new Vector3(0, 0, 10);
        Rigidbody body = PuzzleTests.Cube(0, 5, 40);
        body.useGravity = false;
        Play.Seconds(0.1f);
        float before = body.velocity.z;
        Play.Seconds(0.2f);
        Assert.Equal(2f, body.velocity.z - before, 1);

        // 90 degrees per second for 0.5 s gives a yaw of 45. Looking from the origin at (10, 0,
        // 10) gives the same 45.
        var spin = Play.Make<Rotater>();
        spin.rotateSpeed = 90;
        var look = Play.Make<LookAtTarget>("Look", 0, 0, 0);
        look.target = Play.Make<Transform>("Target", 10, 0, 10);
        Play.Seconds(0.5f);
        Assert.Equal(45f, spin.transform.eulerAngles.y, 0);
        Assert.Equal(45f, look.transform.eulerAngles.y, 1);

        // The picker needs an Animator on the same object. After one frame, Idle must be 1 or 2
        // and speed between 0.5 and 1.5.
        var picker = new GameObject("Girl").AddComponent<Animator>().gameObject.AddComponent<RandomAnimationPicker>();
        Play.Frame();
        Animator anim = picker.GetComponent<Animator>();
        Assert.InRange(anim.GetInteger("Idle"), 1, 2);
        Assert.InRange(anim.speed, 0.5f, 1.5f);

        // At y 0, below the target height of 2, target01 stays active.
        var height = Play.Make<DisableObjectsOnHeight>("Lift", 0, 0, 0);
        height.targetHeight = 2;
        Play.Fill(height);
        height.target02.SetActive(false);
        Play.Frame();
        Assert.True(height.target01.activeSelf);
        // Above the height, target01 and target04 turn off and the component disables itself.
        // After that, reactivating target01 is left alone.
        height.transform.position = new Vector3(0, 3, 0);
        Play.Frame();
        Assert.False(height.target01.activeSelf || height.target04.activeSelf || height.enabled);
        height.target01.SetActive(true);
        Play.Frame();
        Assert.True(height.target01.activeSelf);
    }
}
