/*
 * Runs the game from text commands. Main sets the prefs and expansion paths, starts the boot
 * scene, then passes each input line to Handle until quit or end of input. Handle splits a line
 * into words and turns it into one of three things: movement, jump and roll become key states;
 * tap, swipe and tilt become touches or acceleration; click becomes an OnClick message. It then
 * advances the player loop in fixed 1/60 s frames. The one shared field, held, carries a direction
 * key across lines, so Hold, Press and Release agree on which key is down.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;

/// The host's part: starts the boot scene, feeds each line of standard input to Input or to the scene
/// as a device and NGUI would, and runs the player loop; the game's log goes to the console as it comes, and
/// after each line the state is printed.
public static class Program {
    /// <summary>
    /// Every frame the host runs uses this step, whatever the command.
    /// </summary>
    const float FrameTime = 1f / 60f;
    // A direction stays held through a jump or roll on the next line, as a thumb stays on the stick.
    static KeyCode? held;

    public static void Main() {
        // Each variable is set only when absent, so a value already in the environment wins; a
        // null from ObbFolder leaves OBB_PATH unset.
        if (Environment.GetEnvironmentVariable("OBB_PATH") == null) Environment.SetEnvironmentVariable("OBB_PATH", ObbFolder());
        // The default prefs file lies under the system temp folder, in game-start.
        if (Environment.GetEnvironmentVariable("GAME_PREFS") == null)
            Environment.SetEnvironmentVariable("GAME_PREFS", Path.Combine(Path.GetTempPath(), "game-start", "playerprefs.txt"));
        Console.WriteLine("prefs " + PlayerPrefs.path + " (delete it to start fresh), OBB_PATH " + Environment.GetEnvironmentVariable("OBB_PATH"));
        Scenes.Register();
        // Subscribed before Start, so a load raised during Start is printed too.
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("  scene " + scene.name + " (" + scene.buildIndex + ") loaded");
        SceneManager.Start("Boot");
        Console.WriteLine(State());
        // Stops at end of input or when Handle returns false for quit.
        for (string line; (line = Console.ReadLine()) != null;)
            if (!Handle(line)) break;
    }

    /// The folder of the placeholder expansion file, beside the example project.
    public static string ObbFolder() {
        // Tries the program's base directory, then the working directory, climbing from each
        // toward the root and taking the first obb or example/obb folder; started in
        // example/bin/Debug, the climb reaches example and finds example/obb.
        foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                foreach (string f in new[] { Path.Combine(d.FullName, "obb"), Path.Combine(d.FullName, "example", "obb") })
                    if (Directory.Exists(f)) return f;
        // Null when neither start has such a folder above it.
        return null;
    }

    /// One line of input: runs it, then prints the state. False on quit.
    public static bool Handle(string line) {
        // Words are runs of non-spaces or double-quoted text with the quotes stripped, so click "A
        // B" gives two words, click and A B.
        string[] w = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        // Blank lines and lines whose first word starts with # get no echo and no state.
        if (w.Length == 0 || w[0].StartsWith("#")) return true;
        // Echoed first, so any game log the command causes prints after it.
        Console.WriteLine("> " + line.Trim());
        switch (w[0]) {
            // The direction stays down after the line ends; see Hold.
            case "left": Hold(KeyCode.LeftArrow, w); break;
            case "right": Hold(KeyCode.RightArrow, w); break;
            case "up": Hold(KeyCode.UpArrow, w); break;
            case "down": Hold(KeyCode.DownArrow, w); break;
            // Press leaves a held direction down, so left 1 then jump jumps while moving left.
            case "jump": Press(KeyCode.Space); break;
            case "roll": Press(KeyCode.C); break;
            // The touch is set on one frame and set again with true on the next, as the swipe's
            // last step does.
            case "tap":
                Release();
                // Missing or unparsable coordinates become 0; see Number.
                var at = new Vector2(Number(w, 1), Number(w, 2));
                Input.SetTouch(0, at);
                PlayerLoop.Frame(FrameTime);
                Input.SetTouch(0, at, true);
                PlayerLoop.Frame(FrameTime);
                break;
            case "swipe":
                Release();
                Vector2 from = new Vector2(Number(w, 1), Number(w, 2)), to = new Vector2(Number(w, 3), Number(w, 4));
                // Seven frames, i = 0 to 6, move the touch in equal sixths and only the last
                // passes true; swipe 0 0 60 0 puts it at x = 0, 10, 20 and so on up to 60.
                for (int i = 0; i <= 6; i++) {
                    Input.SetTouch(0, Vector2.Lerp(from, to, i / 6f), i == 6);
                    PlayerLoop.Frame(FrameTime);
                }
                break;
            case "tilt":
                Release();
                // Z is fixed at -1, the gravity a device lying face up reads; only X and Y come
                // from the command.
                Input.acceleration = new Vector3(Number(w, 1), Number(w, 2), -1f);
                PlayerLoop.Frame(FrameTime);
                break;
            case "click":
                Release();
                // A tap on a control shown on the screen: NGUI sends "OnClick" to it, and its UIButton runs its onClick.
                GameObject go = w.Length > 1 ? GameObject.Find(w[1]) : null;
                UIButton button = go != null ? go.GetComponent<UIButton>() : null;
                // No OnClick is sent when nothing of that name has a UIButton or the button is
                // disabled, but the frame below still runs.
                if (button == null) Console.WriteLine("  no button " + (w.Length > 1 ? w[1] : "named") + " on the screen");
                else if (!button.isEnabled) Console.WriteLine("  the button " + w[1] + " is disabled");
                else go.SendMessage("OnClick");
                PlayerLoop.Frame(FrameTime);
                break;
            // Releasing first makes wait stand still for the given seconds.
            case "wait": Release(); PlayerLoop.Run(Number(w, 1), FrameTime); break;
            // Does nothing, so only the state below is printed.
            case "state": break;
            // The only false return, which ends Main's loop.
            case "quit": return false;
            // Unknown commands print the help and, by returning here, skip the state.
            default:
                Console.WriteLine("  commands: left|right|up|down SECONDS, jump, roll, tap X Y, swipe X1 Y1 X2 Y2, tilt X Y, click BUTTON, wait SECONDS, state, quit");
                return true;
        }
        Console.WriteLine(State());
        return true;
    }

    /// <summary>
    /// A new direction releases the old one first, while the same one repeated stays down with no
    /// release; the key stays down after the seconds pass until some other command calls Release.
    /// </summary>
    static void Hold(KeyCode key, string[] w) {
        if (held != key) Release();
        Input.SetKey(key, true);
        held = key;
        PlayerLoop.Run(Number(w, 1), FrameTime);
    }
    /// <summary>
    /// Every command but the directions, jump and roll calls this, so a held direction ends there.
    /// </summary>
    static void Release() {
        if (held.HasValue) Input.SetKey(held.Value, false);
        held = null;
    }
    /// <summary>
    /// Down for 0.1 s of frames, then up; a held direction is not touched.
    /// </summary>
    static void Press(KeyCode key) {
        Input.SetKey(key, true);
        PlayerLoop.Run(0.1f, FrameTime);
        Input.SetKey(key, false);
    }

    /// <summary>
    /// Invariant culture parses 0.5 the same on every locale; a missing or bad word gives 0, so tap
    /// with no numbers taps at (0, 0) and wait with none passes 0 seconds.
    /// </summary>
    static float Number(string[] w, int i) {
        return w.Length > i && float.TryParse(w[i], NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0f;
    }

    /// What the screen shows: the scene, the player and its animator, lives, HUD, save, and the open screens.
    public static string State() {
        var s = new StringBuilder();
        Scene scene = SceneManager.GetActiveScene();
        // The header gives time since the level loaded and says paused when timeScale is 0.
        s.AppendFormat(CultureInfo.InvariantCulture, "  [{0} at {1:0.00}s{2}]", scene.name, Time.timeSinceLevelLoad, Time.timeScale == 0f ? ", paused" : "");
        // Takes components on inactive objects too (true), so each check below tests activeSelf or
        // activeInHierarchy itself.
        var all = scene.GetRootGameObjects().SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
        // A panel counts as shown when its tween target is active in the hierarchy, and it is
        // listed by the UIPlayTween object's name.
        string[] panels = all.OfType<UIPlayTween>().Where(t => t.tweenTarget != null && t.tweenTarget.activeInHierarchy).Select(t => t.name).ToArray();
        if (panels.Length > 0) s.Append("\n  panels shown: " + string.Join(", ", panels));
        PlayerDot p = PlayerDot.instance;
        // Player, HUD, lives, save and animator lines appear only while a PlayerDot instance
        // exists.
        if (p != null) {
            s.AppendFormat("\n  player {0} {1} on {2}, respawn point {3}", V(p.transform.position), p.onGround ? "grounded" : "airborne",
                p.platform != null ? p.platform.name : "-", V(Respawn.initialPosition));
            if (EndLevel.instance != null)
                s.AppendFormat("\n  HUD time {0} deaths {1} prizes {2}", EndLevel.instance.time.text, EndLevel.instance.deaths.text, EndLevel.instance.prizes.text);
            LifeLabel lives = all.OfType<LifeLabel>().FirstOrDefault();
            if (lives != null) s.Append(", lives " + lives.GetComponent<UILabel>().text + (lives.infinite.activeSelf ? " (shown as infinite)" : ""));
            GlobalConfig.SavedLevelData save = GlobalConfig.SavedLevel(Utiles.GetLevelNum());
            // A saved level of 0 is read as no save for the current level.
            if (save.level != 0) s.AppendFormat(CultureInfo.InvariantCulture, ", saved part {0} at {1:0.0}s with {2} deaths", save.part, save.time, save.deaths);
            // Floats round to two places, and adding 0f turns -0 into 0: -0.001 rounds to -0 and
            // prints as 0.
            s.Append("\n  animator " + string.Join(" ", p.GetComponent<Animator>().parameters
                .Select(a => a.Key + "=" + (a.Value is float f ? ((float)Math.Round(f, 2) + 0f).ToString(CultureInfo.InvariantCulture) : a.Value))));
        }
        RotateOnSwipe wheel = all.OfType<RotateOnSwipe>().FirstOrDefault();
        // The wheel's z rotation is printed in whole degrees.
        if (wheel != null) s.AppendFormat(CultureInfo.InvariantCulture, "\n  chapter wheel at {0:0}°, swipes {1}; ambient sky {2}", wheel.transform.eulerAngles.z,
            wheel.disableSwipe ? "off" : "on", RenderSettings.ambientSkyColor);
        LevelGoalStats goal = all.OfType<LevelGoalStats>().FirstOrDefault();
        if (goal != null && goal.gameObject.activeSelf)
            s.AppendFormat("\n  goal screen: time {0} (par {1}) deaths {2} prizes {3}; score total {4}, record {5}", goal.labelLevelTime[0].text, goal.labelParTime[0].text,
                goal.labelLevelDeaths[0].text, goal.labelLevelPrizes[0].text, goal.labelScoreTotal.text, goal.labelScoreRecord.text);
        NewExtrasStats stats = all.OfType<NewExtrasStats>().FirstOrDefault();
        if (stats != null && stats.gameObject.activeSelf) {
            // Only the first level's row is shown, beside the overall points total.
            NewExtrasStats.LevelObjects level1 = stats.levels[0];
            s.AppendFormat("\n  stats screen: Level1 time {0} (par {1}) deaths {2} prizes {3}, {4}; all levels {5}", level1.bestTime.text, level1.parTime.text,
                level1.deaths.text, level1.prizes.text, level1.pointsTotal.text, stats.pointsTotal.text);
        }
        ExtrasStats extras = all.OfType<ExtrasStats>().FirstOrDefault();
        if (extras != null && extras.gameObject.activeSelf)
            s.AppendFormat("\n  extras: all levels time {0} deaths {1} prizes {2}, {3}", extras.labelTotalTime.text, extras.labelTotalDeaths.text,
                extras.labelTotalItems.text, extras.labelScoreTotalTotal.text);
        UIBuyGame buy = all.OfType<UIBuyGame>().FirstOrDefault();
        if (buy != null && buy.tweener.tweenTarget.activeSelf) s.Append("\n  buy screen: level " + UIBuyGame.currentLevel + " waits for an ad or the purchase");
        if (AlertYesNo.instance != null && AlertYesNo.instance.gameObject.activeSelf) s.Append("\n  alert: " + AlertYesNo.instance.alertPlayed);
        PerspectiveTutorial tutorial = all.OfType<PerspectiveTutorial>().FirstOrDefault();
        // While the first rhombus is active, the prompt names the first point whose object is
        // active; otherwise it reads tap to end.
        if (tutorial != null && tutorial.isActiveAndEnabled) s.Append("\n  tutorial: " + (tutorial.rombs[0].gameObject.activeSelf
            ? "tilt to bring the rhombus onto " + tutorial.points.First(t => t.gameObject.activeSelf).name : "tap to end"));
        // -1 is read as no level chosen.
        if (LevelSelectorContinue.currentLevel != -1) s.Append("\n  level selector: level " + LevelSelectorContinue.currentLevel + " chosen");
        return s.ToString();
    }

    /// <summary>
    /// Two decimals in invariant culture: (1, -2.5, 0) prints (1.00, -2.50, 0.00).
    /// </summary>
    static string V(Vector3 v) {
        return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", v.x, v.y, v.z);
    }
}
