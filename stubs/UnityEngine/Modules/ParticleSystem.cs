// Stand-in for Unity's ParticleSystem: modules keep their values and play state follows Play/Stop and the duration; no particles are simulated. Written for this project.
using System;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get { return constantMax; } set { constantMin = value; constantMax = value; mode = ParticleSystemCurveMode.Constant; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { constantMin = min; constantMax = max; mode = ParticleSystemCurveMode.TwoConstants; }
            public float Evaluate(float time) { return mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constantMax; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get { return colorMax; } set { colorMin = value; colorMax = value; mode = ParticleSystemGradientMode.Color; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public MinMaxGradient(Color min, Color max) : this() { colorMin = min; colorMax = max; mode = ParticleSystemGradientMode.TwoColors; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        // Module values live here so Instantiate copies them with the component.
        float duration = 5f, startDelay, simulationSpeed = 1f, gravityModifier, emissionRateOverDistance;
        bool loop = true, playOnAwake = true, emissionEnabled = true;
        int maxParticles = 1000;
        MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, emissionRateOverTime = 10f;
        MinMaxGradient startColor = Color.white;
        ParticleSystemSimulationSpace simulationSpace;
        ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
        ParticleSystemStopAction stopAction;

        // Play state: before any Play or Stop, a system plays from when it came into being if playOnAwake, like Unity.
        bool touched, playing, paused;
        float playStart, pausedAt, stoppedAt = float.NegativeInfinity, lastEmit = float.NegativeInfinity;
        [NonSerialized] float createdAt = Time.time;
        int emitted;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.duration; } set { ps.duration = value; } }
            public bool loop { get { return ps.loop; } set { ps.loop = value; } }
            public bool playOnAwake { get { return ps.playOnAwake; } set { ps.playOnAwake = value; } }
            public MinMaxCurve startDelay { get { return ps.startDelay; } set { ps.startDelay = value.constant; } }
            public MinMaxCurve startLifetime { get { return ps.startLifetime; } set { ps.startLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.startSpeed; } set { ps.startSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.startSize; } set { ps.startSize = value; } }
            public MinMaxCurve startRotation { get { return ps.startRotation; } set { ps.startRotation = value; } }
            public MinMaxGradient startColor { get { return ps.startColor; } set { ps.startColor = value; } }
            public MinMaxCurve gravityModifier { get { return ps.gravityModifier; } set { ps.gravityModifier = value.constant; } }
            public float simulationSpeed { get { return ps.simulationSpeed; } set { ps.simulationSpeed = value; } }
            public int maxParticles { get { return ps.maxParticles; } set { ps.maxParticles = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.simulationSpace; } set { ps.simulationSpace = value; } }
            public ParticleSystemScalingMode scalingMode { get { return ps.scalingMode; } set { ps.scalingMode = value; } }
            public ParticleSystemStopAction stopAction { get { return ps.stopAction; } set { ps.stopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.emissionEnabled; } set { ps.emissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return ps.emissionRateOverTime; } set { ps.emissionRateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return ps.emissionRateOverTime.constant; } set { ps.emissionRateOverTime = value; } }
            public MinMaxCurve rateOverDistance { get { return ps.emissionRateOverDistance; } set { ps.emissionRateOverDistance = value.constant; } }
            public float rateOverDistanceMultiplier { get { return ps.emissionRateOverDistance; } set { ps.emissionRateOverDistance = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        float Elapsed { get { return ((paused ? pausedAt : Time.time) - (touched ? playStart : createdAt)) * simulationSpeed; } }
        bool Running { get { return touched ? playing : playOnAwake && gameObject.activeInHierarchy; } }
        float Lifetime { get { return Mathf.Max(startLifetime.constantMin, startLifetime.constantMax); } }

        public bool isPlaying { get { return Running && !paused && (loop || Elapsed < startDelay + duration); } }
        public bool isEmitting { get { return isPlaying && emissionEnabled; } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !isPlaying && !paused && !IsAlive(); } }
        public float time { get { return loop ? Elapsed % Mathf.Max(0.0001f, duration) : Mathf.Min(Elapsed, duration); } set { playStart = Time.time - value; touched = true; } }
        /// <summary>
        /// No particles are simulated, so this is the total passed to Emit (at least 1 while
        /// emitting) for as long as IsAlive holds; in Unity it counts the particles alive right
        /// now, which drop off as each one's lifetime ends.
        /// </summary>
        public int particleCount { get { return IsAlive() ? Mathf.Max(emitted, isEmitting ? 1 : 0) : 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            if (paused) { playStart += Time.time - pausedAt; paused = false; }
            else if (!isPlaying) { playStart = Time.time; }
            touched = true; playing = true;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            if (isPlaying) stoppedAt = Time.time;
            touched = true; playing = false; paused = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { emitted = 0; stoppedAt = float.NegativeInfinity; }
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false, stopBehavior);
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            if (isPlaying) { pausedAt = Time.time; paused = true; touched = true; playing = true; }
            if (withChildren) foreach (ParticleSystem c in Children()) c.Pause(false);
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren)
        {
            emitted = 0; stoppedAt = float.NegativeInfinity;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }
        /// <summary>
        /// Only raises the count and notes the time; Unity's Emit spawns that many particles.
        /// </summary>
        public void Emit(int count) { emitted += count; lastEmit = Time.time; }
        public void Simulate(float t) { Simulate(t, true, true); }
        /// <summary>
        /// withChildren is not read and nothing is stepped: the system is only paused at time t
        /// (added to its current time when restart is false), whereas Unity runs the simulation
        /// forward and, with withChildren, does so for child systems too.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            touched = true; playing = true; paused = true; pausedAt = Time.time;
            playStart = restart ? Time.time - t : playStart - t;
        }
        // Particles live on for their lifetime after emission stops.
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            float last = Mathf.Max(stoppedAt, lastEmit);
            bool alive = isPlaying || paused || Time.time - last < Lifetime;
            if (!alive && withChildren) foreach (ParticleSystem c in Children()) if (c.IsAlive(false)) return true;
            return alive;
        }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, c => c != this);
        }
    }

}
