/*
 * Checks that LoadLevel from the menu passes through the Loading scene, fills in a tip and calls
 * ILoadingScreen listeners in order. Each scene is registered by name and build index with a
 * builder that creates its objects. Recorder tags every callback with the scene that was active
 * when it fired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class LoadingTests : GameTest {
        class Recorder : ILoadingScreen {
            public readonly List<string> heard = new List<string>();
            public void OnLoadStart() { heard.Add("start@" + SceneManager.GetActiveScene().name); }
            public void OnLoadEnd() { heard.Add("end@" + SceneManager.GetActiveScene().name); }
        }

        [Fact]
        public void LoadLevelGoesThroughTheLoadingSceneWithATipAndTellsListenersInOrder() {
            UILabel tip = null;
            var scenesSeen = new List<string>();
            // MainMenu and Level1 each build a LoadingScreen, while Loading builds only the tips
            // controller whose label the test reads at the end.
            SceneManager.Register("MainMenu", 0, () => new GameObject("Loading Screen").AddComponent<LoadingScreen>());
            SceneManager.Register("Loading", 1, () => {
                var tips = new GameObject("Tips").AddComponent<TipsController>();
                tip = tips.gameObject.AddComponent<UILabel>();
                tips.label = tip;
                tips.tipsWidget = tip;
                tips.images = new[] { new GameObject("Image").AddComponent<UIPlayTween>() };
            });
            SceneManager.Register("Level1", 2, () => new GameObject("Loading Screen").AddComponent<LoadingScreen>());
            SceneManager.sceneLoaded += (s, m) => scenesSeen.Add(s.name);
            var recorder = new Recorder();
            LoadingScreen.AddLoadingScreenListener(recorder);

            SceneManager.Start("MainMenu");
            PlayerLoop.Run(0.1f);
            Assert.True(LoadingScreen.hasLoaded);
            LoadingScreen.instance.LoadLevel("Level1");
            // hasLoaded drops as soon as LoadLevel is called, before any frame has run.
            Assert.False(LoadingScreen.hasLoaded);
            PlayerLoop.Run(0.5f);

            // The first end comes from the menu's own load. The start fires while MainMenu is
            // still active, and the last end once Level1 is active.
            Assert.Equal(new[] { "end@MainMenu", "start@MainMenu", "end@Level1" }, recorder.heard);
            Assert.Equal(new[] { "MainMenu", "Loading", "Level1" }, scenesSeen);
            Assert.False(string.IsNullOrEmpty(tip.text));
            Assert.Equal("Level1", SceneManager.GetActiveScene().name);
        }
    }
}
