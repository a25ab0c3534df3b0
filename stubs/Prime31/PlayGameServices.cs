// Stand-in for the Prime31 Play Game Services plug-in: achievements and leaderboards kept in memory.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class PlayGameServices
    {
        private static List<string> achievementIDs = new List<string>();
        private static Dictionary<string, int> achievementSteps = new Dictionary<string, int>();
        private static HashSet<string> unlockedAchievements = new HashSet<string>();
        private static Dictionary<string, long> playerScores = new Dictionary<string, long>();

        public static void showAchievements()
        {
            Debug.Log("achievements: " + achievementIDs.Count);
            foreach (string id in achievementIDs)
            {
                Debug.Log(id + (unlockedAchievements.Contains(id) ? " unlocked" : " locked") + ", steps " + achievementSteps[id]);
            }
        }

        public static void unlockAchievement(string achievementId)
        {
            addAchievement(achievementId);
            unlockedAchievements.Add(achievementId);
        }

        public static void incrementAchievement(string achievementId, int numSteps)
        {
            addAchievement(achievementId);
            // Steps only add up here, where Play Game Services unlocks an incremental achievement
            // once its steps reach the total.
            achievementSteps[achievementId] += numSteps;
        }

        // The leaderboard keeps the player's best score.
        public static void submitScore(string leaderboardId, long score)
        {
            long best;
            if (!playerScores.TryGetValue(leaderboardId, out best) || score > best)
            {
                playerScores[leaderboardId] = score;
            }
        }

        // The player's place on the leaderboard, 0 before any score; this client is its only player.
        public static int getPlayerRank(string leaderboardId)
        {
            return playerScores.ContainsKey(leaderboardId) ? 1 : 0;
        }

        private static void addAchievement(string achievementId)
        {
            if (!achievementSteps.ContainsKey(achievementId))
            {
                achievementIDs.Add(achievementId);
                achievementSteps[achievementId] = 0;
            }
        }
    }
}
