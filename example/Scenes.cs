using System.Collections.Generic;
using System.Reflection;
using AnimationOrTween;
using UnityEngine;
using UnityEngine.SceneManagement;

/// The scenes the start needs, registered by name and build index as the game's code expects them
/// (TipsController: 0 MainMenu, 1 the loading scene, 2 Level1), each built as its scene file would place it.
public static class Scenes {
    public static void Register() {
        // The boot scene checks the expansion file before the first scene of the build list.
        SceneManager.Register("Boot", -1, Boot);
        SceneManager.Register("MainMenu", 0, MainMenu);
        SceneManager.Register("Loading", InterScene.LOADING_SCENE, Loading);
        SceneManager.Register("Level1", 2, Level1);
    }

    static void Boot() {
        Transform ui = UiRoot();
        GameObject check = Obj("Obb Check", ui);
        UIPlayTween permission = Tween("Permission Message", check.transform), error = Tween("Obb Error Message", check.transform);
        UILabel errorLabel = Label("Error Label", check.transform, "The game data can't be found.");
        ObbSceneController scene = check.AddComponent<ObbSceneController>();
        scene.showMessageDownload = Tween("Download Message", check.transform);
        scene.showMessagePermission = permission;
        scene.showMessageErrorWithObb = error;
        scene.errorLabel = errorLabel;
        scene.spanishText = "No se encuentran los datos del juego.";
        ObbCheck obb = check.AddComponent<ObbCheck>();
        obb.showMessagePermission = permission;
        obb.showMessageErrorWithObb = error;
        obb.errorLabel = errorLabel;
        obb.spanishText = scene.spanishText;
    }

    static void MainMenu() {
        // The camera follows the tilt: the tutorial's rhombus meets its points as the view turns.
        Transform cam = TiltRig(), rig = cam.parent;

        Transform ui = UiRoot();
        GameObject tutorialGo = Obj("Perspective Tutorial", null);
        tutorialGo.AddComponent<AudioSource>();
        PerspectiveTutorial tutorial = tutorialGo.AddComponent<PerspectiveTutorial>();
        tutorial.rombs = new[] { Obj("Romb", tutorialGo.transform, new Vector3(0f, 0f, -5f)).transform };
        tutorial.points = new[] { Inactive(Obj("Point Right", tutorialGo.transform, new Vector3(2.27f, 0f, 0f))).transform,
            Inactive(Obj("Point Left", tutorialGo.transform, new Vector3(-2.27f, 0f, 0f))).transform };
        tutorial.connectDistance = 0.5f;
        tutorial.screenLimit = Inactive(Obj("Screen Limit", ui));
        tutorial.part1 = Tween("Tutorial Tilt", ui);
        tutorial.part2 = Tween("Tutorial Tap", ui);

        Configs();
        MMenu menu = Obj("Menu", ui).AddComponent<MMenu>();
        menu.menuTween = Panel("Menu Buttons", menu.transform, true);
        menu.tutorial = tutorial;

        GameObject selectorGo = Obj("Level Selector", ui);
        MainSelector main = selectorGo.AddComponent<MainSelector>();
        main.selectorTween = Panel("Selector Buttons", selectorGo.transform, true);
        Button("Stats", main.selectorTween.tweenTarget.transform, main, "ShowStats");
        main.stats = Stats(ui);
        Extras(ui, menu);
        LevelSelectorContinue selector = selectorGo.AddComponent<LevelSelectorContinue>();
        selector.cam = cam;
        selector.disableBehaviours = new MonoBehaviour[] { cam.GetComponent<AcelerometerCameraController>(), cam.GetComponent<Camera3D>() };
        // Level 1 is free, Level 3 waits for an ad or the purchase; Level 2 is not placed in the start.
        selector.levels = new Transform[3];
        selector.buttons = new LevelButton[3];
        foreach (int level in new[] { 1, 3 }) {
            selector.levels[level - 1] = Obj("Level" + level + " Road End", rig, new Vector3(level - 1f, -2f, 4f)).transform;
            LevelButton button = Obj("Level " + level, selectorGo.transform).AddComponent<LevelButton>();
            button.gameObject.AddComponent<UIButton>();
            button.levelNameNumber = level;
            button.levelName = "Level" + level;
            button.selector = selector;
            selector.buttons[level - 1] = button;
        }
        BuyScreen(ui);

        // The chapter wheel: on each menu load it makes its intro turn to the last chapter, then a sideways swipe
        // turns it a quarter turn, one chapter, and the ambient light blends to that chapter's colours.
        GameObject wheel = Obj("Chapter Wheel", null);
        wheel.AddComponent<TweenRotation>();
        RotateOnSwipe rotate = wheel.AddComponent<RotateOnSwipe>();
        Tween(wheel, new EventDelegate(wheel.AddComponent<FirstTimeSwipe>(), "OnFinishRotate"));
        ColorChangerOnRotation ambient = Obj("Chapter Ambient", wheel.transform).AddComponent<ColorChangerOnRotation>();
        ambient.colors = new[] { Ambient(new Color(0.6f, 0.8f, 1f), 1f), Ambient(new Color(1f, 0.7f, 0.4f), 0.9f),
            Ambient(new Color(0.5f, 1f, 0.6f), 0.8f), Ambient(new Color(0.7f, 0.5f, 1f), 0.7f) };
        rotate.rotables = new[] { ambient.gameObject };

        Obj("Loading Screen", ui).AddComponent<LoadingScreen>();
    }

    /// Par time and prizes for all 14 levels, as the game reads them (EndLevel's achievement walk reads the next
    /// level's par before it sees that level unplayed); only Level1 is played here, the others hold placeholders.
    static void Configs() {
        LevelConfigs configs = Obj("Level Configs", null).AddComponent<LevelConfigs>();
        configs.levelsTime = new float[14];
        configs.levelsItems = new int[14];
        for (int i = 0; i < 14; i++) { configs.levelsTime[i] = 60f; configs.levelsItems[i] = 1; }
    }

    /// The level selector's stats summary (NewExtrasStats): totals and a row for each of the 14 levels, worked out
    /// from the saved results when the menu loads.
    static NewExtrasStats Stats(Transform ui) {
        UIPlayTween show = Panel("Stats Screen", ui, true);
        NewExtrasStats stats = show.tweenTarget.AddComponent<NewExtrasStats>();
        stats.tweener = show;
        stats.ambientColor = new Color(0.8f, 0.8f, 0.8f);
        Transform t = stats.transform;
        Wire(stats, t);
        stats.medals = new[] { Tween("Medal 1", t), Tween("Medal 2", t), Tween("Medal 3", t) };
        stats.levels = new NewExtrasStats.LevelObjects[14];
        stats.levelGOs = new GameObject[14];
        stats.levelsNumber = new UIWidget[14];
        for (int i = 0; i < 14; i++) {
            Transform row = Obj("Level" + (i + 1) + " Stats", t).transform;
            var level = stats.levels[i] = new NewExtrasStats.LevelObjects();
            Wire(level, row);
            level.medals = new[] { Tween("Medal 1", row), Tween("Medal 2", row), Tween("Medal 3", row) };
            // A prize each, and the combined prize after them.
            level.treasures = new[] { Inactive(Obj("Treasure 1", row)), Inactive(Obj("Treasure Combined", row)) };
            level.chests = new[] { Obj("Chest 1", row) };
            stats.levelGOs[i] = row.gameObject;
            stats.levelsNumber[i] = Obj("Level" + (i + 1) + " Number", t).AddComponent<UIWidget>();
        }
        Button("Close Stats", t, stats, "HideStats");
        return stats;
    }

    /// The main menu's extras screen (ExtrasStats): the totals, then level by level through the chapters.
    static void Extras(Transform ui, MMenu menu) {
        GameObject go = Obj("Extras Screen", ui);
        go.AddComponent<UIPlayTween>();
        ExtrasStats extras = go.AddComponent<ExtrasStats>();
        Wire(extras, go.transform);
        extras.menu = menu;
        extras.ambientColor = new Color(0.8f, 0.8f, 0.8f);
        extras.prizesPositions = new Transform[15];
        for (int i = 0; i < 15; i++) extras.prizesPositions[i] = Obj("Prizes Position " + i, go.transform, new Vector3(-i, 0f, 0f)).transform;
        extras.lerpSpeed = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        // Four chapters of levels 1-5, 6-9, 10-13 and 14, linked as the chapter and level lists.
        int[] firsts = { 1, 6, 10, 14, 15 };
        ChapterStats previous = null;
        LevelStats before = null;
        for (int c = 0; c < 4; c++) {
            ChapterStats chapter = Obj("Chapter " + (c + 1), go.transform).AddComponent<ChapterStats>();
            Wire(chapter, chapter.transform);
            chapter.levels = new LevelStats[firsts[c + 1] - firsts[c]];
            for (int l = 0; l < chapter.levels.Length; l++) {
                LevelStats level = chapter.levels[l] = Obj("Level " + (firsts[c] + l), chapter.transform).AddComponent<LevelStats>();
                level.chapter = chapter;
                level.levelNumber = firsts[c] + l;
                level.levelIndicator = Label("Indicator", level.transform, "" + level.levelNumber);
                level.prizes = new[] { Obj("Prize 1", level.transform).AddComponent<UIButton>().gameObject };
                level.prevLevel = before;
                if (before != null) before.nextLevel = level;
                before = level;
            }
            chapter.prevChapter = previous;
            if (previous != null) previous.nextChapter = chapter;
            previous = chapter;
            if (c == 0) { extras.currentChapter = chapter; extras.currentLevel = chapter.levels[0]; }
        }
        extras.prevChapterButton.onClick.Add(new EventDelegate(extras, "PrevChapter"));
        extras.nextChapterButton.onClick.Add(new EventDelegate(extras, "NextChapter"));
        extras.prevLevelButton.onClick.Add(new EventDelegate(extras, "PrevLevel"));
        extras.nextLevelButton.onClick.Add(new EventDelegate(extras, "NextLevel"));
        Button("Extras Back", go.transform, extras, "OnBackPressed");
        UIButton open = Button("Extras", menu.menuTween.tweenTarget.transform, menu.menuTween, "Play", false);
        open.onClick.Add(new EventDelegate(extras, "OpenStats") { parameters = new object[] { 0 } });
    }

    /// The camera 10 units before its rig, moved by the device's tilt; the tilt at rest is the phone lying face up.
    public static Transform TiltRig() {
        GameObject rig = Obj("Camera Rig", null);
        GameObject cam = Obj("Main Camera", rig.transform, new Vector3(0f, 0f, -10f));
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<Camera3D>();
        AcelerometerCameraController tilt = cam.AddComponent<AcelerometerCameraController>();
        GameObject origin = Obj("Tilt Origin", rig.transform);
        origin.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
        tilt.originCoordinates = origin.transform;
        tilt.actualCoordinates = Obj("Tilt", origin.transform).transform;
        tilt.scale = 2f;
        return cam.transform;
    }

    static ColorChangerOnRotation.ColorsRotation Ambient(Color sky, float intensity) {
        return new ColorChangerOnRotation.ColorsRotation { sky = sky, equator = sky * 0.6f, ground = sky * 0.3f, intensity = intensity };
    }

    static void Loading() {
        Transform ui = UiRoot();
        TipsController tips = Obj("Tips", ui).AddComponent<TipsController>();
        tips.label = Label("Tip", tips.transform, "");
        tips.tipsWidget = Obj("Tips Panel", tips.transform).AddComponent<UIWidget>();
        tips.tipsWidget.alpha = 0f;
        tips.images = new[] { Tween("Tip Image 1", tips.transform), Tween("Tip Image 2", tips.transform) };
    }

    /// Four platforms along x: the start, the checkpoint, past a spike pit the treasure, and the goal. On the
    /// ground the player doesn't walk here (no root motion): jumps and rolls carry it.
    public static void Level1() {
        AudioMaterial stone = ScriptableObject.CreateInstance<AudioMaterial>();
        stone.name = "Stone";
        Platform start = Ground("Platform Start", -3f, 3f, stone), middle = Ground("Platform Checkpoint", 6f, 12f, stone),
            treasure = Ground("Platform Treasure", 16.5f, 22.5f, stone), end = Ground("Platform Goal", 23.5f, 29.5f, stone);
        start.nextPlatform = new[] { middle };
        middle.nextPlatform = new[] { treasure };
        treasure.nextPlatform = new[] { end };

        GameObject rig = Obj("Camera Rig", null);
        GameObject cam = Obj("Main Camera", rig.transform, new Vector3(0f, 4f, -14f));
        cam.transform.localEulerAngles = new Vector3(10f, 0f, 0f);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        FollowCharacter follow = rig.AddComponent<FollowCharacter>();
        follow.x = 1;
        follow.followSpeed = 3f;

        GameObject player = Player(new Vector3(0f, 0f, 0f));

        // The checkpoint stands on the ground, its trigger above it: the player respawns where it stands.
        GameObject checkpointGo = Box("Checkpoint", new Vector3(8f, 0f, 0f), new Vector3(2f, 3f, 3f));
        checkpointGo.GetComponent<BoxCollider>().center = new Vector3(0f, 1.5f, 0f);
        SaveLevel save = checkpointGo.AddComponent<SaveLevel>();
        save.levelPart = 0;
        checkpointGo.AddComponent<CheckPoint>();
        Box("Spikes", new Vector3(14.25f, -2.5f, 0f), new Vector3(4.5f, 1f, 3f)).AddComponent<KillOnTouch>();

        // Found on touch (detectTrigger); its "Find" tag hands the player to the Find state while inside.
        GameObject area = Box("Treasure Area", new Vector3(17.6f, 1f, 0f), new Vector3(2f, 2f, 3f));
        area.tag = "Find";
        FindArea find = area.AddComponent<FindArea>();
        find.detectTrigger = true;
        find.treasure = Inactive(Obj("Treasure", area.transform, new Vector3(0f, -0.5f, 0f))).AddComponent<Treasure>();
        find.treasure.enabled = false;
        Box("Level Goal", new Vector3(25f, 0.5f, 0f), new Vector3(2f, 1f, 3f)).AddComponent<LevelGoal>();

        Configs();

        GameObject controller = Obj("Level Controller", null);
        LevelController level = controller.AddComponent<LevelController>();
        LevelSetup checkpoint = controller.AddComponent<LevelSetup>();
        checkpoint.transforms = new[] { player.transform, rig.transform };
        checkpoint.positions = new[] { checkpointGo.transform.position, new Vector3(8f, 0f, 0f) };
        checkpoint.eulerAngles = new[] { new Vector3(0f, 90f, 0f), Vector3.zero };
        checkpoint.triggersBeforeCheckpoint = new ObjectMover[0];
        checkpoint.sendTriggerMessage = new GameObject[0];
        checkpoint.disableFromCheckpoint = new GameObject[0];
        checkpoint.platform = middle;
        level.parts = new[] { checkpoint };

        DeathEffect death = Obj("Death Effect", null).AddComponent<DeathEffect>();
        death.effect = Obj("Death Particles", death.transform).AddComponent<ParticleSystem>();
        Obj("Loading Screen", null).AddComponent<LoadingScreen>();
        Gui(find);
    }

    /// The in-game UI: HUD, lives, save icon, pause menu, alert, goal screen and buy screen.
    static void Gui(FindArea find) {
        Transform ui = UiRoot();
        GameObject guiGo = Obj("GUI", ui);
        Color red = new Color(0.8f, 0.1f, 0.1f), green = new Color(0.1f, 0.7f, 0.2f);
        EndLevel end = guiGo.AddComponent<EndLevel>();
        end.secretItems = new[] { find };
        end.time = Label("Time", guiGo.transform, "");
        end.deaths = Label("Deaths", guiGo.transform, "");
        end.prizes = Label("Prizes", guiGo.transform, "");
        end.red = red;
        end.green = green;
        end.showScoresContainer = Tween("Scores", guiGo.transform, new EventDelegate(end, "StartTimer"));
        end.showOpener = Tween("Opener Final", guiGo.transform);

        // The alert shows and hides on one toggle: its tween turns on the dialog, and off again when played back.
        GameObject alertGo = Obj("Alert", ui);
        alertGo.AddComponent<TweenRotation>();
        UIPlayTween toggle = alertGo.AddComponent<UIPlayTween>();
        toggle.playDirection = Direction.Toggle;
        toggle.ifDisabledOnPlay = EnableCondition.EnableThenPlay;
        toggle.disableWhenFinished = DisableCondition.DisableAfterReverse;
        AlertYesNo alert = alertGo.AddComponent<AlertYesNo>();
        alert.alerts = new UIPlayTween[6];
        for (int i = 0; i < 6; i++) alert.alerts[i] = Tween(((AlertYesNo.Alert)i).ToString(), alertGo.transform);
        alert.background = Tween("Alert Background", alertGo.transform);

        Button("Yes", alertGo.transform, alert, "OnClickYes");
        Button("No", alertGo.transform, alert, "OnClickNo");

        // The pause button, the pause menu and the options show while their tweens stand forward.
        IngameGUI gui = guiGo.AddComponent<IngameGUI>();
        gui.tweenOpener = Panel("Pause Opener", guiGo.transform, true);
        Button("Pause", gui.tweenOpener.tweenTarget.transform, gui, "PauseGame");
        gui.tweenMenu = Panel("Pause Menu", guiGo.transform);
        Transform menu = gui.tweenMenu.tweenTarget.transform;
        Button("Resume", menu, gui, "ResumeGame");
        Button("Options", menu, gui, "ShowOptions");
        Button("Photo", menu, gui, "PhotoEnter");
        Button("Restart", menu, gui, "RestartGame");
        Button("Level Selection", menu, gui, "ExitLevel");
        Button("Main Menu", menu, gui, "ExitLevelSelection");
        gui.optionsTween = Panel("Options Menu", guiGo.transform);
        Button("Close Options", gui.optionsTween.tweenTarget.transform, gui, "CloseOptions");
        // In photo mode only the scene shows, and this button back to the menu.
        Button("Photo Exit", guiGo.transform, gui, "PhotoExit");
        gui.tweenBackground = Tween("Background", guiGo.transform);
        gui.tweenGameButtonsOpen = Tween("Game Buttons Open", guiGo.transform);
        gui.tweenGameButtonsClose = Tween("Game Buttons Close", guiGo.transform);
        gui.hideOnAlert = Tween("Hide On Alert", guiGo.transform);
        gui.alert = alert;
        gui.levelStats = GoalStats(ui, red);
        Transform goal = gui.levelStats.transform;
        Button("Next Level", goal, gui, "NextLevel");
        Button("Restart", goal, gui, "RestartGame");
        Button("Main Menu", goal, gui, "ExitLevelSelection");

        LifeLabel lives = Obj("Lives", ui).AddComponent<LifeLabel>();
        lives.gameObject.AddComponent<UILabel>();
        lives.infinite = Inactive(Obj("Lives Infinite", ui));
        SaveLevelUI saved = Obj("Save Icon", ui).AddComponent<SaveLevelUI>();
        saved.tweener = Tween("Save Icon Show", saved.transform);

        BuyScreen(ui);
    }

    /// The screen that offers a locked level for a rewarded ad or the full game, with its close button.
    static void BuyScreen(Transform ui) {
        UIPlayTween show = Panel("Buy Screen", ui);
        Transform panel = show.tweenTarget.transform;
        UIBuyGame buy = show.gameObject.AddComponent<UIBuyGame>();
        buy.tweener = show;
        UIUnlockLevel unlock = show.gameObject.AddComponent<UIUnlockLevel>();
        unlock.id = "rewardedVideo";
        unlock.adButton = Button("Ad Button", panel, unlock, "UnlockWithAd");
        Button("Buy Button", panel, buy, "BuyCompleteGame");
        Button("Close Button", panel, buy, "HideShowScreen", false);
    }

    /// The goal screen: level results, scores counted into the total, the medal bar and the chests.
    static LevelGoalStats GoalStats(Transform ui, Color red) {
        GameObject go = Obj("Goal Stats", ui);
        Transform t = go.transform;
        LevelGoalStats stats = go.AddComponent<LevelGoalStats>();
        stats.loadRecord = true;
        stats.textAnimationDuration = 1f;
        stats.lerpSpeed = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
        stats.labelLevelNumber = new[] { Label("Level Number", t, "") };
        stats.labelLevelTime = new[] { Label("Level Time", t, "") };
        stats.labelParTime = new[] { Label("Par Time", t, "") };
        stats.labelLevelDeaths = new[] { Label("Level Deaths", t, "") };
        stats.labelLevelPrizes = new[] { Label("Level Prizes", t, "") };
        stats.labelScoreTime = Label("Score Time", t, "");
        stats.labelScoreDeaths = Label("Score Deaths", t, "");
        stats.labelScorePrizes = Label("Score Prizes", t, "");
        stats.labelScoreBonus = Label("Score Bonus", t, "");
        stats.labelScoreTotal = Label("Score Total", t, "");
        stats.labelScoreRecord = Label("Score Record", t, "");
        stats.timeColorRed = red;
        stats.newRecord = Inactive(Obj("New Record", t));
        stats.background = Obj("Background", t).AddComponent<UIWidget>();
        stats.misc = Obj("Misc", t).AddComponent<UIWidget>();
        stats.colorBackground = new[] { new Color(0.3f, 0.6f, 0.9f) };
        stats.colorMisc = new[] { Color.white };
        stats.iconsHolder = new[] { Inactive(Obj("Level1 Icon", t)) };
        stats.startBarTransform = Obj("Bar Start", t, new Vector3(-2f, 0f, 0f)).transform;
        stats.endBarTransform = Obj("Bar End", t, new Vector3(2f, 0f, 0f)).transform;
        stats.medalsFill = new OptionsGUI.GameObjectArray[3];
        stats.medalTweeners = new UIPlayTween[3];
        for (int i = 0; i < 3; i++) {
            stats.medalsFill[i] = new OptionsGUI.GameObjectArray { gameObjects = new[] { Obj("Medal " + i + " Empty", t), Inactive(Obj("Medal " + i + " Full", t)) } };
            stats.medalTweeners[i] = Tween("Medal " + i, t);
        }
        GameObject chest = Inactive(Obj("Level1 Chest", t));
        chest.AddComponent<Animator>();
        stats.prizesHolder = new[] { new LevelGoalStats.AnimatorArray { anims = new[] { chest.GetComponent<Animator>() } } };
        stats.chestSource = new[] { chest.AddComponent<AudioSource>() };
        stats.uiSource = go.AddComponent<AudioSource>();
        stats.skipTweens = new UIPlayTween[0];
        // The opening tween counts each score into the total, then opens the chests.
        stats.initialTweener = Tween("Goal Open", t, Lerp(stats, stats.labelScoreTime), Lerp(stats, stats.labelScoreDeaths),
            Lerp(stats, stats.labelScorePrizes), Lerp(stats, stats.labelScoreBonus), new EventDelegate(stats, "ShowPrizes"));
        return stats;
    }

    static EventDelegate Lerp(LevelGoalStats stats, UILabel from) {
        return new EventDelegate(stats, "LerpTexts") { parameters = new object[] { from } };
    }

    /// The player: body, capsule, animator (its controller holding the state machine behaviours PlayerDot
    /// looks up), the controller and state components, feet and shadow.
    public static GameObject Player(Vector3 position) {
        GameObject go = Obj("Player", null, position);
        go.layer = 9;
        go.tag = "Player";
        go.transform.localEulerAngles = new Vector3(0f, 90f, 0f);
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation;
        go.AddComponent<CapsuleCollider>();
        Animator anim = go.AddComponent<Animator>();
        anim.runtimeAnimatorController = new RuntimeAnimatorController {
            name = "Player Controller",
            behaviours = new StateMachineBehaviour[] { new IdleBehaviour(), new CustomState(), new TransitionToGround(), new ParticlesBehaviour() }
        };
        go.AddComponent<SoundCharacter>();
        go.AddComponent<ScaleInterpolator>();
        go.AddComponent<PlayerController>();
        PlayerDot dot = go.AddComponent<PlayerDot>();
        dot.lookTransform = new Transform[0];
        dot.casos = new PlayerDot.Casos();
        dot.advancedSettings = new PlayerDot.AdvancedSettings();
        dot.groundCheckMask = dot.crouchCheckMask = ~(1 << 9);
        dot.shadow = Obj("Shadow", go.transform, new Vector3(0f, 0.01f, 0f)).transform;
        dot.wobbleParticle = Obj("Wobble Particles", go.transform, new Vector3(0f, 1.8f, 0f)).AddComponent<ParticleSystem>();
        Obj("FootLeft", go.transform, new Vector3(-0.15f, 0f, 0f));
        Obj("FootRight", go.transform, new Vector3(0.15f, 0f, 0f));
        go.AddComponent<Respawn>().RESPAWN_FALL = -12f;
        go.AddComponent<TouchState>().enabled = false;
        go.AddComponent<Find>().enabled = false;
        return go;
    }

    static Platform Ground(string name, float x0, float x1, AudioMaterial sound) {
        GameObject go = Box(name, new Vector3((x0 + x1) * 0.5f, -0.5f, 0f), Vector3.one, false);
        go.layer = 10;
        go.transform.localScale = new Vector3(x1 - x0, 1f, 3f);
        Obj("LineOrigin", go.transform, new Vector3(-0.5f, 0.5f, 0f));
        Obj("LineEnd", go.transform, new Vector3(0.5f, 0.5f, 0f));
        Platform p = go.AddComponent<Platform>();
        p.soundSet = sound;
        p.graphics = new GameObject[0];
        p.nextPlatform = new Platform[0];
        return p;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = true) {
        GameObject go = Obj(name, null, position);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go;
    }

    /// NGUI's root with its UI camera; panels and widgets go under it.
    static Transform UiRoot() {
        GameObject root = Obj("UI Root", null, new Vector3(0f, 1000f, 0f));
        GameObject cam = Obj("Camera", root.transform);
        Camera c = cam.AddComponent<Camera>();
        c.orthographic = true;
        c.depth = 1f;
        cam.AddComponent<UICamera>();
        return root.transform;
    }

    static GameObject Obj(string name, Transform parent, Vector3 localPosition = default(Vector3)) {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static GameObject Inactive(GameObject go) {
        go.SetActive(false);
        return go;
    }

    static UIPlayTween Tween(string name, Transform parent, params EventDelegate[] onFinished) {
        return Tween(Obj(name, parent), onFinished);
    }

    static UIPlayTween Tween(GameObject go, params EventDelegate[] onFinished) {
        UIPlayTween tween = go.AddComponent<UIPlayTween>();
        tween.onFinished = new List<EventDelegate>(onFinished);
        return tween;
    }

    /// A panel below its tween's object, shown while the tween stands forward and hidden after it plays back.
    public static UIPlayTween Panel(string name, Transform parent, bool shown = false) {
        UIPlayTween tween = Tween(name, parent);
        tween.tweenTarget = Obj(name + " Panel", tween.transform);
        tween.tweenTarget.SetActive(shown);
        tween.ifDisabledOnPlay = EnableCondition.EnableThenPlay;
        tween.disableWhenFinished = DisableCondition.DisableAfterReverse;
        return tween;
    }

    /// A control NGUI can tap: its click calls the method the scene names, with the arguments the scene gives.
    static UIButton Button(string name, Transform parent, MonoBehaviour target, string method, params object[] args) {
        UIButton button = Obj(name, parent).AddComponent<UIButton>();
        button.onClick.Add(new EventDelegate(target, method) { parameters = args.Length > 0 ? args : null });
        return button;
    }

    static readonly System.Type[] Wired = { typeof(UILabel), typeof(UITexture), typeof(UIPlayTween), typeof(UIButton), typeof(UIProgressBar), typeof(Transform) };

    /// Points each unset field that holds a label, texture, tween, button, bar or transform at a child of that
    /// name, as the scene's references do.
    static void Wire(object holder, Transform parent) {
        foreach (FieldInfo f in holder.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            if (System.Array.IndexOf(Wired, f.FieldType) >= 0 && (f.GetValue(holder) as Object) == null)
                f.SetValue(holder, f.FieldType == typeof(Transform) ? Obj(f.Name, parent).transform : Obj(f.Name, parent).AddComponent(f.FieldType));
    }

    static UILabel Label(string name, Transform parent, string text) {
        UILabel label = Obj(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }
}
