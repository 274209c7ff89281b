/*
 * Drives the escape-sequence, inspection, conveyor, boat, camera, credits and outside-audio
 * components through scripted play. Each test builds only the objects it needs with the Play and
 * Host helpers, sets the component's public fields, then advances simulated time with
 * Play.Seconds, Play.Frame or Play.Until and asserts on positions, flags and sound events. Sound
 * is checked by event name, either as a running instance (Play.Playing, Play.Instance) or as a
 * running count of one-shots (Play.OneShots), so counts accumulate within a test. Waits add up
 * from the start of a test, so each assertion's moment is the sum of the waits before it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EscapeTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test starts from a freshly loaded
    /// SampleScene and no objects carry over between tests.
    /// </summary>
    public EscapeTests() { Host.NewScene("SampleScene"); }

    // The light cycle of escape part 2 and the death of a moving player in state 7.
    [Fact]
    public void LightCyclesAndAMovingPlayerDiesInStateSeven()
    {
        // The later Playing and OneShots checks need the sound bank in the scene before the
        // manager is made.
        Play.SoundBank();
        Play.Floor();
        PlayerMovement player = Play.Player(0, 0, -20);
        EscapePart2Manager escape = Play.Make<EscapePart2Manager>();
        escape.beatInterval = 0.5f;
        escape.color01 = new Color(1, 0, 0);
        escape.color02 = new Color(0, 0, 1);
        escape.lightLerpTime = 0.1f;
        escape.colorLerpTIme = 0.1f;
        escape.movement = player;
        escape.life = player.gameObject.AddComponent<PlayerLife>();
        escape.life.isAlive = true;
        // Fill runs after the hand-set fields, so the other references used below, such as
        // trigger01 and flashingLight, are fresh objects.
        Play.Fill(escape);
        escape.trigger01.transform.localScale = new Vector3(40, 4, 40);
        Play.Enter(escape.trigger01, player);
        // Holding W keeps the player moving for every check until the release below.
        Host.Hold(KeyCode.W);
        // At 0.85 s, past the first 0.5 s beat, the blast is running and the light is bright and
        // close to color01 (red).
        Play.Seconds(0.85f);
        Assert.True(Play.Playing("blast3DEvent"));
        Assert.True(escape.flashingLight.intensity > 45);
        Assert.True(escape.flashingLight.color.r > 0.9f);
        // At 1.4 s the light has dimmed and shifted towards color02 (blue). Both lerp times of 0.1
        // s are far shorter than these waits.
        Play.Seconds(0.55f);
        Assert.True(escape.flashingLight.intensity < 15);
        Assert.True(escape.flashingLight.color.b > 0.5f);
        // At 3.35 s the moving player is still alive. At 3.55 s it is dead and the alarm has
        // played once.
        Play.Seconds(1.95f);
        Assert.True(escape.life.isAlive);
        Play.Seconds(0.2f);
        Assert.False(escape.life.isAlive);
        Assert.Equal(1, Play.OneShots("alarmEvent"));
        // Reviving the player while it is still moving kills it again within 0.1 s, yet the alarm
        // count stays at 1, so this repeat death does not replay the alarm.
        escape.life.isAlive = true;
        Play.Seconds(0.1f);
        Assert.False(escape.life.isAlive);
        Assert.Equal(1, Play.OneShots("alarmEvent"));
        // By 4.05 s the riser has played once and the blast has stopped.
        Play.Seconds(0.4f);
        Assert.Equal(1, Play.OneShots("riserEvent"));
        Assert.False(Play.Playing("blast3DEvent"));

        // A player standing still lives through state 7; moving, the alarm sounds again after 4 s.
        escape.life.isAlive = true;
        Host.Release(KeyCode.W);
        Play.Seconds(3.7f);
        Assert.True(escape.life.isAlive);
        // After 3.7 s of standing still, only resuming movement changes the outcome: the death and
        // the second alarm come 0.1 s later.
        Host.Hold(KeyCode.W);
        Play.Seconds(0.1f);
        Assert.False(escape.life.isAlive);
        Assert.Equal(2, Play.OneShots("alarmEvent"));
    }

    /// <summary>
    /// Builds the girl prefab from a gravity-free cube tagged Girl, placed at y = -100 away from
    /// the gate and spawn points. The counts below include every object with the Girl tag.
    /// </summary>
    static GameObject GirlPrefab()
    {
        Rigidbody girl = PuzzleTests.Cube(0, -100, 0, "Girl");
        girl.useGravity = false;
        return Host.MakePrefab(girl.gameObject);
    }

    // Girls spawn from the prefab, the gate opens for each, and a reset rebuilds the row.
    [Fact]
    public void GirlsSpawnThroughTheGateAndResetRebuildsTheRow()
    {
        EscapePart3Manager escape = Play.Make<EscapePart3Manager>();
        escape.girlPrefab = GirlPrefab();
        escape.interval = 2;
        escape.openPos = 6;
        escape.machineLerpTime = 0.5f;
        Play.Fill(escape);
        escape.machineGate.position = new Vector3(0, 3, 0);
        escape.girlsInitialSpawnPoint.position = new Vector3(10, 1, 0);
        escape.girlsDefaultSpawnPoint.position = new Vector3(0, 1, 5);
        // After one frame 6 objects carry the Girl tag, and one stands at (30, 1, 0), 20 units
        // along x from the initial spawn point at (10, 1, 0).
        Play.Frame();
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("Girl").Length);
        Assert.Equal(new Vector3(30, 1, 0), GameObject.FindGameObjectsWithTag("Girl")[4].transform.position);
        // At 2 s, the interval, the count rises to 7 while the gate is still at its start height
        // of 3.
        Play.Seconds(2f);
        Assert.Equal(7, GameObject.FindGameObjectsWithTag("Girl").Length);
        Assert.Equal(3f, escape.machineGate.position.y, 1);
        // At 2.3 s the door sound runs and the gate has risen above 5, towards openPos 6. By 2.8 s
        // the gate is back at 3, the door sound has stopped and one impact has played.
        Play.Seconds(0.3f);
        Assert.True(Play.Playing("machineDoorEvent"));
        Assert.True(escape.machineGate.position.y > 5);
        Play.Seconds(0.5f);
        Assert.Equal(1, Play.OneShots("doorImpactEvent"));
        Assert.False(Play.Playing("machineDoorEvent"));
        Assert.Equal(3f, escape.machineGate.position.y, 1);

        // ResetToInit followed by a frame leaves 5 girls. Interval spawning then resumes, giving 6
        // after another 2 s.
        escape.ResetToInit();
        Play.Frame();
        Assert.Equal(5, GameObject.FindGameObjectsWithTag("Girl").Length);
        Play.Seconds(2f);
        Assert.Equal(6, GameObject.FindGameObjectsWithTag("Girl").Length);
    }

    /// <summary>
    /// A player standing inside the inspection box passes and stays alive. Any movement fails the
    /// inspection, sounds the alarm and kills after killAfter seconds.
    /// </summary>
    [Fact]
    public void InspectionPassesOnlyAStillPlayerInLineAndCatchesAGirlDown()
    {
        Play.Floor();
        PlayerMovement player = Play.Player(0, 0, -20);
        InspectDetector01 inspect = Play.Make<InspectDetector01>();
        inspect.player = player.transform;
        inspect.killAfter = 1;
        inspect.angle1 = 10;
        inspect.angle2 = -10;
        inspect.life = player.gameObject.AddComponent<PlayerLife>();
        inspect.life.isAlive = true;
        // The three boxes share x and z. The inspection box spans y -1 to 3, the head box 1.5 to
        // 2.5 and the feet box 0 to 0.4.
        inspect.inspectionTrigger01 = Play.Box("Inspection", new Vector3(0, 1, 0), new Vector3(4, 4, 4)).gameObject.AddComponent<InspectionTrigger>();
        inspect.headTrigger = Play.Box("Head", new Vector3(0, 2, 0), new Vector3(4, 1, 4)).gameObject.AddComponent<TagTrigger>();
        inspect.feetTrigger = Play.Box("Feet", new Vector3(0, 0.2f, 0), new Vector3(4, 0.4f, 4)).gameObject.AddComponent<TagTrigger>();
        Play.Fill(inspect);
        Play.Frame();
        // Both checks are switched on only after the first frame has run.
        inspect.girlOff.isActive = inspect.PlayerInLine.isActive = true;
        player.transform.position = new Vector3(0, 1, 0);
        Play.Seconds(1.5f);
        Assert.True(inspect.inspectionPassed);
        Assert.True(inspect.life.isAlive);
        Assert.True(Play.Playing("inspectSnapEvent") && Play.Playing("heartbeatEvent"));

        // A single frame with A held is enough movement to fail the inspection and sound the alarm
        // at once.
        Host.Hold(KeyCode.A);
        Play.Frame();
        Host.Release(KeyCode.A);
        Assert.False(inspect.inspectionPassed);
        Assert.Equal(1, Play.OneShots("alarmEvent"));
        // With killAfter 1, the player is dead 1.1 s after the failure.
        Play.Seconds(1.1f);
        Assert.False(inspect.life.isAlive);
        // Moving the player out of the boxes stops the heartbeat within 0.1 s.
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        Assert.False(Play.Playing("heartbeatEvent"));

        // A girl lying down shows in the feet count only: caught once girls are checked.
        inspect.life.isAlive = true;
        inspect.ResetToInit();
        // A unit cube at y = 0.5 spans 0 to 1. It overlaps the feet box (0 to 0.4) but stays below
        // the head box (from 1.5), as the zone counts below confirm.
        Rigidbody girl = PuzzleTests.Cube(0, 0.5f, 0, "Girl");
        Play.Seconds(0.5f);
        Assert.Equal(1, inspect.feetTrigger.numberOfGirlsInZone);
        Assert.Equal(0, inspect.headTrigger.numberOfGirlsInZone);
        Assert.True(inspect.life.isAlive);
        // The girl goes uncaught for the first 0.5 s. By 9.2 s after the reset the player is dead
        // and the alarm has played a second time.
        Play.Seconds(8.7f);
        Assert.False(inspect.life.isAlive);
        Assert.Equal(2, Play.OneShots("alarmEvent"));
        // Moving the girl out drops the feet count back to 0, so the counter follows exits as well
        // as entries.
        girl.position = new Vector3(0, 0.5f, 30);
        Play.Seconds(0.1f);
        Assert.Equal(0, inspect.feetTrigger.numberOfGirlsInZone);
    }

    [Fact]
    public void BeltPushesAndTriggersRemoveTaggedObjectsAndGirls()
    {
        Play.Box("Belt", new Vector3(0, -0.5f, 0), new Vector3(4, 1, 20), false).gameObject.AddComponent<MovingBelt>().movement = new Vector3(0, 0, 5);
        // On a belt with movement (0, 0, 5), a box placed at z = -8 passes z = -6 within 1 s.
        Rigidbody box = PuzzleTests.Cube(0, 0.5f, -8);
        Play.Seconds(1f);
        Assert.True(box.position.z > -6);
        var remover = Play.Box("Remover", new Vector3(0, 1, 20), new Vector3(4, 4, 4)).gameObject.AddComponent<DestroyWithTagTrigger>();
        remover.tagName = "Cube";
        box.position = new Vector3(0, 1, 20);
        // The box, tagged Cube, is still there 0.9 s after reaching the remover and is gone by 1.1
        // s, so removal comes about a second after entry.
        Play.Seconds(0.9f);
        Assert.True(box != null);
        Play.Seconds(0.2f);
        Assert.True(box == null);

        // The girl starts at x = 10, far from the black box at x = -10, yet she is destroyed once
        // the player stands in that box and the trigger flag is set.
        Rigidbody girl = PuzzleTests.Cube(10, 0.5f, 0, "Girl");
        GoToBlackTrigger black = Play.Box("Black", new Vector3(-10, 1, 0), new Vector3(2, 2, 2)).gameObject.AddComponent<GoToBlackTrigger>();
        PlayerMovement player = Play.Player(-10, 0, 0);
        Play.Seconds(0.1f);
        Assert.True(black.goToBlackTrigger);
        Assert.True(girl == null);
    }

    /// <summary>
    /// Builds a gravity-free boat with drag 1, forward speed 10, backward speed 5 and turn amount
    /// 30. Its engine sound is the event "boat".
    /// </summary>
    BoatController Boat()
    {
        var boat = Play.Make<Rigidbody>("Boat");
        boat.useGravity = false;
        boat.drag = 1;
        boat.gameObject.AddComponent<BoxCollider>();
        BoatController controls = boat.gameObject.AddComponent<BoatController>();
        controls.rb = boat;
        controls.trans = boat.transform;
        controls.forwardSpeed = 10;
        controls.backwardSpeed = 5;
        controls.rotationAmount = 30;
        controls.backwardRotationMultiplier = 1;
        controls.timeMultiplier = 1;
        controls.boatEvent = "boat";
        return controls;
    }

    // The boat under the keys while sailing.
    [Fact]
    public void BoatSailsSteersAndReversesOnlyWhileSailing()
    {
        // Holding W before playerIsSailing is set leaves the boat at x = 0 and starts no engine
        // sound.
        BoatController boat = Boat();
        Host.Hold(KeyCode.W);
        Play.Seconds(1f);
        Assert.Equal(0f, boat.rb.position.x);
        Assert.False(Play.Playing("boat"));

        boat.playerIsSailing = true;
        Play.Seconds(2f);
        // After 2 s under W the engine parameter lies between 3 and 10, and the boat moves along
        // +x at more than 1 unit per second.
        float engine = Play.Instance("boat").parameters["engine"];
        Assert.InRange(engine, 3, 10);
        Assert.True(boat.rb.velocity.x > 1);
        // Adding D turns the boat to a yaw between 5 and 30 degrees within 1 s. Adding S then
        // lowers the yaw again.
        Host.Hold(KeyCode.D);
        Play.Seconds(1f);
        float yaw = boat.transform.eulerAngles.y;
        Assert.InRange(yaw, 5, 30);
        Host.Hold(KeyCode.S);
        Play.Seconds(0.5f);
        Assert.True(boat.transform.eulerAngles.y < yaw);
        // With only S held for 3 s, the engine parameter falls below 1. The sum of the x and z
        // products of velocity and transform.right is the horizontal speed along the boat's right
        // axis, and it is negative here.
        Host.Release(KeyCode.W);
        Host.Release(KeyCode.D);
        Play.Seconds(3f);
        Assert.True(Play.Instance("boat").parameters["engine"] < 1);
        Assert.True(Vector3.Scale(boat.rb.velocity, boat.transform.right).x + Vector3.Scale(boat.rb.velocity, boat.transform.right).z < 0);

        // After a Cube trigger the boat is pushed on whatever the keys.
        Host.Release(KeyCode.S);
        boat.playerIsSailing = false;
        Play.Box("Cube", boat.transform.position, Vector3.one).tag = "Cube";
        Play.Seconds(3f);
        // The same horizontal projection, now positive, measures the push while no keys are held.
        Assert.True(Vector3.Scale(boat.rb.velocity, boat.transform.right).x + Vector3.Scale(boat.rb.velocity, boat.transform.right).z > 1);

        // The menu loading at the credits' end takes the engine sound with the boat.
        Assert.True(Play.Playing("boat"));
        // Loading MenuStart stops the engine sound within a frame and releases its instance.
        SceneManager.LoadScene("MenuStart");
        Play.Frame();
        Assert.False(Play.Playing("boat"));
        Assert.True(Play.Instance("boat").released);
    }

    [Fact]
    public void CameraFollowsAndDragChangesWithACubeInside()
    {
        var target = Play.Make<Transform>("Target", 10, 0, 0);
        var follow = Play.Make<CameraFollow>();
        follow.target = target;
        follow.smoothSpeed = 0.5f;
        follow.offset = new Vector3(0, 2, 0);
        Play.Seconds(0.02f);
        // Target plus offset is (10, 2, 0). The expected (5, 1, 0) lies half way there from the
        // origin, matching smoothSpeed 0.5.
        Assert.Equal(new Vector3(5, 1, 0), follow.transform.position);
        var body = Play.Make<Rigidbody>();
        var drag = Play.Box("Water", new Vector3(0, 0, 30), Vector3.one).gameObject.AddComponent<ChangeDragTrigger>();
        // The trigger changes drag on a separate body, rb, not on the cube. The cube entering the
        // box sets drag to 12, and leaving sets it to 1.
        drag.rb = body;
        Rigidbody cube = PuzzleTests.Cube(0, 0, 30);
        cube.useGravity = false;
        Play.Seconds(0.05f);
        Assert.Equal(12f, body.drag);
        cube.position = new Vector3(0, 0, 40);
        Play.Seconds(0.05f);
        Assert.Equal(1f, body.drag);
    }

    // The end trigger through the credits back to the menu.
    [Fact]
    public void EndTriggerRollsTheCreditsAndLoadsTheMenu()
    {
        OperatorScript game = LevelTests.Game(false, out PlayerMovement player);
        // An interval of 1 s shortens the credits, and hiding all three credits lets the test see
        // when each one is shown.
        game.credits.interval = 1;
        foreach (UnityEngine.UI.Text credit in new[] { game.credits.credit01, game.credits.credit02, game.credits.credit03 })
            credit.gameObject.SetActive(false);
        game.boatControls.playerIsSailing = true;
        var end = Play.Box("End", new Vector3(0, 1, 30), new Vector3(4, 4, 4)).gameObject.AddComponent<EndGameTrigger>();
        Play.Seconds(0.1f);
        // Before the end is reached, credit02 already holds its voice-acting text.
        Assert.Equal("VOICE ACTING Lily: Nora Vell", game.credits.credit02.text);
        // The outside atmosphere is started here so the test can watch it stop during the credits.
        game.audioManager.PlayOutsideAtmos();
        // Entering the end box ends the game within 0.05 s: fade on, sailing off, outro Progress
        // 1, the outro snapshot running and the credits snapshot played once.
        player.transform.position = new Vector3(0, 1, 30);
        Play.Seconds(0.05f);
        Assert.True(game.gameEnded && game.fadeToBlack);
        Assert.False(game.boatControls.playerIsSailing);
        Assert.Equal(1f, Play.Instance("outroEvent").parameters["Progress"]);
        Assert.True(Play.Playing("outroSnapEvent"));
        Assert.Equal(1, Play.OneShots("outsideAtmosCreditsSnap"));

        // Leaving and re-entering the end box keeps the snapshot count at 1, so the end sequence
        // runs once.
        player.transform.position = new Vector3(0, 1, 0);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(0, 1, 30);
        Play.Seconds(0.05f);
        Assert.Equal(1, Play.OneShots("outsideAtmosCreditsSnap"));

        EndCredits credits = game.credits;
        // Each Until sets a time limit. credit01 appears within 1.6 s while credit02 stays hidden,
        // then hides within 2.1 s. credit02 and credit03 follow the same show-then-hide pattern.
        Assert.True(Play.Until(() => credits.credit01.gameObject.activeSelf, 1.6f));
        Assert.False(credits.credit02.gameObject.activeSelf);
        Assert.True(Play.Until(() => !credits.credit01.gameObject.activeSelf, 2.1f));
        Assert.True(Play.Until(() => credits.credit02.gameObject.activeSelf, 1.3f));
        Assert.True(Play.Until(() => !credits.credit02.gameObject.activeSelf, 2.1f));
        Assert.True(Play.Until(() => credits.credit03.gameObject.activeSelf, 1.3f));
        Play.Seconds(1.5f);
        // Part way through its display, credit03's alpha is above 0.9.
        Assert.True(credits.credit03.color.a > 0.9f);
        Assert.True(Play.Until(() => !credits.credit03.gameObject.activeSelf, 1.4f));
        Assert.True(Play.Playing("outsideAtmosEvent"));
        // The outside atmosphere stops within 3.3 s after the last credit, and the outro instance
        // has still never been started.
        Assert.True(Play.Until(() => !Play.Playing("outsideAtmosEvent"), 3.3f));
        Assert.Equal(0, Play.Instance("outroEvent").starts);
        // The scene is still SampleScene 4.9 s later and is MenuStart 0.2 s after that.
        Play.Seconds(4.9f);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Play.Seconds(0.2f);
        Assert.Equal("MenuStart", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OutsideProgressIsSetOnceByItsTrigger()
    {
        SoundManager sound = Play.SoundBank();
        var progress = Play.Box("Progress", new Vector3(0, 0, 0), Vector3.one).gameObject.AddComponent<ChangeOutSideProgress>();
        progress.audioManager = sound;
        progress.targetProgress = 2;
        Play.Frame();
        // The atmosphere is started after a frame so its instance exists when the cube enters.
        sound.PlayOutsideAtmos();
        Rigidbody cube = PuzzleTests.Cube(0, 0, 0);
        cube.useGravity = false;
        Play.Seconds(0.05f);
        Assert.Equal(2f, Play.Instance("outsideAtmosEvent").parameters["Progress"]);
        // After setting Progress to 2 the trigger component is destroyed, so it acts only once.
        Assert.True(progress == null);
    }
}
