using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The behaviour on a weapon's prefab: its renderers and its shot.
    /// </summary>
    public class WeaponPrefabInfo : MonoBehaviour
    {
        public List<RendererSettings> Renderers { get; protected set; }

        protected virtual void Awake()
        {
        }

        public virtual void Shoot(Vector2 position, Vector2 direction, BasePlayer shooter, PlayerWeaponInstance instance, float damageMod)
        {
        }
    }

    /// <summary>
    /// A RendererInfo filled in after it is made.
    /// </summary>
    public class RendererSettings : RendererInfo
    {
        public RendererSettings() : base(null, null)
        {
        }
    }

    /// <summary>
    /// The weapon a player holds in the match.
    /// </summary>
    public class PlayerWeaponInstance
    {
    }

    /// <summary>
    /// A pooled projectile, shown while it flies; an ended one is hidden, so the pool hands it
    /// out again.
    /// </summary>
    public class Charge : MonoBehaviour
    {
        public bool Visible
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        public Vector2 Direction { get; private set; }
        public BasePlayer Shooter { get; private set; }
        public float DamageMod { get; private set; }

        /// <summary>
        /// Launches the projectile from the position along the direction.
        /// </summary>
        public void Set(Vector2 position, Vector2 direction, BasePlayer shooter, PlayerWeaponInstance instance, float damageMod)
        {
            transform.position = position;
            Direction = direction;
            Shooter = shooter;
            DamageMod = damageMod;
            Visible = true;
        }
    }

    /// <summary>
    /// Lit when it shows; it ends when the fuse runs out.
    /// </summary>
    public class GrenadeCharge : Charge
    {
        public float fuse = 3f;

        private float lit;

        void OnEnable()
        {
            lit = Time.time;
        }

        void Update()
        {
            if (Time.time - lit >= fuse)
            {
                Visible = false;
            }
        }
    }

    /// <summary>
    /// Ends when it touches anything but its shooter's body.
    /// </summary>
    public class Rocket : Charge
    {
        void OnTriggerEnter(Collider other)
        {
            var body = other.GetComponent<DamageBody>();
            if (body == null || body.Player != Shooter)
            {
                Visible = false;
            }
        }
    }
}
