using UnityEngine;

public class SelectedColorPostEffect : MonoBehaviour {
    public Shader shader;
    private Material material;
    /// <summary>
    /// Shared with other scripts, which can check it to skip the effect when this hardware cannot
    /// run it.
    /// </summary>
    public static bool Disabled;
    public static float Progress;
    private void Awake() { }

    private void Start() {
        if (!SystemInfo.supportsImageEffects) {
            enabled = false;
            Disabled = true;
            return;
        }

        // Disable if the shader can't run on the users graphics card
        if (!shader || !shader.isSupported) {
            enabled = false;
            Disabled = true;
            return;
        }

        if (material == null) {
            material = new Material(shader);
            // Keeps the runtime material out of the hierarchy and out of saved scenes.
            material.hideFlags = HideFlags.HideAndDontSave;
        }
    }

    // Called by the camera to apply the image effect
    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        // Progress is a static field any script may write, so clamp it each frame before it
        // reaches the shader.
        Progress = Mathf.Clamp01(Progress);
        material.SetFloat("_progress", Progress);
        Graphics.Blit(source, destination, material);
    }
}
