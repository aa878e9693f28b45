using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class StartTests : GameTest {
        [Fact]
        public void SampleInputPlaysLevel1FromBootToTheGoalAndBackThroughTheGate() {
            string[] lines = File.ReadAllLines(Path.Combine(Path.GetDirectoryName(Program.ObbFolder()), "play.txt"));
            int next = 0;
            // Each comment of the sample input begins a step: its lines run up to the next comment.
            void Step() { do Program.Handle(lines[next++]); while (next < lines.Length && !lines[next].StartsWith("#")); }
            string Scene() { return SceneManager.GetActiveScene().name; }
            string Lives() { return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<LifeLabel>(true)).Single().GetComponent<UILabel>().text; }

            string obb = Environment.GetEnvironmentVariable("OBB_PATH");
            Environment.SetEnvironmentVariable("OBB_PATH", Program.ObbFolder());
            Scenes.Register();
            SceneManager.Start("Boot");
            Step();
            Environment.SetEnvironmentVariable("OBB_PATH", obb);
            Assert.Equal("MainMenu", Scene());
            Step();
            Assert.True(GlobalConfig.ShownPerspective());
            Step();
            Assert.Equal("Level1", Scene());
            string lives = Lives();
            Step();
            Assert.Equal(1, GlobalConfig.SavedLevel(1).level);
            Assert.Equal(new Vector3(8f, 0f, 0f), Respawn.initialPosition);
            Step();
            Assert.Equal(1, EndLevel.DeathCount);
            Assert.Equal(lives, Lives()); // levels 1-2 give the life back (LifeManager.OnPlayerDied)
            Assert.True(Vector3.Distance(new Vector3(8f, 0f, 0f), PlayerDot.instance.transform.position) < 0.01f);
            Step();
            Assert.True(EndLevel.RecolectedItems[0]);
            Step();
            Assert.Equal(0, GlobalConfig.SavedLevel(1).level);
            Assert.Equal(1, PlayerPrefs.GetInt("Level1D"));
            Assert.InRange(PlayerPrefs.GetFloat("Level1T"), 5f, 30f);
            Assert.True(PlayerPrefs.HasKey("Level1I0"));
            Assert.True(int.Parse(GameObject.Find("Goal Stats/Score Total").GetComponent<UILabel>().text) > 0);
            Step();
            // Leaving the goal screen waits for an ad or the purchase: here the test's ad finishes.
            Assert.Equal(2, UIBuyGame.currentLevel);
            Assert.Equal("Level1", Scene());
            try {
                Advertisement.testResult = ShowResult.Finished;
                Program.Handle("send \"Buy Screen\" UnlockWithAd");
                Program.Handle("wait 1");
            } finally { Advertisement.testResult = null; }
            Assert.Equal("MainMenu", Scene());
        }
    }
}
