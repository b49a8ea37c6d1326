using UnityEngine;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// The behaviour on a weapon's prefab.
    /// </summary>
    public class WeaponPrefabInfo : MonoBehaviour
    {
    }
}
