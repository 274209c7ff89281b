// Stand-in for the other Unity engine parts the game's scripts touch: plain state the host can
// read (animator, camera, light, particles, renderer, UI text and image, render settings, cursor,
// application, scenes, time, input, debug). Nothing is drawn or animated. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1f;
        /// <summary>The state last given to Play; the host reads it.</summary>
        public string state { get; private set; }
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        public void Play(string stateName) { state = stateName; }
        public void SetInteger(string name, int value) { integers[name] = value; }
        public int GetInteger(string name) => integers.TryGetValue(name, out int v) ? v : 0;
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float depth;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogDensity;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>Flags the quit for the host and raises quitting; nothing closes.</summary>
        public static void Quit()
        {
            Host.quitRequested = true;
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time => (float)Host.now;
        public static float fixedDeltaTime => 0.02f;
    }

    public enum KeyCode
    {
        None, Return, Space, A, D, E, F, H, S, W, Y, UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
        public Color color = Color.white;
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static string activeName = "";
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = activeName };

        /// <summary>At the end of the frame the scene's objects are destroyed and the named scene
        /// becomes the active one. No scene file is read: the host builds what it holds.</summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = sceneName;

        internal static void Loaded(string sceneName)
        {
            activeName = sceneName;
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}
