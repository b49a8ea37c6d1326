/*
 * Pulses uniform scale as a triangle wave, at maxScale at the start of each period and at minScale
 * halfway through.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    class ObjectScaler : MonoBehaviour
    {
        public float minScale = 0.01f;
        public float maxScale = 1;
        public float period = 1f;

        private void Update()
        {
            var phase = (Time.time % period) / period;
            // With a period of 1 and time 0.25, phase is 0.25, x is 0.5 and the scale lies halfway
            // between the bounds.
            var x = Mathf.Abs(phase - 0.5f) * 2;

            transform.localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, x);
        }
    }
}
