// Stand-in for FMOD Studio's API and its Unity integration (namespaces FMOD, FMOD.Studio,
// FMODUnity): only the members the game's scripts call. No sound is made and no bank is read: an
// event path is any string. Every instance made and every one-shot played is kept in FmodRecord
// for the host to read. Not FMOD's code; written from the callers.
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct ATTRIBUTES_3D
    {
        public VECTOR position, velocity, forward, up;
    }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }

    /// <summary>A handle, as in FMOD: one never created, or released and stopped, does nothing and
    /// answers ERR_INVALID_HANDLE.</summary>
    public struct EventInstance
    {
        internal FMODUnity.FmodRecord.Instance record;

        bool Invalid => record == null || record.released && !record.playing;

        public RESULT start()
        {
            if (Invalid) return RESULT.ERR_INVALID_HANDLE;
            record.playing = true;
            record.starts++;
            return RESULT.OK;
        }

        /// <summary>Either mode ends playback at once; nothing fades here.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (Invalid) return RESULT.ERR_INVALID_HANDLE;
            record.playing = false;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, out ParameterInstance instance)
        {
            instance = new ParameterInstance { record = record, name = name };
            return Invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        public RESULT setParameterValue(string name, float value)
        {
            if (Invalid) return RESULT.ERR_INVALID_HANDLE;
            record.parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (Invalid) return RESULT.ERR_INVALID_HANDLE;
            record.position = new Vector3(attributes.position.x, attributes.position.y, attributes.position.z);
            return RESULT.OK;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE state)
        {
            state = record != null && record.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return Invalid ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }

        /// <summary>Marks the instance for release: it plays on until stopped, and then the handle
        /// is invalid.</summary>
        public RESULT release()
        {
            if (Invalid) return RESULT.ERR_INVALID_HANDLE;
            record.released = true;
            return RESULT.OK;
        }
    }

    public struct ParameterInstance
    {
        internal FMODUnity.FmodRecord.Instance record;
        internal string name;

        public RESULT setValue(float value) => new EventInstance { record = record }.setParameterValue(name, value);

        public RESULT getValue(out float value)
        {
            value = 0;
            return record == null || !record.parameters.TryGetValue(name, out value) ? RESULT.ERR_INVALID_HANDLE : RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [System.AttributeUsage(System.AttributeTargets.Field)]
    public class EventRefAttribute : System.Attribute { }

    /// <summary>The listener component; SoundManager switches which one is enabled.</summary>
    public class StudioListener : MonoBehaviour { }

    public static class RuntimeManager
    {
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            var record = new FmodRecord.Instance { path = path };
            FmodRecord.instances.Add(record);
            return new FMOD.Studio.EventInstance { record = record };
        }

        public static void PlayOneShot(string path) => FmodRecord.oneShots.Add(new FmodRecord.OneShot { path = path });

        public static void PlayOneShot(string path, Vector3 position)
            => FmodRecord.oneShots.Add(new FmodRecord.OneShot { path = path, position = position, positioned = true });
    }

    public static class RuntimeUtils
    {
        public static FMOD.ATTRIBUTES_3D To3DAttributes(Vector3 pos) => new FMOD.ATTRIBUTES_3D
        {
            position = Vector(pos),
            forward = Vector(Vector3.forward),
            up = Vector(Vector3.up)
        };

        public static FMOD.ATTRIBUTES_3D To3DAttributes(Transform transform, Rigidbody rigidbody = null) => new FMOD.ATTRIBUTES_3D
        {
            position = Vector(transform.position),
            velocity = Vector(rigidbody != null ? rigidbody.velocity : Vector3.zero),
            forward = Vector(transform.forward),
            up = Vector(transform.up)
        };

        static FMOD.VECTOR Vector(Vector3 v) => new FMOD.VECTOR { x = v.x, y = v.y, z = v.z };
    }

    /// <summary>What the host can read of the sound: every instance made and every one-shot played,
    /// in order. Not an FMOD API.</summary>
    public static class FmodRecord
    {
        public class Instance
        {
            public string path;
            public bool playing, released;
            public int starts;
            public Vector3 position;
            public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        public class OneShot
        {
            public string path;
            public Vector3 position;
            public bool positioned;
        }

        public static readonly List<Instance> instances = new List<Instance>();
        public static readonly List<OneShot> oneShots = new List<OneShot>();

        public static void Clear()
        {
            instances.Clear();
            oneShots.Clear();
        }
    }
}
