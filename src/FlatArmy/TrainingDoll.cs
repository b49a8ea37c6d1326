/*
 * A target dummy that plays an idle animation until hit. It absorbs five hits, or one grenade hit,
 * and then turns from an animated, kinematic body into a physics ragdoll pushed by the blow. A
 * kill scores only when a local player dealt it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class TrainingDoll : MonoBehaviour
    {
        private Rigidbody rigidBody;

        private Animation anima;
        private List<Rigidbody> bones;

        /// <summary>
        /// Hits remaining: each non-grenade hit removes one, so the fifth hit kills, while a
        /// grenade sets it to zero at once.
        /// </summary>
        private int life = 5;

        public bool Alive { get; set; }

        // Use this for initialization
        void Awake()
        {
            GetComponent<Collider>().enabled = true;
            rigidBody = gameObject.GetComponent<Rigidbody>();
            rigidBody.useGravity = false;
            rigidBody.isKinematic = true;

            rigidBody.drag = 0.5f;
            rigidBody.interpolation = RigidbodyInterpolation.Interpolate;
            rigidBody.collisionDetectionMode = CollisionDetectionMode.Continuous;
            rigidBody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;

            anima = gameObject.GetComponentInChildren<Animation>(true);
            // The damage clip sits on layer 2, above idle on layer 1, so it overrides idle while
            // playing and idle shows again afterwards.
            anima["maniken_take_damage"].speed = 4;
            anima["maniken_no_weapon_idle"].layer = 1;
            anima["maniken_take_damage"].layer = 2;
            anima.Play("maniken_no_weapon_idle");
            anima.enabled = true;

            // This also catches the root's own rigidbody, and all of them stay kinematic so the
            // animation drives the body until death.
            bones = transform.GetComponentsInChildren<Rigidbody>().ToList();
            bones.ForEach(o => { o.isKinematic = true; });
            Alive = true;
        }

        public void TakeDamage(BasePlayer damager, Vector3 direction, float damage, DamageTypeEnum damageType, BodyPartEnum bodyPart, int StuffWeaponId)
        {
            // Dead dolls ignore further hits, so score is awarded at most once.
            if (!Alive)
                return;
            anima.Play("maniken_take_damage");

            if (damageType == DamageTypeEnum.HandGrenade)
            {
                life = 0;
            }
            else
            {
                --life;
            }

            if (life <= 0)
            {
                Alive = false;
                // The cast yields null for any other kind of damager, which then earns nothing.
                var player = damager as LocalPlayer;
                if (player != null)
                {
                    player.IncScore();
                }
                bones.ForEach(o => { o.isKinematic = false; });
                // The loop above also released the root, so it is made kinematic again and only
                // the child bones fall.
                rigidBody.isKinematic = true;
                GetComponent<Collider>().enabled = false;
                anima.Stop();
                anima.enabled = false;
                foreach (var rb in this.GetComponentsInChildren<BodyRagdoll>())
                {
                    // Grenades use direction as an explosion centre half a unit lower, while other
                    // damage applies an impulse of ten times direction.
                    if (damageType == DamageTypeEnum.HandGrenade)
                    {
                        rb.GetComponent<Rigidbody>().AddExplosionForce(500, (direction - Vector3.up * 0.5f), 1);

                    }
                    else
                    {
                        rb.GetComponent<Rigidbody>().AddForce(direction * 10, ForceMode.Impulse);
                    }
                }
            }
        }
    }
}
