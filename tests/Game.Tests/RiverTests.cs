using UnityEngine;
using Xunit;

namespace Game.Tests {
    public class RiverTests : GameTest {
        [Fact]
        public void RiverLaysAPlaneAtInitThatGrowsToEndAndRunsOffWhenItStops() {
            WaterRiver river = null;
            PlayerLoop.Deferred(() => {
                river = new GameObject("River").AddComponent<WaterRiver>();
                river.init = new GameObject("Init").transform;
                river.end = new GameObject("End").transform;
                river.end.position = new Vector3(0f, 0f, 10f);
                river.velocity = 4f;
            });
            PlayerLoop.Run(1f);
            WaterPlane plane = Assert.Single(river.planes);
            Assert.Equal(Vector3.zero, plane.transform.position);
            Assert.InRange(plane.transform.localScale.z, 3.5f, 4.5f);
            Assert.False(plane.full);

            PlayerLoop.Run(2.5f);
            Assert.True(plane.full);
            Assert.Equal(10f, plane.transform.localScale.z, 2);
            Assert.Single(river.planes);

            river.enabled = false;
            PlayerLoop.Run(1f);
            Assert.Equal(WaterPlane.States.Moving, plane.state);
            Assert.True(plane.transform.position.z > 1f);
            PlayerLoop.Run(3f);
            Assert.Empty(river.planes);
            Assert.False(plane.gameObject.activeSelf);
        }
    }
}
