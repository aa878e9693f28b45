// Stand-in of the Unity engine: ParticleSystem with its modules as held values, play state timed by the clock, and emitted particles kept for their lifetime.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystemRenderer : Renderer { }

    public class ParticleSystem : Component {
        static readonly System.Random dice = new System.Random();
        /// A constant, or a random pick between two constants.
        public struct MinMaxCurve {
            public float constantMin, constantMax;
            public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constantMin = min; constantMax = max; }
            public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
            internal float Pick() { return constantMin + (constantMax - constantMin) * (float)dice.NextDouble(); }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        /// <summary>
        /// Only one fixed colour is held, while Unity's MinMaxGradient can also hold gradients or a
        /// random pick between two colours.
        /// </summary>
        public struct MinMaxGradient {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct Particle {
            public Vector3 position, velocity;
            public float startLifetime, remainingLifetime;
            public Color32 startColor;
            public float startSize;
        }

        public struct MainModule {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.durationOf; } set { system.durationOf = value; } }
            public bool loop { get { return system.loopOf; } set { system.loopOf = value; } }
            public bool playOnAwake { get { return system.playOnAwakeOf; } set { system.playOnAwakeOf = value; } }
            public MinMaxCurve startLifetime { get { return system.startLifetimeOf; } set { system.startLifetimeOf = value; } }
            public MinMaxCurve startSpeed { get { return system.startSpeedOf; } set { system.startSpeedOf = value; } }
            public MinMaxCurve startSize { get { return system.startSizeOf; } set { system.startSizeOf = value; } }
            public MinMaxGradient startColor { get { return system.startColorOf; } set { system.startColorOf = value; } }
            public int maxParticles { get { return system.maxParticlesOf; } set { system.maxParticlesOf = value; } }
        }

        public struct EmissionModule {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabledOf; } set { system.emissionEnabledOf = value; } }
            public MinMaxCurve rateOverTime { get { return system.rateOverTimeOf; } set { system.rateOverTimeOf = value; } }
        }

        internal float durationOf = 5f;
        internal bool loopOf = true, playOnAwakeOf = true, emissionEnabledOf = true;
        internal MinMaxCurve startLifetimeOf = 5f, startSpeedOf = 5f, startSizeOf = 1f, rateOverTimeOf = 10f;
        internal MinMaxGradient startColorOf = Color.white;
        internal int maxParticlesOf = 1000;
        [NonSerialized] bool playing, paused;
        [NonSerialized] float startedAt, pausedAt;
        [NonSerialized] List<KeyValuePair<Particle, float>> alive = new List<KeyValuePair<Particle, float>>();

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        float elapsed { get { return (paused ? pausedAt : Time.time) - startedAt; } }
        /// A looping system plays until stopped; another one until its duration and the last particle's life have passed.
        public bool isPlaying { get { return playing && !paused && (loopOf || elapsed < durationOf + startLifetimeOf.constantMax); } }
        public float time {
            get { float t = playing || paused ? Mathf.Max(elapsed, 0f) : 0f; return loopOf && durationOf > 0f ? t % durationOf : Mathf.Min(t, durationOf); }
            set { startedAt = (paused ? pausedAt : Time.time) - value; }
        }

        IEnumerable<ParticleSystem> With(bool withChildren) {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
        /// <summary>
        /// Playing only starts the clock; rateOverTime is never read, so no particles appear unless
        /// Emit is called, whereas Unity emits at that rate on its own while playing.
        /// </summary>
        public void Play(bool withChildren = true) {
            foreach (ParticleSystem p in With(withChildren)) {
                if (p.paused) { p.paused = false; p.startedAt += Time.time - p.pausedAt; }
                else if (!p.isPlaying) { p.playing = true; p.startedAt = Time.time; }
            }
        }
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) {
            foreach (ParticleSystem p in With(withChildren)) {
                p.playing = p.paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) p.alive.Clear();
            }
        }
        public void Pause(bool withChildren = true) {
            foreach (ParticleSystem p in With(withChildren)) if (p.isPlaying) { p.paused = true; p.pausedAt = Time.time; }
        }
        public void Clear(bool withChildren = true) { foreach (ParticleSystem p in With(withChildren)) p.alive.Clear(); }
        /// Moves the system to t seconds of play (from the start when restart) and leaves it paused, as Unity does.
        public void Simulate(float t, bool withChildren = true, bool restart = true) {
            foreach (ParticleSystem p in With(withChildren)) {
                float from = restart ? 0f : p.time;
                if (restart) p.alive.Clear();
                p.playing = p.paused = true;
                p.pausedAt = Time.time;
                p.startedAt = p.pausedAt - (from + t);
            }
        }

        /// <summary>
        /// Each particle starts at the transform's position with a velocity along forward. Nothing
        /// later moves it, so GetParticles returns the position it was emitted at. Unity advances
        /// particles by their velocity every frame and, by default, spreads their starting
        /// directions through its shape module.
        /// </summary>
        public void Emit(int count) {
            Prune();
            for (int i = 0; i < count && alive.Count < maxParticlesOf; i++) {
                float life = startLifetimeOf.Pick();
                var p = new Particle {
                    position = transform.position, velocity = transform.forward * startSpeedOf.Pick(),
                    startLifetime = life, remainingLifetime = life, startColor = startColorOf.color, startSize = startSizeOf.Pick()
                };
                alive.Add(new KeyValuePair<Particle, float>(p, Time.time));
            }
        }
        void Prune() { alive.RemoveAll(a => Time.time - a.Value >= a.Key.startLifetime); }
        public int GetParticles(Particle[] particles) {
            Prune();
            int n = Math.Min(particles.Length, alive.Count);
            for (int i = 0; i < n; i++) {
                Particle p = alive[i].Key;
                p.remainingLifetime = p.startLifetime - (Time.time - alive[i].Value);
                particles[i] = p;
            }
            return n;
        }
        public void SetParticles(Particle[] particles, int size) {
            alive = particles.Take(size).Where(p => p.remainingLifetime > 0f)
                .Select(p => new KeyValuePair<Particle, float>(p, Time.time - (p.startLifetime - p.remainingLifetime))).ToList();
        }
    }
}
