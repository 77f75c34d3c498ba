/*
 * Checks that SetZToY writes y plus Offset into z on each step: y 3 with offset 0.5 gives 3.5,
 * then y −2 gives −1.5, whatever the z of 7 set before.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineTests : GameTest
    {
        [Fact]
        public void SetZToYFollowsHeightThroughTheLoop()
        {
            var go = new GameObject("Sprite");
            go.transform.position = new Vector3(1, 3, 0);
            go.AddComponent<SetZToY>().Offset = 0.5f;
            Step();
            Assert.Equal(3.5f, go.transform.position.z, 3);
            go.transform.position = new Vector3(1, -2, 7);
            Step();
            Assert.Equal(-1.5f, go.transform.position.z, 3);
        }
    }
}
