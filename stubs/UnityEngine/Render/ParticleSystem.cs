// Stand-in for Unity's ParticleSystem (UnityEngine): play state, main/emission/trigger modules, particles really emitted, moved and aged by lifetime, simulated from Time.time whenever the system is read.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCustomData { Custom1, Custom2 }
    /// <summary>
    /// Unity's enum also has Custom, which simulates relative to another transform; this stub
    /// offers only Local and World.
    /// </summary>
    public enum ParticleSystemSimulationSpace { Local, World }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    /// <summary>
    /// Unity's enum also has Gradient, TwoGradients and RandomColor; this stub offers only a single
    /// color or a lerp between two colors.
    /// </summary>
    public enum ParticleSystemGradientMode { Color, TwoColors }

    /// <summary>
    /// The host's frame loop doesn't call components that aren't MonoBehaviours, so the system catches up lazily: every member
    /// first simulates the scaled time passed since the last read (in steps of at most 1/30 s; a stopped system's particles keep
    /// aging, a paused one holds), notices activation (play on awake)
    /// and deactivation (stop and clear) of its GameObject, then answers.
    /// </summary>
    public class ParticleSystem : Component
    {
        /// <summary>
        /// Unity's Particle exposes these as properties and carries more, such as rotation, angular
        /// velocity and a 3D size; here they are plain fields, and only these are kept.
        /// </summary>
        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime, startLifetime, startSize;
            public Color32 startColor;
            public uint randomSeed;
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax, curveMultiplier;
            public AnimationCurve curve;

            public MinMaxCurve(float constant) : this() { mode = ParticleSystemCurveMode.Constant; this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; this.curve = curve; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }

            /// <summary>time: 0..1 through the system's duration; lerpFactor: where between the two constants.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve:
                    // For TwoCurves, Unity picks a value between curveMin and curveMax by the lerp
                    // factor; this stub has no such curves and evaluates its single curve for both
                    // modes.
                    case ParticleSystemCurveMode.TwoCurves: return curve != null ? curve.Evaluate(time) * curveMultiplier : 0f;
                    default: return constant;
                }
            }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color, colorMin, colorMax;

            public MinMaxGradient(Color color) : this() { mode = ParticleSystemGradientMode.Color; this.color = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }

            public Color Evaluate(float lerpFactor)
            {
                return mode == ParticleSystemGradientMode.TwoColors ? Color.Lerp(colorMin, colorMax, lerpFactor) : color;
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.m_Duration; } set { ps.m_Duration = Mathf.Max(0.05f, value); } }
            public bool loop { get { return ps.m_Loop; } set { ps.m_Loop = value; } }
            public bool playOnAwake { get { return ps.m_PlayOnAwake; } set { ps.m_PlayOnAwake = value; } }
            public MinMaxCurve startLifetime { get { return ps.m_StartLifetime; } set { ps.m_StartLifetime = value; } }
            public MinMaxCurve startSpeed { get { return ps.m_StartSpeed; } set { ps.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return ps.m_StartSize; } set { ps.m_StartSize = value; } }
            public MinMaxGradient startColor { get { return ps.m_StartColor; } set { ps.m_StartColor = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return ps.m_SimulationSpace; } set { ps.m_SimulationSpace = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_EmissionEnabled; } set { ps.m_EmissionEnabled = value; } }
            /// <summary>Particles a second, evaluated over the system's duration.</summary>
            public MinMaxCurve rateOverTime { get { return ps.m_RateOverTime; } set { ps.m_RateOverTime = value; } }
        }

        /// <summary>The colliders the particles report entering; kept for the game to set.</summary>
        public struct TriggerModule
        {
            readonly ParticleSystem ps;
            internal TriggerModule(ParticleSystem ps) { this.ps = ps; }
            public bool enabled { get { return ps.m_TriggerEnabled; } set { ps.m_TriggerEnabled = value; } }
            /// <summary>How many colliders the module holds at most.</summary>
            public int maxColliderCount { get { return MaxTriggerColliders; } }
            /// <summary>
            /// The colliders are only stored. No particle is tested against them, so the
            /// OnParticleTrigger message that Unity sends never arrives here.
            /// </summary>
            public void SetCollider(int index, Component collider)
            {
                if (index < 0 || index >= MaxTriggerColliders) throw new IndexOutOfRangeException("Trigger collider index " + index + " is out of range");
                while (ps.m_TriggerColliders.Count <= index) ps.m_TriggerColliders.Add(null);
                ps.m_TriggerColliders[index] = collider;
            }
        }

        const int MaxTriggerColliders = 6;
        const float MaxStep = 1f / 30f;

        // Inspector settings (copied by Instantiate).
        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Loop = true, m_PlayOnAwake = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_TriggerEnabled;
        [SerializeField] List<Component> m_TriggerColliders = new List<Component>();

        enum PlayState { Stopped, Playing, Paused }

        class Slot { public Particle particle; public Vector4 custom1, custom2; }

        readonly List<Slot> slots = new List<Slot>();
        PlayState playState;
        bool emitting, observedActive;
        float systemTime, emitDebt, lastTime;
        System.Random random;

        /// <summary>
        /// Only these three modules exist here; Unity's shape, color-over-lifetime and other
        /// modules have no counterpart.
        /// </summary>
        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }

        public bool isPlaying { get { Sync(); return playState == PlayState.Playing; } }
        /// <summary>Stopped and every particle gone (a system still fading out after Stop is neither playing nor stopped).</summary>
        public bool isStopped { get { Sync(); return playState == PlayState.Stopped && slots.Count == 0; } }
        public int particleCount { get { Sync(); return slots.Count; } }
        /// <summary>Seconds into the current cycle of the system's duration.</summary>
        public float time { get { Sync(); return systemTime; } set { Sync(); systemTime = Mathf.Clamp(value, 0f, m_Duration); } }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        bool Active { get { return !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

        void Sync()
        {
            float now = Time.time;
            if (!Active)
            {
                if (observedActive) { playState = PlayState.Stopped; emitting = false; slots.Clear(); }
                observedActive = false;
                lastTime = now;
                return;
            }
            if (!observedActive)
            {
                observedActive = true;
                lastTime = now;
                if (m_PlayOnAwake) StartCycle();
                return;
            }
            float elapsed = (now - lastTime) * m_SimulationSpeed;
            lastTime = now;
            if (playState != PlayState.Paused) Advance(elapsed);
        }

        void StartCycle()
        {
            playState = PlayState.Playing;
            emitting = true;
            systemTime = 0f;
            emitDebt = 0f;
        }

        void Advance(float elapsed)
        {
            while (elapsed > 1e-6f && (playState == PlayState.Playing || (playState == PlayState.Stopped && slots.Count > 0)))
            {
                float h = Mathf.Min(elapsed, MaxStep);
                elapsed -= h;
                Step(h);
            }
        }

        /// <summary>One step: particles move and age (the dead ones go), then the emission module emits at its rate.</summary>
        void Step(float h)
        {
            for (int i = slots.Count - 1; i >= 0; i--)
            {
                var p = slots[i].particle;
                p.remainingLifetime -= h;
                p.position += p.velocity * h;
                if (p.remainingLifetime <= 0f) slots.RemoveAt(i);
                else slots[i].particle = p;
            }
            if (emitting)
            {
                systemTime += h;
                if (m_EmissionEnabled)
                {
                    emitDebt += Mathf.Max(0f, m_RateOverTime.Evaluate(Mathf.Clamp01(systemTime / m_Duration), Rng())) * h;
                    int count = Mathf.FloorToInt(emitDebt);
                    emitDebt -= count;
                    EmitParticles(count);
                }
                if (systemTime >= m_Duration)
                {
                    if (m_Loop) systemTime -= m_Duration;
                    else { systemTime = m_Duration; emitting = false; }
                }
            }
            if (!emitting && slots.Count == 0) playState = PlayState.Stopped;
        }

        float Rng()
        {
            if (random == null) random = new System.Random(GetInstanceID());
            return (float)random.NextDouble();
        }

        void EmitParticles(int count)
        {
            bool world = m_SimulationSpace == ParticleSystemSimulationSpace.World;
            float t = Mathf.Clamp01(systemTime / m_Duration);
            for (int i = 0; i < count && slots.Count < m_MaxParticles; i++)
            {
                float lifetime = m_StartLifetime.Evaluate(t, Rng());
                float speed = m_StartSpeed.Evaluate(t, Rng());
                // Unity's default shape module spreads emission over a cone. Here every particle
                // starts at the system's origin and flies straight along forward:
                // transform.forward in world space, +Z in local space.
                var direction = world ? transform.forward : Vector3.forward;
                slots.Add(new Slot
                {
                    particle = new Particle
                    {
                        position = world ? transform.position : Vector3.zero,
                        velocity = direction * speed,
                        remainingLifetime = lifetime,
                        startLifetime = lifetime,
                        startSize = m_StartSize.Evaluate(t, Rng()),
                        startColor = m_StartColor.Evaluate(Rng()),
                        randomSeed = (uint)(Rng() * uint.MaxValue),
                    }
                });
            }
        }

        /// <summary>Starts a stopped system from the beginning of its duration, resumes a paused one.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                if (!ps.Active) continue;
                if (ps.playState == PlayState.Paused) ps.playState = PlayState.Playing;
                else if (ps.playState != PlayState.Playing || !ps.emitting) ps.StartCycle();
            }
        }

        /// <summary>Stops emitting; the particles out live their lifetime unless the behaviour clears them.</summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                ps.emitting = false;
                ps.playState = PlayState.Stopped;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.slots.Clear();
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                if (ps.playState == PlayState.Playing) ps.playState = PlayState.Paused;
            }
        }

        /// <summary>Removes every particle.</summary>
        public void Clear(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                ps.slots.Clear();
                if (ps.playState == PlayState.Playing && !ps.emitting) ps.playState = PlayState.Stopped;
            }
        }

        /// <summary>Fast-forwards by t seconds (from the start when restart), then leaves the system paused.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                if (!ps.Active) continue;
                if (restart) { ps.slots.Clear(); ps.StartCycle(); }
                else if (ps.playState != PlayState.Playing) ps.playState = PlayState.Playing;
                ps.Advance(t);
                ps.playState = PlayState.Paused;
            }
        }

        /// <summary>Emits count particles now; a system that isn't playing plays until they have died.</summary>
        public void Emit(int count)
        {
            Sync();
            if (!Active || count <= 0) return;
            EmitParticles(count);
            if (playState == PlayState.Stopped) { playState = PlayState.Playing; emitting = false; }
        }

        /// <summary>Whether it (or, with children, any of them) holds live particles or will still emit some.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (var ps in Family(withChildren))
            {
                ps.Sync();
                if (ps.slots.Count > 0 || (ps.playState != PlayState.Stopped && ps.emitting)) return true;
            }
            return false;
        }

        /// <summary>Copies the live particles into the array; returns how many were copied.</summary>
        public int GetParticles(Particle[] particles)
        {
            Sync();
            int n = Mathf.Min(particles.Length, slots.Count);
            for (int i = 0; i < n; i++) particles[i] = slots[i].particle;
            return n;
        }

        /// <summary>Replaces the particles with the first size of the array (their custom data stays with their index).</summary>
        public void SetParticles(Particle[] particles, int size = -1)
        {
            Sync();
            if (size < 0 || size > particles.Length) size = particles.Length;
            size = Mathf.Min(size, m_MaxParticles);
            if (slots.Count > size) slots.RemoveRange(size, slots.Count - size);
            for (int i = 0; i < size; i++)
            {
                if (i < slots.Count) slots[i].particle = particles[i];
                else slots.Add(new Slot { particle = particles[i] });
            }
            if (size > 0 && playState == PlayState.Stopped) { playState = PlayState.Playing; emitting = false; }
        }

        /// <summary>Fills the list with one value a live particle; returns the count.</summary>
        public int GetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
        {
            Sync();
            customData.Clear();
            foreach (var s in slots) customData.Add(streamIndex == ParticleSystemCustomData.Custom1 ? s.custom1 : s.custom2);
            return slots.Count;
        }

        public void SetCustomParticleData(List<Vector4> customData, ParticleSystemCustomData streamIndex)
        {
            Sync();
            int n = Mathf.Min(customData.Count, slots.Count);
            for (int i = 0; i < n; i++)
            {
                if (streamIndex == ParticleSystemCustomData.Custom1) slots[i].custom1 = customData[i];
                else slots[i].custom2 = customData[i];
            }
        }
    }
}
