using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// A player of the match: health goes down by the damage it takes, and it dies at zero.
    /// </summary>
    public class BasePlayer
    {
        public BasePlayer(float health = 100f)
        {
            Health = health;
            Alive = true;
        }

        public bool Alive { get; private set; }
        public float Health { get; private set; }
        public Vector3 Position { get; set; }
        public int Team { get; set; }
        public BasePlayer LastAttacker { get; private set; }
        public Vector3 LastHitDirection { get; private set; }

        public void TakeDamage(BasePlayer attacker, Vector3 direction, float damage, DamageTypeEnum type)
        {
            if (!Alive)
            {
                return;
            }
            LastAttacker = attacker;
            LastHitDirection = direction;
            Health = Mathf.Max(0, Health - damage);
            Alive = Health > 0;
        }
    }

    public class LocalPlayer : BasePlayer
    {
        public int Score { get; private set; }

        public void IncScore()
        {
            Score++;
        }
    }

    public class NpcPlayer : BasePlayer
    {
    }

    /// <summary>
    /// The body a player shows on screen.
    /// </summary>
    public class AvatarBase : MonoBehaviour
    {
        public BasePlayer Player { get; set; }
    }

    /// <summary>
    /// A part of a body that takes hits for its player.
    /// </summary>
    public class DamageBody : MonoBehaviour
    {
        public BasePlayer Player { get; set; }
    }

    /// <summary>
    /// The local player's body on screen.
    /// </summary>
    public class Soul : MonoBehaviour
    {
        public static Soul Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
        }
    }

    public class RagdollPrefabInfo : MonoBehaviour
    {
    }

    public class BodyRagdoll : MonoBehaviour
    {
    }
}
