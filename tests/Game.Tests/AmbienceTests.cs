using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class AmbienceTests : GameTest {
        readonly Color fogColor = RenderSettings.fogColor;
        readonly float fogStart = RenderSettings.fogStartDistance, fogEnd = RenderSettings.fogEndDistance;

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
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            PlayerLoop.Run(0.2f);
            Assert.Equal(Color.white, RenderSettings.fogColor);

            PlayerLoop.Run(0.6f);
            Assert.InRange(RenderSettings.fogColor.r, 0.3f, 0.8f);
            Assert.InRange(RenderSettings.fogEndDistance, 60f, 90f);
            Assert.InRange(cam.backgroundColor.g, 0.3f, 0.8f);

            PlayerLoop.Run(0.8f);
            Assert.Equal(Color.black, RenderSettings.fogColor);
            Assert.Equal(10f, RenderSettings.fogStartDistance);
            Assert.Equal(50f, RenderSettings.fogEndDistance);
            Assert.Equal(Color.black, cam.backgroundColor);
            Assert.False(changer.gameObject.activeSelf);
        }

        [Fact]
        public void MoverEndStartsANotifyChangerThatCutsTheRunningOneAndBlendsOnFromThere() {
            FogChanger zone = null;
            PlayerLoop.Deferred(() => {
                zone = Changer(Box("FogZone", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true), Color.red, 0f, 100f, 2f);
                var door = new GameObject("Door");
                var open = new GameObject("DoorOpen").transform;
                open.position = new Vector3(0f, 4f, 0f);
                var movable = door.AddComponent<MovableObjects>();
                movable.positions = new[] { open };
                GameObject pad = Box("Pad", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
                var mover = pad.AddComponent<ObjectMover>();
                mover.objects = new[] { movable };
                mover.moveTime = 1.2f;
                mover.deactivateTime = 5f;
                FogChanger notified = Changer(pad, Color.blue, 0f, 100f, 0.5f);
                notified.isNotify = true;
                notified.stopOtherChanger = true;
                Box("Floor", new Vector3(0f, -1.5f, 0f), new Vector3(4f, 1f, 4f));
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            PlayerLoop.Run(1f);
            Assert.True(zone.enabled);
            Assert.Equal(1f, RenderSettings.fogColor.r);
            Assert.InRange(RenderSettings.fogColor.b, 0.55f, 0.85f);

            PlayerLoop.Run(0.7f);
            Assert.False(zone.gameObject.activeSelf);
            Assert.InRange(RenderSettings.fogColor.g, 0.15f, 0.4f);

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
                ColourFades(dusk, lamp, canvas, Color.red, 1f, false);
                var night = new GameObject("Night");
                ColourFades(night, lamp, canvas, Color.blue, 2.5f, true);
                var door = new GameObject("Door");
                var open = new GameObject("DoorOpen").transform;
                open.position = new Vector3(0f, 4f, 0f);
                var movable = door.AddComponent<MovableObjects>();
                movable.positions = new[] { open };
                GameObject pad = Box("Pad", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
                var mover = pad.AddComponent<ObjectMover>();
                mover.objects = new[] { movable };
                mover.moveTime = 1.2f;
                mover.deactivateTime = 5f;
                pad.AddComponent<NotifyRelay>().sendNotify = new[] { pad, night };
                Box("Floor", new Vector3(0f, -1.5f, 0f), new Vector3(4f, 1f, 4f));
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            PlayerLoop.Run(0.6f);
            Assert.InRange(lamp.color.g, 0.5f, 0.9f);
            Assert.InRange(canvas.color.g, 0.5f, 0.9f);
            dusk.SetActive(false);

            PlayerLoop.Run(2.4f);
            Assert.Equal(Color.blue, lamp.color);
            Assert.Equal(2.5f, lamp.intensity);
            Assert.Equal(Color.blue, canvas.color);
        }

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
            foreach (Renderer r in rends) Assert.Same(glow, r.sharedMaterial);
            Assert.Equal(3025, glow.renderQueue);
        }

        [Fact]
        public void ARespawnMidwayPutsTheGradientsColourAndTextureOffsetBackToTheirStart() {
            var water = new Material(Shader.Find("Standard"));
            PlayerLoop.Deferred(() => {
                new GameObject("Player").AddComponent<Respawn>().enabled = false;
                var gradient = Box("Shore", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true).AddComponent<MaterialGradient>();
                gradient.mat = water;
                gradient.start = Color.white;
                gradient.end = Color.black;
                gradient.offset = true;
                gradient.offsetStart = Vector2.zero;
                gradient.offsetEnd = Vector2.one;
                gradient.time = 2f;
                Box("Walker", new Vector3(0f, 2f, 0f), Vector3.one, layer: 9).AddComponent<Rigidbody>();
            });
            PlayerLoop.Run(1f);
            Assert.InRange(water.mainTextureOffset.x, 0.2f, 0.5f);

            Respawn.NotifyPreRespawnList();
            PlayerLoop.Run(0.5f);
            Assert.Equal(Color.white, water.color);
            Assert.Equal(Vector2.zero, water.mainTextureOffset);
        }

        [Fact]
        public void TheSpecialRenderTextureGoesWithItsComponent() {
            Camera photo = null;
            GameObject holder = null;
            PlayerLoop.Deferred(() => {
                photo = new GameObject("Photo Camera").AddComponent<Camera>();
                holder = new GameObject("Photo");
                var special = holder.AddComponent<SpecialRenderTexture>();
                special.uiTexture = new GameObject("Photo View").AddComponent<UITexture>();
                special.cam = photo;
            });
            Assert.True(photo.targetTexture != null);
            Object.Destroy(holder);
            PlayerLoop.Run(0.1f);
            Assert.True(photo.targetTexture == null);
        }

        [Fact]
        public void EnteringTheParticleZoneAgainBeforeTheStopPlaysAFullDurationFromThere() {
            ParticleSystem dust = null;
            GameObject walker = null;
            PlayerLoop.Deferred(() => {
                GameObject zone = Box("Dust Zone", Vector3.zero, new Vector3(2f, 2f, 2f), trigger: true);
                dust = zone.AddComponent<ParticleSystem>();
                var main = dust.main;
                main.duration = 1f;
                zone.AddComponent<ParticlesActivator>().particles = dust;
                walker = Box("Walker", Vector3.zero, Vector3.one, layer: 9);
                walker.AddComponent<Rigidbody>().isKinematic = true;
            });
            PlayerLoop.Run(0.5f);
            Assert.True(dust.isPlaying);
            walker.transform.position = new Vector3(5f, 0f, 0f);
            PlayerLoop.Run(0.3f);
            walker.transform.position = Vector3.zero;

            PlayerLoop.Run(0.6f);
            Assert.True(dust.isPlaying);
            PlayerLoop.Run(0.6f);
            Assert.False(dust.isPlaying);
        }

        static SkyboxChanger2 Sky(string name, Material material, bool startOnAwake, Texture front) {
            var changer = new GameObject(name).AddComponent<SkyboxChanger2>();
            changer.material = material;
            changer.skyboxes = new[] { new SkyboxTextures { front = front } };
            changer.startOnAwake = startOnAwake;
            return changer;
        }

        [Fact]
        public void SkyboxChangersPutTheSkyBackAsItWasBeforeTheFirstInitAndOneNeverInitedGoesQuietly() {
            var exceptions = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;
            try {
                Texture night = new Texture2D(1, 1), dawn = new Texture2D(1, 1);
                var sky = new Material(Shader.Find("Skybox/Fade"));
                sky.SetTexture("_FrontTex1", night);
                SkyboxChanger2 changer = null, idle = null;
                PlayerLoop.Deferred(() => {
                    changer = Sky("Sky", sky, true, dawn);
                    idle = Sky("Idle Sky", sky, false, dawn);
                });
                Assert.Same(dawn, sky.GetTexture("_FrontTex1"));
                changer.Init();

                Object.Destroy(changer.gameObject);
                Object.Destroy(idle.gameObject);
                PlayerLoop.Run(0.1f);
                Assert.Same(night, sky.GetTexture("_FrontTex1"));
                Assert.Empty(exceptions);
            } finally { Application.logMessageReceived -= log; }
        }
    }
}
