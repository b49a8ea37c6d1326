using System;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The level in play; it is serviced each frame.
    /// </summary>
    public class Level : MonoBehaviour
    {
        public static Level Instance { get; private set; }

        public virtual void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            Service();
        }

        public virtual void Service()
        {
        }

        public virtual void OnDrawGizmos()
        {
        }
    }

    /// <summary>
    /// A pressure plate: raises onCollision as a collider enters (true) or leaves (false) its
    /// trigger.
    /// </summary>
    public class ButtonBehaviour : MonoBehaviour
    {
        public Animation animaButton;

        public event Action<bool, GameObject> onCollision;

        private void OnTriggerEnter(Collider other)
        {
            Raise(true, other);
        }

        private void OnTriggerExit(Collider other)
        {
            Raise(false, other);
        }

        private void Raise(bool entered, Collider other)
        {
            if (onCollision != null)
            {
                onCollision(entered, other.gameObject);
            }
        }
    }

    /// <summary>
    /// A box of the level, relative to its position.
    /// </summary>
    [Serializable]
    public class Voidzone
    {
        public Vector3 center;
        public Vector3 size;
    }
}
