// Stand-in for the Unity engine's physics and animation components: plain holders of their
// settings and of what they were told (forces, played clips, emission). No simulation runs; a
// test or run stands for the engine's triggers through GameObject.SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;
    }

    public class Collider : Component
    {
        public bool enabled = true;

        public Bounds bounds
        {
            // Gives the transform's position and local scale, whatever the collider's shape; in
            // Unity, bounds are the collider's box in world space.
            get { return new Bounds { center = transform.position, size = transform.localScale }; }
        }
    }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public enum CollisionDetectionMode { Discrete, Continuous }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionZ = 8,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public bool isKinematic;
        public float drag;
        public RigidbodyInterpolation interpolation;
        public CollisionDetectionMode collisionDetectionMode;
        public RigidbodyConstraints constraints;

        /// <summary>
        /// The forces applied, as (force, position) pairs; a plain force has no position.
        /// </summary>
        public readonly List<KeyValuePair<Vector3, Vector3?>> Forces = new List<KeyValuePair<Vector3, Vector3?>>();

        /// <summary>
        /// Only records the force and ignores the mode; Unity changes the body's velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            Forces.Add(new KeyValuePair<Vector3, Vector3?>(force, null));
        }

        /// <summary>
        /// Radius and distance are ignored here; in Unity the force falls off with distance and is
        /// zero beyond the radius.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
        {
            Forces.Add(new KeyValuePair<Vector3, Vector3?>((transform.position - explosionPosition).normalized * explosionForce, explosionPosition));
        }
    }

    public class AnimationState
    {
        public float speed = 1f;
        public int layer;
    }

    /// <summary>
    /// Holds its states by clip name and the clips played, in order.
    /// </summary>
    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public readonly List<string> Played = new List<string>();

        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    states[name] = state;
                }
                return state;
            }
        }

        /// <summary>
        /// Always gives true, for any name; Unity gives false for a clip it does not have.
        /// </summary>
        public bool Play(string animation)
        {
            Played.Add(animation);
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class ParticleSystem : Component
    {
        public float startSize = 1f;
        internal bool emitting = true;

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.emitting; }
                set { system.emitting = value; }
            }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
