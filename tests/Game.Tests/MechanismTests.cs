/*
 * Drives mechanism-like components frame by frame and checks their positions and sounds. The
 * components are a pushed mechanism that clamps at its end point and returns after a delay, a
 * meteor that flies to a target and is put back by the respawn list, a trampoline board that
 * pushes a chosen collider, a rope built from nested links, and a wall that runs to its mark when
 * a switch fires. Each test builds its objects inside PlayerLoop.Deferred and then advances time
 * with Run or Frame. The meteor test borrows the respawn helpers of PuzzleTests.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class MechanismTests : GameTest {
        [Fact]
        public void GrabSoundFollowsThePushAndTimerSoundTheReturn() {
            Mechanism mechanism = null;
            AudioSource source = null;
            // One-second mono clips at 44100 Hz.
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

            // Thirty frames of 0.05 move the mechanism 1.5 units toward the end point at x = 3,
            // and the grab clip is expected to be playing while the pushes go on.
            for (int i = 0; i < 30; i++) {
                mechanism.transform.position += new Vector3(0.05f, 0f, 0f);
                PlayerLoop.Frame();
            }
            Assert.True(source.isPlaying);
            Assert.Same(grabbed, source.clip);
            PlayerLoop.Run(0.5f);
            Assert.False(source.isPlaying);

            // Moved to x = 5, past the end point, the mechanism is pulled back to 3 and reports
            // isAtLimit.
            mechanism.transform.position = new Vector3(5f, 0f, 0f);
            PlayerLoop.Run(0.1f);
            Assert.True(mechanism.isAtLimit);
            Assert.Equal(3f, mechanism.transform.position.x, 3);

            // On release it waits for returnDelay (0.5 s) before it moves. So 0.3 s later the
            // timing clip plays while the mechanism still stands at 3.
            mechanism.isGrabbed = false;
            PlayerLoop.Run(0.3f);
            Assert.Same(timing, source.clip);
            Assert.True(source.isPlaying);
            Assert.Equal(3f, mechanism.transform.position.x, 3);
            // The 2.5 s that follow cover the 0.2 s of delay that is left and the 3 units back at
            // returnSpeed 2. At x = 0 the mechanism disables itself and the sound stops.
            PlayerLoop.Run(2.5f);
            Assert.Equal(0f, mechanism.transform.position.x, 3);
            Assert.False(mechanism.enabled);
            Assert.False(source.isPlaying);
        }

        [Fact]
        public void MeteorWithoutExplosionLandsAndRespawnsEveryTime() {
            MeteorController meteor = null;
            GameObject halo = null, holder = null;
            AudioSource source = null;
            AudioClip crash = AudioClip.Create("crash", 44100, 1, 44100, false);
            PlayerLoop.Deferred(() => {
                holder = PuzzleTests.RespawnHolder();
                Box("Target", new Vector3(20f, 0f, 0f), Vector3.one);
                GameObject go = Box("Meteor", Vector3.zero, Vector3.one);
                go.AddComponent<Rigidbody>().isKinematic = true;
                halo = new GameObject("Halo");
                halo.transform.SetParent(go.transform);
                source = go.AddComponent<AudioSource>();
                // MeteorActivation plays its collision clips through this source. Since crash is
                // the only clip, it must be the one heard on landing.
                go.AddComponent<MeteorActivation>().SoundController = new MeteorActivation.MeteorSound { source = source, collisionClips = new[] { crash } };
                meteor = go.AddComponent<MeteorController>();
                meteor.target = GameObject.Find("Target").transform;
                meteor.Halo = halo;
                meteor.speed = 40f;
                meteor.particles = new[] { new GameObject("Meteor FX").AddComponent<ParticleSystem>(), new GameObject("Smoke").AddComponent<ParticleSystem>() };
                // The meteor starts disabled, and OnActivatorEnter starts the flight.
                meteor.enabled = false;
            });

            // At speed 40 the 20 units to the target fit well within 1 s. The meteor must land
            // exactly on the target, hide the halo and play crash.
            meteor.OnActivatorEnter();
            PlayerLoop.Run(1f);
            Assert.Equal(new Vector3(20f, 0f, 0f), meteor.transform.position);
            Assert.False(halo.activeSelf);
            Assert.True(source.isPlaying);
            Assert.Same(crash, source.clip);

            // Two rounds check that each respawn puts the meteor back at the origin with its halo
            // off, and that it flies again every time, not only the first.
            for (int i = 0; i < 2; i++) {
                PuzzleTests.RunRespawnList(holder);
                Assert.Equal(Vector3.zero, meteor.transform.position);
                Assert.False(halo.activeSelf);
                meteor.OnActivatorEnter();
                PlayerLoop.Run(0.2f);
                Assert.True(meteor.transform.position.x > 1f);
            }
        }

        [Fact]
        public void TrampolineAtItsLimitPushesTheActivatorSetInTheInspector() {
            GameObject rider = null;
            PlayerLoop.Deferred(() => {
                // The crate rests on the floor at x = 2, inside the board's trigger. Limits of
                // ±10° at 30°/s are reached within the half second, and pushOnLimit with force 20
                // must send the activator back below x = 1.5.
                Box("Floor", new Vector3(0f, -1f, 0f), new Vector3(20f, 1f, 4f));
                rider = Box("Crate", new Vector3(2f, 0f, 0f), Vector3.one);
                rider.AddComponent<Rigidbody>();
                var pivot = new GameObject("Pivot");
                GameObject board = Box("Board", Vector3.zero, new Vector3(6f, 2f, 2f), trigger: true);
                board.transform.SetParent(pivot.transform);
                var trampoline = board.AddComponent<PlatformTrampolin>();
                trampoline.activator = rider.GetComponent<Collider>();
                trampoline.rotationSpeed = 30f;
                trampoline.limits = true;
                trampoline.minAngle = -10f;
                trampoline.maxAngle = 10f;
                trampoline.pushOnLimit = true;
                trampoline.force = 20f;
            });

            PlayerLoop.Run(0.5f);
            Assert.True(rider.transform.position.x < 1.5f);
        }

        [Fact]
        public void RopeLinksKeepTheConstraintsSetInTheInspector() {
            Transform rope = PlayerLoop.Deferred(() => {
                Transform link = new GameObject("Rope").transform;
                // Only the Y position is frozen. Each link sits 1 unit below its parent, so Link2
                // starts at y = -3 and must still be there after a second of physics.
                link.gameObject.AddComponent<RopeCreator>().constrains = new[] { RigidbodyConstraints.FreezePositionY };
                for (int i = 0; i < 3; i++) {
                    var next = new GameObject("Link" + i).transform;
                    next.SetParent(link);
                    next.localPosition = new Vector3(0f, -1f, 0f);
                    link = next;
                }
                // Returns the top of the chain, the Rope object that holds RopeCreator.
                return link.root;
            });

            rope.GetComponent<RopeCreator>().ConvertToRope();
            PlayerLoop.Run(1f);
            Assert.Equal(-3f, rope.Find("Link0/Link1/Link2").position.y, 3);
        }

        [Fact]
        public void WallOfDeathOnTheSwitchGoesToItsMarkAndBackOnceAlsoWhenTurned() {
            Transform wall = null;
            PlayerLoop.Deferred(() => {
                GameObject sw = Box("Switch", new Vector3(0f, 0f, 10f), Vector3.one, trigger: true);
                sw.AddComponent<Switch>();
                Box("Player", new Vector3(0f, 0f, 10f), Vector3.one, layer: 9).AddComponent<Rigidbody>().isKinematic = true;
                wall = new GameObject("Wall").transform;
                // The wall is turned 90° about Y while its MoveTo mark is placed in world space at
                // x = 4. Reaching x = 4 therefore checks the move toward the mark in world space
                // even though the wall is turned.
                wall.rotation = Quaternion.Euler(0f, 90f, 0f);
                var mark = new GameObject("MoveTo").transform;
                mark.SetParent(wall);
                mark.position = new Vector3(4f, 0f, 0f);
                var death = wall.gameObject.AddComponent<WallOfDeath>();
                death.switches = sw.transform;
                death.speed = 5f;
            });

            // Within 120 frames the wall must come within 0.01 of the mark and end back at the
            // origin. One more second with the player still on the switch must not start it again.
            float nearest = float.MaxValue;
            for (int i = 0; i < 120; i++) {
                PlayerLoop.Frame();
                nearest = Mathf.Min(nearest, (wall.position - new Vector3(4f, 0f, 0f)).magnitude);
            }
            Assert.True(nearest < 0.01f);
            Assert.Equal(Vector3.zero, wall.position);
            PlayerLoop.Run(1f);
            Assert.Equal(Vector3.zero, wall.position);
        }
    }
}
