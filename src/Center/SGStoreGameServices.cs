/*
 * Bridges the game to Google Play Games Services through the Prime31 plugin. Static methods
 * forward requests straight to PlayGameServices. Results arrive later as GPGManager events, and
 * only a live instance receives them, because Awake subscribes its handlers and OnDestroy removes
 * them. The handlers update the shared connected flag and re-raise results as OnConnectResult and
 * OnLoadSnapshotResult, so callers subscribe to those events before calling Authenticate or
 * LoadSnapshot. Awake also seeds the flag from the current sign-in state and can start a silent
 * sign-in.
 */
using UnityEngine;
using Prime31;

namespace DalriVex.Center
{
    public class SGStoreGameServices : MonoBehaviour
    {
        /// <summary>
        /// Set by Awake; Initialized reports whether it has been set.
        /// </summary>
        static SGStoreGameServices instance = null;
        /// <summary>
        /// Seeded in Awake from isSignedIn, then overwritten by the login success and failure
        /// handlers.
        /// </summary>
        static bool connected = false;

        public delegate void DAuthenticateResult(bool result,string error);
        /// <summary>
        /// Raised with true and the plugin's data string on success, or with false and the failure
        /// text; the iOS success path passes an empty string.
        /// </summary>
        public static event DAuthenticateResult OnConnectResult;

        public delegate void DLoadSnapshotResult(Snapshot snapshot);
        /// <summary>
        /// Receives null whenever no usable snapshot data came back, whether the load failed or
        /// succeeded without data, so listeners must handle null.
        /// </summary>
        public static event DLoadSnapshotResult OnLoadSnapshotResult;
        public static bool Initialized
        {
            get { return instance != null; }
        }

        void Awake()
        {
            instance = this;

            // Reading the sign-in state first lets the auto-connect check below skip a new sign-in
            // when a session already exists.
            connected = PlayGameServices.isSignedIn();
            if (connected)
            {
                Debug.Log("StoreGameServices is Connected!");
            }
            else
            {
                Debug.Log("StoreGameServices is not connected");
            }

            // These handlers stay attached only while this component lives; each += here has a
            // matching -= in OnDestroy.
            GPGManager.loadSnapshotSucceededEvent+=LoadSnapShotSuccess;
            GPGManager.loadSnapshotFailedEvent += LoadSnapShotFail;

            GPGManager.authenticationSucceededEvent += LoginSuccess;
            GPGManager.authenticationFailedEvent += LoginFail;

            GPGManager.saveSnapshotFailedEvent += GPGManager_saveSnapshotFailedEvent;
            GPGManager.saveSnapshotSucceededEvent += GPGManager_saveSnapshotSucceededEvent;

            // Auto-connect uses the silent path so no sign-in UI appears at startup; it reads
            // settings from SGCenter.instance, which must already exist when Awake runs.
            if (!connected)
            {
                if (SGCenter.instance.storeServicesSettings.autoConnect)
                {
                    Authenticate(true);
                }
            }

        }

        void OnDestroy()
        {
            GPGManager.loadSnapshotSucceededEvent -= LoadSnapShotSuccess;
            GPGManager.loadSnapshotFailedEvent -= LoadSnapShotFail;

            GPGManager.authenticationSucceededEvent -= LoginSuccess;
            GPGManager.authenticationFailedEvent -= LoginFail;

            GPGManager.saveSnapshotFailedEvent -= GPGManager_saveSnapshotFailedEvent;
            GPGManager.saveSnapshotSucceededEvent -= GPGManager_saveSnapshotSucceededEvent;
        }

        private void GPGManager_saveSnapshotSucceededEvent()
        {
            Debug.LogWarning("GPGManager_saveSnapshotSucceededEvent");
        }

        private void GPGManager_saveSnapshotFailedEvent(string obj)
        {
            Debug.LogWarning("GPGManager_saveSnapshotFailedEvent: " + obj);
        }
        public static bool IsConnected
        {
            get { return connected; }
        }

        /// <summary>
        /// The result comes back later through OnLoadSnapshotResult, not as a return value.
        /// </summary>
        public static void LoadSnapshot(string snapshotName)
        {
            PlayGameServices.loadSnapshot(snapshotName);
        }
        public static void SaveSnapshot(string snapshotName,byte[] data)
        {
            Debug.Log("SaveSnapshot " + snapshotName);
            // Passes an empty description, and HIGHEST_PROGRESS has the service resolve a conflict
            // by keeping the snapshot with the most progress; the outcome is only logged by the
            // save handlers.
            PlayGameServices.saveSnapshot(snapshotName, true, data, string.Empty, GPGSnapshotConflictPolicy.HIGHEST_PROGRESS);
        }

        private void LoadSnapShotSuccess(GPGSnapshot snapshot)
        {
            // Only the raw snapshotData is wrapped in Snapshot; a null snapshot or one without
            // data is reported the same way as a failure.
            if (snapshot != null && snapshot.hasDataAvailable)
            {
                Snapshot sn = new Snapshot(snapshot.snapshotData);
                if (OnLoadSnapshotResult != null) OnLoadSnapshotResult(sn);
            }
            else
            {
                if (OnLoadSnapshotResult != null) OnLoadSnapshotResult(null);
            }
        }
        private void LoadSnapShotFail(string name)
        {
            Debug.LogError("LoadSnapShotFail " + name);
            if (OnLoadSnapshotResult != null) OnLoadSnapshotResult(null);
        }

        public static void Authenticate(bool silent=false)
        {
            Debug.Log("Connecting to Play Services...");
            // Non-silent sign-in may show the account UI, and silent sign-in tries without it;
            // either way the result lands in LoginSuccess or LoginFail.
            if (!silent) PlayGameServices.authenticate();
            else PlayGameServices.attemptSilentAuthentication();
        }

        void LoginSuccess(string data)
        {
            connected = true;
            Debug.Log("StoreGameServices Connected!");
            if (OnConnectResult != null) OnConnectResult(true,data);
        }
        void LoginSuccessIOS()
        {
            connected = true;
            Debug.Log("StoreGameServices Connected!");

            if (OnConnectResult != null) OnConnectResult(true, string.Empty);
        }
        void LoginFail(string data)
        {
            connected = false;
            Debug.LogWarning("StoreGameServices Failed to connect! " + data);

            if (OnConnectResult != null) OnConnectResult(false,data);
        }

        public static void ShowLeaderboards()
        {
            PlayGameServices.showLeaderboards();
        }

        public static void ShowLeaderboard(string id)
        {
            PlayGameServices.showLeaderboard(id);
        }

        public static void SubmitScore(string id,long score)
        {
            PlayGameServices.submitScore(id, score, string.Empty);
        }

        public static void ShowAchievements()
        {
            PlayGameServices.showAchievements();
        }

        public static void RevealAchievement(string id)
        {
            PlayGameServices.revealAchievement(id);
        }
        public static void UnlockAchievement(string id,bool showNotification=true)
        {
            // The analytics event is sent on every call, before the unlock is forwarded.
            SGAnalytics.LogEvent("Achievement", "Unlocked", id);
            PlayGameServices.unlockAchievement(id, showNotification);
        }

        public static void IncrementAchievementProgress(string id, int stepsToAdd, int maxSteps)
        {
            PlayGameServices.incrementAchievement(id, stepsToAdd);
        }

    }
}
