/*
 * Tests the game's screens and cameras. The covered paths are the boot expansion-file check,
 * in-game pause, restart and next level with the buy screen, the tilt and gyro cameras, view
 * transitions, the first-visit perspective tutorial, and player model selection. ScreenParts
 * builds the shared scene pieces. Each test class registers its scenes with SceneManager in its
 * constructor, then drives them through PlayerLoop, Input and simulated time. Dispose resets the
 * static game state each test touched, so later tests start from defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AnimationOrTween;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests {
    /// Scene pieces as the game's scenes place them: NGUI panels shown by their play tweens, and the tilting camera rig.
    static class ScreenParts {
        /// <summary>
        /// SetParent with false keeps the local transform, so localPosition is relative to the
        /// parent. A null parent leaves the object at the scene root.
        /// </summary>
        public static GameObject Child(string name, Transform parent, Vector3 localPosition = default(Vector3)) {
            var go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        /// A tween that shows its panel going forward and hides it going back; a toggle one flips it each play.
        public static UIPlayTween Panel(string name, Transform parent, bool shown = false, bool toggle = false) {
            // The toggle variant switches play direction to Toggle and adds a TweenRotation, so
            // the target has a tween to play each way.
            var tween = Scenes.Panel(name, parent, shown);
            if (toggle) {
                tween.playDirection = Direction.Toggle;
                tween.tweenTarget.AddComponent<TweenRotation>();
            }
            return tween;
        }

        /// <summary>
        /// Reads activeSelf only, so a panel counts as shown even if one of its parents is
        /// inactive.
        /// </summary>
        public static bool Shown(UIPlayTween tween) { return tween.tweenTarget.activeSelf; }

        /// The device turned by degrees about its long side (to the right for positive degrees).
        public static Vector3 TiltedRight(float degrees) {
            // Worked values: 0° gives (0, 0, -1), the reading of a device lying face up. 30° gives
            // about (0.5, 0, -0.866), and 90° gives (1, 0, 0).
            float a = degrees * Mathf.Deg2Rad;
            return new Vector3(Mathf.Sin(a), 0f, -Mathf.Cos(a));
        }
    }

    /// <summary>
    /// Each instance gets its own temporary expansion folder, exposed through OBB_PATH. Dispose
    /// restores the earlier value.
    /// </summary>
    public class BootTests : GameTest {
        /// <summary>
        /// The Guid keeps each instance's folder apart, so tests never see each other's files.
        /// </summary>
        readonly string obbFolder = Path.Combine(Path.GetTempPath(), "game-tests-obb-" + Guid.NewGuid());
        readonly string obbPathBefore = Environment.GetEnvironmentVariable("OBB_PATH");
        UIPlayTween permission, error;

        public BootTests() {
            Directory.CreateDirectory(obbFolder);
            Environment.SetEnvironmentVariable("OBB_PATH", obbFolder);
            // Boot is registered at index -1. The permission and error panels and the label are
            // shared by ObbSceneController and ObbCheck, so the assertions see them whichever
            // component shows them.
            SceneManager.Register("Boot", -1, () => {
                var check = new GameObject("Obb Check");
                permission = ScreenParts.Panel("Permission Message", check.transform);
                error = ScreenParts.Panel("Obb Error Message", check.transform);
                var label = ScreenParts.Child("Error Label", check.transform).AddComponent<UILabel>();
                var scene = check.AddComponent<ObbSceneController>();
                scene.showMessageDownload = ScreenParts.Panel("Download Message", check.transform);
                scene.showMessagePermission = permission;
                scene.showMessageErrorWithObb = error;
                scene.errorLabel = label;
                var obb = check.AddComponent<ObbCheck>();
                obb.showMessagePermission = permission;
                obb.showMessageErrorWithObb = error;
                obb.errorLabel = label;
            });
            SceneManager.Register("MainMenu", 0, () => new GameObject("Menu"));
        }

        public override void Dispose() {
            Environment.SetEnvironmentVariable("OBB_PATH", obbPathBefore);
            // ObbCheck keeps a private static flag for a check already done this session.
            // Resetting it by reflection makes the next test run the check again. The folder is
            // then deleted recursively before base cleanup.
            typeof(ObbCheck).GetField("sesionCheckedObb", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            Directory.Delete(obbFolder, true);
            base.Dispose();
        }

        [Fact]
        public void ExpansionFileFoundLoadsTheMainMenu() {
            // Only the file name matters to the check; the contents are arbitrary text.
            File.WriteAllText(Path.Combine(obbFolder, "main.1.com.example.obb"), "game data");
            SceneManager.Start("Boot");
            PlayerLoop.Run(1.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void MissingExpansionFileShowsTheErrorAndStaysOnTheBootScene() {
            SceneManager.Start("Boot");
            // Three seconds let the check finish. The error panel must show, the permission panel
            // must not, and Boot must stay active.
            PlayerLoop.Run(3f);
            Assert.True(ScreenParts.Shown(error));
            Assert.False(ScreenParts.Shown(permission));
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ExpansionFileThatCannotBeReadShowsTheErrorAndStaysOnTheBootScene() {
            // A link left pointing at a removed file: found by its name, but it can't be opened.
            File.CreateSymbolicLink(Path.Combine(obbFolder, "main.1.com.example.obb"), Path.Combine(obbFolder, "gone.obb"));
            SceneManager.Start("Boot");
            PlayerLoop.Run(3f);
            Assert.True(ScreenParts.Shown(error));
            Assert.Equal("Boot", SceneManager.GetActiveScene().name);
        }
    }

    /// <summary>
    /// The constructor starts Level3, registered at index 4, and records each loaded scene name in
    /// order. The restart test compares against that list.
    /// </summary>
    public class IngameMenuTests : GameTest {
        IngameGUI gui;
        AlertYesNo alert;
        UIPlayTween menu, buy;
        readonly List<string> loaded = new List<string>();

        public IngameMenuTests() {
            // Loading is registered at the index InterScene uses for loading. The restart is
            // expected to pass through it.
            SceneManager.Register("Loading", InterScene.LOADING_SCENE, () => { });
            SceneManager.Register("Level3", 4, Level);
            SceneManager.Register("Level4", 5, () => { });
            // Subscribing before Start puts the first Level3 load into the list.
            SceneManager.sceneLoaded += (s, m) => loaded.Add(s.name);
            SceneManager.Start("Level3");
            PlayerLoop.Run(0.1f);
        }

        void Level() {
            var ui = new GameObject("UI Root").transform;
            var uiCam = ScreenParts.Child("Camera", ui);
            uiCam.AddComponent<Camera>().orthographic = true;
            uiCam.AddComponent<UICamera>();
            ScreenParts.Child("Loading Screen", ui).AddComponent<LoadingScreen>();

            var alertGo = ScreenParts.Child("Alert", ui);
            var show = alertGo.AddComponent<UIPlayTween>();
            show.playDirection = Direction.Toggle;
            // The alert root enables itself before playing and disables after playing in reverse.
            // That is why it goes inactive once an answer is given.
            show.ifDisabledOnPlay = EnableCondition.EnableThenPlay;
            show.disableWhenFinished = DisableCondition.DisableAfterReverse;
            alertGo.AddComponent<TweenRotation>();
            alert = alertGo.AddComponent<AlertYesNo>();
            // One panel per AlertYesNo.Alert value from 0 to 5, named after it, so the array index
            // matches the enum value.
            alert.alerts = new UIPlayTween[6];
            for (int i = 0; i < 6; i++) alert.alerts[i] = ScreenParts.Panel(((AlertYesNo.Alert)i).ToString(), alertGo.transform, toggle: true);
            alert.background = ScreenParts.Panel("Alert Background", alertGo.transform, toggle: true);

            gui = ScreenParts.Child("GUI", ui).AddComponent<IngameGUI>();
            // Only the pause button starts shown; every other panel starts hidden.
            gui.tweenOpener = ScreenParts.Panel("Pause Button", gui.transform, shown: true);
            gui.tweenMenu = menu = ScreenParts.Panel("Pause Menu", gui.transform);
            gui.tweenBackground = ScreenParts.Panel("Background", gui.transform);
            gui.tweenGameButtonsOpen = ScreenParts.Panel("Game Buttons Open", gui.transform);
            gui.tweenGameButtonsClose = ScreenParts.Panel("Game Buttons Close", gui.transform);
            gui.optionsTween = ScreenParts.Panel("Options", gui.transform);
            gui.hideOnAlert = ScreenParts.Panel("Hide On Alert", gui.transform, toggle: true);
            gui.alert = alert;

            var buyGo = ScreenParts.Child("Buy Screen", ui);
            buy = ScreenParts.Panel("Buy Panel", buyGo.transform);
            buyGo.AddComponent<UIBuyGame>().tweener = buy;
        }

        public override void Dispose() {
            // Pausing and restarting change these static flags, so they are cleared for the next
            // test.
            GlobalConfig.paused = false;
            GlobalConfig.continueLevel = false;
            base.Dispose();
        }

        [Fact]
        public void PauseStopsTheGameUntilResumeAndRestartFromThePauseMenuReloadsTheLevelRunning() {
            gui.PauseGame();
            PlayerLoop.Run(0.5f);
            // Pausing must freeze time through timeScale 0, set the paused flag and show the menu.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(GlobalConfig.paused);
            Assert.True(ScreenParts.Shown(menu));

            gui.ResumeGame();
            PlayerLoop.Frame();
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GlobalConfig.paused);
            Assert.False(ScreenParts.Shown(menu));

            gui.PauseGame();
            // RestartGame does not reload straight away. It opens the RestartLevel alert, which
            // must be confirmed with Yes.
            gui.RestartGame();
            Assert.True(alert.gameObject.activeSelf);
            Assert.Equal(AlertYesNo.Alert.RestartLevel, alert.alertPlayed);
            Assert.True(ScreenParts.Shown(alert.alerts[(int)AlertYesNo.Alert.RestartLevel]));
            alert.OnClickYes();
            // One frame after Yes, the alert root has already played back and is inactive.
            PlayerLoop.Frame();
            Assert.False(alert.gameObject.activeSelf);
            PlayerLoop.Run(1f);

            // The restart must reload Level3 through Loading, with time running, not paused and
            // without continueLevel set.
            Assert.Equal(new[] { "Level3", "Loading", "Level3" }, loaded);
            Assert.Equal(1f, Time.timeScale);
            Assert.False(GlobalConfig.paused);
            Assert.False(GlobalConfig.continueLevel);
        }

        [Fact]
        public void NextLevelWaitsBehindTheBuyScreenUntilTheGameIsBought() {
            // From Level3 the next level is blocked: the buy panel shows, currentLevel records 4
            // and Level3 stays active.
            gui.NextLevel();
            PlayerLoop.Run(1f);
            Assert.True(ScreenParts.Shown(buy));
            Assert.Equal(4, UIBuyGame.currentLevel);
            Assert.Equal("Level3", SceneManager.GetActiveScene().name);

            // Once the purchase completes, the waiting next level, Level4 at index 5, loads.
            BuyGame.instance.CompletePurchaseForTest();
            PlayerLoop.Run(1f);
            Assert.Equal("Level4", SceneManager.GetActiveScene().name);
        }
    }

    public class CameraTests : GameTest {
        /// <summary>
        /// These statics are changed by tilt pauses and camera transitions and must not leak into
        /// other tests.
        /// </summary>
        public override void Dispose() {
            GlobalConfig.paused = false;
            LevelController.CURRENT_PART = 0;
            Respawn.initialPosition = Vector3.zero;
            base.Dispose();
        }

        [Fact]
        public void TiltMovesTheCameraAcrossItsRigUpToTheMaximumAngleAndPauseHoldsIt() {
            // Scenes.TiltRig runs deferred and returns the rig's camera transform.
            Transform cam = PlayerLoop.Deferred(Scenes.TiltRig);
            PlayerLoop.Run(1f);
            Assert.Equal(0f, cam.localPosition.x, 3);

            Input.acceleration = ScreenParts.TiltedRight(20f);
            PlayerLoop.Run(3f);
            // Frame width at a 4:3 aspect, from the camera's height at distance 10. The expected
            // offset is -width × angle / 180, so 20° gives -width / 9.
            float width = 4f / 3f * Camera3D.GetHeight(cam.GetComponent<Camera>(), 10f);
            Assert.Equal(-width * 20f / 180f, cam.localPosition.x, 2);
            Assert.Equal(0f, cam.localPosition.y, 2);
            Assert.Equal(-10f, cam.localPosition.z, 3);
            // The camera stays 10 back on its rig and keeps facing the rig's origin to within
            // 0.5°.
            Assert.True(Vector3.Angle(cam.forward, -cam.localPosition) < 0.5f);

            Input.acceleration = ScreenParts.TiltedRight(60f);
            PlayerLoop.Run(3f);
            // A 60° tilt gives the 30° offset, -width / 6, so 30° is the maximum angle.
            Assert.Equal(-width * 30f / 180f, cam.localPosition.x, 2);

            GlobalConfig.paused = true;
            Input.acceleration = ScreenParts.TiltedRight(0f);
            // While paused, levelling the device for 2 s must leave the camera where it was.
            PlayerLoop.Run(2f);
            Assert.Equal(-width * 30f / 180f, cam.localPosition.x, 2);
        }

        [Fact]
        public void GyroCameraTurnsTheGyroOnAtStart() {
            PlayerLoop.Deferred(() => {
                var cam = ScreenParts.Child("Main Camera", new GameObject("Camera Rig").transform);
                cam.AddComponent<GyroCamera>().cams = new[] { cam.AddComponent<Camera>() };
            });
            PlayerLoop.Run(0.1f);
            Assert.True(Input.gyro.enabled);
        }

        /// <summary>
        /// A flat curve holding 1 across 0 to 1, with movement and rotation speeds of 10 and 30.
        /// </summary>
        static GameObject View(string name, Vector3 position, float yaw) {
            var view = new GameObject(name);
            view.transform.position = position;
            view.transform.eulerAngles = new Vector3(0f, yaw, 0f);
            var follower = view.AddComponent<Follower>();
            follower.curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            follower.movSpeed = 10f;
            follower.rotSpeed = 30f;
            return view;
        }

        [Fact]
        public void PlayerEnteringATransitionSwitchesToTheNextViewAndLeavingReturns() {
            Transform rig = null;
            GameObject first = null, next = null, player = null;
            // Set before building so the forward transition must raise the part to 1.
            LevelController.CURRENT_PART = 0;
            PlayerLoop.Deferred(() => {
                rig = new GameObject("Camera Rig").transform;
                var cam = ScreenParts.Child("Main Camera", rig);
                cam.tag = "MainCamera";
                cam.AddComponent<Camera>();
                first = View("View Part 1", Vector3.zero, 0f);
                next = View("View Part 2", new Vector3(10f, 2f, 0f), 30f);
                next.SetActive(false);
                // The trigger spans x 4.5 to 5.5, so the player box at x 3, spanning 2.5 to 3.5,
                // starts outside it.
                var transition = Box("Transition", new Vector3(5f, 0f, 0f), new Vector3(1f, 4f, 4f), trigger: true).AddComponent<CameraTransition>();
                transition.stopPlayer = false;
                transition.returnOnExit = true;
                transition.prevCameraPosition = first;
                transition.nextCameraPosition = next;
                player = Box("Player", new Vector3(3f, 0f, 0f), Vector3.one, layer: 9);
                // Trigger events need a rigidbody on one of the colliders. Kinematic lets the
                // player be moved by setting its position.
                player.AddComponent<Rigidbody>().isKinematic = true;
            });
            PlayerLoop.Run(0.5f);

            // Entering must swap the views, set part 1, record the entry point as the respawn
            // position, and move and yaw the rig to the next view.
            player.transform.position = new Vector3(5f, 0f, 0f);
            PlayerLoop.Run(3f);
            Assert.False(first.activeSelf);
            Assert.True(next.activeSelf);
            Assert.Equal(1, LevelController.CURRENT_PART);
            Assert.Equal(new Vector3(5f, 0f, 0f), Respawn.initialPosition);
            Assert.True(Vector3.Distance(rig.position, next.transform.position) <= 0.1f);
            Assert.Equal(30f, rig.eulerAngles.y, 0);

            // Because returnOnExit is set, leaving must restore the first view, part 0 and the
            // rig's position.
            player.transform.position = new Vector3(3f, 0f, 0f);
            PlayerLoop.Run(3f);
            Assert.True(first.activeSelf);
            Assert.False(next.activeSelf);
            Assert.Equal(0, LevelController.CURRENT_PART);
            Assert.True(Vector3.Distance(rig.position, first.transform.position) <= 0.1f);
        }

        [Fact]
        public void TiltingTheViewCountsOnlyWhileThePlayerIsInTheZoneAndARespawnStartsTheCountAfresh() {
            GameObject zone = null;
            Rigidbody rock = null;
            // Level1 is registered at index 2. Its camera gains a tilt controller whose origin is
            // yawed 180° and whose scale is 2.
            SceneManager.Register("Level1", 2, () => {
                Scenes.Level1();
                // The level's camera tilts with the device, as the tilt rig's does.
                GameObject cam = Camera.main.gameObject;
                cam.AddComponent<Camera3D>();
                var tilt = cam.AddComponent<AcelerometerCameraController>();
                var origin = ScreenParts.Child("Tilt Origin", cam.transform.parent);
                origin.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
                tilt.originCoordinates = origin.transform;
                tilt.actualCoordinates = ScreenParts.Child("Tilt", origin.transform).transform;
                tilt.scale = 2f;
                // A rock that drops once the view has turned enough; the zone starts away from the player.
                rock = Box("Rock", new Vector3(0f, 8f, 5f), Vector3.one).AddComponent<Rigidbody>();
                rock.isKinematic = true;
                rock.gameObject.AddComponent<RigidbodyActivator>();
                // The zone starts at z 20, away from the player. While the player is inside, its
                // counter releases the rock once the use reaches 0.3.
                zone = Box("Shake Zone", new Vector3(0f, 1f, 20f), new Vector3(2f, 2f, 3f), trigger: true);
                var counter = zone.AddComponent<CounterUseOfAcelerometer>();
                counter.activables = new[] { rock.gameObject };
                counter.maxUse = 0.3f;
            });
            SceneManager.Start("Level1");
            PlayerLoop.Run(0.5f);

            // Turned right to the limit the view moves a third of its range: outside the zone that counts nothing.
            Input.acceleration = ScreenParts.TiltedRight(40f);
            PlayerLoop.Run(1f);
            Assert.True(rock.isKinematic);

            // The zone is moved over the player. Half a second inside with the view still turned
            // counts nothing. Turning the device the other way then releases the rock.
            zone.transform.position = PlayerDot.instance.transform.position + Vector3.up;
            PlayerLoop.Run(0.5f);
            Assert.True(rock.isKinematic);
            Input.acceleration = ScreenParts.TiltedRight(-40f);
            PlayerLoop.Run(1f);
            Assert.False(rock.isKinematic);

            // Respawned inside with the view still turned: the rock hangs again until the view turns again.
            PlayerDot.instance.SendMessage("PlayerKilled");
            // After the respawn the rock must be held again, kinematic, because the count starts
            // over.
            PlayerLoop.Run(1.5f);
            Assert.True(rock.isKinematic);
        }
    }

    public class TutorialTests : GameTest {
        PerspectiveTutorial tutorial;
        UIPlayTween menuButtons, tilt, tap;
        GameObject screenLimit;

        /// <summary>
        /// MainMenu holds the tilt rig and a tutorial with one romb at z -5 and one hidden point at
        /// x 2.27. MMenu shows the tutorial in place of its menu buttons on the first visit.
        /// </summary>
        public TutorialTests() {
            SceneManager.Register("MainMenu", 0, () => {
                Scenes.TiltRig();
                var ui = new GameObject("UI Root").transform;
                var go = new GameObject("Perspective Tutorial");
                go.AddComponent<AudioSource>();
                tutorial = go.AddComponent<PerspectiveTutorial>();
                tutorial.rombs = new[] { ScreenParts.Child("Romb", go.transform, new Vector3(0f, 0f, -5f)).transform };
                var point = ScreenParts.Child("Point Right", go.transform, new Vector3(2.27f, 0f, 0f));
                point.SetActive(false);
                tutorial.points = new[] { point.transform };
                tutorial.connectDistance = 0.5f;
                tutorial.screenLimit = screenLimit = ScreenParts.Child("Screen Limit", ui);
                screenLimit.SetActive(false);
                tutorial.part1 = tilt = ScreenParts.Panel("Tutorial Tilt", ui);
                tutorial.part2 = tap = ScreenParts.Panel("Tutorial Tap", ui);
                var menu = ScreenParts.Child("Menu", ui).AddComponent<MMenu>();
                menu.menuTween = menuButtons = ScreenParts.Panel("Menu Buttons", menu.transform, shown: true);
                menu.tutorial = tutorial;
            });
        }

        /// <summary>
        /// A complete tap: the finger goes down at (640, 360) for one frame and up the next.
        /// </summary>
        void Touch() {
            Input.SetTouch(0, new Vector2(640f, 360f));
            PlayerLoop.Frame();
            Input.SetTouch(0, new Vector2(640f, 360f), up: true);
            PlayerLoop.Frame();
        }

        [Fact]
        public void FirstMenuVisitRunsTheTutorialUntilTiltThenTapAndNeverAgain() {
            SceneManager.Start("MainMenu");
            PlayerLoop.Run(0.5f);
            Assert.True(tutorial.isActiveAndEnabled);
            Assert.False(ScreenParts.Shown(menuButtons));
            Assert.True(ScreenParts.Shown(tilt));
            Assert.True(screenLimit.activeSelf);

            // A tap during the tilt stage must not end the tutorial.
            Touch();
            Assert.True(tutorial.enabled);
            // Holding a 26.5° tilt for 3 s moves the tutorial to the tap stage. The flag is not
            // saved yet.
            Input.acceleration = ScreenParts.TiltedRight(26.5f);
            PlayerLoop.Run(3f);
            Assert.False(ScreenParts.Shown(tilt));
            Assert.True(ScreenParts.Shown(tap));
            Assert.False(GlobalConfig.ShownPerspective());

            // The tap ends the tutorial, hides its parts, shows the menu buttons and sets
            // ShownPerspective.
            Touch();
            Assert.False(tutorial.enabled);
            Assert.False(ScreenParts.Shown(tap));
            Assert.False(screenLimit.activeSelf);
            Assert.True(ScreenParts.Shown(menuButtons));
            Assert.True(GlobalConfig.ShownPerspective());

            // On a later visit the tutorial object stays inactive and the buttons are shown at
            // once.
            SceneManager.LoadScene("MainMenu");
            PlayerLoop.Run(0.5f);
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.True(ScreenParts.Shown(menuButtons));
        }

        [Fact]
        public void AFingerStillDownWhenTheLastPointMeetsLeavesTheTapStageWaitingForANewTap() {
            SceneManager.Start("MainMenu");
            PlayerLoop.Run(0.5f);
            // The finger goes down before the tilt, so its release after the tilt stage is reached
            // does not count as the tap.
            Input.SetTouch(0, new Vector2(640f, 360f));
            Input.acceleration = ScreenParts.TiltedRight(26.5f);
            PlayerLoop.Run(3f);
            Input.SetTouch(0, new Vector2(640f, 360f), up: true);
            PlayerLoop.Frame();
            Assert.True(tutorial.enabled);
            Assert.True(ScreenParts.Shown(tap));
            Assert.False(GlobalConfig.ShownPerspective());

            // Only a fresh down-and-up tap ends the tutorial.
            Touch();
            Assert.False(tutorial.enabled);
            Assert.True(GlobalConfig.ShownPerspective());
        }
    }

    public class ModelChoiceTests : GameTest {
        /// <summary>
        /// Builds a model under the prefab root. Its LookTransform has six slots, with only slot 0
        /// (the mesh) and slot 2 (the right hand) filled.
        /// </summary>
        static GameObject Model(string name, Transform prefabs) {
            var model = ScreenParts.Child(name, prefabs);
            var look = model.AddComponent<LookTransform>();
            ScreenParts.Child("Armature", model.transform);
            var mesh = ScreenParts.Child(name + " Mesh", model.transform);
            mesh.AddComponent<SkinnedMeshRenderer>();
            var hand = ScreenParts.Child("Right Hand", mesh.transform, new Vector3(0.4f, 1f, 0f));
            look.transforms = new[] { mesh.transform, null, hand.transform, null, null, null };
            return model;
        }

        [Fact]
        public void TheSelectedModelIsTheOneMadeAndWiredIntoThePlayer() {
            // A selected model of 1 picks the second entry of each parallel array, which is Julie.
            PlayerPrefs.SetInt("SelectedModel", 1);
            Animator anim = null;
            ModelSelectorSystem selector = null;
            CopyPosition lamp = null;
            var controllers = new[] { new RuntimeAnimatorController { name = "Chack" }, new RuntimeAnimatorController { name = "Julie" } };
            var avatars = new[] { new Avatar { name = "Chack" }, new Avatar { name = "Julie" } };
            var materials = new[] { new Material((Shader)null) { name = "Chack" }, new Material((Shader)null) { name = "Julie" } };
            PlayerLoop.Deferred(() => {
                var prefabs = new GameObject("Prefabs");
                // The prefab root is inactive, so the templates stay dormant. Models are chosen by
                // cloning, which adds "(Clone)" to the name.
                prefabs.SetActive(false);
                var player = new GameObject("Player") { layer = 9 };
                player.transform.position = new Vector3(3f, 0f, 0f);
                anim = player.AddComponent<Animator>();
                // The animator starts disabled so the test can see the selector enable it.
                anim.enabled = false;
                selector = ScreenParts.Child("Model Selector", player.transform).AddComponent<ModelSelectorSystem>();
                selector.useModelSelectorSystem = true;
                selector.models = new[] { Model("Chack", prefabs.transform), Model("Julie", prefabs.transform) };
                selector.controllers = controllers;
                selector.avatars = avatars;
                selector.modelMaterial = materials;
                lamp = new GameObject("Lamp Holder").AddComponent<CopyPosition>();
                selector.copyPositionFromModel = new[] { lamp };
                selector.copyTarget = new[] { LookTransform.LookTarget.RightHand };
            });
            // One frame lets the selector start and make the model.
            PlayerLoop.Frame();

            Transform model = selector.currentModel.transform;
            Assert.Equal("Julie(Clone)", model.name);
            Assert.Same(anim.transform, model.parent);
            Assert.Equal(new Vector3(3f, 0f, 0f), model.position);
            Assert.Same(controllers[1], anim.runtimeAnimatorController);
            Assert.Same(avatars[1], anim.avatar);
            Assert.True(anim.enabled);
            Renderer mesh = model.GetComponentInChildren<Renderer>();
            Assert.Same(materials[1], mesh.sharedMaterial);
            // The mesh takes layer 9 from the player.
            Assert.Equal(9, mesh.gameObject.layer);
            Assert.Same(model.Find("Julie Mesh/Right Hand"), ModelSelectorSystem.GetCachedTransform(LookTransform.LookTarget.RightHand));
            // Worked position: the player at (3, 0, 0) plus the hand's local (0.4, 1, 0) gives
            // (3.4, 1, 0) for the lamp.
            Assert.Equal(new Vector3(3.4f, 1f, 0f), lamp.transform.position);
            // FindObjectsOfType returns only active objects, so the inactive Chack template is
            // excluded. Any match would be a stray Chack clone.
            Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<SkinnedMeshRenderer>(), r => r.name == "Chack Mesh");
        }

        [Fact]
        public void AModelMadeAfterThePlayerStartsKeepsItsScale() {
            ModelSelectorSystem selector = null;
            PlayerLoop.Deferred(() => {
                var prefabs = new GameObject("Prefabs");
                prefabs.SetActive(false);
                var player = new GameObject("Player") { layer = 9 };
                player.AddComponent<Animator>();
                // The selector starts inactive and is activated after a frame, so its model is
                // made after the player and its ScaleInterpolator have started.
                player.AddComponent<ScaleInterpolator>().scalePlayerModel = true;
                var go = ScreenParts.Child("Model Selector", player.transform);
                go.SetActive(false);
                selector = go.AddComponent<ModelSelectorSystem>();
                selector.useModelSelectorSystem = true;
                selector.models = new[] { Model("Chack", prefabs.transform) };
                selector.controllers = new[] { new RuntimeAnimatorController { name = "Chack" } };
                selector.avatars = new[] { new Avatar { name = "Chack" } };
                selector.modelMaterial = new[] { new Material((Shader)null) { name = "Chack" } };
            });
            PlayerLoop.Frame();
            selector.gameObject.SetActive(true);
            PlayerLoop.Run(3f);
            // After 3 s of interpolation the model's local scale must still be one.
            Assert.Equal(Vector3.one, selector.currentModel.transform.localScale);
        }
    }
}
