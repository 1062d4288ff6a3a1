// Plain stand-ins for Unity's animation, audio, light, line, canvas and curve types and its inspector
// attributes (UnityEngine). They keep what they are given and put nothing out.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out var value) && value;

        /// <summary>A trigger stays set, as no state machine consumes it here.</summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;

        public void Play()
        {
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class LineRenderer : Component
    {
        readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position) => positions[index] = position;
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    /// <summary>Linear between its keys, and flat past the ends.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

        public float Evaluate(float time)
        {
            if (time <= keys[0].time)
                return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                    return keys[i - 1].value + (keys[i].value - keys[i - 1].value) * (time - keys[i - 1].time) / (keys[i].time - keys[i - 1].time);
            }
            return keys[keys.Length - 1].value;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }
}
