/*
 * Pools effect instances per prefab, keyed by the prefab's instance ID. GetFreeInstance reuses an
 * inactive instance or instantiates a new child of the pool, activates it, and starts a coroutine
 * that deactivates it after its lifetime plus 2 seconds. Deactivation is what makes an instance
 * free again. Init creates the pool object and sets Instance, so it must run before any caller
 * uses Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace DalriVex.FlatArmy
{
    public class EffectPool : MonoBehaviour
    {
        /// <summary>
        /// Lists only grow; instances are deactivated, never removed.
        /// </summary>
        private Dictionary<int, List<EffectInstance>> effectInstancesList;
        private Dictionary<string, GameObject> loadedPrefabs;
        private UnityEngine.Object[] bloodOnWallPrefabs;

        /// <summary>
        /// Holds the Time.time at which the instance was last handed out; the spam check reads it.
        /// </summary>
        private class EffectInstance
        {
            public GameObject instance;
            public float time;

            public EffectInstance(GameObject inst, float t)
            {
                instance = inst;
                time = t;
            }
        }

        public static EffectPool Instance { get; private set; }

        public static void Init()
        {
            var obj = new GameObject("EffectPool");
            EffectPool.Instance = obj.AddComponent<EffectPool>();
        }

        void Awake()
        {
            effectInstancesList = new Dictionary<int, List<EffectInstance>>();
            // Loaded once here; SpawnBloodOnWall picks one of these prefabs at random on each
            // call.
            bloodOnWallPrefabs = Resources.LoadAll("Effects/projectors/blood_on_wall", typeof(GameObject));
            loadedPrefabs = new Dictionary<string, GameObject>();
        }

        public void DisableAll()
        {
            // Pending auto-disables are dropped, so they cannot hide an instance reused later.
            StopAllCoroutines();
            foreach (var list in effectInstancesList)
            {
                foreach (var effect in list.Value)
                {
                    effect.instance.SetActive(false);
                }
            }
        }

        void Update()
        {

        }

        public void SpawnBloodOnWall(Vector2 position)
        {
            // Blood splashes are skipped during the first 3 seconds after a level loads.
            if (Time.timeSinceLevelLoad < 3)
            {
                return;
            }
            var go = Helper.GetRandomValue(bloodOnWallPrefabs) as GameObject;

            // Wall blood is placed at depth z = 6.
            Instance.SpawnProjectorNoSpam(go, new Vector3(position.x, position.y, 6));
        }

        public void SpawnProjectorNoSpam(GameObject prefab, Vector3 position)
        {
            var id = prefab.GetInstanceID();
            // Skips the spawn when an active instance of the same prefab lies within 0.5 units and
            // was handed out less than 0.5 seconds ago.
            if (effectInstancesList.ContainsKey(id) && effectInstancesList[id].Any(o => 
                    o.instance.activeSelf && 
                    Vector3.Distance(o.instance.transform.position, position) < 0.5f && 
                    Time.time - o.time < 0.5f))
            {
                return;
            }

            var go = GetFreeInstance(prefab);

            go.transform.position = position;
            // Each projector gets a random spin about the z axis.
            go.transform.rotation = Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.value * 360f));
        }

        public GameObject GetFreeInstance(GameObject prefab)
        {
            var id = prefab.GetInstanceID();
            if (!effectInstancesList.ContainsKey(id))
            {
                effectInstancesList[id] = new List<EffectInstance>();
            }

            // Takes the first inactive instance; if there is none, a new one is instantiated and
            // kept.
            var freeInstance = effectInstancesList[id].FirstOrDefault(o => !o.instance.activeSelf);
            if (freeInstance == null)
            {
                freeInstance = new EffectInstance(Instantiate(prefab), Time.time);
                freeInstance.instance.transform.SetParentClear(transform);
                effectInstancesList[id].Add(freeInstance);
            }

            // The timestamp is refreshed on reuse too, so the spam check measures from the latest
            // spawn.
            freeInstance.time = Time.time;
            freeInstance.instance.SetActive(true);

            // Lifetime is 3 seconds, or the longest ProjectorBehaviour lifetime among the
            // children; with the default, the instance is disabled after 5 seconds.
            var lifetime = 3f;
            var projectorBehaviours = freeInstance.instance.GetComponentsInChildren<ProjectorBehaviour>();
            if (projectorBehaviours.Count() > 0)
            {
                lifetime = projectorBehaviours.Max(o => o.lifetime);
            }
            StartCoroutine(AutoDisable(freeInstance.instance, lifetime));

            return freeInstance.instance;
        }

        private IEnumerator AutoDisable(GameObject obj, float duration)
        {
            yield return new WaitForSeconds(duration + 2);

            obj.SetActive(false);
        }

        /// <summary>
        /// Caches Resources.Load results by name; a name that loads nothing is cached as null as
        /// well.
        /// </summary>
        public GameObject LoadPrefab(string prefabName)
        {
            if (!loadedPrefabs.ContainsKey(prefabName))
            {
                loadedPrefabs[prefabName] = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
            }

            return loadedPrefabs[prefabName];
        }
    }
}
