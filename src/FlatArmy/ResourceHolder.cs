/*
 * A scene component that exposes the prefabs and ragdoll setups assigned to it through a static
 * Instance. Awake sets Instance, so it stays null until some instance has awoken, and the most
 * recently awoken instance replaces any earlier one.
 */
namespace DalriVex.FlatArmy {
    using UnityEngine;
    
    public class ResourceHolder: MonoBehaviour {
        /// <summary>
        /// Ссылка на префаб диалогового сообщения
        /// </summary>
        public GameObject MessageBoxPrefab;
        public GameObject SoulPrefab;
        public GameObject ShadowPrefab;
        public GameObject CombatFader;
        public RagdollPrefabInfo SkeletPrefab;
        public RagdollPrefabInfo RagdollPrefab;

        public static ResourceHolder Instance {
            get; protected set;
        }

        private void Awake() {
            Instance = this;
        }
    }
}
