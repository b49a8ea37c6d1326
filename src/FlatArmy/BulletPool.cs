/*
 * Pools Charge components by bullet id under one GameObject created by Init. GetFreeBullet reuses
 * a charge whose Visible is false. Otherwise it instantiates the Resources prefab
 * "Bullets/{id}/prefab", parents it to the pool, and adds T.
 */
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

namespace DalriVex.FlatArmy
{
	public class BulletPool : MonoBehaviour
	{
		public static BulletPool Instance
		{
			get;
			private set;
		}

		Dictionary<int, List<Charge>> pool = null;

		public static void Init ()
		{
			var go = new GameObject("BulletPool");
			Instance = go.AddComponent<BulletPool>();
		}
	
		void Awake ()
		{
			pool = new Dictionary<int, List<Charge>> ();
		}

		public T GetFreeBullet<T>(int bulletId) where T: Charge
		{
			if (!pool.ContainsKey (bulletId)) {
				pool.Add (bulletId, new List<Charge>());
			}

			var list = pool [bulletId];
			var free = list.Where (b => b.Visible == false);
			if (free.Count () == 0) {
				var go = Instantiate (Resources.Load (string.Format("Bullets/{0}/prefab", bulletId)) as GameObject);
				go.transform.parent = transform;
				var charge = go.AddComponent<T> ();
				list.Add (charge);
				return charge;
			}
		
		
			// "as T" gives null if the free charge stored under this id is a different Charge
			// type.
			return free.First() as T;
		}
	}
}
