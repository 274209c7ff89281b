/*
 * Drives the main menu frame by frame and checks it by its sounds, the cover's alpha, the panels
 * and the active scene. Both tests build the menu with Program.BuildMenu and wait until the cover
 * has faded, because key taps during the fade sound nothing. The first test then moves the
 * selection down and back up and starts the game. The second reaches the quit entry with one up
 * press from the start and quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuTests
{
    // The main menu as the example builds it.
    [Fact]
    public void MenuFadesInSwitchesAndStartsTheGame()
    {
        MenuManager menu = Program.BuildMenu();
        Play.Frame();
        Assert.True(Play.Playing("event:/Music/Menu"));
        Play.Seconds(1.9f);
        Assert.Equal(1f, menu.coverScreen.color.a);

        // Keys are ignored while the cover fades.
        Play.Tap(KeyCode.S);
        Assert.Equal(0, Play.OneShots("event:/Menu/KeyDown"));
        Play.Seconds(2.2f);
        Assert.True(menu.coverScreen.color.a < 0.02f);

        Play.Tap(KeyCode.DownArrow);
        Assert.Equal(1, Play.OneShots("event:/Menu/KeyDown"));
        Assert.Equal(Color.black, menu.quitText.color);
        Assert.True(menu.panelQuit.activeSelf);
        Assert.False(menu.panelPlay.activeSelf);

        Play.Tap(KeyCode.W);
        Assert.Equal(1, Play.OneShots("event:/Menu/KeyUp"));
        Assert.Equal(Color.black, menu.playText.color);

        Play.Tap(KeyCode.Return);
        Assert.Equal(1, Play.OneShots("event:/Menu/Enter"));
        // The menu music has stopped within 1.1 s of Enter. The scene changes to MenuStart first
        // and to SampleScene about 4.2 s after Enter, with no quit request.
        Play.Seconds(1.1f);
        Assert.False(Play.Playing("event:/Music/Menu"));
        Assert.Equal("MenuStart", SceneManager.GetActiveScene().name);
        Play.Seconds(3.1f);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.False(Host.QuitRequested);
    }

    [Fact]
    public void EnterOnQuitQuits()
    {
        Program.BuildMenu();
        Play.Seconds(4.2f);
        Play.Tap(KeyCode.UpArrow);
        Play.Tap(KeyCode.Return);
        Assert.True(Host.QuitRequested);
        // Choosing quit plays no Enter one-shot.
        Assert.Equal(0, Play.OneShots("event:/Menu/Enter"));
    }
}
