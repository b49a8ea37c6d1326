/*
 * Jet flame effect. SetPower sets the particle start size to the power and activates the object
 * when power is above 0.1. Update deactivates the object once power has dropped to 0.1 or below.
 * Awake zeroes the sizes, turns emission on and starts the object deactivated.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DalriVex.FlatArmy
{
    public class Jetpack : MonoBehaviour
    {
        private Rigidbody forceTarget;

        private List<ParticleSystem> particles;

        private bool isActive;

        void Awake()
        {
            particles = GetComponentsInChildren<ParticleSystem>().ToList();
            foreach (var item in particles)
            {
                item.startSize = 0;
                var em = item.emission;
                em.enabled = true;
            }
            gameObject.SetActive(false);
        }

        void Update()
        {
            // Update runs only while the object is active, so the object hides itself here.
            if (!isActive && gameObject.activeSelf)
            {
                gameObject.SetActive(false);
            }

        }

        public void SetPower(float power)
        {
            // Power of 0.1 or below counts as off.
            isActive = power > 0.1f;
            if (isActive)
            {
                foreach (var item in particles)
                {
                    item.startSize = power;
                }

                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
            }

        }

    }

}
