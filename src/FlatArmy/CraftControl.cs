using System.Linq;

namespace DalriVex.FlatArmy
{
    public static class CraftControl
    {
        /// <summary>
        /// Whether the character holds the parts a craft of that kind takes: one of each part
        /// subtype of the kind and the common parts, of the rarity.
        /// </summary>
        public static bool CanCraftWithMoney(Rarity rarity, bool isWeapons)
        {
            return InventoryItem.CraftParts(rarity, isWeapons).All(o => CharacterData.Instance.GetInventoryItemsAmount(o) >= 1);
        }
    }
}
