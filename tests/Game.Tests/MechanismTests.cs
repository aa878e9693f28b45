using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class MechanismTests : GameTest {
        [Fact]
        public void GrabSoundFollowsThePushAndTimerSoundTheReturn() {
            Mechanism mechanism = null;
            AudioSource source = null;
            AudioClip grabbed = AudioClip.Create("grabbed", 44100, 1, 44100, false);
            AudioClip timing = AudioClip.Create("timing", 44100, 1, 44100, false);
            PlayerLoop.Deferred(() => {
                var rig = new GameObject("Rig");
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.transform.SetParent(rig.transform);
                cam.transform.position = new Vector3(0f, 0f, -10f);
                cam.AddComponent<Camera>();
                var go = new GameObject("Magdalena");
                var end = new GameObject("EndPoint").transform;
                end.SetParent(go.transform);
                end.position = new Vector3(3f, 0f, 0f);
                var sounds = go.AddComponent<MechanismSoundPlayer>();
                source = go.AddComponent<AudioSource>();
                sounds.grabbedSound = grabbed;
                sounds.timingSound = timing;
                mechanism = go.AddComponent<Mechanism>();
                mechanism.endTransform = end;
                mechanism.SoundPlayer = sounds;
                mechanism.returnDelay = 0.5f;
                mechanism.returnSpeed = 2f;
            });

            for (int i = 0; i < 30; i++) {
                mechanism.transform.position += new Vector3(0.05f, 0f, 0f);
                PlayerLoop.Frame();
            }
            Assert.True(source.isPlaying);
            Assert.Same(grabbed, source.clip);
            PlayerLoop.Run(0.5f);
            Assert.False(source.isPlaying);

            mechanism.transform.position = new Vector3(5f, 0f, 0f);
            PlayerLoop.Run(0.1f);
            Assert.True(mechanism.isAtLimit);
            Assert.Equal(3f, mechanism.transform.position.x, 3);

            mechanism.isGrabbed = false;
            PlayerLoop.Run(0.3f);
            Assert.Same(timing, source.clip);
            Assert.True(source.isPlaying);
            Assert.Equal(3f, mechanism.transform.position.x, 3);
            PlayerLoop.Run(2.5f);
            Assert.Equal(0f, mechanism.transform.position.x, 3);
            Assert.False(mechanism.enabled);
            Assert.False(source.isPlaying);
        }
    }
}
