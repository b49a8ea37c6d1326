/*
 * Runs the base gun shot, then takes a Rocket from the bullet pool by BulletId and sets it with
 * the same position, direction, shooter and damage modifier.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class LauncherPrefabInfo : GunPrefabInfo
	{
		public override void Shoot(Vector2 position, Vector2 direction, BasePlayer shooter, PlayerWeaponInstance instance, float damageMod)
		{
			base.Shoot(position, direction, shooter, instance, damageMod);
			var bullet = BulletPool.Instance.GetFreeBullet<Rocket>(BulletId);
			bullet.Set(position, direction, shooter, instance, damageMod);
		}
	}
}
