/*
 * Draws a spread indicator: two items placed at Distance along a smoothed Direction and rotated by
 * Angle to either side around this object about z. Angle is kept between 0 and 90 degrees. A zero
 * Angle or Distance hides every listed renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class ScatterAngleControl : MonoBehaviour
    {
        [SerializeField]
        private Transform itemUp;
        [SerializeField]
        private Transform itemDown;
        [SerializeField]
        private List<Renderer> render;

        private Vector2 lerpedDirection;

        public Vector2 Direction { get; set; }

        public float Angle { get; set; }

        public float Distance { get; set; }

        void Awake()
        {

        }

        void Update()
        {
            // The blend factor is 50 × deltaTime, about 0.83 at 60 fps, so the direction catches
            // up almost at once; the result is renormalized, and zero stays zero.
            lerpedDirection = Vector3.Lerp(lerpedDirection, Direction.normalized, Time.deltaTime * 50f).normalized;

            var v3 = new Vector3(lerpedDirection.x, lerpedDirection.y, 0);

            // The clamp is stored back, so an out-of-range Angle stays clamped afterwards.
            Angle = Mathf.Clamp(Angle, 0, 90);

            if (Angle == 0 || Distance == 0)
            {
                render.ForEach(r =>
                {
                    if (r.enabled)
                    {
                        r.enabled = false;
                    }
                });
            }
            else
            {

                render.ForEach(r =>
                {
                    if (!r.enabled)
                    {
                        r.enabled = true;
                    }
                });

                itemUp.transform.localPosition = v3 * Distance;
                // Each item's right axis faces back toward the center before rotating; the upper
                // item then turns by +Angle and the lower one by -Angle.
                itemUp.transform.right = -v3;
                itemUp.transform.RotateAround(transform.position, Vector3.forward, Angle);



                itemDown.transform.localPosition = v3 * Distance;
                itemDown.transform.right = -v3;
                itemDown.transform.RotateAround(transform.position, Vector3.forward, -Angle);
            }
        }
    }
}
