/*
 * Tests the level-select menu and the chapter wheel. The constructor registers a MainMenu with
 * five level buttons along a selector, a buy screen with a rewarded-ad unlock, and empty Loading,
 * Level2 and Level3 scenes, and then starts the menu. Level buttons get their click through
 * SendMessage: open levels load directly, locked ones lead to the buy screen, where UnlockWithAd
 * depends on Advertisement.testResult. ChapterWheelTests instead plays the example scenes from
 * Scenes.Register and drives swipes through Program.Handle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public class MenuTests : GameTest {
        LevelButton[] buttons;
        UIUnlockLevel unlock;

        public MenuTests() {
            // currentLevel is static, so it is reset before the menu is built for each test.
            LevelSelectorContinue.currentLevel = -1;
            SceneManager.Register("MainMenu", 0, () => {
                new GameObject("Loading Screen").AddComponent<LoadingScreen>();
                var rig = new GameObject("Selector Rig");
                var cam = new GameObject("Main Camera") { tag = "MainCamera" };
                cam.transform.SetParent(rig.transform);
                cam.AddComponent<Camera>();
                var selector = new GameObject("Selector").AddComponent<LevelSelectorContinue>();
                selector.cam = cam.transform;
                selector.levels = new Transform[5];
                buttons = new LevelButton[5];
                for (int i = 0; i < 5; i++) {
                    selector.levels[i] = new GameObject("Road " + (i + 1)).transform;
                    // Road markers sit 4 units apart at depth 10, where index i belongs to level i
                    // + 1.
                    selector.levels[i].position = new Vector3(i * 4f, 0f, 10f);
                    buttons[i] = new GameObject("Level " + (i + 1)).AddComponent<LevelButton>();
                    buttons[i].levelNameNumber = i + 1;
                    buttons[i].levelName = "Level" + (i + 1);
                    buttons[i].selector = selector;
                }
                selector.buttons = buttons;
                var buy = new GameObject("Buy Screen");
                buy.AddComponent<UIBuyGame>().tweener = buy.AddComponent<UIPlayTween>();
                unlock = buy.AddComponent<UIUnlockLevel>();
                // This is the placement id the unlock passes on when showing an ad.
                unlock.id = "rewardedVideo";
                unlock.adButton = buy.AddComponent<UIButton>();
            });
            SceneManager.Register("Loading", 1, () => { });
            SceneManager.Register("Level2", 3, () => { });
            SceneManager.Register("Level3", 4, () => { });
            SceneManager.Start("MainMenu");
            PlayerLoop.Run(0.1f);
        }

        /// <summary>
        /// testResult is static, so it is cleared before the base resets the loop for the next
        /// test.
        /// </summary>
        public override void Dispose() { Advertisement.testResult = null; base.Dispose(); }

        [Fact]
        public void OpenLevelLoadsWithoutTheBuyScreen() {
            // buttons[1] is level 2, which is open, so its click must reach Level2 within 3.5 s.
            buttons[1].SendMessage("OnClick");
            PlayerLoop.Run(3.5f);
            Assert.Equal("Level2", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LockedLevelGoesToTheBuyScreenAndOnlyAFinishedAdUnlocksIt() {
            // buttons[2] is level 3, which is locked. The click opens the buy screen, and
            // UIBuyGame records 3 as its current level.
            buttons[2].SendMessage("OnClick");
            PlayerLoop.Run(1.5f);
            Assert.Equal(3, UIBuyGame.currentLevel);

            // The first call runs before any testResult is set and the second gets Failed. Neither
            // may unlock level 3 or leave the menu.
            unlock.UnlockWithAd();
            Advertisement.testResult = ShowResult.Failed;
            unlock.UnlockWithAd();
            PlayerLoop.Run(3f);
            Assert.False(AdManager.CanEnterLevel(3));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            Advertisement.testResult = ShowResult.Finished;
            PlayerLoop.Frame();
            // With a Finished result the same call unlocks level 3, and the menu goes on to load
            // it.
            unlock.UnlockWithAd();
            PlayerLoop.Run(3f);
            Assert.True(AdManager.CanEnterLevel(3));
            Assert.Equal("Level3", SceneManager.GetActiveScene().name);
        }
    }

    public class ChapterWheelTests : GameTest {
        [Fact]
        public void SwipesAfterTheIntroTurnTurnTheWheelAndBlendTheAmbientToTheNextChapterAndBackAndBackFromALevelBothStandOnTheSavedChapter() {
            var exceptions = new List<string>();
            // Any exception logged during the run fails the test at the end. The handler is
            // removed in finally so it cannot reach later tests.
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            Application.logMessageReceived += log;
            try {
                LevelSelectorContinue.currentLevel = -1;
                Scenes.Register();
                SceneManager.Start("MainMenu");
                PlayerLoop.Run(1f);
                Transform wheel = GameObject.Find("Chapter Wheel").transform;
                ColorChangerOnRotation ambient = wheel.GetComponentInChildren<ColorChangerOnRotation>();
                // The wheel's rotation after the first second is the baseline the swipes are
                // measured against.
                Quaternion start = wheel.localRotation;

                // A 300-pixel swipe to the right turns the wheel one chapter, 90°, and starts the
                // ambient blend from colors[0] to colors[1].
                Program.Handle("swipe 500 360 800 360");
                PlayerLoop.Run(0.5f);
                Assert.Equal(90f, Quaternion.Angle(start, wheel.localRotation), 1);
                // Half way through the blend the sky lies between the two chapters' colours.
                Assert.InRange(RenderSettings.ambientSkyColor.b, ambient.colors[1].sky.b + 0.05f, ambient.colors[0].sky.b - 0.05f);
                PlayerLoop.Run(1f);
                Assert.Equal(ambient.colors[1].sky, RenderSettings.ambientSkyColor);

                // The reverse swipe turns back to the start and restores chapter 1's sky and
                // intensity.
                Program.Handle("swipe 800 360 500 360");
                PlayerLoop.Run(1.5f);
                Assert.Equal(0f, Quaternion.Angle(start, wheel.localRotation), 1);
                Assert.Equal(ambient.colors[0].sky, RenderSettings.ambientSkyColor);
                Assert.Equal(ambient.colors[0].intensity, RenderSettings.ambientIntensity);

                // Left for the level selector from a chapter 2 level: no intro turn, the wheel stands on chapter 2 with its
                // colours, and a swipe moves both to chapter 3.
                GlobalConfig.SaveLastPos(1);
                MainSelector.loadLevelSelector = true;
                SceneManager.LoadScene("MainMenu");
                PlayerLoop.Run(1f);
                wheel = GameObject.Find("Chapter Wheel").transform;
                ambient = wheel.GetComponentInChildren<ColorChangerOnRotation>();
                Assert.Equal(90f, Quaternion.Angle(Quaternion.identity, wheel.localRotation), 1);
                Assert.Equal(ambient.colors[1].sky, RenderSettings.ambientSkyColor);
                Program.Handle("swipe 500 360 800 360");
                PlayerLoop.Run(1.5f);
                // From 90° one more swipe reaches 180° from identity, and the sky becomes chapter
                // 3's colors[2].
                Assert.Equal(180f, Quaternion.Angle(Quaternion.identity, wheel.localRotation), 1);
                Assert.Equal(ambient.colors[2].sky, RenderSettings.ambientSkyColor);
                Assert.Empty(exceptions);
            } finally { Application.logMessageReceived -= log; MainSelector.loadLevelSelector = false; }
        }
    }
}
