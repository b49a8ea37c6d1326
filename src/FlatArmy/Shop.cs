/*
 * Describes shop offers and in-app purchase entries: a shop item carries its type, price, currency
 * and discount and finds its icon by key, and an in-app purchase fills itself from a server XML
 * node's attributes.
 */
using System.Xml;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public enum PurchaseType
    {
        Chest,
        Tags,
        RandomPart,
        Premium
    }

    /// <summary>
    /// The values of ShopItem.SaleType.
    /// </summary>
    public static class PurchaseSaleType
    {
        public const int RandomChest = 0;
        public const int DefinedChest = 1;
    }

    public class ShopItem
    {
        public PurchaseType ItemType { get; set; }
        public int SaleType { get; set; }
        public int Custom { get; set; }
        public int Value { get; set; }
        public int ValueType { get; set; }
        public int Discount { get; set; }
        public CurrencyEnum Currency { get; set; }
        public int Price { get; set; }
        public int Id { get; set; }
        public string Key { get; set; }
        public int TimePressIndex { get; set; }

        public Sprite Icon {
            // The sprite is loaded from Resources on each read, and a missing texture gives null.
            get { return Resources.Load<Sprite>("Textures/Shop/" + Key); }
        }
    }

    public class ShopItemSpecialChest : ShopItem
    {
    }

    public class InApplicationPurchase
    {
        public int Id { get; private set; }
        public string Key { get; private set; }
        public int Amount { get; private set; }

        public void Load(XmlNode node)
        {
            // A missing attribute leaves Id and Amount at 0 and Key at null.
            Id = node.GetAttrInt("id");
            Key = node.GetAttrStr("key");
            Amount = node.GetAttrInt("amount");
        }
    }
}
