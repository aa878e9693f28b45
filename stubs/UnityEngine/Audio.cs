// Stand-in of the Unity engine: audio sources, clips, the listener and mixers, holding what is set and timing playback by the clock (no sound is made).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine.Audio {
    public class AudioMixer : Object {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        /// The snapshot last transitioned to (and the weights of a blend), for the host and tests.
        public AudioMixerSnapshot currentSnapshot { get; internal set; }
        public float[] currentWeights { get; private set; }

        /// <summary>
        /// Any name is stored and true is returned; Unity returns false for a name that is not an
        /// exposed parameter of the mixer.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
        /// <summary>
        /// The heaviest-weighted snapshot becomes current at once and timeToReach is ignored, where
        /// Unity blends the snapshots by weight over that time.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
            int best = 0;
            for (int i = 1; i < weights.Length; i++) if (weights[i] > weights[best]) best = i;
            currentSnapshot = snapshots.Length > 0 ? snapshots[best] : null;
            currentWeights = (float[])weights.Clone();
        }
    }

    public class AudioMixerSnapshot : Object {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { if (audioMixer != null) audioMixer.TransitionToSnapshots(new[] { this }, new[] { 1f }, timeToReach); }
    }

    public class AudioMixerGroup : Object { }
}

namespace UnityEngine {
    public class AudioClip : Object {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }


    /// Playback follows the unscaled clock, as sound does: a clip plays for its length over the pitch,
    /// and a looping source or a clip without length plays until stopped.
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public UnityEngine.Audio.AudioMixerGroup outputAudioMixerGroup;
        public bool playOnAwake = true;
        [System.NonSerialized] bool playing, paused;
        [System.NonSerialized] float startedAt, pausedAt, oneShotUntil = float.NegativeInfinity;

        float now { get { return Time.unscaledTime; } }
        float elapsed { get { return ((paused ? pausedAt : now) - startedAt) * Mathf.Abs(pitch); } }
        bool Ended() { return clip == null || (!loop && clip.length > 0f && elapsed >= clip.length); }

        public bool isPlaying { get { return (playing && !paused && !Ended()) || now < oneShotUntil; } }
        public float time {
            get {
                if (!playing || clip == null || clip.length <= 0f || Ended()) return 0f;
                float t = Mathf.Max(elapsed, 0f);
                return loop ? t % clip.length : t;
            }
            set { startedAt = (paused ? pausedAt : now) - value / Mathf.Max(Mathf.Abs(pitch), 1e-4f); }
        }

        public void Play() { PlayDelayed(0f); }
        public void PlayDelayed(float delay) { playing = true; paused = false; startedAt = now + delay; }
        public void Stop() { playing = paused = false; oneShotUntil = float.NegativeInfinity; }
        public void Pause() { if (playing && !paused) { paused = true; pausedAt = now; } }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        /// <summary>
        /// volumeScale is ignored here; in Unity it scales the one-shot's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) {
            if (clip != null) oneShotUntil = Mathf.Max(oneShotUntil, now + clip.length / Mathf.Max(Mathf.Abs(pitch), 1e-4f));
        }
    }
}
