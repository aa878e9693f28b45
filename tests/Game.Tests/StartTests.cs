/*
 * Drives the game from its Boot scene through two input files and checks scenes, PlayerPrefs and
 * labels after each step. The first run plays Level1 through a checkpoint, a death, an item and
 * the goal, then leaves the goal screen by the ad button with a forced ad result. The second run
 * boots again on the same PlayerPrefs and checks that the menu's level and extras stats show the
 * first run. Step moves one shared cursor through the loaded lines, so the assertions must follow
 * the steps of each input file in order.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class StartTests : GameTest {
        /// <summary>
        /// Lines of the current input file and the index of the next one to handle; Boot resets
        /// both and Step advances the index.
        /// </summary>
        string[] lines;
        int next;

        // Each comment of a sample input begins a step: its lines run up to the next comment.
        void Step() { do Program.Handle(lines[next++]); while (next < lines.Length && !lines[next].StartsWith("#")); }
        static string Scene() { return SceneManager.GetActiveScene().name; }
        /// <summary>
        /// Searches all root objects of the active scene, inactive children included; Single throws
        /// unless exactly one such component exists.
        /// </summary>
        static T Find<T>() { return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<T>(true)).Single(); }
        void Boot(string input) {
            // The input file is read from the parent directory of Program.ObbFolder, not from that
            // folder itself.
            lines = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(Program.ObbFolder()), input));
            next = 0;
            Scenes.Register();
            SceneManager.Start("Boot");
            Step();
        }

        [Fact]
        public void SampleInputsPlayLevel1ToTheGateThenShowTheMenuOnTheSavedData() {
            // The previous OBB_PATH is kept so the outer finally can restore it after both runs.
            string obb = Environment.GetEnvironmentVariable("OBB_PATH");
            Environment.SetEnvironmentVariable("OBB_PATH", Program.ObbFolder());
            try {
                Boot("play.txt");
                Assert.Equal("MainMenu", Scene());
                Step();
                Assert.True(GlobalConfig.ShownPerspective());
                Step();
                Assert.Equal("Level1", Scene());
                // Captured before the death step so the label can be compared once the player has
                // died.
                string lives = Find<LifeLabel>().GetComponent<UILabel>().text;
                Step();
                Assert.Equal(1, GlobalConfig.SavedLevel(1).level);
                // The checkpoint step saves level 1 and moves the respawn point to x 8; the death
                // step then expects the player back at that point.
                Assert.Equal(new Vector3(8f, 0f, 0f), Respawn.initialPosition);
                Step();
                Assert.Equal(1, EndLevel.DeathCount);
                Assert.Equal(lives, Find<LifeLabel>().GetComponent<UILabel>().text); // levels 1-2 give the life back (LifeManager.OnPlayerDied)
                Assert.True(Vector3.Distance(new Vector3(8f, 0f, 0f), PlayerDot.instance.transform.position) < 0.01f);
                Step();
                Assert.True(EndLevel.RecolectedItems[0]);
                Step();
                // Reaching the goal sets the saved checkpoint back to 0 and stores the deaths, a
                // time of 5 to 30 seconds and the first item under keys prefixed Level1.
                Assert.Equal(0, GlobalConfig.SavedLevel(1).level);
                Assert.Equal(1, PlayerPrefs.GetInt("Level1D"));
                Assert.InRange(PlayerPrefs.GetFloat("Level1T"), 5f, 30f);
                Assert.True(PlayerPrefs.HasKey("Level1I0"));
                // Score and time are read off the goal screen so the second run can compare them
                // with the extras stats.
                string score = GameObject.Find("Goal Stats/Score Total").GetComponent<UILabel>().text;
                string time = GameObject.Find("Goal Stats/Level Time").GetComponent<UILabel>().text;
                Assert.True(int.Parse(score) > 0);
                Step();
                // Leaving the goal screen waits for an ad or the purchase: the ad button stays off until a test's ad is ready.
                Assert.Equal(2, UIBuyGame.currentLevel);
                Assert.Equal("Level1", Scene());
                Assert.False(GameObject.Find("Ad Button").GetComponent<UIButton>().isEnabled);
                try {
                    Advertisement.testResult = ShowResult.Finished;
                    Program.Handle("wait 0.1");
                    Program.Handle("click \"Ad Button\"");
                    Program.Handle("wait 1");
                } finally { Advertisement.testResult = null; }
                Assert.Equal("MainMenu", Scene());

                // The second run, on the same saved data.
                PlayerLoop.Reset();
                LevelSelectorContinue.currentLevel = -1;
                Boot("menu.txt");
                Assert.Equal("MainMenu", Scene());
                Step();
                Step();
                // Two steps into the menu the current level is 3 and the purchase panel's tween
                // target stays hidden.
                Assert.Equal(3, UIBuyGame.currentLevel);
                Assert.Equal("MainMenu", Scene());
                Assert.False(Find<UIBuyGame>().tweener.tweenTarget.activeSelf);
                Step();
                NewExtrasStats.LevelObjects level1 = Find<NewExtrasStats>().levels[0];
                Assert.Equal("1", level1.deaths.text);
                Assert.Equal("1/1", level1.prizes.text);
                Assert.Equal(score + " Points", level1.pointsTotal.text);
                Assert.Equal(time, level1.bestTime.text);
            } finally { Environment.SetEnvironmentVariable("OBB_PATH", obb); }
        }
    }
}
