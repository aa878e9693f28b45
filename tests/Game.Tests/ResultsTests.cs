/*
 * Drives whole level and menu scenes to check several outcomes: how finishing a level saves its
 * result, how the goal screen counts scores and medals, how the stats screen totals saved results,
 * and how the time achievement and cloud sign-in react. ResultsTest registers scenes built in code
 * and fills unset UI fields with named child objects found by reflection. It also seeds saved
 * results through PlayerPrefs keys and records every log message, so tests can look for exceptions
 * or service calls. Each test registers its scenes, starts one, runs simulated time, reaches the
 * goal by hand and asserts on labels, saved keys and submitted scores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CloudOnce;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    public abstract class ResultsTest : GameTest {
        /// <summary>
        /// Par is 60 s for every level. Items holds the prizes per level: two for level 1 and one
        /// each for levels 2 to 14.
        /// </summary>
        protected const float Par = 60f;
        /// <summary>
        /// Items is an instance array and xUnit makes a new instance per test, so a test that
        /// changes it affects only itself.
        /// </summary>
        protected readonly int[] Items = { 2, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 };
        protected EndLevel endLevel;
        protected IngameGUI gui;
        protected LevelGoalStats panel;
        /// <summary>
        /// Each message is stored as "LogType: text", so tests can match a prefix such as Exception
        /// or a whole line such as an unlock.
        /// </summary>
        protected readonly List<string> log = new List<string>();

        /// <summary>
        /// The constructor unpauses the game and starts recording logs. Dispose removes the handler
        /// so later tests do not add to this list.
        /// </summary>
        protected ResultsTest() {
            GlobalConfig.paused = false;
            Application.logMessageReceived += Heard;
        }

        public override void Dispose() {
            Application.logMessageReceived -= Heard;
            base.Dispose();
        }

        void Heard(string text, string stack, LogType type) { log.Add(type + ": " + text); }

        protected static T Child<T>(Transform parent, string name) where T : Component {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// Points every unset field of type T at a child object of that name, as the scene's references do.
        protected static void Wire<T>(Component c) where T : Component {
            // Only public instance fields whose type is exactly T are matched. The cast makes
            // Unity's own null test decide which fields are unassigned, and fields that already
            // hold an object are left alone.
            foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (f.FieldType == typeof(T) && (UnityEngine.Object)f.GetValue(c) == null)
                    f.SetValue(c, Child<T>(c.transform, f.Name));
        }

        protected LevelConfigs Configs() {
            var configs = new GameObject("Level Configs").AddComponent<LevelConfigs>();
            configs.levelsTime = Enumerable.Repeat(Par, 14).ToArray();
            // levelsItems shares the Items array itself, so a change to Items made before the
            // scene loads is seen by the level.
            configs.levelsItems = Items;
            return configs;
        }

        /// A level scene: HUD with EndLevel and IngameGUI, the goal stats panel, a floor, the prizes,
        /// and the player's collider falling onto the floor through the prizes listed.
        protected void RegisterLevel(int n, params int[] prizesOnTheWay) {
            // The level is registered under n + 1, with MainMenu at 0. The builder runs each time
            // the scene loads, so endLevel, gui and panel always refer to the latest copy.
            SceneManager.Register("Level" + n, n + 1, () => {
                new GameObject("Loading Screen").AddComponent<LoadingScreen>();
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0f, 5f, -20f);
                Configs();
                panel = GoalPanel();

                var hud = new GameObject("Ingame GUI");
                endLevel = hud.AddComponent<EndLevel>();
                gui = hud.AddComponent<IngameGUI>();
                Wire<UILabel>(endLevel);
                Wire<UIPlayTween>(endLevel);
                Wire<UIPlayTween>(gui);
                gui.levelStats = panel;
                // Once the scores container finishes its tween, EndLevel's StartTimer is called by
                // name.
                endLevel.showScoresContainer.onFinished.Add(new EventDelegate(endLevel, "StartTimer"));

                // Level n gets Items[n - 1] prizes, trigger cubes 5 units apart along x. Each
                // listed index p drops a player collider from (5p, 3, 0) onto the floor at y -3,
                // passing through prize p. For example, RegisterLevel(1, 0) collects prize 0 of 2.
                endLevel.secretItems = new FindArea[Items[n - 1]];
                for (int i = 0; i < endLevel.secretItems.Length; i++) {
                    endLevel.secretItems[i] = Box("Prize " + i, new Vector3(i * 5f, 0f, 0f), Vector3.one, trigger: true).AddComponent<FindArea>();
                    endLevel.secretItems[i].detectTrigger = true;
                }
                Box("Floor", new Vector3(0f, -3f, 0f), new Vector3(40f, 1f, 4f));
                foreach (int p in prizesOnTheWay)
                    Box("Player", new Vector3(p * 5f, 3f, 0f), new Vector3(0.5f, 1.8f, 0.5f), layer: 9).AddComponent<Rigidbody>();
            });
        }

        LevelGoalStats GoalPanel() {
            var go = new GameObject("Level Goal Stats");
            var s = go.AddComponent<LevelGoalStats>();
            Wire<UILabel>(s);
            Wire<UIWidget>(s);
            Wire<UIPlayTween>(s);
            Wire<AudioSource>(s);
            s.loadRecord = true;
            s.textAnimationDuration = 1f;
            // The curve is a straight line from 0 to 1, so counting runs evenly over
            // textAnimationDuration.
            s.lerpSpeed = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            s.startBarTransform = Child<Transform>(go.transform, "Bar Start");
            s.endBarTransform = Child<Transform>(go.transform, "Bar End");
            s.newRecord = new GameObject("New Record");
            s.newRecord.transform.SetParent(go.transform);
            s.newRecord.SetActive(false);
            s.labelLevelNumber = new[] { Child<UILabel>(go.transform, "Level Number") };
            s.labelLevelTime = new[] { Child<UILabel>(go.transform, "Level Time") };
            s.labelParTime = new[] { Child<UILabel>(go.transform, "Par Time") };
            s.labelLevelDeaths = new[] { Child<UILabel>(go.transform, "Level Deaths") };
            s.labelLevelPrizes = new[] { Child<UILabel>(go.transform, "Level Prizes") };
            s.colorBackground = new Color[14];
            s.colorMisc = new Color[14];
            s.iconsHolder = Enumerable.Range(1, 14).Select(i => new GameObject("Icon " + i)).ToArray();
            s.medalsFill = Enumerable.Range(0, 3).Select(i => new OptionsGUI.GameObjectArray {
                gameObjects = new[] { new GameObject("Medal Empty " + i), new GameObject("Medal Full " + i) }
            }).ToArray();
            // The full medal objects start hidden; the tests read which of them the goal screen
            // turns on.
            foreach (var m in s.medalsFill) m.gameObjects[1].SetActive(false);
            s.medalTweeners = Enumerable.Range(0, 3).Select(i => Child<UIPlayTween>(go.transform, "Medal Tween " + i)).ToArray();
            // When the opening tween finishes, LerpTexts is called once per score label: time,
            // deaths, prizes and bonus.
            foreach (UILabel from in new[] { s.labelScoreTime, s.labelScoreDeaths, s.labelScorePrizes, s.labelScoreBonus })
                s.initialTweener.onFinished.Add(new EventDelegate(s, "LerpTexts") { parameters = new object[] { from } });
            return s;
        }

        /// The goal as LevelGoal reaches it once the player's collider enters its trigger (LevelGoal
        /// stops PlayerDot first, which these scenes have no need of).
        protected void ReachGoal() { EndLevel.instance.ReachedLevelGoal(); }

        /// <summary>
        /// Writes a saved best result under the keys the level reads: LevelnT for time, D for
        /// deaths, B for medals, and In set to True for each prize p found.
        /// </summary>
        protected static void SaveResult(int level, float time, int deaths, int bonus, params int[] prizes) {
            string key = "Level" + level;
            PlayerPrefs.SetFloat(key + "T", time);
            PlayerPrefs.SetInt(key + "D", deaths);
            PlayerPrefs.SetInt(key + "B", bonus);
            foreach (int p in prizes) PlayerPrefs.SetString(key + "I" + p, "True");
        }
    }

    public class LevelGoalTests : ResultsTest {
        [Fact]
        public void FinishingALevelSavesItsResultAndTheGoalScreenCountsTheScoreIntoTheTotal() {
            // One prize of two is collected on the way down. After 40 s the time is just under 40
            // s, below the par of 60.
            RegisterLevel(1, 0);
            SceneManager.Start("Level1");
            PlayerLoop.Run(40f);
            Assert.Equal("1/2", endLevel.prizes.text);

            ReachGoal();
            float elapsed = EndLevel.TimeElapsed;
            Assert.InRange(elapsed, 39f, 40f);
            Assert.Equal(elapsed, PlayerPrefs.GetFloat("Level1T"));
            Assert.Equal(elapsed, PlayerPrefs.GetFloat("Level1TC"));
            Assert.Equal(0, PlayerPrefs.GetInt("Level1D", -1));
            Assert.True(PlayerPrefs.HasKey("Level1I0") && PlayerPrefs.HasKey("Level1I0C"));
            Assert.False(PlayerPrefs.HasKey("Level1I1"));
            // Medals: time 3 + deaths 3 + prizes 1.5 = 7.5 of 9, averaged to 2.
            Assert.Equal(2, PlayerPrefs.GetInt("Level1B"));
            Assert.Equal(2, PlayerPrefs.GetInt("Level1BC"));

            // Reaching the goal stops time. With the time under par and no deaths, the screen
            // shows the full 15000 and 10000, plus 1600 for the one prize. With nothing saved
            // before, it shows a record of 0 and the new-record mark.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("15000", panel.labelScoreTime.text);
            Assert.Equal("10000", panel.labelScoreDeaths.text);
            Assert.Equal("1600", panel.labelScorePrizes.text);
            Assert.Equal("1/2", panel.labelLevelPrizes[0].text);
            Assert.Equal("0", panel.labelScoreRecord.text);
            Assert.True(panel.newRecord.activeSelf);

            // After the count the total is 15000 + 10000 + 1600 + 2 medals × 5000 = 36600. The
            // first two medals are filled, and that total is the latest leaderboard submission.
            PlayerLoop.Run(2f);
            Assert.Equal("36600", panel.labelScoreTotal.text);
            Assert.Equal(new[] { true, true, false }, panel.medalsFill.Select(m => m.gameObjects[1].activeSelf));
            Assert.Equal(36600L, Leaderboards.Score.submitted.Last());
            Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        }

        [Fact]
        public void AWorseRunKeepsTheBestResultWhileTheGoalScreenShowsTheLastRunOnce() {
            // The saved best is 30.5 s, no deaths, 3 medals and both prizes.
            SaveResult(1, 30.5f, 0, 3, 0, 1);
            RegisterLevel(1);
            SceneManager.Start("Level1");
            // About 91 s pass with no prize on the way, so the run is over par.
            PlayerLoop.Run(91f);
            int submitted = Leaderboards.Score.submitted.Count;
            ReachGoal();
            float elapsed = EndLevel.TimeElapsed;
            // Over par the time score scales as par over time; at about 90.9 s it is 15000 × 60 /
            // 90.9, roughly 9900.
            int scoreTime = (int)(15000 * (Par / elapsed));
            Assert.Equal(scoreTime + "", panel.labelScoreTime.text);
            // A second ReachGoal must not count again, so the leaderboard gains only one
            // submission.
            ReachGoal();
            PlayerLoop.Run(2f);

            // The plain keys keep the best run, while the C keys hold this run and no prize from
            // it.
            Assert.Equal(30.5f, PlayerPrefs.GetFloat("Level1T"));
            Assert.Equal(elapsed, PlayerPrefs.GetFloat("Level1TC"));
            Assert.True(PlayerPrefs.HasKey("Level1I0") && PlayerPrefs.HasKey("Level1I1"));
            Assert.False(PlayerPrefs.HasKey("Level1I0C") || PlayerPrefs.HasKey("Level1I1C"));
            Assert.Equal(3, PlayerPrefs.GetInt("Level1B"));
            // Over par the time points fall as par/time: 2 of 3 time units, 3 deaths, 0 prizes: 1 medal.
            Assert.Equal(1, PlayerPrefs.GetInt("Level1BC"));

            // The screen shows the last run: no prizes and a red over-par time of 1:30. Its record
            // is the saved best, 15000 + 10000 + 3200 + 3 × 5000 = 43200, which this run does not
            // beat.
            Assert.Equal("0/2", panel.labelLevelPrizes[0].text);
            Assert.Equal(panel.timeColorRed, panel.labelLevelTime[0].color);
            Assert.Equal("1:30", panel.labelLevelTime[0].text);
            Assert.Equal((15000 + 10000 + 2 * 1600 + 3 * 5000) + "", panel.labelScoreRecord.text);
            Assert.False(panel.newRecord.activeSelf);
            // The total is scoreTime plus 10000 for no deaths and 5000 for the run's one medal,
            // with nothing for prizes.
            Assert.Equal(scoreTime + 10000 + 5000 + "", panel.labelScoreTotal.text);
            Assert.Equal(submitted + 1, Leaderboards.Score.submitted.Count);
        }

        [Fact]
        public void ScoresCountedOneAfterAnotherFillOnlyTheMedalsTheirProgressReaches() {
            RegisterLevel(1, 0);
            SceneManager.Start("Level1");
            PlayerLoop.Run(40f);
            // Each score is counted once the one before it is in the total.
            panel.initialTweener.onFinished.Clear();
            ReachGoal();
            // Each label gets 1.5 s, longer than the 1 s textAnimationDuration, before the next
            // one starts. The result is the same 36600 and two medals as the automatic chain
            // gives.
            foreach (UILabel from in new[] { panel.labelScoreTime, panel.labelScoreDeaths, panel.labelScorePrizes, panel.labelScoreBonus }) {
                panel.LerpTexts(from);
                PlayerLoop.Run(1.5f);
            }
            Assert.Equal("36600", panel.labelScoreTotal.text);
            Assert.Equal(new[] { true, true, false }, panel.medalsFill.Select(m => m.gameObjects[1].activeSelf));
        }

        [Fact]
        public void ALevelWithoutPrizesSetsUpAndSavesItsResult() {
            // Level 7 is given no prizes, so setup, the 0/0 counter and saving all run with an
            // empty secretItems array and must log no exception.
            Items[6] = 0;
            RegisterLevel(7);
            SceneManager.Start("Level7");
            PlayerLoop.Run(5f);
            Assert.Equal("0/0", endLevel.prizes.text);
            ReachGoal();
            PlayerLoop.Run(2f);
            Assert.Equal(EndLevel.TimeElapsed, PlayerPrefs.GetFloat("Level7T"));
            Assert.Equal("0/0", panel.labelLevelPrizes[0].text);
            Assert.DoesNotContain(log, l => l.StartsWith("Exception"));
        }
    }

    public class StatsScreenTests : ResultsTest {
        ExtrasStats extras;

        void RegisterMainMenu() {
            // The main menu holds one chapter of two linked levels, whose prize buttons follow
            // Items. Its extras stats screen starts at level 1.
            SceneManager.Register("MainMenu", 0, () => {
                new GameObject("Loading Screen").AddComponent<LoadingScreen>();
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                Configs();
                var menu = new GameObject("Menu").AddComponent<MMenu>();
                menu.menuTween = menu.gameObject.AddComponent<UIPlayTween>();

                var chapter = new GameObject("Chapter 1").AddComponent<ChapterStats>();
                Wire<UITexture>(chapter);
                Wire<UIPlayTween>(chapter);
                var levels = new LevelStats[2];
                for (int i = 0; i < 2; i++) {
                    levels[i] = Child<LevelStats>(chapter.transform, "Level " + (i + 1));
                    levels[i].chapter = chapter;
                    levels[i].levelNumber = i + 1;
                    levels[i].levelIndicator = Child<UILabel>(levels[i].transform, "Indicator");
                    levels[i].prizes = Enumerable.Range(0, Items[i]).Select(p => Child<UIButton>(levels[i].transform, "Prize " + p).gameObject).ToArray();
                }
                levels[0].nextLevel = levels[1];
                levels[1].prevLevel = levels[0];
                chapter.levels = levels;

                var go = new GameObject("Extras Stats");
                go.AddComponent<UIPlayTween>();
                extras = go.AddComponent<ExtrasStats>();
                Wire<UILabel>(extras);
                Wire<UIPlayTween>(extras);
                Wire<UIButton>(extras);
                extras.menu = menu;
                extras.currentChapter = chapter;
                extras.currentLevel = levels[0];
                extras.itemsHolder = Child<Transform>(go.transform, "Items");
                extras.prizesPositions = Enumerable.Range(0, 15).Select(i => Child<Transform>(go.transform, "Position " + i)).ToArray();
                extras.lerpSpeed = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
            });
        }

        [Fact]
        public void TheStatsScreenShowsTheSavedResultsWhenTheMenuOpensIt() {
            // Level 1 is saved as 45.2 s, 1 death, 2 medals and both prizes. Level 2 is then
            // played for about 50 s, collecting its one prize, before the menu loads.
            GlobalConfig.SaveShownPerspective(true);
            SaveResult(1, 45.2f, 1, 2, 0, 1);
            RegisterLevel(2, 0);
            RegisterMainMenu();
            SceneManager.Start("Level2");
            PlayerLoop.Run(50f);
            ReachGoal();
            float played = EndLevel.TimeElapsed;
            SceneManager.LoadScene("MainMenu");
            PlayerLoop.Run(0.5f);

            extras.OpenStats();
            PlayerLoop.Run(2.5f);
            // The totals add both levels. There are 3 prizes and 1 death, and 45.2 + about 50 s
            // shows as 1:35. Time scores 2 × 15000 since both levels are under par, and deaths
            // score 9000 + 10000, so one death costs 1000.
            Assert.Equal("3/20", extras.labelTotalItems.text);
            Assert.Equal("1", extras.labelTotalDeaths.text);
            Assert.InRange(played, 49.9f, 50f);
            Assert.Equal("1:35", extras.labelTotalTime.text);
            Assert.Equal("30000 Points", extras.labelScoreTotalTime.text);
            Assert.Equal("19000 Points", extras.labelScoreTotalDeaths.text);
            Assert.Equal((3 * 1600) + " Points", extras.labelScoreTotalPrizes.text);
            // The bonus of (2 + 3) medals means the new level 2 run is expected to have earned 3.
            Assert.Equal((2 + 3) * 5000 + " Points", extras.labelScoreTotalBonus.text);

            // NextLevel shows level 1: its saved time, par 60 s as 1:00, and a score of 15000,
            // 9000, two prizes and two medals.
            extras.NextLevel();
            PlayerLoop.Run(1.5f);
            Assert.Equal("0:45", extras.labelLevelTime.text);
            Assert.Equal("1:00", extras.labelParTime.text);
            Assert.Equal("1", extras.labelLevelDeaths.text);
            Assert.Equal((15000 + 9000 + 2 * 1600 + 2 * 5000) + " Points", extras.labelScoreTotal.text);
        }

        [Fact]
        public void AnUnplayedLevelPassedOnTheWayLetsTheNextLevelShowItsStats() {
            GlobalConfig.SaveShownPerspective(true);
            SaveResult(1, 45.2f, 1, 2, 0);
            SaveResult(4, 70f, 3, 1, 0);
            SaveResult(6, 50f, 0, 3, 0);
            // These are the game's own scene registrations, driven by clicking UI buttons by name;
            // levels 2, 3 and 5 have no saved result.
            Scenes.Register();
            SceneManager.Start("MainMenu");
            PlayerLoop.Run(1f);
            extras = GameObject.Find("UI Root").GetComponentInChildren<ExtrasStats>(true);
            // The totals, then Level1, Level6 in the next chapter, back to the unplayed Level5 and on to Level4.
            foreach (string button in new[] { "Extras", "nextLevelButton", "nextChapterButton", "prevLevelButton", "prevLevelButton" }) {
                Program.Handle("click " + button);
                PlayerLoop.Run(2.5f);
            }
            // Level 4's saved 70 s and 3 deaths are shown, so passing the unplayed level 5 did not
            // stop the browsing.
            Assert.Equal("1:10", extras.labelLevelTime.text);
            Assert.Equal("3", extras.labelLevelDeaths.text);
        }
    }

    public class AchievementTests : ResultsTest {
        public override void Dispose() {
            // Achievements.LevelTime is static and outlives each test, so its unlocked flag is
            // reset through reflection.
            typeof(UnifiedAchievement).GetProperty("IsUnlocked").SetValue(Achievements.LevelTime, false);
            base.Dispose();
        }

        [Fact]
        public void TheFifthLevelFinishedWithinParUnlocksTheTimeAchievement() {
            // Of the saved times, 30.9 and 59 are under the par of 60, while 61.5 and 60.9 are
            // over it.
            SaveResult(1, 30.9f, 0, 3);
            SaveResult(2, 59f, 2, 2);
            SaveResult(3, 61.5f, 0, 2);
            SaveResult(4, 60.9f, 0, 3);
            RegisterLevel(5);
            RegisterLevel(6);
            // Finishing level 5 in about 5 s leaves the achievement locked with no unlock logged.
            // Finishing level 6 the same way logs exactly one unlock and sets it.
            SceneManager.Start("Level5");
            PlayerLoop.Run(5f);
            ReachGoal();
            PlayerLoop.Run(0.5f);
            Assert.DoesNotContain(log, l => l.Contains("UnlockAchievement"));
            Assert.False(Achievements.LevelTime.IsUnlocked);

            SceneManager.LoadScene("Level6");
            PlayerLoop.Run(5f);
            ReachGoal();
            PlayerLoop.Run(0.5f);
            Assert.Equal(new[] { "Log: UnlockAchievement LevelTime" }, log.Where(l => l.Contains("UnlockAchievement")));
            Assert.True(Achievements.LevelTime.IsUnlocked);
        }

        [Fact]
        public void AFailedSignInLeavesTheCloudButtonsOffAndSignInStillOnOffer() {
            CloudOnceManager manager = null;
            // The menu scene holds only the cloud manager, a sign-in tween that calls OnTweenEnd
            // when it ends, and the two buttons it switches.
            SceneManager.Register("MainMenu", 0, () => {
                manager = new GameObject("Cloud").AddComponent<CloudOnceManager>();
                manager.onSignInChanged = manager.gameObject.AddComponent<UIPlayTween>();
                manager.onSignInChanged.onFinished.Add(new EventDelegate(manager, "OnTweenEnd"));
                manager.disableEnableButtons = new[] { Child<UIButton>(manager.transform, "Achievements"), Child<UIButton>(manager.transform, "Leaderboard") };
            });
            SceneManager.Start("MainMenu");
            PlayerLoop.Run(0.5f);
            Assert.All(manager.disableEnableButtons, b => Assert.False(b.isEnabled));

            // There are two sign-in attempts, each given 0.5 s. Afterwards no sign-out is logged,
            // auto_connect is saved as true, both buttons stay disabled, and ShowAchievements
            // opens no overlay.
            manager.SignIn();
            PlayerLoop.Run(0.5f);
            manager.SignIn();
            PlayerLoop.Run(0.5f);
            Assert.DoesNotContain(log, l => l.Contains("signed out"));
            Assert.True(PlayerPrefsX.GetBool("auto_connect"));
            Assert.All(manager.disableEnableButtons, b => Assert.False(b.isEnabled));
            manager.ShowAchievements();
            Assert.DoesNotContain(log, l => l.Contains("overlay"));
        }
    }
}
