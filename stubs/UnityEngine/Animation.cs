// Stand-in for Unity's legacy Animation (the engine is not available here): clips are placeholders with a length, played over game time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Once = 1, Loop = 2 }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public enum AnimationBlendMode { Blend = 0 }

    public class AnimationClip : Motion
    {
        public float length { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
    }

    public class TrackedReference
    {
        public static bool operator ==(TrackedReference x, TrackedReference y) => ReferenceEquals(x, y);
        public static bool operator !=(TrackedReference x, TrackedReference y) => !ReferenceEquals(x, y);
    }

    // Its time runs from when it was played, at its speed; a clip that does not loop stops and rewinds at its end.
    public class AnimationState : TrackedReference
    {
        readonly Animation owner;
        WrapMode? ownWrapMode;
        float speedValue = 1f;
        // The time at the moment 'since' (game time), and whether it runs.
        float at, since;
        bool playing;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            this.owner = owner;
            this.clip = clip;
            this.name = name;
        }

        public string name { get; }
        public AnimationClip clip { get; }
        public float length => clip.length;
        public float weight { get; set; } = 1f;
        public AnimationBlendMode blendMode { get; set; }

        // Until set, the clip's wrap mode.
        public WrapMode wrapMode
        {
            get { return ownWrapMode ?? clip.wrapMode; }
            set { ownWrapMode = value; }
        }

        public float speed
        {
            get { return speedValue; }
            set
            {
                owner.Advance();
                Anchor(Now);
                speedValue = value;
            }
        }

        public float time
        {
            get
            {
                owner.Advance();
                return Now;
            }
            set { Anchor(value); }
        }

        public float normalizedTime
        {
            get { return time / length; }
            set { time = value * length; }
        }

        public bool enabled
        {
            get
            {
                owner.Advance();
                return playing;
            }
            set
            {
                if (value)
                {
                    Play();
                }
                else
                {
                    owner.Advance();
                    Anchor(Now);
                    playing = false;
                }
            }
        }

        float Now => playing ? at + (Time.time - since) * speedValue : at;

        void Anchor(float value)
        {
            at = value;
            since = Time.time;
        }

        // Game time at which it reaches its end; never for a loop or a standing clip.
        internal float EndsAt => !playing || wrapMode == WrapMode.Loop || speedValue == 0f ? float.PositiveInfinity : since + ((speedValue > 0f ? length : 0f) - at) / speedValue;

        internal bool Playing => playing;

        internal void Play()
        {
            if (!playing)
            {
                Anchor(at);
                playing = true;
            }
        }

        // Played from its start at the given game time.
        internal void PlayFrom(float gameTime)
        {
            at = 0f;
            since = gameTime;
            playing = true;
        }

        internal void Stop()
        {
            at = 0f;
            playing = false;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        // Given by a prefab: clip names with their lengths in seconds, e.g. "clips": {"TransitionIn": 0.5}.
        [SerializeField] Dictionary<string, float> clips = null;
        [NonSerialized] List<AnimationState> states;
        [NonSerialized] List<AnimationState> queue;

        // Kept only: nothing plays by itself.
        public bool playAutomatically { get; set; } = true;

        List<AnimationState> States
        {
            get
            {
                if (states == null)
                {
                    states = new List<AnimationState>();
                    queue = new List<AnimationState>();
                    foreach (KeyValuePair<string, float> clip in clips ?? new Dictionary<string, float>())
                    {
                        AddClip(new AnimationClip { name = clip.Key, length = clip.Value }, clip.Key);
                    }
                }
                return states;
            }
        }

        public AnimationState this[string name] => States.Find(state => state.name == name);

        public bool isPlaying
        {
            get
            {
                Advance();
                return States.Exists(state => state.Playing);
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            States.RemoveAll(state => state.name == newName);
            states.Add(new AnimationState(this, clip, newName));
        }

        public int GetClipCount() => States.Count;

        public IEnumerator GetEnumerator() => new List<AnimationState>(States).GetEnumerator();

        // Every state is in one layer, so both modes stop all the others.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState played = this[animation];
            if (played == null)
            {
                return false;
            }
            Advance();
            queue.Clear();
            foreach (AnimationState state in States)
            {
                if (state != played)
                {
                    state.Stop();
                }
            }
            played.Play();
            return true;
        }

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        // The fade has no length here.
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation) { Play(animation); }

        // Plays it too, leaving the others as they are.
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                state.weight = targetWeight;
                state.enabled = true;
            }
        }

        // Plays once all the others have stopped.
        public AnimationState CrossFadeQueued(string animation)
        {
            AnimationState state = this[animation];
            if (state != null)
            {
                if (isPlaying)
                {
                    queue.Add(state);
                }
                else
                {
                    Play(animation);
                }
            }
            return state;
        }

        public void Stop()
        {
            States.ForEach(state => state.Stop());
            queue.Clear();
        }

        public void Rewind()
        {
            foreach (AnimationState state in States)
            {
                state.time = 0f;
            }
        }

        public void Rewind(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.time = 0f;
            }
        }

        public void Sample() { }

        // Brings the states up to the current game time: those that reached their end stop, in order, and the
        // queue moves on when nothing plays.
        internal void Advance()
        {
            while (true)
            {
                AnimationState ended = null;
                foreach (AnimationState state in States)
                {
                    if (state.EndsAt <= Time.time && (ended == null || state.EndsAt < ended.EndsAt))
                    {
                        ended = state;
                    }
                }
                if (ended == null)
                {
                    return;
                }
                float end = ended.EndsAt;
                ended.Stop();
                if (queue.Count > 0 && !States.Exists(state => state.Playing))
                {
                    queue[0].PlayFrom(end);
                    queue.RemoveAt(0);
                }
            }
        }
    }
}
