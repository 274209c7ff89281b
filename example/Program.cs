/*
 * Builds the MenuStart scene and plays it on the Host at about sixty frames a second, turning
 * lines from standard input into key presses. A background thread queues the trimmed, lower-cased
 * lines. Each frame the loop releases the previous key, takes at most one word and holds its key
 * through one Host.Frame. It then reads the menu's colours and FmodRecord and prints only what
 * changed. It returns when the active scene's name changes, when quit is requested, or ten seconds
 * after input has ended and every line has been taken.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: builds the first scene, MenuStart, as the Unity scene holds it, and plays it on the
/// stand-in engine in real time, taking keys from standard input (one word a line: w, s, up, down,
/// enter), each held for one frame.
/// </summary>
public static class Program
{
    /// <summary>The MenuStart scene: a MenuManager with its texts, panels, cover and sounds.</summary>
    public static MenuManager BuildMenu()
    {
        // NewScene also empties FmodRecord, so the counters in Main that index its lists start in
        // step with them.
        Host.NewScene("MenuStart");
        var menu = new GameObject("MenuManager").AddComponent<MenuManager>();
        menu.playText = new GameObject("PlayText").AddComponent<Text>();
        menu.playText.text = "PLAY";
        menu.quitText = new GameObject("QuitText").AddComponent<Text>();
        menu.quitText.text = "QUIT";
        menu.panelPlay = new GameObject("PanelPlay");
        menu.panelQuit = new GameObject("PanelQuit");
        menu.coverScreen = new GameObject("Cover").AddComponent<Image>();
        menu.coverScreen.color = Color.black;
        menu.fadeSpeed = 1;
        menu.keyUpEvent = "event:/Menu/KeyUp";
        menu.keyDownEvent = "event:/Menu/KeyDown";
        menu.enterEvent = "event:/Menu/Enter";
        menu.menuMusicEvent = "event:/Music/Menu";
        return menu;
    }

    /// <summary>
    /// Keys and Words are parallel: a word's index in Words picks the key at the same index, so
    /// "down" at index 3 gives KeyCode.DownArrow.
    /// </summary>
    static readonly KeyCode[] Keys = { KeyCode.W, KeyCode.S, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.Return };
    static readonly string[] Words = { "w", "s", "up", "down", "enter" };

    public static void Main()
    {
        MenuManager menu = BuildMenu();
        var lines = new ConcurrentQueue<string>();
        bool inputEnded = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line.Trim().ToLowerInvariant());
            // Set once ReadLine gives null at the end of input; the loop reads it to start the ten
            // second wait.
            inputEnded = true;
        }) { IsBackground = true }.Start();

        Console.WriteLine("MenuStart: w/up and s/down move, enter chooses.");
        string highlighted = null, cover = null, scene = SceneManager.GetActiveScene().name;
        int oneShots = 0;
        var playing = new bool[0];
        var clock = Stopwatch.StartNew();
        double endedAt = -1;
        KeyCode? held = null;
        for (int frame = 1; ; frame++)
        {
            // Releasing before taking the next word keeps each key down for exactly one frame, and
            // Host.Release puts it in Input.up for the frame that follows.
            if (held != null) Host.Release(held.Value);
            held = null;
            // Only one line is taken per frame, so lines typed together reach the menu over
            // successive frames; words not in Words are dropped.
            if (lines.TryDequeue(out string word) && Array.IndexOf(Words, word) >= 0)
            {
                held = Keys[Array.IndexOf(Words, word)];
                Host.Hold(held.Value);
            }
            Host.Frame(1f / 60f);

            if (menu != null)
            {
                // The highlight is read from the play text's colour: black means PLAY, any other
                // colour QUIT.
                string now = menu.playText.color.Equals(Color.black) ? "PLAY" : "QUIT";
                if (now != highlighted) Console.WriteLine($"highlighted: {highlighted = now}");
                float alpha = menu.coverScreen.color.a;
                // Between the two thresholds the last printed state is kept, so a fade prints once
                // on reaching alpha 0.99 or 0.01; while neither has been reached, c stays null and
                // nothing prints.
                string c = alpha >= 0.99f ? "black" : alpha <= 0.01f ? "clear" : cover;
                if (c != cover && c != null) Console.WriteLine($"cover: {cover = c}");
            }
            // oneShots counts the entries already printed, so each frame prints only sounds played
            // since the last one.
            for (; oneShots < FmodRecord.oneShots.Count; oneShots++) Console.WriteLine($"sound: {FmodRecord.oneShots[oneShots].path}");
            // playing holds the last printed state of each instance; a new slot starts false, so
            // an instance created and started in one frame prints "started".
            if (playing.Length < FmodRecord.instances.Count) Array.Resize(ref playing, FmodRecord.instances.Count);
            for (int i = 0; i < playing.Length; i++)
                if (FmodRecord.instances[i].playing != playing[i])
                    Console.WriteLine($"{((playing[i] = FmodRecord.instances[i].playing) ? "started" : "stopped")}: {FmodRecord.instances[i].path}");

            if (SceneManager.GetActiveScene().name != scene)
            {
                Console.WriteLine($"scene loaded: {SceneManager.GetActiveScene().name}");
                return;
            }
            if (Host.QuitRequested)
            {
                Console.WriteLine("quit");
                return;
            }
            if (inputEnded && lines.IsEmpty && endedAt < 0) endedAt = clock.Elapsed.TotalSeconds;
            if (endedAt >= 0 && clock.Elapsed.TotalSeconds - endedAt > 10) return;

            // Frame n is due n/60 seconds after the start; sleeping only the remainder keeps the
            // pace from drifting, and a late frame runs at once.
            double wait = frame / 60.0 - clock.Elapsed.TotalSeconds;
            if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
        }
    }
}
