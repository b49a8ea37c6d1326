/*
 * Sets up a gun prefab. On Awake it hides the muzzle flare renderers and records every other
 * renderer, with its shared material, into Renderers. Shoot passes straight to WeaponPrefabInfo.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

namespace DalriVex.FlatArmy
{
	public class GunPrefabInfo : WeaponPrefabInfo
	{
		public int BulletId;
		public Transform LaserRay;
		
		public GameObject RicochetEffectPrefab;
		
		public Renderer[] flares;
		public Vector2 barrel;
		
		protected override void Awake()
		{
			// Flares start hidden; an unset array becomes empty so that the Contains filter below
			// can run.
			if (flares != null)
			{
				foreach(var flare in flares)
				{
					flare.enabled = false;
				}
			}
			else
			{
				flares = new Renderer[0];
			}
			
			Renderers = new List<RendererSettings>();
			var childRens = GetComponentsInChildren<Renderer>();
			if (childRens != null && childRens.Length > 0)
			{
				// Flare renderers are excluded, so only the gun body is recorded with its
				// material.
				Renderers.AddRange(childRens.Where(o => !flares.Contains(o)).Select(o => new RendererSettings() {Renderer = o, Material = o.sharedMaterial} ));
			}
			if (GetComponent<Renderer>() != null)
			{
				Renderers.Add(new RendererSettings() {Renderer = GetComponent<Renderer>(), Material = GetComponent<Renderer>().sharedMaterial});
			}
		}
		
		public override void Shoot(Vector2 position, Vector2 direction, BasePlayer shooter, PlayerWeaponInstance instance, float damageMod)
		{
			base.Shoot(position, direction, shooter, instance, damageMod);
		}
	}
}
