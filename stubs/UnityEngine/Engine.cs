// Stand-in for the Unity engine's player loop. The host calls Engine.Frame once a frame with the
// seconds elapsed; Time follows what it passes. A frame runs Start (before a behaviour's first
// FixedUpdate and Update), FixedUpdate, Update, the coroutines and LateUpdate on active, enabled
// behaviours, then hands each camera's image to OnRenderImage.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<KeyValuePair<float, Object>> pendingDestroys = new List<KeyValuePair<float, Object>>();

        public static void Frame(float seconds)
        {
            Time.Advance(seconds);
            MonoBehaviour[] behaviours = Live().ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.started && IsLive(b))
                {
                    b.started = true;
                    b.SendMessageToSelf("Start");
                }
            }
            Run(behaviours, "FixedUpdate");
            foreach (MonoBehaviour b in behaviours)
            {
                b.StepCoroutines(true);
            }
            Run(behaviours, "Update");
            foreach (MonoBehaviour b in behaviours)
            {
                b.StepCoroutines(false);
            }
            Run(behaviours, "LateUpdate");
            Render(behaviours);
            foreach (KeyValuePair<float, Object> pending in pendingDestroys.ToArray())
            {
                if (pending.Key <= Time.time)
                {
                    pendingDestroys.Remove(pending);
                    Object.DestroyImmediate(pending.Value);
                }
            }
        }

        /// <summary>
        /// Runs frames of the given length until the seconds have passed in game time.
        /// </summary>
        public static void Run(float seconds, float frame = 0.02f)
        {
            for (float passed = 0; passed < seconds - 0.0001f; passed += frame)
            {
                Frame(frame);
            }
        }

        internal static void DestroyLater(Object obj, float time)
        {
            pendingDestroys.Add(new KeyValuePair<float, Object>(time, obj));
        }

        private static IEnumerable<MonoBehaviour> Live()
        {
            return GameObject.Scene.ToArray()
                .Where(go => go.activeInHierarchy)
                .SelectMany(go => go.Components.OfType<MonoBehaviour>().ToArray());
        }

        private static bool IsLive(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Each enabled camera hands its image to the OnRenderImage of the behaviours beside it.
        /// </summary>
        private static void Render(MonoBehaviour[] behaviours)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                Camera camera = b.GetComponent<Camera>();
                if (camera != null && camera.enabled && IsLive(b) && b.started)
                {
                    b.SendMessageToSelf("OnRenderImage", new RenderTexture(), null);
                }
            }
        }

        private static void Run(MonoBehaviour[] behaviours, string message)
        {
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.started && IsLive(b))
                {
                    b.SendMessageToSelf(message);
                }
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1f;

        public static float fixedDeltaTime
        {
            get { return deltaTime; }
        }

        internal static void Advance(float seconds)
        {
            unscaledDeltaTime = seconds;
            realtimeSinceStartup += seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            frameCount++;
        }

        internal static void ResetLevelTime()
        {
            timeSinceLevelLoad = 0;
        }
    }
}
