/*
 * Checks the player's walking, footsteps, jumping, carrying and mouse look, and the trigger
 * scripts that change its allow flags. Every test builds the player with Play.Player, whose body
 * centre sits one unit above the feet, so a player standing on the floor reads y 1. Input comes
 * from keys and axes set on Host, time from Play.Seconds, and sounds are read back from FmodRecord
 * by event path. The footstep and stop paths are the literal strings that Play.Player assigns.
 */
using FMODUnity;
using UnityEngine;
using Xunit;

public class PlayerTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test opens with its own Host.NewScene
    /// call.
    /// </summary>
    public PlayerTests() { Host.NewScene(); }

    // Walking by the keys, with footsteps by surface and delay, and the stop sound.
    [Fact]
    public void WalksWithFootstepsBySurface()
    {
        Play.Floor().gameObject.AddComponent<OnCollisionSurfaceChange>().surfaceIsGrass = true;
        PlayerMovement player = Play.Player();
        // The delay zone spans z 2 to 4. Walking forward carries the player's half-unit-deep
        // collider into it within the 0.6 s below, which moves the footstep delay parameter from 0
        // to 1.
        Play.Box("Zone", new Vector3(0, 1, 3), new Vector3(4, 2, 2)).gameObject.AddComponent<DelayWhenInsideTrigger>().movement = player;
        Play.Seconds(0.2f);
        Assert.True(player.currentlyGrounded);
        Assert.True(player.surfaceIsGrass);

        Host.Hold(KeyCode.W);
        Play.Frame();
        FmodRecord.Instance steps = Play.Instance("footstep");
        Assert.Equal(1, steps.starts);
        Assert.Equal(0f, steps.parameters["delay"]);
        Play.Seconds(0.6f);
        // At the asserted 4 units a second, 0.6 s gives about 2.4. The lower bound leaves room for
        // the first frames of walking.
        Assert.InRange(player.transform.position.z, 1.8f, 2.6f);
        Assert.Equal(4f, player.currentSpeed, 1);
        Assert.True(player.dlyOn);
        Assert.NotEqual(0.8f, player.playerCamera.localPosition.y, 3);
        player.allowBob = false;
        Play.Frame();
        Assert.Equal(0.8f, player.playerCamera.localPosition.y, 3);
        // The footstep event keeps one instance that is restarted, not one instance per step.
        Assert.Single(FmodRecord.instances, i => i.path == "footstep");
        Assert.Equal(2, steps.starts);
        Assert.Equal(1f, steps.parameters["surface"]);
        Assert.Equal(1f, steps.parameters["delay"]);

        Host.Release(KeyCode.W);
        Play.Seconds(0.1f);
        Assert.Equal(1, Play.OneShots("stop"));
        Assert.Equal(0f, player.currentSpeed, 2);

        // Sideways, after turning right by the mouse: relative to facing.
        Host.SetAxis("Mouse X", 90 * 60 / 100f);
        Play.Frame();
        Host.SetAxis("Mouse X", 0);
        float x = player.transform.position.x;
        Host.Hold(KeyCode.UpArrow);
        Play.Seconds(0.5f);
        Assert.True(player.transform.position.x - x > 1.5f);
    }

    [Fact]
    public void MovementJumpAndStopSoundAreRefusedWhileNotAllowed()
    {
        Play.Floor();
        PlayerMovement player = Play.Player();
        Play.Seconds(0.1f);
        // With movement off, both walking and jumping are refused while D stays held. Turning
        // movement back on moves the player with the key still down.
        player.allowMovement = false;
        Host.Hold(KeyCode.D);
        Play.Seconds(0.5f);
        Assert.Equal(0f, player.transform.position.x, 2);
        Play.Tap(KeyCode.Space);
        Play.Seconds(0.2f);
        Assert.Equal(1f, player.transform.position.y, 1);

        player.allowMovement = true;
        player.allowJump = false;
        player.allowPlayStopSound = false;
        Play.Seconds(0.3f);
        Assert.True(player.transform.position.x > 0.5f);
        Host.Release(KeyCode.D);
        Play.Tap(KeyCode.Space);
        Play.Seconds(0.2f);
        Assert.Equal(1f, player.transform.position.y, 1);
        Assert.Equal(0, Play.OneShots("stop"));

        player.allowJump = true;
        Play.Tap(KeyCode.Space);
        Play.Seconds(0.2f);
        Assert.True(player.transform.position.y > 1.5f);
        Assert.False(player.currentlyGrounded);
    }

    [Fact]
    public void PicksUpCarriesAndDropsABodyInReach()
    {
        Play.Floor();
        PlayerMovement player = Play.Player();
        var cube = Play.Make<Rigidbody>("Cube", 0, 0.5f, 2);
        cube.gameObject.AddComponent<BoxCollider>();
        Play.Seconds(0.1f);
        player.allowPickup = false;
        Play.Tap(KeyCode.E);
        Assert.Null(player.currentlyCarrying);

        player.allowPickup = true;
        // The camera sits at y 1.8. Tilted 30 degrees down, its ray passes z 2 at 1.8 − 2·tan 30°
        // ≈ 0.65, inside the cube's 0 to 1 height. The earlier tap, with pickup off, picked up
        // nothing.
        player.playerCamera.transform.localRotation = Quaternion.Euler(30, 0, 0);
        Play.Tap(KeyCode.E);
        Assert.Same(cube, player.currentlyCarrying);
        Play.Seconds(0.5f);
        // A carried body is held carryDistance along the camera's forward. Once dropped, the cube
        // falls back to rest on the floor at y 0.5.
        Vector3 held = player.playerCamera.position + player.playerCamera.forward * player.carryDistance;
        Assert.Equal(0f, Vector3.Distance(held, cube.position), 2);

        Play.Tap(KeyCode.E);
        Assert.Null(player.currentlyCarrying);
        Play.Seconds(1f);
        Assert.Equal(0.5f, cube.position.y, 1);
    }

    [Fact]
    public void MouseTurnsTheBodyAndTiltsTheCameraWithinStraightUpAndDown()
    {
        PlayerMovement player = Play.Player();
        MouseLook look = player.playerCamera.GetComponent<MouseLook>();
        Host.SetAxis("Mouse X", 30 * 60 / 100f);
        // A Mouse Y of −500 would tilt the camera far past straight down, so the pitch stops at
        // 90.
        Host.SetAxis("Mouse Y", -500);
        Play.Frame();
        Assert.Equal(30f, player.transform.eulerAngles.y, 1);
        Assert.Equal(90f, look.transform.localRotation.eulerAngles.x, 1);

        look.allowMouseInput = false;
        Play.Seconds(0.2f);
        Assert.Equal(30f, player.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void TriggerScriptsSetTheFlags()
    {
        Play.Floor();
        PlayerMovement player = Play.Player();
        Play.Box("Bob", new Vector3(0, 1, 0), Vector3.one).gameObject.AddComponent<DisallowBobTrigger>().player = player;
        var freeze = Play.Box("Inspect", new Vector3(0, 1, 5), Vector3.one).gameObject.AddComponent<DisableMovementTime>();
        freeze.movement = player;
        freeze.timeInterval = 2;
        // Fill wires the inspection's remaining references to new objects with filled event paths,
        // and the sound bank then replaces the audioManager that Fill made.
        Play.Fill(freeze).audioManager = Play.SoundBank();
        Play.Seconds(0.05f);
        Assert.False(player.allowBob);

        // The boxes are five units apart. This move leaves the bob box, which gives bobbing back,
        // and enters the inspection box, which holds movement off for its 2 s timeInterval.
        player.transform.position = new Vector3(0, 1, 5);
        Play.Seconds(0.1f);
        Assert.True(player.allowBob);
        Assert.False(player.allowMovement);
        Assert.Equal("inspectBotInspect", freeze.inspectBot.state);
        Assert.True(Play.Playing("map04PostEvent"));
        Assert.True(Play.Playing("inspectBotPlayer"));
        Play.Seconds(2f);
        Assert.True(player.allowMovement);
        Assert.False(Play.Playing("inspectBotPlayer"));
    }
}
