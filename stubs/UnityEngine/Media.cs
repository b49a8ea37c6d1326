// Stand-in for the Unity engine's assets, audio, rendering and input: plain holders of their
// values, with no audio output and no rendering.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Asset, audio, camera and input types here keep and return the values set on them. Nothing is
    /// drawn or played, and Camera maps points with an orthographic formula.
    /// </summary>
    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    public class RenderTexture : Texture
    {
    }

    public class AudioClip : Object
    {
    }

    public class Shader : Object
    {
        public bool isSupported = true;
    }

    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public void SetColor(string propertyName, Color value)
        {
            colors[propertyName] = value;
        }

        public Color GetColor(string propertyName)
        {
            Color value;
            return colors.TryGetValue(propertyName, out value) ? value : Color.clear;
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public Shader shader;
        public HideFlags hideFlags;
        public Color color = Color.white;

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public float GetFloat(string propertyName)
        {
            float value;
            return floats.TryGetValue(propertyName, out value) ? value : 0f;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        private Material ownMaterial;

        /// <summary>
        /// The first read gives the renderer its own copy of the shared material (a new one for a
        /// renderer without).
        /// </summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null || ownMaterial != sharedMaterial)
                {
                    ownMaterial = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    sharedMaterial = ownMaterial;
                }
                return ownMaterial;
            }
            set { sharedMaterial = ownMaterial = value; }
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// The body is empty here, so dest is left unchanged, while Unity's Blit renders source
        /// into dest through the material.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float spatialBlend;
        public float pitch = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode;
        public bool playOnAwake = true;
        public bool loop;
        public bool ignoreListenerVolume;

        /// <summary>
        /// The clips played as one-shots, in order, so a run can read what sounded.
        /// </summary>
        public readonly System.Collections.Generic.List<AudioClip> OneShots = new System.Collections.Generic.List<AudioClip>();

        public void PlayOneShot(AudioClip clip)
        {
            OneShots.Add(clip);
        }

        /// <summary>
        /// Cleared only by Stop, while in Unity it turns false once a non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>
        /// Gives the first Camera on any active object, whatever its tag or enabled state, while
        /// Unity's gives the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get { return FindObjectOfType<Camera>(); }
        }

        /// <summary>
        /// Orthographic: the screen's height spans twice orthographicSize world units around the
        /// camera's position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = orthographicSize * 2f / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(camera.x + (position.x - Screen.width / 2f) * unitsPerPixel, camera.y + (position.y - Screen.height / 2f) * unitsPerPixel, camera.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float pixelsPerUnit = Screen.height / (orthographicSize * 2f);
            Vector3 camera = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - camera.x) * pixelsPerUnit, Screen.height / 2f + (position.y - camera.y) * pixelsPerUnit, position.z - camera.z);
        }
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    /// <summary>
    /// The axes are what the host's input sets through SetAxis.
    /// </summary>
    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>
        /// An axis that was never set gives 0 here, where Unity throws for an axis not set up in
        /// the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = Mathf.Clamp(value, -1f, 1f);
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent)
        {
            RequiredType = requiredComponent;
        }

        internal Type RequiredType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic,
        Linear,
        Custom
    }

    /// <summary>
    /// Holds the triggers that are set, as the state machine would read them.
    /// </summary>
    public class Animator : Behaviour
    {
        private readonly System.Collections.Generic.HashSet<string> triggers = new System.Collections.Generic.HashSet<string>();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
    }
}
