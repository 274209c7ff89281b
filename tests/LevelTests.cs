/*
 * Drives the level-wide flow: the intro cinematic, the name terminal, the OperatorScript state
 * machine from the name to the boat, death and respawn, and the kill trigger. Game builds the
 * shared core that these tests and EscapeTests reuse. It wires one SoundManager, its MusicManager
 * and an EndCredits into OperatorScript and lets Play.Fill create the remaining references. Tests
 * then move the player into triggers with Play.Enter or by setting its position, and set flags
 * such as nameOfPlayer or puzzleComplete directly instead of playing those parts. Between steps
 * they advance time and check gameState, which objects are active and which sound events ran.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    public LevelTests() { Host.NewScene("SampleScene"); }

    /// <summary>The game's scene core: player, SoundBank and the GameController with OperatorScript
    /// and EndCredits; every other reference a fresh object.</summary>
    public static OperatorScript Game(bool setFalseOnPlay, out PlayerMovement player)
    {
        Play.Floor();
        player = Play.Player();
        SoundManager sound = Play.SoundBank();
        var controller = new GameObject("GameController") { tag = "GameController" };
        OperatorScript game = controller.AddComponent<OperatorScript>();
        game.setFalseOnPlay = setFalseOnPlay;
        game.audioManager = sound;
        // The music manager comes from the sound bank object and gets a reference back to the
        // game, so both directions are wired before Fill.
        game.music = sound.GetComponent<MusicManager>();
        game.music.script = game;
        game.credits = controller.AddComponent<EndCredits>();
        game.credits.audioManager = sound;
        game.credits.music = game.music;
        // Credits are filled with fadeSpeed 2. The game's own Fill comes last, after every
        // hand-set reference.
        Play.Fill(game.credits).fadeSpeed = 2;
        game.movement = player;
        game.playerTransform = player.transform;
        game.playerRb = player.GetComponent<Rigidbody>();
        game.mouse = player.playerCamera.GetComponent<MouseLook>();
        game.playerCam = player.playerCamera.GetComponent<Camera>();
        game.playerLife = player.gameObject.AddComponent<PlayerLife>();
        game.playerLife.deadlyImpactEvent = "deadlyImpact";
        game.fadeSpeed = 1;
        // The death test's timings are measured with fadeSpeed 1 and resetInterval 1.
        game.resetInterval = 1;
        return Play.Fill(game);
    }

    // The intro cinematic through OperatorScript.IntroComplete and the start of the game.
    [Fact]
    public void IntroRunsIntoTheGame()
    {
        OperatorScript game = Game(true, out PlayerMovement player);
        game.startSequenceTime = 3;
        var cam = new GameObject("IntroCamera").AddComponent<Camera>();
        // The intro camera starts at depth 2 on a white background. Both values are later expected
        // to change before the camera is destroyed.
        cam.depth = 2;
        cam.backgroundColor = Color.white;
        CinematicIntro intro = cam.gameObject.AddComponent<CinematicIntro>();
        intro.script = game;
        intro.music = game.music;
        intro.lerpTime = 0.5f;
        intro.fadeSpeed = 2;
        Play.Fill(intro).colorDark = Color.black;
        var ui = new GameObject("DeadUI").AddComponent<DeadUI>();
        ui.script = game;
        ui.image = new GameObject("Black").AddComponent<Image>();
        // On the first frame the intro music, underwater sound and mute snapshot are running, the
        // screen is fading to black and the ocean is shown.
        Play.Frame();
        Assert.True(Play.Playing("introMusicEvent") && Play.Playing("underwaterEvent") && Play.Playing("startMuteSnapEvent"));
        Assert.True(game.fadeToBlack);
        Assert.True(game.outside02Ocean.activeSelf);

        Play.Seconds(1f);
        Assert.False(game.fadeToBlack);
        // After 1 s the fade is off. ChangeColor and showGameBy are then set by hand.
        intro.ChangeColor = true;
        intro.showGameBy = true;
        // One second later the background has reached colorDark (black), the game-by text is fully
        // shown and the DeadUI image is nearly clear. 2.6 s after that, the text is hidden again.
        Play.Seconds(1f);
        Assert.True(cam.backgroundColor.r < 0.01f);
        Assert.True(intro.gameBy.gameObject.activeSelf);
        Assert.True(intro.gameBy.color.a > 0.9f);
        Assert.True(ui.image.color.a < 0.05f);
        Play.Seconds(2.6f);
        Assert.False(intro.gameBy.gameObject.activeSelf);

        // Completing the cinematic above water swaps the underwater sound for the above-water
        // sound and riser, stops the intro music and starts a fade to black within one frame.
        intro.aboveWater = true;
        intro.cinematicComplete = true;
        Play.Frame();
        Assert.False(Play.Playing("underwaterEvent"));
        Assert.True(Play.Playing("aboveWaterEvent") && Play.Playing("introRiserEvent"));
        Assert.False(Play.Playing("introMusicEvent"));
        Assert.True(game.fadeToBlack);
        // 7 s later the intro camera's depth is 0 and the ocean is hidden. By 9.1 s the camera is
        // destroyed.
        Play.Seconds(7f);
        Assert.Equal(0, cam.depth);
        Assert.False(game.outside02Ocean.activeSelf);
        Play.Seconds(2.1f);
        Assert.True(cam == null);

        // By 10.1 s after completion the mute snapshot has stopped and the start line has played
        // once. Movement returns between 10.1 and 10.4 s, when the fade is also off.
        Play.Seconds(1f);
        Assert.False(Play.Playing("startMuteSnapEvent"));
        Assert.Equal(1, Play.OneShots("startSpeakEvent"));
        Assert.False(player.allowMovement);
        Play.Seconds(0.3f);
        Assert.True(player.allowMovement);
        Assert.False(game.fadeToBlack);
    }

    // The name terminal, from F near the PC to the cell door.
    [Fact]
    public void TerminalTypesItsMessagesAndTakesTheName()
    {
        Play.Floor();
        PlayerMovement player = Play.Player();
        SoundManager sound = Play.SoundBank();
        var pc = Play.Make<PcScreen>("PC", 0, 1, 10);
        pc.player = player.transform;
        pc.whenCloserThan = 3;
        pc.targetObject = new GameObject("PcText");
        DynamicTextScreen screen = new GameObject("Terminal").AddComponent<DynamicTextScreen>();
        // The terminal starts disabled, and the checks below show that F near the PC enables it.
        screen.enabled = false;
        screen.interval = 0.05f;
        screen.movement = player;
        screen.mouse = player.playerCamera.GetComponent<MouseLook>();
        pc.script = Play.Fill(screen);
        Play.Seconds(0.1f);
        // From the player's starting spot the F press changes nothing: the terminal stays disabled
        // and the prompt object hidden.
        Play.Tap(KeyCode.F);
        Assert.False(screen.enabled || pc.targetObject.activeSelf);

        // At z = 8 the player is 2 units from the PC at z = 10, inside whenCloserThan 3. There the
        // prompt shows, and F opens the terminal, locks movement and mouse and starts the fan
        // sound.
        player.transform.position = new Vector3(0, 1, 8);
        Play.Frame();
        Assert.True(pc.targetObject.activeSelf);
        Play.Tap(KeyCode.F);
        Play.Frame();
        Assert.True(screen.enabled);
        Assert.False(player.allowMovement || screen.mouse.allowMouseInput);
        Assert.True(Play.Playing("startFanSound"));
        // Each Until bounds how long one message may take to appear with interval 0.05.
        Assert.True(Play.Until(() => screen.screenText.text == "happy birthday test subject 940", 6));
        Assert.True(Play.Until(() => screen.textDot01.activeSelf, 1));
        Assert.True(Play.Until(() => screen.screenText.text == "as a gift from the test facility you get to have a name", 5));
        Assert.True(Play.Until(() => screen.screenText.text == "choose a name", 3));
        Assert.True(Play.Until(() => screen.name02.activeSelf, 1));

        // Up shows the first name panel. After S and two Down presses the third panel shows, and W
        // steps back to the second.
        Play.Tap(KeyCode.UpArrow);
        Assert.True(screen.namePanel01.activeSelf);
        Play.Tap(KeyCode.S);
        Play.Tap(KeyCode.DownArrow);
        Play.Tap(KeyCode.DownArrow);
        Assert.True(screen.namePanel03.activeSelf);
        Play.Tap(KeyCode.W);
        Assert.True(screen.namePanel02.activeSelf);
        // Return picks the second panel: the congratulation text and nameOfPlayer take its name,
        // map05ComeBackEvent gets name 2 and the fan stops.
        Play.Tap(KeyCode.Return);
        Play.Frame();
        Assert.Equal("congratulations Lily", screen.nameChosenText.text);
        Assert.Equal("Lily", screen.nameOfPlayer);
        Assert.Equal(2f, Play.Instance("map05ComeBackEvent").parameters["name"]);
        Assert.False(Play.Playing("startFanSound"));

        // 4 s later control is back and the name-chosen sound runs. At 12.7 s the cell door sound
        // has played but the lift has no state. By 12.9 s the lift state is cellDoorLift and the
        // terminal is disabled.
        Play.Seconds(4f);
        Assert.True(player.allowMovement && screen.mouse.allowMouseInput);
        Assert.True(Play.Playing("nameChoosenEvent"));
        Play.Seconds(8.7f);
        Assert.Equal(1, Play.OneShots("cellDoorSound"));
        Assert.Null(screen.doorLift.state);
        Play.Seconds(0.2f);
        Assert.Equal("cellDoorLift", screen.doorLift.state);
        Assert.False(screen.enabled);
    }

    [Fact]
    public void SkippedTerminalGivesControlBackWithTheFirstName()
    {
        PlayerMovement player = Play.Player();
        Play.SoundBank();
        DynamicTextScreen screen = new GameObject("Terminal").AddComponent<DynamicTextScreen>();
        // With skipSequence set and no key pressed, control returns between 6.9 and 7.1 s with the
        // first name and the name-chosen sound.
        screen.skipSequence = true;
        screen.interval = 1;
        screen.movement = player;
        screen.mouse = player.playerCamera.GetComponent<MouseLook>();
        Play.Fill(screen);
        Play.Seconds(6.9f);
        Assert.False(player.allowMovement);
        Play.Seconds(0.2f);
        Assert.True(player.allowMovement);
        Assert.Equal("Alice", screen.nameOfPlayer);
        Assert.True(Play.Playing("nameChoosenEvent"));
    }

    // The level state machine from the name to the boat.
    [Fact]
    public void StatesAdvanceFromTheNameToTheBoat()
    {
        OperatorScript game = Game(true, out PlayerMovement player);
        game.goOutsideAfterSecs = 2;
        game.desiredFogDensity = 0.01f;
        game.fogTime = 0.05f;
        game.startPoint.position = new Vector3(0, 1, -5);
        game.outsidePoint.position = new Vector3(0, 1, -300);
        Play.Fill(game.startAreaAnimations).script = game;
        // Map 4's script is filled and enabled with a 0.5 s beat for the wait in state 100.
        Play.Fill(game.map04Script).beatIntervalSeconds = 0.5f;
        game.map04Script.enabled = true;
        // After one frame the state is 1. The player is at startPoint z = -5 and frozen, the intro
        // runs with the mute snapshot, and none of the hallway or maps is active.
        Play.Frame();
        Assert.Equal(1, game.gameState);
        Assert.False(game.hallway.activeSelf || game.tutorialMap.activeSelf || game.map02.activeSelf || game.map03.activeSelf);
        Assert.Equal(-5f, player.transform.position.z);
        Assert.False(player.allowMovement);
        Assert.True(game.intro.activeSelf && Play.Playing("startMuteSnapEvent"));
        Play.Seconds(0.5f);
        Assert.Equal(1, game.gameState);

        // Giving the cell terminal a name moves state 1 to 2 within 0.05 s, starts the start-area
        // animations and writes the name into credit02.
        game.CellScript.nameOfPlayer = "Sophie";
        Play.Seconds(0.05f);
        Assert.Equal(2, game.gameState);
        Assert.True(game.startAreaAnimations.enabled);
        Assert.Contains("Sophie", game.credits.credit02.text);

        // Entering the tutorial area gives state 3 and completing it gives 4. Over the next 3 s
        // the tutorial map is destroyed, map02 is shown and then its gate opens.
        Play.Enter(game.isInsideTutorialArea, player);
        Assert.Equal(3, game.gameState);
        Assert.True(Play.Playing("Largehall01AmbEvent"));
        Play.Enter(game.tutorialMapComplete, player);
        Assert.Equal(4, game.gameState);
        Assert.True(Play.Playing("hallway2DAmbEvent"));
        Assert.Equal(1, Play.OneShots("map01CompleteEvent"));
        Play.Seconds(1.5f);
        Assert.True(game.tutorialMap == null && game.map02.activeSelf);
        Play.Seconds(1.5f);
        Assert.True(game.map02EntranceGate.ActivateDoors);

        // Completing map 2 gives state 6, and map 3's puzzle flag gives 8. 1.7 s after map 3's
        // exit trigger, map 3, the hallway and the transporter are destroyed and map 4 and the
        // midway area are shown.
        Play.Enter(game.isInsideMap02, player);
        Play.Enter(game.map02Complete, player);
        Assert.Equal(6, game.gameState);
        Assert.True(Play.Playing("map02CompleteEvent") && !Play.Playing("largehall02AmbEvent"));
        Play.Enter(game.isInsideMap03, player);
        game.map03Puzzle.puzzleComplete = true;
        Play.Frame();
        Assert.Equal(8, game.gameState);
        Play.Enter(game.map03Complete, player);
        Play.Seconds(1.7f);
        Assert.True(game.map03 == null && game.map04.activeSelf && game.midway03.activeSelf);
        Assert.True(game.hallway == null && game.transporter == null);

        // The midway wait trigger sets state 100 and holds it for at least 19.9 s. Within about 3
        // s more it becomes 11, map 4's script has counted 6 beats by then, and map 4's gate opens
        // 0.1 s later.
        Play.Enter(game.midWay03WaitTrigger, player);
        Assert.Equal(100, game.gameState);
        Assert.True(Play.Playing("map04PreEvent"));
        Play.Seconds(19.9f);
        Assert.Equal(100, game.gameState);
        Play.Seconds(0.1f);
        Assert.True(Play.Until(() => game.gameState == 11, 3));
        Assert.Equal(6, game.map04Script.beatCount);
        Play.Seconds(0.1f);
        Assert.True(game.map04EntranceGate.ActivateDoors);

        Play.Enter(game.isInsideMap04, player);
        Play.Enter(game.map04Complete, player);
        Play.Seconds(1.3f);
        // Map 5 and the first escape show 1.3 s after map 4 ends, and the escape flag gives state
        // 15.
        Assert.True(game.map05.activeSelf && game.escape01.activeSelf);
        Play.Enter(game.isInsideMap05, player);
        game.map05Script.escapeHasBegun = true;
        Play.Frame();
        Assert.Equal(15, game.gameState);
        // A fresh object tagged Door is destroyed when the second escape starts.
        var door = new GameObject("Door") { tag = "Door" };
        Play.Enter(game.startEscape02, player);
        Assert.True(door == null && game.EscapeDoor.activeSelf && game.escape02.activeSelf);
        Play.Enter(game.doorToEscape3, player);
        Assert.True(game.escape03.activeSelf);
        // Reaching escape 3 sets musicIntensity to 4. The belt trigger then gives state 19.
        Assert.Equal(4f, Play.Instance("musicEscapeEvent").parameters["musicIntensity"]);
        Play.Enter(game.StartEscape03, player);
        Assert.True(Play.Playing("factoryAtmosEvent") && Play.Playing("factory3DAtmosEvent"));
        Play.Enter(game.escape03AtBeltTrigger, player);
        Assert.Equal(19, game.gameState);

        // The black trigger flag fades to black, freezes the player's body and stops the factory
        // atmosphere within a frame. After 2 s the state is 20.
        game.goToBlack.goToBlackTrigger = true;
        Play.Frame();
        Assert.True(game.fadeToBlack);
        Assert.Equal(RigidbodyConstraints.FreezeAll, game.playerRb.constraints);
        Assert.False(Play.Playing("factoryAtmosEvent"));
        Play.Seconds(2f);
        Assert.Equal(20, game.gameState);
        // Fog density is raised by hand before the frame. Afterwards fog is on, the emitter is
        // shown and the player is at outsidePoint with only X and Z rotation frozen.
        RenderSettings.fogDensity = 0.05f;
        Play.Frame();
        Assert.True(RenderSettings.fog && game.outsideFactoryEmitter.activeSelf);
        Assert.Equal(-300f, player.transform.position.z);
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, game.playerRb.constraints);
        Assert.False(player.allowPlayStopSound);
        // 1.1 s later the state is 22: the outside atmosphere runs, the tube impact has played
        // once and the fade is off.
        Play.Seconds(1.1f);
        Assert.Equal(22, game.gameState);
        Assert.True(Play.Playing("outsideAtmosEvent"));
        Assert.Equal(1, Play.OneShots("tubeImpactEvent"));
        Assert.False(game.fadeToBlack);

        Play.Enter(game.startOutside02Trigger, player);
        Assert.False(player.allowPickup);
        // The fog density has fallen below the 0.05 set above, towards desiredFogDensity 0.01.
        Play.Seconds(0.5f);
        Assert.True(RenderSettings.fogDensity < 0.05f);
        // Boarding locks movement and starts the cut snapshot. After 5 s the sailor view and boat
        // listener take over. State 27 follows a frame later with the sailing snapshot, and
        // sailing is allowed only 2.5 s after that.
        Play.Enter(game.goOnBoatTrigger, player);
        Assert.False(player.allowMovement);
        Assert.True(Play.Playing("cutSnapEvent"));
        Play.Seconds(5f);
        Assert.True(game.sailorGirl.activeSelf);
        Assert.Equal(1, game.sailorCam.depth);
        Assert.Equal(0, game.playerCam.depth);
        Assert.True(game.audioManager.boatListener.enabled && !game.audioManager.playerListener.enabled);
        Play.Frame();
        Assert.Equal(27, game.gameState);
        Assert.Equal(1, Play.OneShots("sailingSnap"));
        Assert.False(game.boatControls.playerIsSailing);
        Play.Seconds(2.5f);
        Assert.True(game.boatControls.playerIsSailing);
    }

    // Death on a Deadly hit, the reset of the current map and the respawn.
    [Fact]
    public void DeathResetsTheMapAndRespawnsAtTheCheckpoint()
    {
        OperatorScript game = Game(false, out PlayerMovement player);
        // State 4 is set directly, and entering map 2 makes it the map the death resets.
        game.gameState = 4;
        game.checkpointMap02.position = new Vector3(5, 1, 5);
        Map02Manager map02 = Play.Fill(game.map02Script);
        map02.redCubeSpawnPoint.position = new Vector3(1, 2, 3);
        var ui = new GameObject("DeadUI").AddComponent<DeadUI>();
        ui.script = game;
        ui.image = new GameObject("Black").AddComponent<Image>();
        Play.Enter(game.isInsideMap02, player);
        Play.Seconds(1f);
        Assert.True(ui.image.color.a < 0.05f);
        // Moving the red cube away lets the test see the reset put it back at redCubeSpawnPoint.
        map02.redCube.position = new Vector3(30, 0, 30);

        // A Deadly box at the player's position kills within 0.05 s: one impact sound, fade and
        // fade snapshot on, movement and mouse locked.
        Play.Box("Deadly", player.transform.position, Vector3.one, false).tag = "Deadly";
        Play.Seconds(0.05f);
        Assert.False(game.playerLife.isAlive);
        Assert.Equal(1, Play.OneShots("deadlyImpact"));
        Assert.True(game.fadeToBlack && Play.Playing("fadeSnapEvent"));
        Assert.False(player.allowMovement || game.mouse.allowMouseInput);
        // A second Deadly box while the player is dead adds no impact sound. By 0.55 s the cut
        // snapshot runs and the black image is above 0.4 alpha.
        Play.Box("Deadly", player.transform.position + Vector3.up, Vector3.one, false).tag = "Deadly";
        Play.Seconds(0.5f);
        Assert.Equal(1, Play.OneShots("deadlyImpact"));
        Assert.True(Play.Playing("cutSnapEvent"));
        Assert.True(ui.image.color.a > 0.4f);
        // At 1.55 s the cube is back at (1, 2, 3) and the player is at the checkpoint x = 5 but
        // still dead. By 2.55 s the player is alive with control back, and the fade and both
        // snapshots are off.
        Play.Seconds(1f);
        Assert.Equal(new Vector3(1, 2, 3), map02.redCube.position);
        Assert.Equal(5f, player.transform.position.x, 1);
        Assert.False(game.playerLife.isAlive);
        Play.Seconds(1f);
        Assert.True(game.playerLife.isAlive && player.allowMovement && game.mouse.allowMouseInput);
        Assert.False(game.fadeToBlack || Play.Playing("fadeSnapEvent") || Play.Playing("cutSnapEvent"));
    }

    [Fact]
    public void KillTriggerKillsOnPlayerOrGirl()
    {
        var life = new GameObject("Life").AddComponent<PlayerLife>();
        life.isAlive = true;
        var kill = Play.Box("Kill", Vector3.zero, Vector3.one).gameObject.AddComponent<KillTriggerTags>();
        kill.life = life;
        kill.playSound = true;
        kill.soundEvent = "kill";
        // The cube has a BoxCollider and a Rigidbody, so moving it raises trigger events.
        var cube = Play.Make<Rigidbody>("Cube", 0, 0, 3);
        cube.useGravity = false;
        cube.gameObject.AddComponent<BoxCollider>().tag = "Cube";
        Play.Frame();
        // While tagged Cube, the cube's entry leaves the player alive.
        cube.position = Vector3.zero;
        Play.Seconds(0.05f);
        Assert.True(life.isAlive);
        // After retagging as Girl, the cube is moved out and back in to make a new entry. That
        // entry kills and plays the kill sound once.
        cube.tag = "Girl";
        cube.position = new Vector3(0, 0, 3);
        Play.Seconds(0.05f);
        cube.position = Vector3.zero;
        Play.Seconds(0.05f);
        Assert.False(life.isAlive);
        Assert.Equal(1, Play.OneShots("kill"));
    }
}
