/*
 * Saves the current character as one XML string for the web server and rebuilds a character from
 * such a string. Serialize writes root attributes, one element per currency, part and owned item,
 * and an equipped element holding list indexes. Load reads the same shape, fills the armory with
 * the items in document order and only then restores the equipped sets by index. ToText and
 * FromText keep numbers and dates culture-invariant, so the text reads back the same on any
 * locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Writes the character's persisted state (its [SaveValue] fields, level, nickname and Elo,
    /// currencies, parts, owned items and the equipped indexes) as XML for the web server, and
    /// reads it back.
    /// </summary>
    public class CharacterDataManager
    {
        public void NeedSave(bool forcePush)
        {
            // The serialized text, the character and the forcePush flag all go to
            // WebClient.SendSavedData, so CharacterData.Instance must already be set.
            WebClient.SendSavedData(Serialize(CharacterData.Instance), CharacterData.Instance, forcePush);
        }

        public static string Serialize(CharacterData character)
        {
            var root = new XElement("character",
                new XAttribute("level", character.Level),
                new XAttribute("nickname", character.Nickname),
                new XAttribute("elo", ToText(character.Rating.Elo.Value)));
            // Each [SaveValue] field, including those declared on base classes, becomes an
            // attribute named after the field.
            foreach (FieldInfo field in BaseSaveObject.SaveFields(typeof(CharacterData)))
            {
                root.Add(new XAttribute(field.Name, ToText(field.GetValue(character))));
            }
            // Every currency value is written, including those at zero.
            foreach (CurrencyEnum type in Helper.GetEnumValues<CurrencyEnum>())
            {
                root.Add(new XElement("currency", new XAttribute("type", type), new XAttribute("amount", character.GetCurrency(type))));
            }
            foreach (InventoryItem part in character.InventoryItems)
            {
                root.Add(new XElement("part", new XAttribute("type", part.ItemType), new XAttribute("subtype", part.ItemSubtype),
                    new XAttribute("rarity", part.Rarity), new XAttribute("amount", part.Amount)));
            }
            Armory armory = character.ArmoryInfo;
            // Weapons come before armors, and each list keeps the armory's order, which is the
            // order Load passes back to SetItems.
            foreach (BaseSaveObject item in armory.Weapons.Cast<BaseSaveObject>().Concat(armory.Armors))
            {
                var info = new SerializationInfo(item.GetType(), new FormatterConverter());
                item.GetObjectData(info, new StreamingContext());
                var element = new XElement(item is WeaponItem ? "weapon" : "armor");
                // Entries are whatever the item's GetObjectData wrote. With BaseSaveObject's
                // version, that is one entry per [SaveValue] field, the same set that LoadItem
                // reads back.
                foreach (SerializationEntry entry in info)
                {
                    element.Add(new XAttribute(entry.Name, ToText(entry.Value)));
                }
                root.Add(element);
            }
            root.Add(new XElement("equipped",
                new XAttribute("weapons", string.Join(",", armory.GetEquipedWeaponsIndexes())),
                new XAttribute("armors", string.Join(",", armory.GetEquipedArmorIndexes()))));
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// The character from a load reply: the saved XML is the text of its data element.
        /// </summary>
        public static CharacterData Load(XmlNode resultNode)
        {
            XElement root = XElement.Parse(resultNode["data"].InnerText);
            var character = new CharacterData
            {
                Level = (int)root.Attribute("level"),
                Nickname = (string)root.Attribute("nickname")
            };
            character.Rating.Elo = (float)FromText((string)root.Attribute("elo"), typeof(float));
            foreach (FieldInfo field in BaseSaveObject.SaveFields(typeof(CharacterData)))
            {
                field.SetValue(character, FromText((string)root.Attribute(field.Name), field.FieldType));
            }
            foreach (XElement currency in root.Elements("currency"))
            {
                // ChangeCurrency adds to a new character's starting zero, so a duplicated currency
                // element is summed.
                character.ChangeCurrency((CurrencyEnum)Enum.Parse(typeof(CurrencyEnum), (string)currency.Attribute("type")), (int)currency.Attribute("amount"));
            }
            foreach (XElement part in root.Elements("part"))
            {
                // Parts go through the stacking path, so two elements with the same type, subtype
                // and rarity merge into one stack.
                character.ChangeInventoryItemsAmount(new InventoryItem(
                    (Rarity)Enum.Parse(typeof(Rarity), (string)part.Attribute("rarity")),
                    (InventoryItem.InventoryItemTypeEnum)Enum.Parse(typeof(InventoryItem.InventoryItemTypeEnum), (string)part.Attribute("type")),
                    (int)part.Attribute("subtype")) { Amount = (int)part.Attribute("amount") });
            }
            CharacterData.Instance = character;
            // Instance points at the new character before its armory is filled. The items are set
            // first, in document order, and the equipped indexes are restored afterwards.
            character.ArmoryInfo.SetItems(root.Elements("weapon").Select(e => LoadItem<WeaponItem>(e)).ToList(), root.Elements("armor").Select(e => LoadItem<ArmorItem>(e)).ToList());
            XElement equipped = root.Element("equipped");
            character.ArmoryInfo.RestoreEquippedItems(Indexes(equipped, "weapons"), Indexes(equipped, "armors"));
            return character;
        }

        private static T LoadItem<T>(XElement element)
        {
            var info = new SerializationInfo(typeof(T), new FormatterConverter());
            foreach (FieldInfo field in BaseSaveObject.SaveFields(typeof(T)))
            {
                info.AddValue(field.Name, FromText((string)element.Attribute(field.Name), field.FieldType), field.FieldType);
            }
            // T needs a constructor of its own, public or not, that takes a SerializationInfo and
            // a StreamingContext; Activator does not fall back to a base class's constructor.
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { info, new StreamingContext() }, null);
        }

        private static int[] Indexes(XElement equipped, string name)
        {
            // An empty attribute gives an empty array, and "0,2" gives {0, 2}.
            return ((string)equipped.Attribute(name)).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
        }

        private static string ToText(object value)
        {
            // A DateTime uses the round-trip "o" format so that its kind is kept; a null value
            // becomes an empty string.
            return value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static object FromText(string text, Type type)
        {
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            // An absent attribute arrives as null, which ChangeType returns as null for a string
            // field and rejects for a value type. An empty string written for a null string field
            // comes back as empty, not null.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
