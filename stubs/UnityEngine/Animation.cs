// Stand-in for the Unity engine (UnityEngine): the legacy Animation component, AnimationClip, AnimationState,
// AnimationEvent, and Animator (parameters only). Nothing is posed headless, but playing is real: the states'
// times run with game time after Update, events on a clip are sent as messages when the time passes them, and
// a clip ends after its length. A clip played or looked up (animation["name"]) by a name the (absent) scene
// data would have held is a blank clip of length 0, like any other missing art.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
            set
            {
                m_Events.Clear();
                if (value != null)
                {
                    m_Events.AddRange(value);
                }
            }
        }
    }

    public sealed class AnimationState
    {
        internal bool m_Playing;

        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            wrapMode = clip.wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public bool enabled { get; set; }
        public WrapMode wrapMode { get; set; }

        public float length
        {
            get { return clip.length; }
        }

        public float normalizedTime
        {
            get { return clip.length > 0f ? time / clip.length : 1f; }
            set { time = value * clip.length; }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        readonly List<string> m_Queue = new List<string>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return StateFor(name); }
        }

        public bool isPlaying
        {
            get { return m_States.Exists(s => s.m_Playing); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState s = m_States.Find(x => x.name == name);
            return s != null && s.m_Playing;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = m_States.Find(x => x.name == name);
            return s != null ? s.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        public void RemoveClip(string clipName)
        {
            m_States.RemoveAll(s => s.name == clipName);
        }

        AnimationState StateFor(string name)
        {
            AnimationState s = m_States.Find(x => x.name == name);
            if (s == null)
            {
                AnimationClip blank = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                s = new AnimationState(name, blank);
                m_States.Add(s);
            }
            return s;
        }

        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>
        /// The mode is ignored and every other state stops, while Unity's StopSameLayer stops only
        /// the target's layer; true comes back even for a name with no clip, where Unity logs an
        /// error and returns false.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = StateFor(animation);
            foreach (AnimationState s in m_States)
            {
                if (s != target)
                {
                    s.m_Playing = false;
                    s.enabled = false;
                }
            }
            m_Queue.Clear();
            target.m_Playing = true;
            target.enabled = true;
            if (target.time >= target.length && target.speed >= 0f)
            {
                target.time = 0f;
            }
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// Switches at once with no blend: fadeLength is ignored, while Unity fades the weights
        /// over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public AnimationState PlayQueued(string animation)
        {
            return PlayQueued(animation, QueueMode.CompleteOthers);
        }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            if (queue == QueueMode.PlayNow || !isPlaying)
            {
                Play(animation);
            }
            else
            {
                m_Queue.Add(animation);
            }
            return StateFor(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.m_Playing = false;
                s.enabled = false;
                s.time = 0f;
            }
            m_Queue.Clear();
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's Sample applies the pose of the enabled states
        /// at their current times.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }

        // Moves the playing states on by the frame's game time; called by the frame loop after Update.
        internal void Tick(float dt)
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Playing)
                {
                    continue;
                }
                float from = s.time;
                s.time += dt * s.speed;
                FireEvents(s, from, s.time);
                WrapMode wm = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
                bool ended = s.speed >= 0f ? s.time >= s.length : s.time <= 0f;
                if (!ended)
                {
                    continue;
                }
                if (wm == WrapMode.Loop && s.length > 0f)
                {
                    s.time = s.time % s.length;
                    if (s.time < 0f)
                    {
                        s.time += s.length;
                    }
                }
                else if (wm == WrapMode.ClampForever)
                {
                    s.time = s.speed >= 0f ? s.length : 0f;
                }
                else
                {
                    s.m_Playing = false;
                    s.enabled = false;
                    s.time = 0f;
                    if (m_Queue.Count > 0)
                    {
                        string next = m_Queue[0];
                        m_Queue.RemoveAt(0);
                        Play(next);
                    }
                }
            }
        }

        void FireEvents(AnimationState s, float from, float to)
        {
            float lo = Math.Min(from, to);
            float hi = Math.Max(from, to);
            foreach (AnimationEvent e in s.clip.events)
            {
                bool passed = e.time > lo && e.time <= hi || from == 0f && e.time == 0f && to > 0f;
                if (passed && !string.IsNullOrEmpty(e.functionName))
                {
                    // Unity picks the argument by the receiver's parameter type, floatParameter
                    // and intParameter included; this stub never sends those two.
                    object arg = e.objectReferenceParameter != null ? (object)e.objectReferenceParameter
                        : e.stringParameter != null ? (object)e.stringParameter : null;
                    gameObject.SendMessage(e.functionName, arg ?? e, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }

    public sealed class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;
        public float playbackTime { get; set; }

        /// <summary>
        /// Parameters are only stored: unlike Unity, no state machine reads them, and a trigger is
        /// never reset.
        /// </summary>
        public void SetInteger(string name, int value) { m_Parameters[name] = value; }
        public void SetBool(string name, bool value) { m_Parameters[name] = value; }
        public void SetTrigger(string name) { m_Parameters[name] = true; }
    }
}
