using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class PlatformTests : GameTest {
        /// <summary>
        /// Each line is a Platform with LineOrigin and LineEnd children at x = -2 and x = 2, at the
        /// given height.
        /// </summary>
        Platform Line(string name, float y, int part = 0) {
            var go = new GameObject(name);
            var origin = new GameObject("LineOrigin").transform;
            origin.SetParent(go.transform);
            origin.position = new Vector3(-2f, y, 0f);
            var end = new GameObject("LineEnd").transform;
            end.SetParent(go.transform);
            end.position = new Vector3(2f, y, 0f);
            var p = go.AddComponent<Platform>();
            p.levelPart = new[] { part };
            return p;
        }

        Camera cam;
        Platform upper, lower, otherPart;

        public PlatformTests() {
            PlayerLoop.Deferred(() => {
                var rig = new GameObject("Rig");
                var c = new GameObject("Main Camera") { tag = "MainCamera" };
                c.transform.SetParent(rig.transform);
                c.transform.position = new Vector3(0f, 0f, -10f);
                cam = c.AddComponent<Camera>();
                upper = Line("Upper", 0f);
                lower = Line("Lower", -2f);
                otherPart = Line("Other part", 1f, part: 1);
            });
            LevelController.CURRENT_PART = 0;
        }

        /// <summary>
        /// Projects a point on the z = 0 plane to the screen through the test camera.
        /// </summary>
        Vector2 Screen(float x, float y) { return cam.WorldToScreenPoint(new Vector3(x, y, 0f)); }

        [Fact]
        public void FallingPointLandsOnTheFirstPlatformLineBelowItOnScreen() {
            Vector2 point;
            // From y = 1.5 down to -3 the path passes Other part's line at 1 first. Part 1 is not
            // current, so Upper at 0 is the one hit, and the point lies at its screen height.
            Assert.Same(upper, Platform.GetPlatformPlane(Screen(1f, 1.5f), Screen(1f, -3f), out point));
            Assert.Equal(Screen(1f, 0f).y, point.y, 2);
            Assert.Same(lower, Platform.GetPlatformPlane(Screen(1f, -1f), Screen(1f, -3f), out point));
        }

        [Fact]
        public void RisingPointOrOneBesideTheLinesFindsNoPlatform() {
            Vector2 point;
            Assert.Null(Platform.GetPlatformPlane(Screen(1f, -3f), Screen(1f, 1.5f), out point));
            // x = 5 lies beyond the lines' ends at ±2, so this path finds nothing. Once part 1 is
            // current, the same path as before finds Other part.
            Assert.Null(Platform.GetPlatformPlane(Screen(5f, 1.5f), Screen(5f, -3f), out point));
            LevelController.CURRENT_PART = 1;
            Assert.Same(otherPart, Platform.GetPlatformPlane(Screen(1f, 1.5f), Screen(1f, -3f), out point));
        }
    }
}
