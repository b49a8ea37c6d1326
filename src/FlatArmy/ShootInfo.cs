/*
 * Holds the data of one shot: when and where it was fired, its direction, damage modifier, damage
 * type, weapon slot and an NPC subject.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class ShootInfo
	{
		public float ShootTime { get; set; }
		public Vector2 Position { get; set; }
		public Vector2 Direction { get; set; }
		public float DamageMod { get; set; }
		public DamageTypeEnum DamageType { get; set; }
		public WeaponSlotEnum WeaponSlot { get; set;}
		public NpcPlayer Subject { get; set; }
	}
}
