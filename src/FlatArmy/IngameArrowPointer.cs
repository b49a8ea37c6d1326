/*
 * Points from the Soul toward a Target that is off screen. Each frame it projects both positions
 * to screen space and offsets the arrow from the Soul's screen position toward the target. The
 * offset is clamped to 30% of screen height and the arrow is sized to 10% of it. The renderer is
 * shown only while the target's screen point lies outside the screen.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class IngameArrowPointer : MonoBehaviour
    {
        public Transform Target { get; set; }
        public Color Color { set { rend.material.color = value; } }

        private Renderer rend;
        void Awake()
        {
            rend = GetComponent<Renderer>();
            // Each arrow starts with a random color.
            Color = Random.ColorHSV();
        }

        // Update is called once per frame
        void Update()
        {
            // Without a Soul the arrow is left as it is.
            if (Soul.Instance == null)
            {
                return;
            }
            var targetScreenPoint = Camera.main.WorldToScreenPoint(Target.position + Vector3.up);

            var soulScreenPos = Camera.main.WorldToScreenPoint(Soul.Instance.transform.position + Vector3.up);

            var vector = (Vector2)targetScreenPoint - (Vector2)soulScreenPos;
            // On a 1080-pixel-high screen, the offset is capped at 324 pixels and the arrow is 108
            // pixels wide.
            vector = Vector2.ClampMagnitude(vector, Screen.height * 0.3f);

            var finalPos = (Vector2)soulScreenPos + vector;

            var screenRect = new Rect(0, 0, Screen.width, Screen.height);

            var isVisible = screenRect.Contains((Vector2)targetScreenPoint);

            if (!isVisible)
            {
                var size = Screen.height * 0.1f;
                var r = new Rect(finalPos.x, finalPos.y, size, size);
                Helper.ScreenToWorld(transform, r, -0.99f);

                transform.up = (-vector).normalized;
            }

            // The renderer's enabled flag is written only when it needs to change.
            if (rend.enabled == isVisible)
            {
                rend.enabled = !isVisible; 
            }
        }
    }
}
