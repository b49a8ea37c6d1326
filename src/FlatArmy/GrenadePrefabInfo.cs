/*
 * Shoots by taking a GrenadeCharge from the bullet pool at id 0 and aiming it; base.Shoot is not
 * called.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class GrenadePrefabInfo : GunPrefabInfo
	{
		public override void Shoot(Vector2 position, Vector2 direction, BasePlayer shooter, PlayerWeaponInstance instance, float damageMod)
		{
			var bullet = BulletPool.Instance.GetFreeBullet<GrenadeCharge>(0);
			bullet.Set(position, direction, shooter, instance, damageMod);
		}
	}
}
