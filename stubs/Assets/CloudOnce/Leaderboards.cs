// Stand-in of CloudOnce (add-on): the game's leaderboard, whose submitted scores are kept in memory and logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CloudOnce {
    public class UnifiedLeaderboard {
        public readonly string id;
        public readonly List<long> submitted = new List<long>();

        public UnifiedLeaderboard(string id) { this.id = id; }

        public void SubmitScore(long score, Action<bool> onComplete = null) {
            submitted.Add(score);
            Debug.Log("CloudOnce: score " + score + " submitted to " + id);
            if (onComplete != null) onComplete(true);
        }
    }

    public static class Leaderboards {
        public static readonly UnifiedLeaderboard Score = new UnifiedLeaderboard("Score");
    }
}
