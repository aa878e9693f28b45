/*
 * Checks the ambience components that retint the scene: fog changers, paired light and canvas
 * colour fades, and render-queue setters. Each test builds its objects inside PlayerLoop.Deferred,
 * advances PlayerLoop.Run by set seconds and asserts on the global RenderSettings fog, the main
 * camera's background, a lamp and a canvas, or a shared material. Every test starts from a white
 * fog running from 0 to 100 and a camera with a white background. Dispose puts back the fog
 * captured before the test, so later tests start from what they had. Run durations add up, so each
 * block of asserts sees the total time elapsed so far.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class AmbienceTests : GameTest {
        /// <summary>
        /// Field initializers run before the constructor body, so these hold the fog as it was
        /// before the constructor overwrites it with the test baseline.
        /// </summary>
        readonly Color fogColor = RenderSettings.fogColor;
        readonly float fogStart = RenderSettings.fogStartDistance, fogEnd = RenderSettings.fogEndDistance;

        /// <summary>
        /// Restores the captured fog before the base cleanup; without this, the white fog or
        /// whatever colour a test blended to would carry over into the next test.
        /// </summary>
        public override void Dispose() {
            RenderSettings.fogColor = fogColor;
            RenderSettings.fogStartDistance = fogStart;
            RenderSettings.fogEndDistance = fogEnd;
            base.Dispose();
        }

        Camera cam;

        public AmbienceTests() {
            RenderSettings.fogColor = Color.white;
            RenderSettings.fogStartDistance = 0f;
            RenderSettings.fogEndDistance = 100f;
            // The camera is built on the deferred queue, so cam stays null until the first
            // PlayerLoop.Run; the tests read it only after running.
            PlayerLoop.Deferred(() => {
                var c = new GameObject("Main Camera") { tag = "MainCamera" };
                c.transform.position = new Vector3(0f, 0f, -10f);
                cam = c.AddComponent<Camera>();
                cam.backgroundColor = Color.white;
            });
        }

        static FogChanger Changer(GameObject go, Color color, float start, float end, float lerpTime) {
            var f = go.AddComponent<FogChanger>();
            f.fogColor = color;
            f.fogStartDistance = start;
            f.fogEndDistance = end;
            f.lerpTime = lerpTime;
            return f;
        }

        [Fact]
        public void PlayerEnteringTheFogZoneBlendsFogAndBackgroundOnceThenTheZoneIsGone() {
            FogChanger changer = null;
            PlayerLoop.Deferred(() => {
                changer = Changer(Box("FogZone", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true), Color.black, 10f, 50f, 1f);
                changer.changeCamBackground = true;
                changer.backgroundColor = Color.black;
                // The walker starts at y = 2 with its bottom at 1.5, above the zone's top at y =
                // 1, so it begins outside the zone and reaches it only by falling under its
                // Rigidbody.
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            // At 0.2 s the walker is expected to be still outside the zone, so the fog keeps the
            // constructor's white.
            PlayerLoop.Run(0.2f);
            Assert.Equal(Color.white, RenderSettings.fogColor);

            // At 0.8 s in all, the one-second blend is expected to be partway: r falls from
            // white's 1 toward black's 0, and the end distance moves from 100 toward 50, giving
            // 100 + (50 - 100) * 0.5 = 75 at the midpoint; the wide ranges allow for when the
            // walker entered.
            PlayerLoop.Run(0.6f);
            Assert.InRange(RenderSettings.fogColor.r, 0.3f, 0.8f);
            Assert.InRange(RenderSettings.fogEndDistance, 60f, 90f);
            Assert.InRange(cam.backgroundColor.g, 0.3f, 0.8f);

            // By 1.6 s the blend must have landed exactly on the targets, and the zone's object
            // must be switched off, so the change happens only once.
            PlayerLoop.Run(0.8f);
            Assert.Equal(Color.black, RenderSettings.fogColor);
            Assert.Equal(10f, RenderSettings.fogStartDistance);
            Assert.Equal(50f, RenderSettings.fogEndDistance);
            Assert.Equal(Color.black, cam.backgroundColor);
            Assert.False(changer.gameObject.activeSelf);
        }

        /// A pad whose mover opens a door over 1.2 s: its end is the notified changers' cue.
        static GameObject MoverPad() {
            var door = new GameObject("Door");
            var open = new GameObject("DoorOpen").transform;
            open.position = new Vector3(0f, 4f, 0f);
            var movable = door.AddComponent<MovableObjects>();
            movable.positions = new[] { open };
            GameObject pad = Box("Pad", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
            var mover = pad.AddComponent<ObjectMover>();
            mover.objects = new[] { movable };
            // The door's 1.2 s move is the cue for the notified changers; the 5 s deactivateTime
            // is longer than any test here runs.
            mover.moveTime = 1.2f;
            mover.deactivateTime = 5f;
            return pad;
        }

        [Fact]
        public void MoverEndStartsANotifyChangerThatCutsTheRunningOneAndBlendsOnFromThere() {
            FogChanger zone = null;
            PlayerLoop.Deferred(() => {
                // The zone blends from white to red over 2 s; the pad's notified changer, which
                // also stops other changers, aims for blue over 0.5 s.
                zone = Changer(Box("FogZone", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true), Color.red, 0f, 100f, 2f);
                GameObject pad = MoverPad();
                FogChanger notified = Changer(pad, Color.blue, 0f, 100f, 0.5f);
                notified.isNotify = true;
                notified.stopOtherChanger = true;
                // The floor's top is at y = -1, so a resting walker has its centre at -0.5, still
                // inside the 2-unit triggers centred on the origin, and so it stays in both zones.
                Box("Floor", new Vector3(0f, -1.5f, 0f), new Vector3(4f, 1f, 4f));
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            // At 1 s the red blend is running: r stays at 1 because white and red share it, while
            // b has fallen only partway from 1.
            PlayerLoop.Run(1f);
            Assert.True(zone.enabled);
            Assert.Equal(1f, RenderSettings.fogColor.r);
            Assert.InRange(RenderSettings.fogColor.b, 0.55f, 0.85f);

            // At 1.7 s, after the door's move, the zone's object must be off and the blue blend
            // must start from the partly red colour, so g lies between the red blend's value and
            // blue's 0 rather than jumping.
            PlayerLoop.Run(0.7f);
            Assert.False(zone.gameObject.activeSelf);
            Assert.InRange(RenderSettings.fogColor.g, 0.15f, 0.4f);

            // By 3 s in all, the short blue blend has finished exactly.
            PlayerLoop.Run(1.3f);
            Assert.Equal(Color.blue, RenderSettings.fogColor);
        }

        static void ColourFades(GameObject go, Light light, UITexture canvas, Color color, float intensity, bool notify) {
            var l = go.AddComponent<LightColorChanger>();
            l.light = light;
            l.newColor = color;
            l.intensity = intensity;
            l.isNotify = notify;
            var c = go.AddComponent<CanvasColorChanger>();
            c.canvasImage = canvas;
            c.newColor = color;
            c.isNotify = notify;
        }

        [Fact]
        public void AFadeCutOffWithItsZoneLeavesFreeTheNextFadesThatARelayListingItsOwnPadStarts() {
            Light lamp = null;
            UITexture canvas = null;
            GameObject dusk = null;
            PlayerLoop.Deferred(() => {
                lamp = new GameObject("Lamp").AddComponent<Light>();
                canvas = new GameObject("Canvas").AddComponent<UITexture>();
                dusk = Box("Dusk", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
                // Dusk is a trigger zone that fades to red at intensity 1; night has no collider
                // and carries notified fades to blue at intensity 2.5.
                ColourFades(dusk, lamp, canvas, Color.red, 1f, false);
                var night = new GameObject("Night");
                ColourFades(night, lamp, canvas, Color.blue, 2.5f, true);
                GameObject pad = MoverPad();
                // Night is listed alongside the pad itself; since nothing in the scene can enter
                // night, its fades are expected to start through this relay.
                pad.AddComponent<NotifyRelay>().sendNotify = new[] { pad, night };
                Box("Floor", new Vector3(0f, -1.5f, 0f), new Vector3(4f, 1f, 4f));
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            PlayerLoop.Run(0.6f);
            Assert.InRange(lamp.color.g, 0.5f, 0.9f);
            Assert.InRange(canvas.color.g, 0.5f, 0.9f);
            // Switching the zone off in the middle of its fade cuts the red fades short; the
            // asserts below expect this to leave the lamp and canvas free for the night fades.
            dusk.SetActive(false);

            // By 3 s in all, the night fades must have finished on exact blue and intensity 2.5.
            PlayerLoop.Run(2.4f);
            Assert.Equal(Color.blue, lamp.color);
            Assert.Equal(2.5f, lamp.intensity);
            Assert.Equal(Color.blue, canvas.color);
        }

        /// <summary>
        /// Builds one renderer of type R that uses mat as its shared material, with a SetQueue
        /// variant Q whose queue is set and whose shared and additive flags are both on; the object
        /// is named after Q.
        /// </summary>
        static Renderer Queued<Q, R>(Material mat, int queue) where Q : SetQueue where R : Renderer {
            var go = new GameObject(typeof(Q).Name);
            R rend = go.AddComponent<R>();
            rend.sharedMaterial = mat;
            Q q = go.AddComponent<Q>();
            q.queue = queue;
            q.shared = true;
            q.additive = true;
            return rend;
        }

        [Fact]
        public void SharedAdditiveQueuesShiftTheSharedMaterialThatEachRendererKeepsUsing() {
            var glow = new Material(Shader.Find("Particles/Additive")) { renderQueue = 3000 };
            Renderer[] rends = null;
            PlayerLoop.Deferred(() => {
                rends = new[] { Queued<SetQueue, MeshRenderer>(glow, 5), Queued<SetQueueParticle, ParticleSystemRenderer>(glow, 10),
                    Queued<SetQueueSprite, SpriteRenderer>(glow, 20) };
            });
            // Every renderer must still hold the very same glow instance, so the queue change goes
            // into the shared material rather than into a copy for each renderer.
            foreach (Renderer r in rends) Assert.Same(glow, r.sharedMaterial);
            Assert.Equal(3025, glow.renderQueue);
        }

    }
}
