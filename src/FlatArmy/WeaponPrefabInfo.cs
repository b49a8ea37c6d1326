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
    /// A renderer and the material it had, so either can be swapped and restored.
    /// </summary>
    public class RendererSettings
    {
        public Renderer Renderer { get; set; }
        public Material Material { get; set; }
    }

    /// <summary>
    /// The weapon a player holds in the match.
    /// </summary>
    public class PlayerWeaponInstance
    {
    }

    /// <summary>
    /// A pooled projectile, shown while it flies.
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

    public class GrenadeCharge : Charge
    {
    }

    public class Rocket : Charge
    {
    }
}
