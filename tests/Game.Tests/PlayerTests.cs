/*
 * Plays the example level as a device would, with keys and touches fed through Input and time
 * advanced by PlayerLoop. It checks walking, jumping, rolling, sounds, deaths and lives,
 * checkpoint saves and the ads menu. LevelPlayTest registers and starts one scene, then keeps the
 * spawned PlayerDot and the UILabel beside the LifeLabel in UI Root for the assertions. Its
 * helpers build on one another: Hold presses a key for a time, Right walks right and presses a key
 * on the way, and DieInThePit repeats that jump from the checkpoint.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// Plays the start's Level1 (example/Scenes.cs) as a device feeds it, 60 frames a second. Under the name Level3 a
    /// death costs a life (LifeManager gives it back on levels 1-2).
    public abstract class LevelPlayTest : GameTest {
        protected PlayerDot player;
        protected UILabel lives;

        // LifeManager keeps the lives it last counted in a static, while each test's prefs start at 5.
        protected LevelPlayTest() { ForgetLives(); }
        public override void Dispose() { ForgetLives(); base.Dispose(); }
        static void ForgetLives() {
            // lastLifes is private, so reflection writes -1 into it. Doing this both before and
            // after each test keeps one test's count out of the next.
            typeof(LifeManager).GetField("lastLifes", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        }

        protected void Play(string level, int buildIndex, Action build) {
            SceneManager.Register(level, buildIndex, build);
            SceneManager.Start(level);
            // One second lets the level start and the player spawn before PlayerDot.instance is
            // read.
            PlayerLoop.Run(1f);
            player = PlayerDot.instance;
            // Passing true also searches inactive children, so the label is found even while its
            // object is hidden.
            lives = GameObject.Find("UI Root").GetComponentInChildren<LifeLabel>(true).GetComponent<UILabel>();
        }

        protected static void Hold(KeyCode key, float seconds) {
            Input.SetKey(key, true);
            // The key stays down for the whole time given and is released only after the run.
            PlayerLoop.Run(seconds);
            Input.SetKey(key, false);
        }

        /// Right held, a press of the key, right held on: a jump or a roll to the right.
        protected static void Right(KeyCode press) {
            Input.SetKey(KeyCode.RightArrow, true);
            PlayerLoop.Run(0.3f);
            Hold(press, 0.1f);
            // After the press, right stays held for 1.2 s for a jump (Space) and 0.8 s for any
            // other key. With the 0.3 s lead-in and the 0.1 s press, a jump call lasts 1.6 s.
            Hold(KeyCode.RightArrow, press == KeyCode.Space ? 1.2f : 0.8f);
        }

        /// From the checkpoint a jump falls short into the spike pit; the death effect runs out.
        protected static void DieInThePit() {
            Right(KeyCode.Space);
            PlayerLoop.Run(1.5f);
        }

        protected static void AssertNear(Vector3 expected, Vector3 actual) {
            // Compares within 0.01 units, and on failure prints both vectors.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
        }
    }

    public class PlayerControlTests : LevelPlayTest {
        /// <summary>
        /// Middle is (640, 360), and LeftPart and RightPart lie 540 pixels to either side of it at
        /// the same height.
        /// </summary>
        static readonly Vector2 LeftPart = new Vector2(100f, 360f), RightPart = new Vector2(1180f, 360f), Middle = new Vector2(640f, 360f);

        [Fact]
        public void TouchesTurnTheWalkAndASwipeUpJumpsOntoThePlatformBelowOnScreen() {
            Play("Level1", 2, Scenes.Level1);
            Animator anim = player.GetComponent<Animator>();

            // Holding a touch on the left part turns the player to face -x and walks at full
            // forward blend. Ending the touch (true) brings the forward parameter back to 0.
            Input.SetTouch(0, LeftPart);
            PlayerLoop.Run(1f);
            Assert.True(player.transform.forward.x < -0.95f);
            Assert.True(anim.GetFloat(PlayerDot.HashPara.forward) > 0.9f);
            Input.SetTouch(0, LeftPart, true);
            PlayerLoop.Run(0.5f);
            Assert.True(anim.GetFloat(PlayerDot.HashPara.forward) < 0.01f);

            Input.SetTouch(0, RightPart);
            PlayerLoop.Run(1f);
            Assert.True(player.transform.forward.x > 0.95f);
            // A second finger swiping 120 pixels up over one frame makes a jump while finger 0
            // keeps walking right. The player lands on the checkpoint platform at y = 0.
            Input.SetTouch(1, Middle);
            PlayerLoop.Frame();
            Input.SetTouch(1, Middle + new Vector2(0f, 120f));
            PlayerLoop.Run(0.2f);
            Assert.True(player.rig.velocity.y > 0f && !player.onGround);
            PlayerLoop.Run(1.3f);
            Assert.Equal("Platform Checkpoint", player.platform.name);
            Vector3 landed = player.transform.position;
            Assert.Equal(0f, landed.y, 2);

            // The finger that swiped stays up: one jump per swipe.
            PlayerLoop.Run(0.5f);
            AssertNear(landed, player.transform.position);

            // A drag down rolls the way the player walks.
            Input.SetTouch(1, Middle, true);
            Input.SetTouch(2, Middle);
            PlayerLoop.Frame();
            Input.SetTouch(2, Middle - new Vector2(0f, 120f));
            PlayerLoop.Run(0.2f);
            Input.SetTouch(2, Middle, true);
            PlayerLoop.Run(1f);
            // The roll carries the player 0.8 to 1.5 units right of the landing point and ends on
            // the ground.
            Assert.InRange(player.transform.position.x - landed.x, 0.8f, 1.5f);
            Assert.True(player.onGround);
        }
    }

    public class PlayerSoundTests : LevelPlayTest {
        [Fact]
        public void AJumpPlaysTheGroundsTakeoffThenLandingClipEachRollItsRollClipAndNoneWhileSliding() {
            Play("Level1", 2, () => {
                Scenes.Level1();
                Slide slide = GameObject.Find("Player").AddComponent<Slide>();
                // The mask covers every layer except 9.
                slide.mask = ~(1 << 9);
                slide.enabled = false;
            });
            AudioSource source = player.GetComponent<AudioSource>();
            // The clips are put on the sound set of the platform under the player, so the ground
            // the player stands on chooses what a jump plays.
            AudioMaterial set = player.platform.soundSet;
            set.TakeoffSounds = new[] { AudioClip.Create("Takeoff", 8820, 1, 44100, false) };
            set.LandSounds = new[] { AudioClip.Create("Land", 88200, 1, 44100, false) };

            // The takeoff clip lasts 0.2 s, the landing clip 2 s; the top of the jump plays nothing.
            Hold(KeyCode.Space, 0.1f);
            Assert.True(source.isPlaying);
            PlayerLoop.Run(0.6f);
            Assert.False(source.isPlaying);
            // By 1.5 s the player is down and the 2 s landing clip runs. Two seconds later it has
            // ended.
            PlayerLoop.Run(0.8f);
            Assert.True(player.onGround && source.isPlaying);
            PlayerLoop.Run(2f);
            Assert.False(source.isPlaying);

            // Each roll plays the roll clip (0.2 s), the second as the first; the set has no steps.
            set.RollSounds = new[] { AudioClip.Create("Roll", 8820, 1, 44100, false) };
            foreach (KeyCode way in new[] { KeyCode.RightArrow, KeyCode.LeftArrow }) {
                Input.SetKey(way, true);
                // Holding C for 0.1 s with a direction key down starts a roll. One second later
                // the 0.2 s clip has ended, and no step sound follows.
                Hold(KeyCode.C, 0.1f);
                Assert.True(player.IsRolling && source.isPlaying);
                PlayerLoop.Run(1f);
                Input.SetKey(way, false);
                Assert.False(source.isPlaying);
            }

            // Sliding, Slide has turned the sounds off: its jump plays no takeoff.
            Box("Slide Area", player.transform.position, new Vector3(6f, 2f, 3f), trigger: true).tag = "Slide";
            PlayerLoop.Run(0.1f);
            Assert.False(player.GetComponent<SoundCharacter>().enabled);
            Input.SetKey(KeyCode.Space, true);
            PlayerLoop.Frame();
            Input.SetKey(KeyCode.Space, false);
            PlayerLoop.Run(0.05f);
            // An upward speed above 8 confirms the jump did happen, so the silence comes from the
            // disabled sounds and not from a missing jump.
            Assert.True(player.rig.velocity.y > 8f);
            Assert.False(source.isPlaying);
        }
    }

    public class DeathAndLivesTests : LevelPlayTest {
        [Fact]
        public void EachDeathTakesALifeAndRespawnsAtTheLastCheckpointUntilTheLastOpensTheAdsMenu() {
            // The Level1 layout is registered as Level3 at build index 4.
            Play("Level3", 4, Scenes.Level1);

            // Off the start's left edge: the fall kills, and the player is back at the start.
            Input.SetKey(KeyCode.LeftArrow, true);
            PlayerLoop.Run(0.5f);
            Hold(KeyCode.Space, 0.1f);
            PlayerLoop.Run(3f);
            Input.SetKey(KeyCode.LeftArrow, false);
            // Five lives less this one.
            Assert.Equal("4", lives.text);
            Assert.Equal(1, EndLevel.DeathCount);
            AssertNear(Vector3.zero, player.transform.position);

            // This jump reaches the checkpoint at x = 8, which becomes the respawn position.
            Right(KeyCode.Space);
            Assert.Equal(new Vector3(8f, 0f, 0f), Respawn.initialPosition);
            DieInThePit();
            Assert.Equal("3", lives.text);
            // The end panel's death counter shows 2 after the fall and the pit.
            Assert.Equal("2", EndLevel.instance.deaths.text);
            AssertNear(new Vector3(8f, 0f, 0f), player.transform.position);
            Assert.True(player.activate);

            // Two more deaths bring the lives to 1, and no ads menu exists yet.
            DieInThePit();
            DieInThePit();
            Assert.Equal("1", lives.text);
            Assert.Null(UnityEngine.Object.FindObjectOfType<AdManager>());

            // The death at one life leaves the label at 1 and opens the ads menu within 3 s. The
            // player is left inactive below the floor instead of respawning.
            DieInThePit();
            PlayerLoop.Run(3f);
            Assert.True(AdManager.instance.gameObject.activeInHierarchy);
            Assert.Equal("1", lives.text);
            Assert.Equal(4, EndLevel.DeathCount);
            Assert.False(player.activate);
            Assert.True(player.transform.position.y < -1f);
        }

        [Fact]
        public void AfterTheLevelIsLoadedAgainADeathUpdatesOnlyTheNewLivesLabel() {
            Play("Level3", 4, Scenes.Level1);
            UILabel left = lives;
            // Reloading builds a new scene with its own LifeLabel. The old label is kept to check
            // that it no longer changes.
            SceneManager.LoadScene("Level3");
            PlayerLoop.Run(1f);
            lives = GameObject.Find("UI Root").GetComponentInChildren<LifeLabel>(true).GetComponent<UILabel>();
            Right(KeyCode.Space);
            DieInThePit();
            Assert.Equal("4", lives.text);
            // The label of the scene left behind is no longer told.
            Assert.Equal("5", left.text);
            // The reloaded scene's player respawns at the checkpoint.
            AssertNear(new Vector3(8f, 0f, 0f), PlayerDot.instance.transform.position);
        }
    }

    public class CheckpointSaveTests : LevelPlayTest {
        /// <summary>
        /// continueLevel is static, so it is cleared after each test.
        /// </summary>
        public override void Dispose() { GlobalConfig.continueLevel = false; base.Dispose(); }

        /// Level1 with a second save point past the treasure, and the part it resumes.
        static void TwoParts() {
            Scenes.Level1();
            GameObject save = new GameObject("Checkpoint 2");
            save.transform.position = new Vector3(19.5f, 0f, 0f);
            BoxCollider box = save.AddComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = new Vector3(1f, 3f, 3f);
            box.center = new Vector3(0f, 1.5f, 0f);
            // Entering this trigger saves part 1, and CheckPoint makes it the new respawn point at
            // x = 19.5.
            save.AddComponent<SaveLevel>().levelPart = 1;
            save.AddComponent<CheckPoint>();
            LevelController level = GameObject.Find("Level Controller").GetComponent<LevelController>();
            // The second setup copies the first one's transforms and angles, places both of its
            // positions at the new save point, and has no triggers or objects of its own to
            // disable.
            LevelSetup first = level.parts[0], second = level.gameObject.AddComponent<LevelSetup>();
            second.partSetup = 1;
            second.transforms = first.transforms;
            second.positions = new[] { save.transform.position, save.transform.position };
            second.eulerAngles = first.eulerAngles;
            second.triggersBeforeCheckpoint = new ObjectMover[0];
            second.sendTriggerMessage = new GameObject[0];
            second.disableFromCheckpoint = new GameObject[0];
            second.platform = GameObject.Find("Platform Treasure").GetComponent<Platform>();
            level.parts = new[] { first, second };
        }

        [Fact]
        public void CheckpointSavesPartTimeDeathsAndItemsAndContinueResumesThere() {
            Scenes.Register();
            Play("Level3", 4, TwoParts);
            // The player reaches the checkpoint, dies once in the pit, then rolls and jumps past
            // the treasure to Checkpoint 2 at x = 19.5.
            Right(KeyCode.Space);
            DieInThePit();
            Right(KeyCode.C);
            Right(KeyCode.C);
            Right(KeyCode.Space);
            PlayerLoop.Run(1f);
            Right(KeyCode.C);
            Right(KeyCode.C);
            GlobalConfig.SavedLevelData saved = GlobalConfig.SavedLevel(3);
            // The save for level 3 holds part 1, one death and the one item taken. Its time is at
            // least 5 s and no more than what has elapsed so far.
            Assert.Equal(new[] { 3, 1, 1 }, new[] { saved.level, saved.part, saved.deaths });
            Assert.Equal(new[] { true }, saved.items);
            Assert.InRange(saved.time, 5f, EndLevel.TimeElapsed);

            // With a saved part, RestartGame first asks whether to continue, and answering yes
            // reloads the level at that part.
            GameObject.Find("GUI").SendMessage("RestartGame");
            PlayerLoop.Frame();
            Assert.Equal(AlertYesNo.Alert.ContinueLevel, AlertYesNo.instance.alertPlayed);
            AlertYesNo.instance.SendMessage("OnClickYes");
            PlayerLoop.Run(3f);

            // A new PlayerDot stands at the second save point on the treasure platform. Deaths,
            // items and time come from the save, and continueLevel is cleared once it has been
            // used.
            Assert.NotSame(player, PlayerDot.instance);
            AssertNear(new Vector3(19.5f, 0f, 0f), PlayerDot.instance.transform.position);
            Assert.Equal("Platform Treasure", PlayerDot.instance.platform.name);
            Assert.Equal(1, EndLevel.DeathCount);
            Assert.Equal(new[] { true }, EndLevel.RecolectedItems);
            Assert.Equal("1/1", EndLevel.instance.prizes.text);
            Assert.InRange(EndLevel.TimeElapsed, saved.time, saved.time + 3f);
            Assert.False(GlobalConfig.continueLevel);
        }
    }

    public class AdsMenuTests : LevelPlayTest {
        [Fact]
        public void AtTheLastLifeAFailedVideoRestoresNothingAndTheFullGameRestoresFiveLivesThenEndlessOnes() {
            Play("Level3", 4, Scenes.Level1);
            Right(KeyCode.Space);
            // From 5 lives, five pit deaths lead to 4, 3, 2 and 1, and the last one opens the ads
            // menu.
            for (int i = 0; i < 5; i++) DieInThePit();
            AdManager ads = AdManager.instance;
            Assert.True(ads.gameObject.activeInHierarchy);
            Vector3 down = player.transform.position;

            // No video was watched yet: the menu's layout holds no button for the ad.
            Assert.Null(GameObject.Find("Ad"));
            // Clicking Video restores nothing: the lives stay at 1, the player stays down and
            // inactive, and the menu stays open.
            Program.Handle("click Video");
            PlayerLoop.Run(2f);
            Assert.Equal("1", lives.text);
            Assert.False(player.activate);
            AssertNear(down, player.transform.position);
            Assert.True(ads.gameObject.activeInHierarchy);

            // Buy changes nothing until the purchase completes. Then the lives are 5, the menu
            // closes and the player respawns at the checkpoint, with the death count kept at 5.
            Program.Handle("click Buy");
            PlayerLoop.Run(1f);
            Assert.False(player.activate);
            BuyGame.instance.CompletePurchaseForTest();
            PlayerLoop.Run(1f);
            Assert.Equal("5", lives.text);
            Assert.False(ads.gameObject.activeInHierarchy);
            Assert.True(player.activate);
            AssertNear(new Vector3(8f, 0f, 0f), player.transform.position);
            Assert.Equal(5, EndLevel.DeathCount);

            // The full game's lives are endless, as the lives label shows them.
            DieInThePit();
            Assert.True(lives.transform.parent.Find("Lives Infinite").gameObject.activeSelf);
            Assert.Equal("5", lives.text);
            Assert.Equal(6, EndLevel.DeathCount);
            AssertNear(new Vector3(8f, 0f, 0f), player.transform.position);
        }
    }
}
