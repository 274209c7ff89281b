using System;
using System.Linq;
using System.Reflection;
using FMODUnity;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Test helpers over the stand-in host: build objects, fill a component's unset references, run
/// time, tap keys and read what sounded.
/// </summary>
public static class Play
{
    /// <summary>Runs frames of dt for the given seconds; a script exception fails the test.</summary>
    public static void Seconds(float seconds, float dt = 1f / 60f)
    {
        for (float t = 0; t < seconds - 1e-4f; t += dt) Frame(dt);
    }

    public static void Frame(float dt = 1f / 60f)
    {
        Host.Frame(dt);
        if (Host.errors.Count > 0) throw new Exception("script error", Host.errors[0]);
    }

    /// <summary>Runs frames until the condition holds, for the given seconds at most.</summary>
    public static bool Until(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds && !condition(); t += 1f / 60f) Frame();
        return condition();
    }

    static int zones;

    /// <summary>Walks the player into the zone: a trigger box of its own, away from the others.</summary>
    public static void Enter(OnTriggerEnterBool zone, PlayerMovement player)
    {
        zone.nameOfTag = "Player";
        if (zone.GetComponent<Collider>() == null) zone.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        zone.transform.position = new Vector3(50 + 10 * zones++, 1, 50);
        player.transform.position = zone.transform.position;
        Seconds(0.05f);
    }

    /// <summary>Holds the key for one frame, then releases it.</summary>
    public static void Tap(KeyCode key)
    {
        Host.Hold(key);
        Frame();
        Host.Release(key);
    }

    public static T Make<T>(string name = null, float x = 0, float y = 0, float z = 0) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        go.transform.position = new Vector3(x, y, z);
        return typeof(T) == typeof(Transform) ? (T)(Component)go.transform : go.AddComponent<T>();
    }

    /// <summary>A box collider, a trigger unless solid, at a position with a size.</summary>
    public static BoxCollider Box(string tag, Vector3 position, Vector3 size, bool trigger = true)
    {
        var c = Make<BoxCollider>(tag, position.x, position.y, position.z);
        c.tag = tag;
        c.size = size;
        c.isTrigger = trigger;
        return c;
    }

    /// <summary>
    /// Gives each unset public reference field a fresh object of its type (scripts among them
    /// disabled, so that unwired ones do not run) and each unset string what the scene would hold.
    /// </summary>
    public static T Fill<T>(T component) where T : Component
    {
        Strings(component);
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            object value = f.GetValue(component);
            if (value is UnityEngine.Object o ? o == null : value == null && typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
            {
                if (f.FieldType == typeof(GameObject)) f.SetValue(component, new GameObject(f.Name));
                else if (f.FieldType == typeof(Transform)) f.SetValue(component, new GameObject(f.Name).transform);
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    var c = new GameObject(f.Name).AddComponent(f.FieldType);
                    if (c is MonoBehaviour mb) mb.enabled = false;
                    f.SetValue(component, Strings(c, f.Name));
                }
            }
        }
        return component;
    }

    /// <summary>Unset strings as the scene serialises them: event paths named after their field
    /// (or after the field that holds the component), others empty.</summary>
    static Component Strings(Component component, string owner = null)
    {
        foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (f.FieldType == typeof(string) && f.GetValue(component) == null)
                f.SetValue(component, f.IsDefined(typeof(EventRefAttribute)) ? owner ?? f.Name : "");
        return component;
    }

    /// <summary>A solid floor whose top is at y 0.</summary>
    public static BoxCollider Floor() => Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(2000, 1, 2000), false);

    /// <summary>
    /// The player as the scene holds it: a body tagged PlayerMovement with its Rigidbody, a child
    /// collider tagged Player two units tall, and a camera child with MouseLook; feet at y.
    /// </summary>
    public static PlayerMovement Player(float x = 0, float y = 0, float z = 0)
    {
        var body = new GameObject("Player") { tag = "PlayerMovement" };
        body.transform.position = new Vector3(x, y + 1, z);
        var movement = body.AddComponent<PlayerMovement>();
        body.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        var collider = new GameObject("PlayerCollider") { tag = "Player" }.AddComponent<BoxCollider>();
        collider.transform.parent = body.transform;
        collider.transform.localPosition = Vector3.zero;
        collider.size = new Vector3(1, 2, 1);
        var cam = new GameObject("PlayerCamera").AddComponent<Camera>();
        cam.transform.parent = body.transform;
        cam.transform.localPosition = new Vector3(0, 0.8f, 0);
        cam.gameObject.AddComponent<MouseLook>().playerBody = body.transform;
        movement.playerCamera = cam.transform;
        movement.footstepEvent = "footstep";
        movement.stopEvent = "stop";
        return movement;
    }

    /// <summary>The object tagged SoundBank with SoundManager and MusicManager, every path and
    /// speaker filled.</summary>
    public static SoundManager SoundBank()
    {
        var bank = new GameObject("SoundBank") { tag = "SoundBank" };
        Fill(bank.AddComponent<MusicManager>());
        return Fill(bank.AddComponent<SoundManager>());
    }

    /// <summary>The last instance made of the event, or null.</summary>
    public static FmodRecord.Instance Instance(string path) => FmodRecord.instances.LastOrDefault(i => i.path == path);

    public static bool Playing(string path) => FmodRecord.instances.Any(i => i.path == path && i.playing);

    public static int OneShots(string path) => FmodRecord.oneShots.Count(s => s.path == path);
}
