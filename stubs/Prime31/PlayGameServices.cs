// Stand-in for the Prime31 play services plugin and the sign-in service behind it: a silent or
// interactive sign-in succeeds for a local player unless a test sets SignInFails; snapshots are
// kept by name; leaderboard and achievement calls are kept so a run can read them.
using System;
using System.Collections.Generic;

namespace Prime31
{
    /// <summary>
    /// Every call here answers at once, raising its GPGManager event before it returns, whereas the
    /// device plugin answers on a later frame.
    /// </summary>
    public enum GPGSnapshotConflictPolicy
    {
        HIGHEST_PROGRESS
    }

    public class GPGSnapshot
    {
        public byte[] snapshotData;

        public bool hasDataAvailable
        {
            get { return snapshotData != null && snapshotData.Length > 0; }
        }
    }

    public static class GPGManager
    {
        public static event Action<string> authenticationSucceededEvent;
        public static event Action<string> authenticationFailedEvent;
        public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
        public static event Action<string> loadSnapshotFailedEvent;
        public static event Action saveSnapshotSucceededEvent;
        public static event Action<string> saveSnapshotFailedEvent;

        internal static void SignedIn(bool success)
        {
            Action<string> handler = success ? authenticationSucceededEvent : authenticationFailedEvent;
            if (handler != null)
            {
                handler(success ? "local_player" : "Sign-in failed");
            }
        }

        internal static void SnapshotLoaded(string name, GPGSnapshot snapshot)
        {
            if (snapshot != null && loadSnapshotSucceededEvent != null)
            {
                loadSnapshotSucceededEvent(snapshot);
            }
            if (snapshot == null && loadSnapshotFailedEvent != null)
            {
                loadSnapshotFailedEvent(name);
            }
        }

        internal static void SnapshotSaved()
        {
            if (saveSnapshotSucceededEvent != null)
            {
                saveSnapshotSucceededEvent();
            }
        }
    }

    public static class PlayGameServices
    {
        public static bool SignInFails;
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();
        public static readonly Dictionary<string, int> Achievements = new Dictionary<string, int>();
        public static readonly List<string> Shown = new List<string>();

        private static readonly Dictionary<string, byte[]> snapshots = new Dictionary<string, byte[]>();
        private static bool signedIn;

        public static bool isSignedIn()
        {
            return signedIn;
        }

        public static void authenticate()
        {
            attemptSilentAuthentication();
        }

        public static void attemptSilentAuthentication()
        {
            signedIn = !SignInFails;
            GPGManager.SignedIn(signedIn);
        }

        public static void loadSnapshot(string snapshotName)
        {
            byte[] data;
            GPGManager.SnapshotLoaded(snapshotName, snapshots.TryGetValue(snapshotName, out data) ? new GPGSnapshot { snapshotData = data } : null);
        }

        public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy)
        {
            snapshots[snapshotName] = data;
            GPGManager.SnapshotSaved();
        }

        public static void showLeaderboards() { Shown.Add("leaderboards"); }
        public static void showLeaderboard(string leaderboardId) { Shown.Add("leaderboard " + leaderboardId); }
        public static void showAchievements() { Shown.Add("achievements"); }

        public static void submitScore(string leaderboardId, long score, string scoreTag)
        {
            // Each score overwrites the one kept before, even a lower one, whereas a Play Games
            // leaderboard keeps the player's best score.
            Scores[leaderboardId] = score;
        }

        public static void revealAchievement(string achievementId)
        {
            // Revealing sets the step count to 0 even for an achievement already unlocked or
            // partly done, which the service leaves as it is.
            Achievements[achievementId] = 0;
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            Achievements[achievementId] = int.MaxValue;
        }

        public static void incrementAchievement(string achievementId, int numSteps)
        {
            int steps;
            Achievements.TryGetValue(achievementId, out steps);
            Achievements[achievementId] = steps + numSteps;
        }
    }
}
