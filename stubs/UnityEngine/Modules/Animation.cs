// Stand-in for Unity's Animator, Animation and AnimationCurve: parameters and played states are kept, nothing is posed. Written for this project.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public int nameHash { get { return fullPathHash; } }
        public int tagHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        /// <summary>
        /// Fixed at 1 in this stub. In Unity it is the value of the state's speed-multiplier
        /// parameter.
        /// </summary>
        public float speedMultiplier { get { return 1f; } }
        public bool loop { get; internal set; }
        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == shortNameHash || h == fullPathHash);
        }
        public bool IsTag(string tag) { return tagHash != 0 && Animator.StringToHash(tag) == tagHash; }
    }

    // The controller asset, kept plain: states entered when their trigger is set (from the state named in `from`,
    // else from any state), played for `length` seconds of the animator's clock and then left for the entry state.
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        public List<AnimatorState> states { get; set; } = new List<AnimatorState>();
    }

    public class AnimatorState
    {
        public string name = "", tag = "", trigger = "", from = "";
        public float length = 1f;
        public List<AnimationEvent> events = new List<AnimationEvent>();
    }

    // Calls its function on the animator's object when the state's clock passes its time.
    public class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public int intParameter;
        public float floatParameter;
        public string stringParameter = "";
    }

    public class Animator : Behaviour
    {
        sealed class LayerState
        {
            public int shortHash, fullHash;
            public float time, lastUpdate;
            public float weight;
            public float eventTime;
        }

        static readonly List<Animator> all = new List<Animator>();
        public Animator() { all.Add(this); }

        // Parameter tables are readonly so Instantiate leaves each clone its own (engine types copy their other fields).
        readonly Dictionary<string, AnimatorControllerParameterType> types = new Dictionary<string, AnimatorControllerParameterType>();
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        float rate = 1f;
        // A new speed applies from now on: each layer's clock is brought up to date first.
        public float speed
        {
            get { return rate; }
            set { foreach (int layer in layers.Keys.ToArray()) Layer(layer); rate = value; }
        }
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float playbackTime { get; set; }
        public bool logWarnings { get; set; } = true;
        /// <summary>
        /// Always zero in this stub, which moves nothing. Unity reports the avatar velocity from
        /// the last evaluated frame.
        /// </summary>
        public Vector3 velocity { get { return Vector3.zero; } }
        /// <summary>
        /// Counts up to the highest layer index touched so far, and is at least 1. Unity takes the
        /// count from the controller's layers.
        /// </summary>
        public int layerCount { get { return layers.Count == 0 ? 1 : layers.Keys.Max() + 1; } }

        // CRC32 of the UTF-8 name: any stable hash would do.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte ch in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= ch;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        public AnimatorControllerParameter[] parameters
        {
            // Lists only parameters set through this animator, with their default values left at
            // zero. Unity lists every parameter the controller defines, with its defaults.
            get { return types.Select(p => new AnimatorControllerParameter { name = p.Key, type = p.Value }).ToArray(); }
        }

        /// <summary>
        /// A name not seen before is added as a new parameter and keeps the type of its first set;
        /// a hash that matches no name becomes a name built from its number. Unity sets only
        /// parameters the controller defines and warns about any others.
        /// </summary>
        void Put(string name, AnimatorControllerParameterType type, float value)
        {
            if (name == null) return;
            if (!types.ContainsKey(name)) types[name] = type;
            values[name] = value;
        }
        float Value(string name) { return name != null && values.TryGetValue(name, out float v) ? v : 0f; }
        string NameOf(int id) { return types.Keys.FirstOrDefault(k => StringToHash(k) == id) ?? "#" + id; }

        public void SetBool(string name, bool value) { Put(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }
        public bool GetBool(string name) { return Value(name) != 0f; }
        public bool GetBool(int id) { return GetBool(NameOf(id)); }
        public void SetFloat(string name, float value) { Put(name, AnimatorControllerParameterType.Float, value); }
        /// <summary>
        /// dampTime and deltaTime are ignored and the value is set at once, whereas Unity moves the
        /// value toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value) { SetFloat(NameOf(id), value); }
        public float GetFloat(string name) { return Value(name); }
        public float GetFloat(int id) { return GetFloat(NameOf(id)); }
        public void SetInteger(string name, int value) { Put(name, AnimatorControllerParameterType.Int, value); }
        public void SetInteger(int id, int value) { SetInteger(NameOf(id), value); }
        public int GetInteger(string name) { return (int)Value(name); }
        public int GetInteger(int id) { return GetInteger(NameOf(id)); }
        public void SetTrigger(string name) { Put(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }
        public void ResetTrigger(string name) { Put(name, AnimatorControllerParameterType.Trigger, 0f); }
        public void ResetTrigger(int id) { ResetTrigger(NameOf(id)); }

        LayerState Layer(int layer)
        {
            if (layer < 0) layer = 0;
            if (!layers.TryGetValue(layer, out LayerState s)) layers[layer] = s = new LayerState { weight = layer == 0 ? 1f : 0f, lastUpdate = Time.time };
            // The played state's clock runs with game time and this animator's speed.
            s.time += (Time.time - s.lastUpdate) * rate;
            s.lastUpdate = Time.time;
            return s;
        }

        /// <summary>
        /// The default layer of -1 is taken as layer 0 here, because Layer clamps negative indices.
        /// In Unity, -1 plays the first state with that name on any layer.
        /// </summary>
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime)
        {
            string shortName = stateName.Contains('.') ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            string fullName = stateName.Contains('.') ? stateName : "Base Layer." + stateName;
            Enter(layer, StringToHash(shortName), StringToHash(fullName), normalizedTime);
        }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(layer, stateNameHash, stateNameHash, normalizedTime); }
        /// <summary>
        /// The transition length is ignored: the state starts at once at time 0 with no blend,
        /// where Unity fades between the states over that length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, 0f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }

        void Enter(int layer, int shortHash, int fullHash, float normalizedTime)
        {
            LayerState s = Layer(layer);
            // Replaying the same state without a time keeps it running, as in Unity.
            bool same = s.shortHash == shortHash || s.fullHash == fullHash;
            s.shortHash = shortHash; s.fullHash = fullHash;
            if (!float.IsNegativeInfinity(normalizedTime)) s.time = normalizedTime;
            else if (!same) s.time = 0f;
            s.eventTime = s.time;
        }

        AnimatorState StateOf(LayerState s)
        {
            if (runtimeAnimatorController == null || s.shortHash == 0) return null;
            return runtimeAnimatorController.states.Find(x => StringToHash(x.name) == s.shortHash);
        }

        // Called by the engine after Update, as Unity's animation update: events, the end of a state, transitions.
        internal static void StepAll()
        {
            all.RemoveAll(a => a.destroyed);
            foreach (Animator a in all.ToArray())
                if (!a.destroyed && a.enabled && a.runtimeAnimatorController != null && a.gameObject.activeInHierarchy && a.gameObject.inScene) a.Step();
        }

        void Step()
        {
            LayerState s = Layer(0);
            AnimatorState current = StateOf(s);
            if (current != null)
            {
                bool ended = s.time >= current.length;
                float end = Mathf.Min(s.time, current.length);
                foreach (AnimationEvent e in current.events)
                    if (e.time >= s.eventTime && (e.time < end || (ended && e.time <= end))) Fire(e);
                s.eventTime = end;
                if (ended && StateOf(s) == current)
                {
                    Enter(0, 0, 0, 0f);
                    current = null;
                }
            }
            string from = current != null ? current.name : "";
            AnimatorState next = runtimeAnimatorController.states
                .Where(x => x.trigger != "" && Value(x.trigger) != 0f && (x.from == "" || x.from == from))
                .OrderBy(x => x.from == "" ? 1 : 0).FirstOrDefault();
            if (next == null) return;
            ResetTrigger(next.trigger);
            Play(next.name, 0, 0f);
        }

        void Fire(AnimationEvent e)
        {
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                var m = Lifecycle.FindMethod(c.GetType(), e.functionName);
                if (m == null) continue;
                var ps = m.GetParameters();
                object arg = ps.Length == 0 ? null : ps[0].ParameterType == typeof(int) ? e.intParameter
                    : ps[0].ParameterType == typeof(float) ? e.floatParameter : (object)e.stringParameter;
                try { m.Invoke(c, ps.Length == 0 ? null : new[] { arg }); }
                catch (System.Reflection.TargetInvocationException x) { Debug.LogException(x.InnerException ?? x); }
            }
        }

        // Clips have no length here, so normalizedTime counts seconds of the state's clock (a length of 1).
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            LayerState s = Layer(layerIndex);
            AnimatorState st = layerIndex <= 0 ? StateOf(s) : null;
            if (st != null)
                return new AnimatorStateInfo { shortNameHash = s.shortHash, fullPathHash = s.fullHash, tagHash = st.tag != "" ? StringToHash(st.tag) : 0,
                    normalizedTime = st.length > 0f ? s.time / st.length : 1f, length = st.length, speed = speed };
            return new AnimatorStateInfo { shortNameHash = s.shortHash, fullPathHash = s.fullHash, normalizedTime = s.time, length = 1f, speed = speed, loop = true };
        }
        /// <summary>
        /// This always returns an empty info, and IsInTransition always returns false, because
        /// CrossFade switches at once. Unity reports the target state while a transition runs.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public bool IsInTransition(int layerIndex) { return false; }

        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }
        public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }

        // Back to the entry state with parameters at their defaults.
        public void Rebind()
        {
            values.Clear();
            foreach (LayerState s in layers.Values) { s.shortHash = 0; s.fullHash = 0; s.time = 0f; s.lastUpdate = Time.time; }
        }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        public bool isLooping { get { return wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong; } }
    }

    public class AnimationState
    {
        internal bool playing;
        float startedAt, fixedTime, rate = 1f;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        // A new speed applies from now on: the time so far is kept.
        public float speed { get { return rate; } set { fixedTime = time; startedAt = Time.time; rate = value; } }
        public float weight { get; set; } = 1f;
        public bool enabled { get { return playing; } set { if (value && !playing) Start(); else if (!value) playing = false; } }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        // Time runs from when the state started, with game time and its speed.
        public float time
        {
            get { return playing ? fixedTime + (Time.time - startedAt) * speed : fixedTime; }
            set { fixedTime = value; startedAt = Time.time; }
        }
        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }
        internal void Start() { playing = true; fixedTime = 0f; startedAt = Time.time; }
        // A state that does not loop stops at the end of its clip; one without a clip plays until stopped.
        internal bool Running
        {
            get
            {
                if (!playing) return false;
                WrapMode w = wrapMode != WrapMode.Default ? wrapMode : clip != null ? clip.wrapMode : WrapMode.Default;
                if (length > 0f && (w == WrapMode.Default || w == WrapMode.Once) && time >= length) playing = false;
                return playing;
            }
        }
    }

    public class Animation : Behaviour
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        // Unknown names get a state on demand: scripts set anim["clip"].speed before anything is authored.
        public AnimationState this[string name]
        {
            // Where Unity gives null for a name with no state, this getter adds a new state, so a
            // mistyped name creates an empty state instead of failing.
            get
            {
                AnimationState s = states.Find(x => x.name == name);
                if (s == null)
                {
                    s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null };
                    states.Add(s);
                }
                return s;
            }
        }

        public bool isPlaying { get { return states.Any(s => s.Running); } }
        public bool IsPlaying(string name) { AnimationState s = states.Find(x => x.name == name); return s != null && s.Running; }

        public bool Play()
        {
            if (clip == null && states.Count == 0) return false;
            return Play(clip != null ? clip.name : states[0].name);
        }
        // Starting a state stops the others on its layer.
        public bool Play(string animation)
        {
            // Always returns true, even when no clip is set, whereas Unity returns false when the
            // animation cannot be played.
            AnimationState target = this[animation];
            foreach (AnimationState s in states) if (s != target && s.layer == target.layer) s.playing = false;
            target.Start();
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// fadeLength is ignored and the switch is immediate, whereas Unity blends over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void Stop() { foreach (AnimationState s in states) s.playing = false; }
        public void Stop(string name) { AnimationState s = states.Find(x => x.name == name); if (s != null) s.playing = false; }
        public void Rewind() { foreach (AnimationState s in states) s.time = 0f; }
        public void Rewind(string name) { this[name].time = 0f; }
        public void AddClip(AnimationClip clip, string newName)
        {
            AnimationState s = this[newName];
            s.clip = clip;
        }
        public int GetClipCount() { return states.Count; }
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [System.Serializable]
    public class AnimationCurve
    {
        List<Keyframe> keyList = new List<Keyframe>();

        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;
        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;
        public Keyframe[] keys
        {
            get { return keyList.ToArray(); }
            set { keyList = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList(); }
        }
        public int length { get { return keyList.Count; } }
        public Keyframe this[int index] { get { return keyList[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }
        public int AddKey(Keyframe key)
        {
            if (keyList.Any(k => k.time == key.time)) return -1;
            keyList.Add(key);
            keyList = keyList.OrderBy(k => k.time).ToList();
            return keyList.FindIndex(k => k.time == key.time);
        }
        public int MoveKey(int index, Keyframe key) { keyList.RemoveAt(index); return AddKey(key); }
        public void RemoveKey(int index) { keyList.RemoveAt(index); }

        // Cubic Hermite between neighbouring keys using their out/in tangents; clamped outside the keys unless looping.
        public float Evaluate(float time)
        {
            int n = keyList.Count;
            if (n == 0) return 0f;
            if (n == 1) return keyList[0].value;
            float start = keyList[0].time, end = keyList[n - 1].time, span = end - start;
            if (span > 0f)
            {
                if (time < start) time = Wrap(time, start, span, preWrapMode);
                else if (time > end) time = Wrap(time, start, span, postWrapMode);
            }
            if (time <= start) return keyList[0].value;
            if (time >= end) return keyList[n - 1].value;
            int i = 0;
            while (i < n - 2 && time > keyList[i + 1].time) i++;
            Keyframe a = keyList[i], b = keyList[i + 1];
            float dt = b.time - a.time;
            if (dt <= 0f) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
        }
        static float Wrap(float time, float start, float span, WrapMode mode)
        {
            if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
            if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
            return time;
        }

        /// <summary>
        /// Empty in this stub, so the tangents stay unchanged. Unity recomputes the key's tangents
        /// to smooth the curve there.
        /// </summary>
        public void SmoothTangents(int index, float weight) { }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        }
    }
}
