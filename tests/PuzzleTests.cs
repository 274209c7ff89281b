/*
 * Runs the start-area and map puzzle scripts in a scene named SampleScene, which the constructor
 * builds before every test together with a sound bank and a solid floor. Each test wires its
 * scripts by hand and lets Play.Fill supply any reference left unset. It then drives them by
 * placing cubes and the player on pads and in trigger boxes and by advancing time, with waits set
 * just before and just after each configured delay. Results are read from positions, flags, state
 * strings and the sounds FmodRecord holds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzleTests
{
    /// <summary>
    /// This is the SoundManager on the bank object, which tests hand to each script that takes an
    /// audioManager.
    /// </summary>
    readonly SoundManager sound;

    public PuzzleTests()
    {
        Host.NewScene("SampleScene");
        sound = Play.SoundBank();
        Play.Floor();
    }

    /// <summary>
    /// Builds a unit cube with a Rigidbody and a BoxCollider, named and tagged by tag. The Cube tag
    /// is what the floor's CollisionBool in the neon-cube test matches.
    /// </summary>
    internal static Rigidbody Cube(float x, float y, float z, string tag = "Cube")
    {
        var cube = Play.Make<Rigidbody>(tag, x, y, z);
        cube.gameObject.AddComponent<BoxCollider>();
        cube.tag = tag;
        return cube;
    }

    // The start area through its three waits.
    [Fact]
    public void StartAreaRunsFromTheCellToTheHallway()
    {
        PlayerMovement player = Play.Player(0, 0, -20);
        StartAreaAnimations start = new GameObject("StartArea").AddComponent<StartAreaAnimations>();
        start.audioManager = sound;
        start.startTransporterAfterSecs = 1;
        start.openDoorsAfterSecs = 1;
        start.closeDoorsAfterSecs = 1;
        start.openTransportDoorsAfterSecs = 12;
        start.destroyStartAreaAfterSecs = 2;
        // Fill makes the unset references, such as the transporter, the door and zone objects and
        // the animation-complete flags.
        Play.Fill(start);
        // Fill leaves these objects active. Switching them off first lets the test see the start
        // area turn them on.
        start.hallway.SetActive(false);
        start.midwayObject.SetActive(false);
        Play.Seconds(0.5f);
        // Nothing starts until the cell door's animation01 flag is set.
        Assert.Equal(0, Play.OneShots("transporterEnRouteEvent"));

        start.cellDoorUpComplete.animation01 = true;
        Play.Frame();
        Assert.Equal(1, Play.OneShots("transporterEnRouteEvent"));
        Play.Seconds(1f);
        // By now startTransporterAfterSecs of 1 has passed, and 2 s more bring the arriving sound.
        Assert.Equal("transporterToCell", start.transporter.state);
        Play.Seconds(2f);
        Assert.True(Play.Playing("transporterArriving"));

        start.transporterComplete.animation01 = true;
        Play.Seconds(1.05f);
        // Once transporterComplete is set, openDoorsAfterSecs of 1 later the cell doors open with
        // both glass sounds and the boarding line, and the idle hum follows.
        Assert.Equal("playerCellDoorsOpening", start.playerCellDoors.state);
        Assert.Equal(1, Play.OneShots("cellGlassDoorOpenSoundL"));
        Assert.Equal(1, Play.OneShots("cellGlassDoorOpenSoundR"));
        Assert.Equal(1, Play.OneShots("getInsideTransporterEvent"));
        Play.Seconds(1f);
        Assert.True(Play.Playing("transporterIdleHum"));

        // Play.Enter puts the player in the shuttle zone. About closeDoorsAfterSecs later, the
        // transporter closes, the departure and hallway sounds play and the invisible door is
        // destroyed, which Unity's null check reports as null.
        Play.Enter(start.shuttleDoorsShouldClose, player);
        Play.Seconds(1f);
        Assert.Equal("transporterClosingDoors", start.transporter.state);
        Assert.True(Play.Playing("transporterDepart") && Play.Playing("hallwayAtmos01"));
        Assert.Equal(1, Play.OneShots("transporterArrivedAtHallway"));
        Assert.True(start.invisibleDoor == null);
        // 2.35 s more, past destroyStartAreaAfterSecs of 2, switch the hallway and maps on and
        // destroy the start-up objects.
        Play.Seconds(2.35f);
        Assert.True(start.hallway.activeSelf && start.tutorialMap.activeSelf && start.doorMap02Entrance.activeSelf && start.midwayObject.activeSelf);
        Assert.True(start.startUpParent == null && start.playerCellUpDoor == null);
        // About 12.35 s after the player entered the zone, past openTransportDoorsAfterSecs of 12,
        // the departure sound has ended, the transporter doors open and the hallway ambience
        // plays.
        Play.Seconds(9f);
        Assert.False(Play.Playing("transporterDepart"));
        Assert.Equal("transporterOpeningDoors", start.transporter.state);
        Assert.True(Play.Playing("Hallway2DAmbEvent"));
    }

    [Fact]
    public void AnimationCompletePlaysOncePerFlagAndRearmsOnReset()
    {
        var complete = new GameObject("Door").AddComponent<AnimationComplete>();
        complete.playSound01OnAnimation01 = true;
        complete.soundPlayer01 = Play.Make<SoundPlayer>();
        complete.soundPlayer01.soundEvent = "door";
        complete.animation01 = true;
        Play.Seconds(0.1f);
        Assert.Equal(1, Play.OneShots("door"));
        // Each true flag plays its sound once. Reset clears the flag, so setting it again plays
        // the sound a second time.
        complete.reset = true;
        Play.Frame();
        Assert.False(complete.animation01);
        complete.animation01 = true;
        Play.Frame();
        Assert.Equal(2, Play.OneShots("door"));
    }

    // The tutorial's neon cube, from the narration wait to its drop, return and release.
    [Fact]
    public void NeonCubeDropsAfterTheButtonAndReturnsFromTheFloor()
    {
        // The player starts 20 units back, so it touches nothing until Play.Enter moves it.
        PlayerMovement player = Play.Player(0, 0, -20);
        // The floor's CollisionBool matches bodies tagged Cube, so it reports the cube's landing.
        CollisionBool landed = Play.Floor().gameObject.AddComponent<CollisionBool>();
        landed.tagName = "Cube";
        NeonSpawner spawner = Play.Make<NeonSpawner>("Spawner", 0, 10, 0);
        Rigidbody cube = Cube(3, 0.5f, 3);
        cube.gameObject.AddComponent<Renderer>();
        FirstImpactSound impact = cube.gameObject.AddComponent<FirstImpactSound>();
        impact.player = player;
        impact.enableWindSound = true;
        Play.Fill(impact);
        spawner.cube = cube.gameObject;
        spawner.audioManager = sound;
        spawner.initialDropInterval = 1;
        spawner.WhenCubeAtSpawnerReleaseAfter = 2;
        spawner.cubeCollision = landed;
        // cubeCollision is set before Fill, which keeps it and only makes trigger01, insideMap01
        // and the other unset references. The 0.5 s timeInterval is how long the cube lies on the
        // floor before it goes back.
        Play.Fill(spawner).cubeCollision.timeInterval = 0.5f;
        Play.Frame();
        // After one frame, the spawner holds the cube at its own y 10, frozen and casting no
        // shadow.
        Assert.Equal(10f, cube.position.y);
        Assert.Equal(RigidbodyConstraints.FreezeAll, cube.constraints);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, cube.GetComponent<Renderer>().shadowCastingMode);

        // With the button flag set and the player inside map 01, the forgotten-cube line starts
        // between 16.8 and 17.1 s later. The cube is released about a second after that.
        spawner.trigger01.TriggerActive = true;
        Play.Enter(spawner.insideMap01, player);
        Play.Seconds(16.8f);
        Assert.False(Play.Playing("map01ForgotCubeEvent"));
        Play.Seconds(0.3f);
        Assert.True(Play.Playing("map01ForgotCubeEvent"));
        Assert.Equal(RigidbodyConstraints.FreezeAll, cube.constraints);
        Play.Seconds(1f);
        Assert.Equal(RigidbodyConstraints.None, cube.constraints);
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.On, cube.GetComponent<Renderer>().shadowCastingMode);
        // Play.Until accepts the wind and impact sounds whenever they come during the fall.
        Assert.True(Play.Until(() => Play.Playing("windEvent"), 1));
        Assert.True(Play.Until(() => Play.OneShots("soundEvent") == 1, 2));
        Assert.True(cube.position.y < 1);

        // 0.55 s after the landing, past the 0.5 s timeInterval, the cube is back at the spawner
        // and frozen. WhenCubeAtSpawnerReleaseAfter of 2 then drops it again.
        Play.Seconds(0.55f);
        Assert.Equal(10f, cube.position.y);
        Assert.Equal(RigidbodyConstraints.FreezeAll, cube.constraints);
        Play.Seconds(2f);
        Assert.True(cube.position.y < 10);

        // ResetToInit returns the cube at once and restarts the 1 s initialDropInterval. The
        // forgotten-cube line is not started again.
        spawner.ResetToInit();
        Play.Frame();
        Assert.Equal(10f, cube.position.y);
        Play.Seconds(1.05f);
        Assert.True(cube.position.y < 10);
        Assert.Equal(1, Play.Instance("map01ForgotCubeEvent").starts);
    }

    /// <summary>
    /// Builds a solid 2 × 0.2 × 2 pad whose top is at y 0.4. It rests at heightUp 0.3, goes toward
    /// heightDown 0.1 under a load and sets TriggerActive 0.5 s after it is pressed.
    /// </summary>
    static ButtonPressDown Button(float x, float z)
    {
        var button = Play.Box("Button", new Vector3(x, 0.3f, z), new Vector3(2, 0.2f, 2), false).gameObject.AddComponent<ButtonPressDown>();
        button.heightUp = 0.3f;
        button.heightDown = 0.1f;
        button.speed = 2;
        button.activateTriggerAfterSecs = 0.5f;
        return button;
    }

    // A cube pressing a button opens the doors, which slide and slam.
    [Fact]
    public void ButtonOpensTheDoorsWhileACubeLiesOnIt()
    {
        // Room size 3 is what each slam instance must carry as its roomSize parameter at the end.
        sound.roomSize = sound.desiredRoomSize = 3;
        ButtonPressDown button = Button(0, 0);
        var manager = new GameObject("Doors").AddComponent<DoorManager>();
        manager.trigger01 = button;
        manager.OnPos = 2;
        manager.offPos = 0.5f;
        manager.speed = 4;
        // Both sliders start at x 0. offPos puts them at ±0.5, and Invert sends the left one to
        // the negative side.
        DoorSlider right = Play.Make<DoorSlider>("Right", 0, 1, 10);
        right.manager = manager;
        DoorSlider left = Play.Make<DoorSlider>("Left", 0, 1, 10);
        left.manager = manager;
        left.Invert = true;
        Play.Seconds(0.1f);
        Assert.Equal(0.5f, right.transform.position.x);
        Assert.Equal(-0.5f, left.transform.position.x);

        // A cube dropped from y 1.5 lands on the pad. The press sound starts first, and
        // TriggerActive turns true only after the 0.5 s activateTriggerAfterSecs.
        Rigidbody cube = Cube(0, 1.5f, 0);
        Play.Seconds(0.5f);
        Assert.True(Play.Playing("buttonEvent"));
        Assert.False(button.TriggerActive);
        Play.Seconds(0.5f);
        Assert.True(button.TriggerActive && manager.ActivateDoors);
        Assert.True(Play.Playing("rightDoorEvent") && Play.Playing("leftDoorEvent"));
        // At speed 4 the panels reach ±OnPos 2 and their slide sounds stop. The button's impact
        // sound has started exactly once.
        Play.Seconds(1.5f);
        Assert.False(Play.Playing("buttonEvent"));
        Assert.Equal(1, Play.Instance("buttonImpactEvent").starts);
        Assert.Equal(2f, right.transform.position.x, 1);
        Assert.Equal(-2f, left.transform.position.x, 1);
        Assert.False(Play.Playing("rightDoorEvent"));

        // Moving the cube away releases the button, which rises back to 0.3, and the doors return
        // to offPos 0.5.
        cube.position = new Vector3(20, 0.5f, 20);
        Play.Seconds(0.6f);
        Assert.False(button.TriggerActive);
        Play.Seconds(1.5f);
        Assert.Equal(0.3f, button.transform.position.y, 1);
        Assert.Equal(1, Play.Instance("buttonUpEvent").starts);
        Assert.Equal(0.5f, right.transform.position.x, 1);
        // Each panel slams once, with the room size on the slam itself.
        var slams = FMODUnity.FmodRecord.instances.FindAll(i => i.path == "doorSlamEvent");
        Assert.All(slams, i => Assert.Equal(1, i.starts));
        Assert.All(slams, i => Assert.Equal(3f, i.parameters["roomSize"], 1));
    }

    [Fact]
    public void ButtonsSkipIgnoredIdsAndCombineOnlyWhenBothAreDown()
    {
        // red ignores RedID cubes, so the first cube leaves it up. blue, which ignores blue ids,
        // is pressed by a RedID cube.
        ButtonPressDown red = Button(0, 0);
        red.ignoreRed = true;
        ButtonPressDown blue = Button(5, 0);
        blue.ignoreBlue = true;
        var both = new GameObject("Both").AddComponent<BoolCombiner>();
        both.trigger01 = red;
        both.trigger02 = blue;
        Cube(-0.5f, 1, 0).gameObject.AddComponent<RedID>();
        Cube(5, 1, 0).gameObject.AddComponent<RedID>();
        Play.Seconds(1.5f);
        Assert.False(red.TriggerActive);
        Assert.True(blue.TriggerActive);
        Assert.False(both.triggerActive);
        // This plain cube lands on red beside the ignored one, and only now are both pads down for
        // the combiner.
        Cube(0.5f, 2.5f, 0);
        Play.Seconds(1.5f);
        Assert.True(red.TriggerActive && both.triggerActive);
    }

    [Fact]
    public void DoorManagerOpensFromItsTriggersOrAfterADelayUntilLocked()
    {
        var manager = new GameObject("Doors").AddComponent<DoorManager>();
        // isTurned makes the slider move along z, from the manager's z 10 to 10 + OnPos = 12,
        // leaving x at 3.
        manager.isTurned = true;
        manager.transform.position = new Vector3(0, 0, 10);
        manager.OnPos = 2;
        manager.speed = 4;
        DoorSlider slider = Play.Make<DoorSlider>("Slider", 3, 1, 0);
        slider.manager = manager;
        // ActivateMethod(1) opens the doors after a wait that ends between 0.9 and 1.6 s.
        manager.ActivateMethod(1);
        Play.Seconds(0.9f);
        Assert.False(manager.ActivateDoors);
        Play.Seconds(0.7f);
        Assert.True(manager.ActivateDoors);
        Assert.Equal(12f, slider.transform.position.z, 1);
        Assert.Equal(3f, slider.transform.position.x);

        // A new zone with nobody in it turns ActivateDoors off on the next frame, so while a
        // trigger is set, its state decides.
        manager.trigger02 = new GameObject("Zone").AddComponent<TriggerZoneBool>();
        Play.Frame();
        Assert.False(manager.ActivateDoors);
        PlayerMovement player = Play.Player(0, 0, -30);
        Play.Enter(manager.trigger02, player);
        Assert.True(manager.ActivateDoors);
        // deactivateWhenTrue pointing at the active zone locks the doors. After it and the trigger
        // are cleared, ActivateMethod(0) still leaves the doors shut.
        manager.deactivateWhenTrue = manager.trigger02;
        manager.trigger02 = null;
        Play.Frame();
        manager.deactivateWhenTrue = null;
        manager.ActivateMethod(0);
        Play.Seconds(0.1f);
        Assert.False(manager.ActivateDoors);
    }

    [Fact]
    public void DoorOnBoolSlidesWhileHeldAndLockedDoorSoundsOncePerWait()
    {
        var doors = new GameObject("Doors").AddComponent<DoorOnBool>();
        doors.doorL = new GameObject("L").transform;
        doors.doorR = new GameObject("R").transform;
        doors.onValue = 2;
        doors.timeMultiplier = 4;
        doors.button = Play.Make<ButtonPressDown>();
        // The button is disabled so the TriggerActive values set here stay as set. At
        // timeMultiplier 4 the doors reach ±onValue 2 within a second and close back to 0.
        doors.button.enabled = false;
        doors.button.TriggerActive = true;
        Play.Seconds(1f);
        Assert.Equal(2f, doors.doorR.position.x, 1);
        Assert.Equal(-2f, doors.doorL.position.x, 1);
        doors.button.TriggerActive = false;
        Play.Seconds(1f);
        Assert.Equal(0f, doors.doorR.position.x, 1);

        // The locked door is a solid box spanning z 2.5 to 3.5 in the player's walking path.
        // Walking into it sounds once, and a second approach within waitFor 2 s is silent. An
        // approach after the 2 s have passed sounds again.
        LockedDoor locked = Play.Box("Locked", new Vector3(0, 1, 3), Vector3.one, false).gameObject.AddComponent<LockedDoor>();
        locked.lockedDoorSound = "locked";
        locked.waitFor = 2;
        PlayerMovement player = Play.Player();
        Cube(0, 3, 3);
        Host.Hold(KeyCode.W);
        Play.Seconds(1f);
        Assert.Equal(1, Play.OneShots("locked"));
        player.transform.position = new Vector3(0, 1, 0);
        Play.Seconds(0.6f);
        Assert.Equal(1, Play.OneShots("locked"));
        Host.Release(KeyCode.W);
        player.transform.position = new Vector3(0, 1, 0);
        Play.Seconds(0.5f);
        Host.Hold(KeyCode.W);
        Play.Seconds(0.6f);
        Assert.Equal(2, Play.OneShots("locked"));
    }

    // Map02's platform, kill layers and spot.
    [Fact]
    public void PlatformFollowsItsButtonAndTheLayersKillOnLanding()
    {
        PlayerMovement player = Play.Player(0, 0, -20);
        PlayerLife life = player.gameObject.AddComponent<PlayerLife>();
        life.isAlive = true;
        Map02Manager map02 = Play.Make<Map02Manager>();
        // The platform starts at pos1 = 1 and moves toward pos2 = 4 at 2 units a second while its
        // trigger is active. That gives x 3 after 1 s and x 4 later, and x 2 one second after the
        // trigger is released.
        map02.platform = Play.Make<InteractivePlatform>("Platform", 1, 5, 0);
        map02.platform.pos1 = 1;
        map02.platform.pos2 = 4;
        map02.platform.speed = 2;
        map02.layers = Play.Make<KillLayers>();
        map02.layers.player = player;
        map02.layers.life = life;
        map02.layers.playerTrans = player.transform;
        map02.layers.resetAtHeight = 50;
        SpotForce spot = Play.Box("Spot", new Vector3(-10, 2, 0), new Vector3(4, 4, 4)).gameObject.AddComponent<SpotForce>();
        spot.player = player.transform;
        spot.force = new Vector3(0, 30, 0);
        spot.playerForceMultiplier = 0.5f;
        spot.soundEvent = "spot";
        map02.layers.spot = spot;
        // The top layer spans y 9.5 to 10.5 and the bottom layer y 4.5 to 5.5, both at x 10.
        Play.Box("Top", new Vector3(10, 10, 0), new Vector3(4, 1, 4)).gameObject.AddComponent<LayerTrigger>().script = map02.layers;
        LayerTrigger bottom = Play.Box("Bottom", new Vector3(10, 5, 0), new Vector3(4, 1, 4)).gameObject.AddComponent<LayerTrigger>();
        bottom.script = map02.layers;
        bottom.bottomLayer = true;
        Play.Fill(map02);
        Play.Fill(map02.platform);
        Play.Frame();
        Assert.Equal(1f, map02.platform.transform.position.x);
        map02.platform.trigger01.TriggerActive = true;
        Play.Seconds(1f);
        Assert.Equal(3f, map02.platform.transform.position.x, 1);
        Play.Seconds(1.5f);
        Assert.Equal(4f, map02.platform.transform.position.x, 1);
        map02.platform.trigger01.TriggerActive = false;
        Play.Seconds(1f);
        Assert.Equal(2f, map02.platform.transform.position.x, 1);
        // ResetToInit puts the platform straight back at pos1.
        map02.ResetToInit();
        Play.Frame();
        Assert.Equal(1f, map02.platform.transform.position.x, 1);

        // Bottom alone does not kill, nor top and bottom with the spot between.
        player.transform.position = new Vector3(10, 6, 0);
        Play.Seconds(1.5f);
        Assert.True(life.isAlive);
        player.transform.position = new Vector3(10, 12, 0);
        Play.Until(() => player.transform.position.y < 4, 2);
        map02.ResetToInit();
        Play.Seconds(1f);
        Assert.True(life.isAlive);
        // This second fall from y 12, after ResetToInit, must kill the player within 2 s and leave
        // it grounded.
        player.transform.position = new Vector3(10, 12, 0);
        Assert.True(Play.Until(() => !life.isAlive, 2));
        Assert.True(player.currentlyGrounded);
    }

    [Fact]
    public void SpotPushesBodiesAndSoundsOncePerRise()
    {
        PlayerMovement player = Play.Player(0, 0, -20);
        // The spot spans y −15 to −5. The player's push is scaled by playerForceMultiplier 0.5, so
        // after 0.5 s the cube has risen more than twice as far above y −10 as the player.
        SpotForce spot = Play.Box("Spot", new Vector3(0, -10, 0), new Vector3(4, 10, 4)).gameObject.AddComponent<SpotForce>();
        spot.player = player.transform;
        spot.force = new Vector3(0, 30, 0);
        spot.playerForceMultiplier = 0.5f;
        spot.soundEvent = "spot";
        Rigidbody cube = Cube(1, -10, 0);
        Play.Frame();
        player.transform.position = new Vector3(-1, -10, 0);
        Play.Seconds(0.5f);
        Assert.True(spot.playerIsInside);
        Assert.Equal(1, Play.OneShots("spot"));
        Assert.True(player.transform.position.y > -9.8f);
        Assert.True(cube.position.y + 10 > 2 * (player.transform.position.y + 10));

        // Entering again below y 0 is silent until the player has been above it.
        player.transform.position = new Vector3(-1, -10, 20);
        Play.Seconds(0.1f);
        Assert.False(spot.playerIsInside);
        player.transform.position = new Vector3(-1, -10, 0);
        Play.Seconds(0.1f);
        Assert.Equal(1, Play.OneShots("spot"));
        player.transform.position = new Vector3(-1, 1, 20);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(-1, -10, 0);
        Play.Seconds(0.1f);
        Assert.Equal(2, Play.OneShots("spot"));
    }

    /// <summary>
    /// Builds a sequencer with 0.5 s before play and between beats, and gives every SimpleSeqRow
    /// field its own row, named after the field, with a 0.3 s display time. The rows are set before
    /// Fill, so Fill keeps them and makes the remaining references.
    /// </summary>
    internal static SequencerX5Manager Sequencer(PlayerMovement player, SoundManager sound)
    {
        SequencerX5Manager seq = Play.Make<SequencerX5Manager>();
        seq.timeBeforePlay = 0.5f;
        seq.beatInterval = 0.5f;
        seq.player = player;
        seq.audioManager = sound;
        seq.qPlayer = Play.Make<QSeqPlayer>();
        seq.qPlayer.manager = seq;
        foreach (var f in typeof(SequencerX5Manager).GetFields())
            if (f.FieldType == typeof(SimpleSeqRow))
            {
                var row = Play.Fill(Play.Make<SimpleSeqRow>(f.Name));
                row.displayIntervalWhenPlayedFromComputer = 0.3f;
                f.SetValue(seq, row);
            }
        return Play.Fill(seq);
    }

    /// <summary>
    /// Builds a start pad whose top is at y 0.2. A player centred at y 1.21 has its collider's
    /// bottom at 0.21, and one centred at y 1.5 drops onto the pad from 0.3 higher.
    /// </summary>
    static ButtonPressStartSequence StartButton(SequencerX5Manager seq, float x)
    {
        var button = Play.Box("Start", new Vector3(x, 0.1f, 0), new Vector3(2, 0.2f, 2), false).gameObject.AddComponent<ButtonPressStartSequence>();
        button.heightUp = 0.1f;
        button.speed = 1;
        button.interval = 0.2f;
        button.sequencer = seq;
        button.qPlayer = seq.qPlayer;
        return button;
    }

    // The Map03 tone rows, a wrong and a right answer, the tanks draining and the lift.
    [Fact]
    public void ToneRowsCheckedAgainstTheAnswerDrainTheTanks()
    {
        PlayerMovement player = Play.Player(0, 0, -20);
        SequencerX5Manager seq = Sequencer(player, sound);
        var lift = Play.Make<MoveObjectVertically>("WaterTank");
        lift.targetPos = 3;
        lift.speed = 2;
        lift.endEvent = "liftEnd";
        seq.tank01 = Play.Make<DrainTank>("Tank01", 0, 2, 10);
        seq.tank02 = Play.Make<DrainTank>("Tank02", 4, 2, 10);
        seq.tank02.isBlue = true;
        foreach (DrainTank tank in new[] { seq.tank01, seq.tank02 })
        {
            tank.targetPos = 1;
            tank.speed = 2;
            tank.startWaterTankLiftAfterSecs = 1;
            tank.waterTank = lift;
            Play.Fill(tank);
        }
        StartButton(seq, 0);
        Play.Frame();
        // The answer is read after the first frame. The test relies only on it holding each tone
        // 1, 2 and 3.
        int[] answer = { seq.answerSeq1, seq.answerSeq2, seq.answerSeq3, seq.answerSeq4, seq.answerSeq5 };
        Assert.Contains(1, answer);
        Assert.Contains(2, answer);
        Assert.Contains(3, answer);
        Assert.True(seq.seq1.toneslab02On.activeSelf && seq.seq1.toneslab01Off.activeSelf);

        // Inside a row's zone jumping is off, and Space plays the row's tone instead. H raises the
        // tone and Y lowers it, and it stays within 1 to 3 however many taps are made.
        Play.Enter(seq.seq1.zoneTrigger, player);
        Assert.False(player.allowJump);
        Play.Tap(KeyCode.H);
        Play.Tap(KeyCode.H);
        Play.Tap(KeyCode.H);
        Assert.Equal(3, seq.seq1.tone);
        Assert.Equal(2, Play.OneShots("lowKeyDownEvent"));
        Assert.True(seq.seq1.toneslab03On.activeSelf && !seq.seq1.toneslab02On.activeSelf);
        Play.Tap(KeyCode.Y);
        Play.Tap(KeyCode.Y);
        Play.Tap(KeyCode.Y);
        Assert.Equal(1, seq.seq1.tone);
        Play.Tap(KeyCode.Space);
        Assert.Equal(1f, Play.Instance("seq01A").parameters["playTone"]);
        Assert.True(Play.Playing("seq01A") && seq.seq1.toneslab01Playing.activeSelf);
        // After the 0.3 s display interval, the slab shows tone 1 as on again instead of playing.
        Play.Seconds(0.4f);
        Assert.True(seq.seq1.toneslab01On.activeSelf && !seq.seq1.toneslab01Playing.activeSelf);

        // A wrong answer from the start button, stepped on, off and on within the wait: the rows
        // play once, one a beat, and the answer is checked once.
        seq.seq1.tone = answer[0] == 1 ? 2 : 1;
        player.transform.position = new Vector3(0, 1.21f, 0);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        // Outside the row's zone, jumping is back on.
        Assert.True(player.allowJump);
        player.transform.position = new Vector3(0, 1.21f, 0);
        // Play.Instance takes each row's last instance at this point, so the beat check follows
        // those five.
        var rows = new[] { "seq01A", "seq02A", "seq03A", "seq04A", "seq05A" }.Select(Play.Instance).ToList();
        // Steps frames for 4 s and records the time of each new start summed over the five rows.
        // It then requires five starts, 0.5 s apart, matching beatInterval.
        void RowsPlayOneABeat()
        {
            int started = rows.Sum(r => r.starts);
            var beats = new List<float>();
            for (float t = 0; t < 4f; t += 1f / 60f)
            {
                Play.Frame();
                // Several starts in one frame each record that frame's time.
                for (; started < rows.Sum(r => r.starts); started++) beats.Add(t);
            }
            Assert.Equal(5, beats.Count);
            Assert.All(beats.Zip(beats.Skip(1)), b => Assert.Equal(0.5f, b.Second - b.First, 1));
        }
        RowsPlayOneABeat();
        Assert.Equal(1, Play.OneShots("map03WrongSeqEvent"));
        Assert.Equal(0, Play.OneShots("map03CorrectSeqEvent"));

        // A death while the rows play resets the sequencer; a new start plays from the top.
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(0, 1.21f, 0);
        Play.Seconds(1.2f);
        seq.ResetToInit();
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(0, 1.21f, 0);
        RowsPlayOneABeat();
        // The run cut short by ResetToInit checked no answer, so only the complete run raised the
        // count from 1 to 2.
        Assert.Equal(2, Play.OneShots("map03WrongSeqEvent"));

        seq.seq1.tone = answer[0];
        seq.seq2.tone = answer[1];
        seq.seq3.tone = answer[2];
        seq.seq4.tone = answer[3];
        seq.seq5.tone = answer[4];
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        // With every tone matching, the drop onto the pad solves the puzzle within 4.2 s. About 2
        // s later each tank plays its movement sound once.
        player.transform.position = new Vector3(0, 1.5f, 0);
        Play.Seconds(4.2f);
        Assert.True(seq.puzzleComplete);
        Assert.Equal(1, Play.OneShots("map03CorrectSeqEvent"));
        Assert.Equal(0, Play.OneShots("startMovementEvent"));
        Play.Seconds(2f);
        Assert.Equal(2, Play.OneShots("startMovementEvent"));
        Assert.False(Play.Playing("idleEvent"));
        Play.Seconds(3f);
        // Tank 1 reaches targetPos 1 while the lift is still low. After
        // startWaterTankLiftAfterSecs and 2 s more, the lift reaches targetPos 3 and plays its end
        // sound once.
        Assert.Equal(1f, seq.tank01.transform.position.y, 1);
        Assert.True(lift.transform.position.y < 0.5f);
        Play.Seconds(2f);
        Assert.Equal(3f, lift.transform.position.y, 1);
        Assert.Equal(1, Play.OneShots("liftEnd"));

        // A solved puzzle plays no line again, and a death reset leaves it solved.
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        player.transform.position = new Vector3(0, 1.5f, 0);
        Play.Seconds(4.2f);
        Assert.Equal(1, Play.OneShots("map03CorrectSeqEvent"));
        seq.ResetToInit();
        Assert.True(seq.puzzleComplete);

        // Each instance of the blue tank plays as blue.
        foreach (string path in new[] { "idleEvent", "movementEvent", "endMovementEvent" })
            Assert.Equal(new[] { 0f, 1f }, FMODUnity.FmodRecord.instances.FindAll(i => i.path == path).ConvertAll(i => i.parameters["TankColor"]));
    }

    [Fact]
    public void HiddenMelodyComputerTextAndMap03Sounds()
    {
        PlayerMovement player = Play.Player(0, 0, -20);
        SequencerX5Manager seq = Sequencer(player, sound);
        // With startQ, the pad plays the Q rows instead of the tone rows. Row 4 plays answerSeq4,
        // and no answer is checked.
        StartButton(seq, 0).startQ = true;
        var computer = Play.Make<SimpleSeqComputer>();
        Play.Fill(computer);
        Map03Manager map03 = Play.Make<Map03Manager>();
        map03.puzzle = seq;
        Play.Fill(map03);
        Play.Frame();
        // The computer's text shows only once the player is in its trigger.
        Assert.False(computer.text.activeSelf);
        Play.Enter(computer.trigger, player);
        Assert.True(computer.text.activeSelf);

        player.transform.position = new Vector3(0, 1.5f, 0);
        Play.Seconds(1.6f);
        Assert.True(Play.Playing("seq01Q"));
        Assert.False(Play.Playing("seq02Q"));
        Play.Seconds(2f);
        Assert.True(Play.Playing("seq05Q"));
        Assert.Equal(seq.answerSeq4, Play.Instance("seq04Q").parameters["playTone"]);
        Assert.Equal(0, Play.OneShots("map03WrongSeqEvent"));

        // map03's start zone starts the atmosphere and the room tone, and its stop zone stops
        // both.
        Play.Enter(map03.startSound, player);
        Assert.True(Play.Playing("atmosEvent") && Play.Playing("roomTone02"));
        Play.Enter(map03.stopSound, player);
        Assert.False(Play.Playing("atmosEvent") || Play.Playing("roomTone02"));

        // Unsolved: the rows go back to the middle tone; solved: the cubes go back.
        seq.seq3.tone = 1;
        // The red cube is moved away from x 0, where Fill built it, so the solved reset can be
        // seen returning it.
        map03.redCube.position = new Vector3(9, 9, 9);
        map03.ResetToInit();
        Assert.Equal(2, seq.seq3.tone);
        Assert.Equal(9f, map03.redCube.position.x);
        seq.puzzleComplete = true;
        seq.seq3.tone = 1;
        map03.ResetToInit();
        Assert.Equal(1, seq.seq3.tone);
        Assert.Equal(0f, map03.redCube.position.x);
    }
}
