// Stand-in for the FMOD sound engine and its Unity integration: event ids and references, the studio system's
// global parameters (kept by name) and event instances, whose start prints the event.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public struct GUID
    {
        public Guid Value;

        public override string ToString() => Value.ToString();
    }

    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND
    }
}

namespace FMOD.Studio
{
    public struct EventInstance
    {
        internal string path;

        public RESULT start()
        {
            // Only logs the event path and returns OK. FMOD would start playing the event
            // instance.
            Debug.Log("FMOD event " + path);
            return RESULT.OK;
        }

        public RESULT stop(STOP_MODE mode)
        {
            // Only logs, and the stop mode is ignored. FMOD would stop playback, with a fade-out
            // or at once.
            Debug.Log("FMOD event stopped " + path);
            return RESULT.OK;
        }

        public RESULT release()
        {
            return RESULT.OK;
        }
    }

    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    public struct Bus
    {
        internal string path;

        public RESULT setMute(bool mute)
        {
            // Only records the flag for getMute. No sound is silenced, unlike FMOD.
            FMODUnity.RuntimeManager.mutedBuses[path] = mute;
            Debug.Log($"FMOD bus {path} {(mute ? "muted" : "unmuted")}");
            return RESULT.OK;
        }

        public RESULT getMute(out bool mute)
        {
            mute = FMODUnity.RuntimeManager.mutedBuses.GetValueOrDefault(path);
            return RESULT.OK;
        }
    }

    public class StudioSystem
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public RESULT setParameterByName(string name, float value, bool ignoreSeekSpeed = false)
        {
            // ignoreSeekSpeed is ignored here.
            parameters[name] = value;
            Debug.Log($"FMOD parameter {name} = {value}");
            return RESULT.OK;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            return parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }
    }
}

namespace FMODUnity
{
    [Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        // For the host: the reference of the event at that path.
        public static EventReference Find(string path)
        {
            EventReference reference = new EventReference { Path = path, Guid = new FMOD.GUID { Value = System.Guid.NewGuid() } };
            RuntimeManager.paths[reference.Guid.Value] = path;
            return reference;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute
    {
    }

    public static class RuntimeManager
    {
        public static FMOD.Studio.StudioSystem StudioSystem { get; private set; } = new FMOD.Studio.StudioSystem();

        internal static readonly Dictionary<Guid, string> paths = new Dictionary<Guid, string>();
        internal static readonly Dictionary<string, bool> mutedBuses = new Dictionary<string, bool>();

        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            return new FMOD.Studio.EventInstance { path = path };
        }

        public static FMOD.Studio.EventInstance CreateInstance(FMOD.GUID guid)
        {
            return CreateInstance(paths.GetValueOrDefault(guid.Value, guid.ToString()));
        }

        public static FMOD.Studio.Bus GetBus(string path)
        {
            return new FMOD.Studio.Bus { path = path };
        }

        // For the host: forgets every parameter and mute.
        public static void Reset()
        {
            StudioSystem = new FMOD.Studio.StudioSystem();
            mutedBuses.Clear();
        }
    }
}
