/*
 * Sets up the base every test class here derives from, plus one switch test. GameTest's
 * constructor points GAME_PREFS at a new temporary file, reloads PlayerPrefs from it and resets
 * PlayerLoop, and Dispose resets PlayerLoop again. Parallel runs are turned off for the whole
 * assembly because the loop, the prefs and the scenes are reached through static members that
 * every test shares.
 */
using System;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
    /// Each test starts from an empty engine: no objects, scenes, time or input, and fresh prefs in a file of its own.
    public abstract class GameTest : IDisposable {
        protected GameTest() {
            // A new GUID per test keeps one test's saved prefs out of the next. The variable is
            // set first so that the Reload after it works on the new file.
            Environment.SetEnvironmentVariable("GAME_PREFS", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Guid.NewGuid() + ".txt"));
            PlayerPrefs.Reload();
            PlayerLoop.Reset();
        }
        public virtual void Dispose() { PlayerLoop.Reset(); }

        /// <summary>
        /// Builds a positioned object with a box collider of the given size. The tests pass layer 9
        /// for player boxes, and trigger = true for switch and area volumes.
        /// </summary>
        protected static GameObject Box(string name, Vector3 position, Vector3 size, int layer = 0, bool trigger = false) {
            var go = new GameObject(name) { layer = layer };
            go.transform.position = position;
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            box.isTrigger = trigger;
            return go;
        }
    }

    public class SwitchTests : GameTest {
        [Fact]
        public void PlayerEnteringSwitchLatchesItAndActivateObjectEnablesItsObjects() {
            GameObject door = null, player = null;
            Switch sw = null;
            PlayerLoop.Deferred(() => {
                door = new GameObject("Door");
                door.SetActive(false);
                GameObject s = Box("Switch", Vector3.zero, Vector3.one, trigger: true);
                sw = s.AddComponent<Switch>();
                s.AddComponent<ActivateObject>().activableObjects = new[] { door };
                s.GetComponent<ActivateObject>().activableComponents = new MonoBehaviour[0];
                player = Box("Player", new Vector3(0f, 3f, 0f), Vector3.one, layer: 9);
                player.AddComponent<Rigidbody>();
            });
            // The player starts 3 units up, so its bottom at 2.5 lies 2 units above the top of the
            // unit switch. After 0.2 s it has fallen only about 0.2, while after 1.2 s in total it
            // is well inside the switch.
            PlayerLoop.Run(0.2f);
            Assert.False(sw.activated);
            Assert.False(door.activeSelf);
            PlayerLoop.Run(1f);
            Assert.True(sw.activated);
            Assert.True(door.activeSelf);
            // Once it has fired, ActivateObject is switched off.
            Assert.False(sw.GetComponent<ActivateObject>().enabled);
        }
    }
}
