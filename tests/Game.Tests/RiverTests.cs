/*
 * Tests the river components in a simulated player loop. WaterRiver lays and retires water planes,
 * RiverTextureRefresh runs a background thread that must end with its scene, RiverPart takes in
 * water, and slippery water carries the player. Each test builds its objects inside
 * PlayerLoop.Deferred, a scene builder or StartLevel, so the components start under the loop. It
 * then advances simulated time with PlayerLoop.Run and asserts between runs. Elapsed time adds up
 * across runs, so the order of steps matters.
 */
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class RiverTests : LevelStateTest {
        [Fact]
        public void RiverLaysAPlaneAtInitThatGrowsToEndAndRunsOffWhenItStops() {
            // Worked numbers: init sits at the origin, end is 10 along z and the speed is 4. After
            // 1 s the plane is about 4 long. After 3.5 s it would reach 14, so it must stop at 10.
            WaterRiver river = null;
            PlayerLoop.Deferred(() => {
                river = new GameObject("River").AddComponent<WaterRiver>();
                river.init = new GameObject("Init").transform;
                river.end = new GameObject("End").transform;
                river.end.position = new Vector3(0f, 0f, 10f);
                river.velocity = 4f;
            });
            // One second at 4 units per second gives a length near 4. The 3.5–4.5 range allows for
            // frame granularity.
            PlayerLoop.Run(1f);
            WaterPlane plane = Assert.Single(river.planes);
            Assert.Equal(Vector3.zero, plane.transform.position);
            Assert.InRange(plane.transform.localScale.z, 3.5f, 4.5f);
            Assert.False(plane.full);

            // A total of 3.5 s would exceed the 10-unit run, so the length must be capped and no
            // second plane laid.
            PlayerLoop.Run(2.5f);
            Assert.True(plane.full);
            Assert.Equal(10f, plane.transform.localScale.z, 2);
            Assert.Single(river.planes);

            // Disabling the river is what stops it. The full plane must then switch to Moving and
            // start leaving init.
            river.enabled = false;
            PlayerLoop.Run(1f);
            Assert.Equal(WaterPlane.States.Moving, plane.state);
            Assert.True(plane.transform.position.z > 1f);
            // Four seconds after disabling, the plane has left the river's list and its GameObject
            // is inactive.
            PlayerLoop.Run(3f);
            Assert.Empty(river.planes);
            Assert.False(plane.gameObject.activeSelf);
        }

        [Fact]
        public void LeavingTheRiverSceneEndsItsRefreshThread() {
            RiverTextureRefresh refresh = null;
            // Registered at build index 2. The collector gives RiverTextureRefresh a RiverPart
            // with a renderer to work on.
            SceneManager.Register("River", 2, () => {
                var collector = new GameObject("Collector");
                collector.AddComponent<MeshRenderer>();
                collector.AddComponent<RiverPart>();
                refresh = new GameObject("River").AddComponent<RiverTextureRefresh>();
            });
            SceneManager.Register("MainMenu", 0, () => { });
            SceneManager.Start("River");
            PlayerLoop.Run(0.1f);
            // The component exposes no handle to its thread, so the private field named "thread"
            // is read by reflection.
            var thread = (Thread)typeof(RiverTextureRefresh).GetField("thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(refresh);
            Assert.True(thread.IsAlive);
            Assert.True(thread.IsBackground);
            SceneManager.LoadScene("MainMenu");
            PlayerLoop.Run(0.1f);
            // Join returns false if the thread is still alive after 1000 ms of real time, so a
            // thread still looping after the scene unloads fails the test.
            Assert.True(thread.Join(1000));
        }

        [Fact]
        public void WaterInjectedIntoARiverPartIsAppliedToItsTextureEachTime() {
            RiverPart collector = null;
            PlayerLoop.Deferred(() => {
                var river = new GameObject("River");
                // The collector sits at the river's origin, with Init and End 2 units to either
                // side along x.
                GameObject go = Child("Collector", river.transform, Vector3.zero);
                Child("Init", go.transform, new Vector3(-2f, 0f, 0f));
                Child("End", go.transform, new Vector3(2f, 0f, 0f));
                go.AddComponent<MeshRenderer>();
                collector = go.AddComponent<RiverPart>();
                collector.type = RiverPart.Type.Collector;
                river.AddComponent<RiverTextureRefresh>();
            });
            PlayerLoop.Frame();
            // The refresh thread's next pass (every 500 ms of real time) applies each pour.
            for (int pour = 0; pour < 2; pour++) {
                collector.InjectWater(0.5f, 0.1f);
                // Waits at most 70 × 20 ms, about 1.4 s of real time, which spans more than one
                // 500 ms pass. The loop exits as soon as hasChanged clears.
                for (int i = 0; i < 70 && collector.hasChanged; i++) {
                    Thread.Sleep(20);
                    PlayerLoop.Frame();
                }
                Assert.False(collector.hasChanged);
            }
        }

        [Fact]
        public void PlayerRollingOntoSlipperyWaterIsCarriedAlongTheFlow() {
            StartLevel(() => {
                var river = new GameObject("River").AddComponent<WaterRiver>();
                river.transform.eulerAngles = new Vector3(0f, 90f, 0f);
                river.init = Child("Init", null, new Vector3(1.5f, 0f, 0f)).transform;
                river.end = Child("End", null, new Vector3(3f, 0f, 0f)).transform;
                river.velocity = 5f;
                river.slippery = true;
                // The mask excludes layer 9. Slide starts disabled so the test can see the water
                // switch it on.
                player.AddComponent<Slide>().mask = ~(1 << 9);
                player.GetComponent<Slide>().enabled = false;
            });
            PlayerLoop.Run(0.5f);
            // Both keys are held for 0.1 s to get the player moving toward the water, then C is
            // released.
            Input.SetKey(KeyCode.RightArrow, true);
            Input.SetKey(KeyCode.C, true);
            PlayerLoop.Run(0.1f);
            Input.SetKey(KeyCode.C, false);
            // Until polls for up to 1.5 s for the water to enable Slide.
            Assert.True(Until(() => player.GetComponent<Slide>().enabled, 1.5f));
            Input.SetKey(KeyCode.RightArrow, false);
            PlayerLoop.Run(0.1f);
            // The river is yawed 90°, so its init-to-end run lies along world x. That is why only
            // the x velocity is checked.
            Assert.Equal(9.81f, player.GetComponent<Rigidbody>().velocity.x, 2);
            // The player must be carried but still lie inside the river span, whose init is at x
            // 1.5 and end at x 3.
            Assert.InRange(player.transform.position.x, 1.8f, 3f);
        }
    }
}
