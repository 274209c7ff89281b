// Stand-in for the Unity engine's player loop: the host that the start example and the tests use to
// play the engine. Not a Unity API. It keeps one scene, runs frames in Unity's order (Awake, Start,
// fixed steps with physics, Update, coroutines, destruction), holds keys and axes, and keeps
// prefabs out of the scene. Script exceptions are logged and play goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static double now;
        internal static int frame;
        internal static bool inFrame;
        internal static bool quitRequested;
        internal static string pendingScene;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> destroys = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static double fixedTime;

        /// <summary>Exceptions thrown by scripts, in order; each is also written to the console.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested => quitRequested;

        /// <summary>A fresh, empty scene: time, input, physics contacts and the FMOD record cleared.</summary>
        public static void NewScene(string sceneName = "")
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            errors.Clear();
            now = fixedTime = 0;
            frame = 0;
            Time.deltaTime = 0;
            quitRequested = false;
            pendingScene = null;
            SceneManagement.SceneManager.activeName = sceneName;
            Input.held.Clear();
            Input.down.Clear();
            Input.up.Clear();
            Input.axes.Clear();
            RenderSettings.fog = false;
            RenderSettings.fogDensity = 0;
            Physics.Reset();
            FMODUnity.FmodRecord.Clear();
        }

        public static void Hold(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
        public static void Release(KeyCode key) { if (Input.held.Remove(key)) Input.up.Add(key); }
        public static void SetAxis(string axisName, float value) => Input.axes[axisName] = value;

        /// <summary>Keeps the object and its children out of the scene, as an asset for Instantiate.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
            return go;
        }

        /// <summary>Runs one frame of the given length.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            frame++;
            now += deltaTime;
            Time.deltaTime = deltaTime;

            foreach (MonoBehaviour mb in Behaviours().Where(b => !b.awoken)) Awake(mb);
            foreach (MonoBehaviour mb in Behaviours().Where(b => b.enabled && !b.started)) EnsureStarted(mb);

            // Fixed steps catch up with no cap here: a long frame runs as many FixedUpdate and
            // physics steps as fit, unlike Unity, which limits them by its maximum allowed
            // timestep.
            while (now - fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (MonoBehaviour mb in Behaviours().Where(b => b.enabled)) Run(mb, "FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            Time.deltaTime = deltaTime;

            foreach (MonoBehaviour mb in Behaviours().Where(b => b.enabled)) Run(mb, "Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                bool ready = c.waitingFor != null ? c.waitingFor.done : frame > c.yieldFrame && now >= c.resumeAt - 1e-6;
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (var due in destroys.Where(d => d.at <= now + 1e-6).ToList())
            {
                destroys.Remove(due);
                DestroyNow(due.obj);
            }
            if (pendingScene != null)
            {
                foreach (GameObject g in SceneObjects().Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
                SceneManagement.SceneManager.Loaded(pendingScene);
                pendingScene = null;
            }
            Input.down.Clear();
            Input.up.Clear();
            inFrame = false;
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => objects.Where(g => !g.destroyed).ToList();

        internal static IEnumerable<Component> LiveComponents()
            => SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.ToList()).Where(c => !c.destroyed);

        static List<MonoBehaviour> Behaviours() => LiveComponents().OfType<MonoBehaviour>().ToList();

        internal static void ComponentAdded(Component c)
        {
            // A script added outside Frame, as in setup code, is not awoken here until the next
            // Frame, unlike Unity, which runs Awake inside AddComponent on an active object.
            if (inFrame && c is MonoBehaviour mb && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy) Awake(mb);
        }

        internal static void ActiveChanged(GameObject go)
        {
            if (go.activeInHierarchy && inFrame)
                foreach (MonoBehaviour mb in Tree(go).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.awoken).ToList()) Awake(mb);
        }

        static IEnumerable<GameObject> Tree(GameObject go)
            => new[] { go }.Concat(go.transform.children.SelectMany(t => Tree(t.gameObject)));

        static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Run(mb, "Awake");
        }

        static void EnsureStarted(MonoBehaviour mb)
        {
            if (!mb.awoken) Awake(mb);
            if (mb.started) return;
            mb.started = true;
            Run(mb, "Start");
        }

        static void Run(MonoBehaviour mb, string message)
        {
            if (mb.destroyed) return;
            if (message != "Awake" && message != "Start") EnsureStarted(mb);
            Call(mb, message, null);
        }

        /// <summary>Calls the named message on every script of the object, disabled ones too.</summary>
        internal static void SendMessage(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.destroyed && go.activeInHierarchy) Call(mb, message, argument);
        }

        static void Call(MonoBehaviour mb, string message, object argument)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            // A script lacking the method is passed over in silence, SendMessage included, unlike
            // Unity, whose SendMessage by default logs an error when no script receives it.
            if (m == null) return;
            try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { argument }); }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException;
                while (inner is TargetInvocationException nested) inner = nested.InnerException;
                Report(inner);
            }
        }

        /// <summary>A method by name on the class or its base classes, private ones too.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
            return methods[(type, name)] = found;
        }

        static void Report(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner && c.methodName == methodName)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext()) { c.done = true; return; }
            }
            catch (Exception e)
            {
                Report(e);
                c.done = true;
                return;
            }
            object yielded = c.routine.Current;
            c.yieldFrame = frame;
            c.waitingFor = yielded as Coroutine;
            c.resumeAt = yielded is WaitForSeconds w ? now + w.seconds : 0;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj != null) destroys.Add((obj, now + delay));
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) DestroyNow(c);
                go.destroyed = true;
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
                return;
            }
            if (obj is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy", null);
            obj.destroyed = true;
            if (obj is Component comp && !(comp is Transform)) comp.gameObject.components.Remove(comp);
        }

        /// <summary>An active copy of the original in the scene, its components' fields copied and
        /// references inside its own hierarchy pointed at the copies.</summary>
        internal static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Clone(original, null, map);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            foreach (Component c in map.Values.OfType<Component>())
                foreach (FieldInfo f in Fields(c.GetType()))
                    if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
            // Outside a Frame the copy's scripts are awoken only at the next Frame, unlike Unity,
            // where Instantiate runs Awake before it returns.
            ActiveChanged(copy);
            return copy;
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active };
            map[src] = g;
            map[src.transform] = g.transform;
            if (parent != null) g.transform.parent = parent;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (Component c in src.components.Where(c => !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                // Every instance field the component's own classes declare is copied, private and
                // unserialized ones too, and reference-type values are shared, so a list or array
                // belongs to both objects, unlike Unity, which copies only serialized fields and
                // gives the copy its own collections.
                foreach (FieldInfo f in Fields(c.GetType())) f.SetValue(copy, f.GetValue(c));
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                copy.gameObject = g;
                copy.name = g.name;
                g.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.children) Clone(child.gameObject, g.transform, map);
            return g;
        }

        /// <summary>The fields a component's own classes declare, not those of the engine's base classes.</summary>
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (Type t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }
    }
}
