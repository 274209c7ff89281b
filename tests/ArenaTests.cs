/*
 * Builds small scenes through the Host and Play helpers and checks the arena levels from outside:
 * Map04Manager's beat cycle, wall groups, blast and audio snapshots, and Map05Manager's laser,
 * tilting platform and escape. Each test runs frames with Play.Frame, Play.Seconds or Play.Until.
 * It then asserts on positions, object and animator states, which sound events are playing and how
 * many one-shots have fired. xUnit builds a fresh ArenaTests for every test, so the constructor's
 * new scene, sound bank, floor and player are set up anew each time and no test sees another's
 * objects.
 */
using UnityEngine;
using Xunit;

public class ArenaTests
{
    readonly SoundManager sound;
    readonly PlayerMovement player;

    /// <summary>
    /// The player starts at (0, 0, -20), so the walls placed below at z -15 and -18 are 5 and 2
    /// units away, inside their 10-unit playWhenPlayerIsCloserThan range.
    /// </summary>
    public ArenaTests()
    {
        Host.NewScene("SampleScene");
        sound = Play.SoundBank();
        Play.Floor();
        player = Play.Player(0, 0, -20);
    }

    /// <summary>
    /// A one-second beat makes beats fall on whole seconds of play, and the pure red blast and pure
    /// blue pre-blast colours are what the later r &gt; 0.5 and b &gt; 0.2 checks on the camera
    /// background look for; all tunables are set before the level goes through Play.Fill.
    /// </summary>
    Map04Manager Map04()
    {
        Map04Manager map04 = Play.Make<Map04Manager>();
        map04.beatIntervalSeconds = 1;
        map04.cubeRotaionSpeed = 1;
        map04.cubeRotaionLerpTime = 0.1f;
        map04.scaleLerpTime = 0.05f;
        map04.colorLerpMultiplier = 1;
        map04.blastColor = new Color(1, 0, 0);
        map04.preBlastColor = new Color(0, 0, 1);
        map04.music = sound.GetComponent<MusicManager>();
        map04.player = player.transform;
        map04.playerCam = player.playerCamera.GetComponent<Camera>();
        return Play.Fill(map04);
    }

    // The beat drives the cube cycle and, half a beat later, the wall groups.
    [Fact]
    public void BeatDrivesTheCubeCycleAndTheWallGroups()
    {
        Map04Manager map04 = Map04();
        SafeWallHeight wall = Play.Make<SafeWallHeight>("Wall", 0, 3, -15);
        wall.heightWhenDown = 0;
        wall.playWhenPlayerIsCloserThan = 10;
        Play.Fill(wall);
        map04.wall00.wallChild = wall;
        map04.wall00.speed = 12;
        map04.wall00.enabled = true;
        // The wall starts at height 3 and goes to heightWhenDown 0 with the player near; by 0.6 s
        // it must sit within 0.2 below 0, with one downImpactEvent and the down material on its
        // bottom renderer.
        Play.Seconds(0.6f);
        Assert.InRange(wall.transform.position.y, -0.2f, 0);
        Assert.Equal(1, Play.OneShots("downImpactEvent"));
        Assert.Same(wall.materialDown, wall.bottom.material);

        // The first beat is the sixth step, the second the blast.
        Play.Seconds(0.45f);
        // Elapsed time is now 1.05 s; the counts asserted below trace the cycle as 6 at 1.05 s, 1
        // at 2.05 s, 2 at 3.05 s and 5 at 6.05 s, one step per beat.
        Assert.Equal(6, map04.beatCount);
        Assert.True(Play.Playing("riserEvent"));
        Play.Seconds(0.5f);
        // At 1.55 s, half a beat after the first beat, groups 15 and 19 are active and 00 is not;
        // at 2.55 s it is the other way round, with 00 and 04 active and 15 not.
        Assert.True(map04.wall15.ActivateWall && map04.wall19.ActivateWall && !map04.wall00.ActivateWall);
        Play.Seconds(0.5f);
        Assert.Equal(1, map04.beatCount);
        Assert.True(Play.Playing("earlyEvent") && Play.Playing("distantEvent"));
        Assert.False(Play.Playing("riserEvent"));
        Play.Seconds(0.5f);
        // The red channel above 0.5 at 2.55 s comes from the red blast colour; the blue check at
        // 7.05 s comes from the blue pre-blast colour.
        Assert.True(map04.playerCam.backgroundColor.r > 0.5f);
        Assert.True(map04.wall00.ActivateWall && map04.wall04.ActivateWall && !map04.wall15.ActivateWall);
        Play.Seconds(0.5f);
        Assert.Equal(2, map04.beatCount);
        Assert.True(Play.Playing("coolDownEvent"));
        // By 3.05 s the first wall is back near its starting height 3, with one upImpactEvent and
        // the up material on its bottom.
        Assert.InRange(wall.transform.position.y, 3, 3.2f);
        Assert.Equal(1, Play.OneShots("upImpactEvent"));
        Assert.Same(wall.materialUp, wall.bottom.material);
        Play.Seconds(3f);
        // At 6.05 s the count is 5 and one hornEvent has fired; a second later riserEvent plays
        // again, as at count 6, and distantEvent has stopped.
        Assert.Equal(5, map04.beatCount);
        Assert.Equal(1, Play.OneShots("hornEvent"));
        Play.Seconds(1f);
        Assert.True(Play.Playing("riserEvent"));
        Assert.False(Play.Playing("distantEvent"));
        Assert.True(map04.playerCam.backgroundColor.b > 0.2f);

        // A wall turned back while it moves ends with neither loop sounding.
        SafeWallHeight turned = Play.Make<SafeWallHeight>("Turned", 0, 3, -18);
        // Two units from the player with speed 3, this wall starts down; after half a second
        // SafeWallUp sends it back, and a second later it must read 3 to one decimal place with
        // both move loops silent.
        turned.playWhenPlayerIsCloserThan = 10;
        turned.speed = 3;
        Play.Fill(turned);
        Play.Seconds(0.5f);
        turned.SafeWallUp = true;
        Play.Seconds(1f);
        Assert.Equal(3f, turned.transform.position.y, 1);
        Assert.False(Play.Playing("downEvent") || Play.Playing("upEvent"));

        // Destroyed with its area, the level stops and releases its loops and snapshots.
        Object.Destroy(map04.gameObject);
        // One frame lets the destroy take effect before the three instances are checked as stopped
        // and released.
        Play.Frame();
        Assert.All(new[] { "riserEvent", "preDoorsSnapEvent", "lowVolSnapEvent" }, path => Assert.True(!Play.Playing(path) && Play.Instance(path).released));
    }

    [Fact]
    public void BlastSparesShelterAndKillsAnUncoveredPlayer()
    {
        Map04Manager map04 = Map04();
        // The zone spans 200 by 4 by 200 around (0, 1, 0), taking in the player, both cubes and
        // the shelter; force pushes along +z and playerForce lifts.
        var blast = Play.Box("BlastZone", new Vector3(0, 1, 0), new Vector3(200, 4, 200)).gameObject.AddComponent<BlastZoneTrigger>();
        blast.cube = new GameObject("Cube").transform;
        blast.script = map04;
        blast.timeMultiplier = 1;
        blast.force = new Vector3(0, 0, 20);
        blast.playerForce = new Vector3(0, 5, 0);
        blast.player = player.GetComponent<Rigidbody>();
        blast.life = player.gameObject.AddComponent<PlayerLife>();
        blast.life.isAlive = true;
        // The shelter box at x 25 covers the first cube, which becomes Object01; the second cube
        // at x -25 lies in the open and becomes Object02.
        Play.Box("Safe", new Vector3(25, 1, 0), new Vector3(4, 4, 4)).tag = "Safe";
        foreach (float x in new[] { 25f, -25f })
        {
            Rigidbody cube = PuzzleTests.Cube(x, 0.5f, 0);
            cube.gameObject.AddComponent<TriggerZoneBool>().nameOfTag = "Safe";
            if (blast.Object01 == null) blast.Object01 = cube.gameObject; else blast.Object02 = cube.gameObject;
        }
        Play.Fill(blast);
        map04.blastArea = blast;
        Play.Seconds(0.3f);
        player.transform.position = new Vector3(0, 1, 20);
        Play.Seconds(1.9f);
        // At 2.2 s nothing has been hit yet; by 2.6 s the open cube is past z 0.1 while the
        // sheltered one is still at 0, one impact2DEvent has fired and the lifted player is still
        // alive, and by 3.3 s the player is dead.
        Assert.Equal(0f, blast.Object02.transform.position.z, 2);
        Assert.Equal(0, Play.OneShots("impact2DEvent"));
        Play.Seconds(0.4f);
        Assert.True(blast.Object02.transform.position.z > 0.1f);
        Assert.Equal(0f, blast.Object01.transform.position.z, 2);
        Assert.Equal(1, Play.OneShots("impact2DEvent"));
        Assert.True(Play.Playing("impactEvent"));
        Assert.True(player.transform.position.y > 1.1f);
        Assert.True(blast.life.isAlive);
        Play.Seconds(0.7f);
        Assert.False(blast.life.isAlive);

        // Covered the next time round: the safe sound, no force, no death.
        blast.life.isAlive = true;
        // Setting playerColliderTrigger.isActive counts the player as covered this round; Object02
        // is moved to z 50 so the check after ResetToInit shows it put back at z 0.
        blast.playerColliderTrigger.isActive = true;
        blast.Object02.transform.position = new Vector3(-25, 0.5f, 50);
        map04.ResetToInit();
        Assert.Equal(0f, blast.Object02.transform.position.z);
        Play.Seconds(6f);
        Assert.Equal(1, Play.OneShots("safe2DEvent"));
        Assert.True(blast.life.isAlive);
    }

    [Fact]
    public void SnapshotsFollowTheSafeZoneTheDoorsAndTheLowVolumeTrigger()
    {
        Map04Manager map04 = Map04();
        // After one frame the pre-doors and low-volume snapshots run; entering the safe zone adds
        // the safe snapshot, and entering the low-volume trigger stops both that and the
        // low-volume snapshot.
        Play.Frame();
        Assert.True(Play.Playing("preDoorsSnapEvent") && Play.Playing("lowVolSnapEvent"));
        Play.Enter(map04.playerIsSafe, player);
        Assert.True(Play.Playing("safeSnapEvent"));
        Play.Enter(map04.lowVolTrigger, player);
        Assert.False(Play.Playing("safeSnapEvent") || Play.Playing("lowVolSnapEvent"));
        // Opening the first doors swaps the pre-doors snapshot for atmosEvent, and the completion
        // doors then stop atmosEvent.
        map04.openDoors.ActivateDoors = true;
        Play.Frame();
        Assert.False(Play.Playing("preDoorsSnapEvent"));
        Assert.True(Play.Playing("atmosEvent"));
        map04.map04CompleteDoorTrigger.ActivateDoors = true;
        Play.Frame();
        Assert.False(Play.Playing("atmosEvent"));
        // Destroying the level leaves the camera background at default(Color), every channel zero.
        Object.Destroy(map04.gameObject);
        Play.Frame();
        Assert.Equal(default(Color), map04.playerCam.backgroundColor);
    }

    RotatePlatformCenter Platform(string name, float yaw)
    {
        // Every platform sits at (0, 2, 30) with the given yaw; with maxAngle 45 the Map05 test
        // expects the tilt to settle at exactly 45.
        RotatePlatformCenter center = Play.Make<RotatePlatformCenter>(name, 0, 2, 30);
        center.transform.rotation = Quaternion.Euler(0, yaw, 0);
        center.speed = 20;
        center.maxAngle = 45;
        center.audioManager = sound;
        center.playSounds = true;
        return Play.Fill(center);
    }

    RotatePlatformButton PlatformButton(RotatePlatformCenter center, RotatePlatformButton.ButtonLocations side, float x)
    {
        // Each button is a 2 by 0.2 by 2 box at (x, 0, 0) that the player stands on at height 1.5;
        // pressed, it heads for buttonDownHeight -0.05 at speed 0.2.
        var button = Play.Box("PlatformButton", new Vector3(x, 0, 0), new Vector3(2, 0.2f, 2), false).gameObject.AddComponent<RotatePlatformButton>();
        button.center = center;
        button.locationRelativeToMid = side;
        button.buttonDownHeight = -0.05f;
        button.speed = 0.2f;
        button.soundEvent = "platformButton";
        return button;
    }

    // The laser burns the glass until the escape begins.
    [Fact]
    public void LaserThroughTheTiltedPlatformBurnsTheGlassIntoTheEscape()
    {
        Map05Manager map05 = Play.Make<Map05Manager>();
        map05.timeBeforeGlassExplosion = 4;
        map05.glassDestroyAngle = 20;
        map05.speakInterval = 1;
        map05.particleHeightMultiplier = 1;
        map05.openDoorAfter = 0.5f;
        map05.audioManager = sound;
        map05.music = sound.GetComponent<MusicManager>();
        map05.map05Seq = PuzzleTests.Sequencer(player, sound);
        // One platform serves as both the beam-reflecting and the sound platform, turned 90
        // degrees in yaw, with its left button at x -10 and its right at x 10.
        map05.reflectBeamPlatform = map05.soundPlatform = Platform("Reflect", 90);
        map05.reflectBeamPlatform.button01 = PlatformButton(map05.reflectBeamPlatform, RotatePlatformButton.ButtonLocations.Left, -10);
        map05.reflectBeamPlatform.button02 = PlatformButton(map05.reflectBeamPlatform, RotatePlatformButton.ButtonLocations.Right, 10);
        Play.Fill(map05);
        Play.Frame();
        // With no button active both beams stay off; all three turn on both beams and laserEvent,
        // and dropping button02 alone turns off the reflection and the laser with one
        // laserStopEvent.
        Assert.False(map05.mainBeam.activeSelf || map05.beamReflection.activeSelf);
        map05.button01.TriggerActive = map05.button02.TriggerActive = map05.button03.TriggerActive = true;
        Play.Frame();
        Assert.True(map05.mainBeam.activeSelf && map05.beamReflection.activeSelf && Play.Playing("laserEvent"));
        map05.button02.TriggerActive = false;
        Play.Frame();
        Assert.False(map05.beamReflection.activeSelf || Play.Playing("laserEvent"));
        Assert.Equal(1, Play.OneShots("laserStopEvent"));
        map05.button02.TriggerActive = true;

        // Standing on the left button tilts the platform, keeping its yaw.
        player.transform.position = new Vector3(-10, 1.5f, 0);
        // After 1.5 s on the left button the tilt lies between 20 and 30 and the yaw still reads
        // 90 to one decimal place.
        Play.Seconds(1.5f);
        RotatePlatformCenter reflect = map05.reflectBeamPlatform;
        Assert.InRange(reflect.currentPosZ, 20, 30);
        Assert.True(Play.Playing("moveEvent"));
        Assert.Equal(90f, reflect.transform.eulerAngles.y, 1);
        Assert.True(Play.Playing("glassLaserCrackleEvent") && map05.laserParticle.isPlaying);
        // The particle height is compared with 90 minus a twelfth of the tilt at zero decimal
        // places; a tilt of 24, for example, expects 88.
        Assert.Equal(90 - reflect.currentPosZ / 12, map05.laserParticle.transform.position.y, 0);
        // Within a further 1.1 s the stop-it line plays, the escape animation starts and the
        // point-at-window one-shot fires once; half a second later the door is open and the
        // platform has stopped at its 45 maximum.
        Assert.True(Play.Until(() => Play.Playing("map05StopItEvent"), 1.1f));
        Assert.Equal("manEscape01Escape", map05.manEscape.state);
        Assert.Equal(1, Play.OneShots("map05PointAtWindowEvent"));
        Play.Seconds(0.5f);
        Assert.Equal("escapeDoorNewOpen", map05.escapeDoor.state);
        Assert.Equal(45f, reflect.currentPosZ, 0);
        Assert.False(Play.Playing("moveEvent"));
        Assert.Equal(1, Play.OneShots("endMoveEvent"));

        // ResetToInit puts the tilt back to 0, the man back to idle and the particle off, and
        // leaves the yaw at 90.
        map05.ResetToInit();
        Assert.Equal(0, reflect.currentPosZ);
        Assert.Equal("manEscape01Idle", map05.manEscape.state);
        Assert.False(map05.laserParticle.isPlaying);
        Assert.Equal(90f, reflect.transform.eulerAngles.y, 1);
        // With the player still on the left button, 5.5 s later the escape has begun; a second
        // after that the wall falls with the glass sound, and two more seconds stop the particle
        // and fire one alarm.
        Play.Seconds(5.5f);
        Assert.True(map05.escapeHasBegun);
        Assert.True(Play.Playing("musicEscapeEvent"));
        Play.Seconds(1f);
        Assert.Equal("wallFallAction", map05.fallWall.state);
        Assert.True(Play.Playing("glassFallEvent"));
        Play.Seconds(2f);
        Assert.False(map05.laserParticle.isPlaying);
        Assert.Equal(1, Play.OneShots("map05AlarmEvent"));
        // Moved after the escape has begun, cubeRed keeps x 9 through ResetToInit.
        map05.cubeRed.position = new Vector3(9, 9, 9);
        map05.ResetToInit();
        Assert.Equal(9f, map05.cubeRed.position.x);
    }

    [Fact]
    public void TiltPastMinusFortyOpensTheDoorOnceAndReleaseStopsMidway()
    {
        Map05Manager map05 = Play.Make<Map05Manager>();
        map05.timeBeforeGlassExplosion = 4;
        map05.glassDestroyAngle = 20;
        map05.audioManager = sound;
        map05.map05Seq = PuzzleTests.Sequencer(player, sound);
        RotatePlatformCenter reflect = map05.reflectBeamPlatform = map05.soundPlatform = Platform("Reflect", 0);
        reflect.button01 = PlatformButton(reflect, RotatePlatformButton.ButtonLocations.Right, 10);
        reflect.button02 = PlatformButton(reflect, RotatePlatformButton.ButtonLocations.Up, -10);
        Play.Fill(map05);
        map05.button01.TriggerActive = map05.button02.TriggerActive = map05.button03.TriggerActive = true;
        // Here the yaw is 0, the right button at x 10 and the up button at x -10; one second on
        // the right button starts moveEvent, and stepping off for 0.1 s fires midStopEvent once
        // and stops the loop.
        player.transform.position = new Vector3(10, 1.5f, 0);
        Play.Seconds(1f);
        Assert.True(Play.Playing("moveEvent"));
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.1f);
        Assert.Equal(1, Play.OneShots("midStopEvent"));
        Assert.False(Play.Playing("moveEvent"));

        // Back on the right button for 2.5 s the tilt passes -40 and one orange-cube hit fires;
        // three more seconds open the door while the hit count stays at one.
        player.transform.position = new Vector3(10, 1.5f, 0);
        Play.Seconds(2.5f);
        Assert.True(reflect.currentPosZ < -40);
        Assert.Equal(1, Play.OneShots("map05OrangeCubeHitEvent"));
        Play.Seconds(3f);
        Assert.True(map05.door.ActivateDoors);
        Assert.Equal(1, Play.OneShots("map05OrangeCubeHitEvent"));

        // Standing on the up button tilts the platform about x, so eulerAngles.x passes 5 within
        // one second.
        player.transform.position = new Vector3(-10, 1.5f, 0);
        Play.Seconds(1f);
        Assert.True(reflect.transform.eulerAngles.x > 5);

        // Released, a button placed above the floor rises back to its own height.
        RotatePlatformButton high = PlatformButton(reflect, RotatePlatformButton.ButtonLocations.Up, 20);
        // Made at y 0 and moved to y 2 before any frame, with a down height of 1.95: pressed it
        // goes to 1.95, and released it returns to 2, not to 0.
        high.transform.position = new Vector3(20, 2, 0);
        high.buttonDownHeight = 1.95f;
        player.transform.position = new Vector3(20, 3.5f, 0);
        Play.Seconds(0.5f);
        Assert.Equal(1.95f, high.transform.position.y, 2);
        player.transform.position = new Vector3(0, 1, -20);
        Play.Seconds(0.5f);
        Assert.Equal(2f, high.transform.position.y, 2);
    }
}
