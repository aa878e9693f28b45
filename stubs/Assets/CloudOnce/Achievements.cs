// Stand-in of CloudOnce (add-on): the game's achievements, whose unlocks are kept in memory and logged.
using System;
using UnityEngine;

namespace CloudOnce {
    public class UnifiedAchievement {
        public readonly string id;
        public bool IsUnlocked { get; private set; }

        public UnifiedAchievement(string id) { this.id = id; }

        /// <summary>
        /// In this stub Unlock only sets IsUnlocked in memory, logs it and reports success at once,
        /// unlike CloudOnce, which sends the unlock to the platform's game service, where it can
        /// fail.
        /// </summary>
        public void Unlock(Action<bool> onComplete = null) {
            IsUnlocked = true;
            Debug.Log("CloudOnce: achievement " + id + " unlocked");
            if (onComplete != null) onComplete(true);
        }
    }

    public static class Achievements {
        public static readonly UnifiedAchievement Tutorial = new UnifiedAchievement("Tutorial");
        public static readonly UnifiedAchievement LevelTime = new UnifiedAchievement("LevelTime");
        public static readonly UnifiedAchievement LevelDeath = new UnifiedAchievement("LevelDeath");
        public static readonly UnifiedAchievement LevelPrize = new UnifiedAchievement("LevelPrize");
        public static readonly UnifiedAchievement Ending = new UnifiedAchievement("Ending");
        public static readonly UnifiedAchievement Level2Mayan = new UnifiedAchievement("Level2Mayan");
        public static readonly UnifiedAchievement Level4Eagle = new UnifiedAchievement("Level4Eagle");
        public static readonly UnifiedAchievement Level7Elf = new UnifiedAchievement("Level7Elf");
        public static readonly UnifiedAchievement Level8Boulder = new UnifiedAchievement("Level8Boulder");
        public static readonly UnifiedAchievement Level9Druid = new UnifiedAchievement("Level9Druid");
        public static readonly UnifiedAchievement Level10Boat = new UnifiedAchievement("Level10Boat");
        public static readonly UnifiedAchievement Level11Shaolin = new UnifiedAchievement("Level11Shaolin");
        public static readonly UnifiedAchievement LevelGold = new UnifiedAchievement("LevelGold");
    }
}
