/*
 * Trigger on a big stone. For an object on the Interactive layer with a BigStoneHit, it restarts
 * the object's first child by switching it off and then on. For a player object with a DamageBody,
 * it deals 10 Accident damage with no attacker, directed from the stone's position toward the
 * collider's center.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class BigStoneBehaviour : MonoBehaviour
    {
        void OnTriggerEnter(Collider other)
        {
            var obj = other.gameObject;

            if (Helper.IsOnLayer(obj, LayerEnum.Interactive))
            {
                var stoneHit = obj.GetComponent<BigStoneHit>();
                if (stoneHit != null)
                {
                    stoneHit.Switch(false);
                    stoneHit.Switch(true);
                }
            }

            if (Helper.IsOnLayer(obj, LayerEnum.Player))
            {
                var direction = (other.bounds.center - transform.position).normalized;

                var damage = obj.GetComponent<DamageBody>();
                if (damage != null)
                {
                    damage.Player.TakeDamage(null, direction, 10, DamageTypeEnum.Accident);
                }
            }
        }
    }
}
