/*
 * Builds the game's item and content catalogue from an XML stuff node and a few text assets, then
 * publishes the default game type and map selections to Main.Instance.Data. Init creates a single
 * shared StuffManager and runs Load once. Load fills every catalogue list in a fixed order, adds
 * built-in entries (a grenade and two maps) alongside the XML ones, and keeps only weapons and
 * armors whose keys appear in hard-coded lists. The last step reads Instance.Maps, so Load depends
 * on Init having assigned Instance first. StuffPerk and StuffWeapon hold parsed rows and build
 * localized text or load Unity resources on demand; Achievements holds achievement ID constants.
 */
using System;
using System.Collections.Generic;
using UniLinq;
using UnityEngine;
using XmlNode = System.Xml.XmlNode;
using Debug = UnityEngine.Debug;

namespace DalriVex.FlatArmy
{
    /// <summary>
    /// Holds the parsed catalogue; every list is replaced wholesale by Load rather than updated in
    /// place.
    /// </summary>
    public class StuffManager
    {
        /// <summary>
        /// Set by Init before Load runs, because Load itself reads Instance.Maps when picking the
        /// default map.
        /// </summary>
        public static StuffManager Instance { get; private set; }
        /// <summary>
        /// True only after Load reaches its end with at least one armor and one weapon. Weapons
        /// always holds the built-in grenade, so in practice this is false exactly when no armor
        /// key passed the filter.
        /// </summary>
        public bool IsReady { get; private set; }

        /// <summary>
        /// Only the first call creates and loads the manager; later calls ignore their node. If
        /// Load throws, Instance stays assigned with IsReady false, and further Init calls will not
        /// retry.
        /// </summary>
        public static void Init(XmlNode stuffNode)
        {
            if (Instance == null)
            {
                Instance = new StuffManager();
                Instance.Load(stuffNode);
            }
        }

        /// <summary>
        /// Keyed by the lowercased text asset name, with each value holding the asset's non-empty
        /// lines.
        /// </summary>
        Dictionary<string, string[]> privacyPolicy, termsOfUse;

        public List<StuffWeapon> Weapons { get; private set; }
        public List<StuffArmor> Armors { get; private set; }
        public WeaponItem ClasterPart { get; private set; }
        /// <summary>
        /// Stays null, not empty, when the XML has no elo_rewards node, because it is only created
        /// inside that branch.
        /// </summary>
        public List<LadderScore> LadderScores { get; private set; }
        public List<BalanceRecord> BalanceList { get; private set; }
        public List<ShopItem> Sales { get; private set; }
        public List<InApplicationPurchase> IAPs { get; private set; }
        public List<StuffPerk> Perks { get; private set; }
        public List<Map> Maps { get; private set; }
        public List<GameTypeInfo> GameTypes { get; private set; }

        /// <summary>
        /// Linear search over BalanceList; returns the type's default value when no record has that
        /// level.
        /// </summary>
        public BalanceRecord GetBalanceInfo(int level)
        {
            return BalanceList.FirstOrDefault(o => o.Level == level);
        }

        /// <summary>
        /// Looks up the current language as given, and since the keys are lowercased, a language
        /// string with capitals falls back too. An asset named english (any case) must exist, or
        /// the fallback indexer throws KeyNotFoundException.
        /// </summary>
        public string[] PrivacyPolicy
        {
            get { return privacyPolicy.ContainsKey(L.Localization.CurrentLanguage) ? privacyPolicy[L.Localization.CurrentLanguage] : privacyPolicy["english"];}
        }

        /// <summary>
        /// Same lookup and english fallback as PrivacyPolicy, over the terms-of-use assets.
        /// </summary>
        public string[] TermsOfUse
        {
            get { return termsOfUse.ContainsKey(L.Localization.CurrentLanguage) ? termsOfUse[L.Localization.CurrentLanguage] : termsOfUse["english"];}
        }

        /// <summary>
        /// Steps run in order: legal texts, game types, perks, balance, weapons, armors, maps,
        /// sales, IAPs, ladder rewards, then the default selections. Missing XML sections leave
        /// their lists empty, except LadderScores.
        /// </summary>
        public void Load(XmlNode stuffNode)
        {
            privacyPolicy = new Dictionary<string, string[]>();
            // Splitting only on "\r\n" means a file using bare "\n" endings becomes a single
            // entry; RemoveEmptyEntries drops blank lines. Two assets whose names differ only in
            // case make Dictionary.Add throw.
            foreach (var textAsset in Resources.LoadAll("Text/PrivacyPolicy").Select(o => o as TextAsset))
                privacyPolicy.Add(textAsset.name.ToLower(), textAsset.text.Split(new [] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            termsOfUse = new Dictionary<string, string[]>();
            foreach (var textAsset in Resources.LoadAll("Text/TermsOfUse").Select(o => o as TextAsset))
                termsOfUse.Add(textAsset.name.ToLower(), textAsset.text.Split(new [] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
            
            // Creates four entries, for i = 1 to 4, casting i straight to the game type enum.
            // SelectorKey follows the same number, so i = 3 yields "game_type_3".
            GameTypes = new List<GameTypeInfo>();
            for (var i = 1; i < 5; ++i) {
                GameTypes.Add(new GameTypeInfo {
                    SelectorKey = "game_type_" + i,
                    Type = (GameRoom.GameTypeEnum)i, 
                    GivesExp = true,
                    GivesElo = true,
                    GivesChestsKeys = true
                });
            }
            
            // Each child node becomes one perk; attributes are read by name, so node order in the
            // XML does not matter after the sort below.
            Perks = new List<StuffPerk>();
            if (stuffNode["perks"] != null) {
                foreach (XmlNode node in stuffNode["perks"].ChildNodes)
                    Perks.Add(new StuffPerk {
                        Id = node.GetAttrInt("id"),
                        Cost = node.GetAttrInt("cost"),
                        RequiredLevel = node.GetAttrInt("required_level"),
                        MaxPerkLevel = node.GetAttrInt("max_perk_level"),
                        Value1 = node.GetAttrFloat("value1"),
                        Value2 = node.GetAttrFloat("value2")
                    });
                // The sort makes Perks ordered by Id regardless of XML order; OrderBy is stable,
                // so equal Ids keep their file order.
                Perks = Perks.OrderBy(o => o.Id).ToList();
            }

            BalanceList = new List<BalanceRecord>();
            if (stuffNode["balance"] != null) {
                foreach (XmlNode node in stuffNode["balance"].ChildNodes) {
                    var record = new BalanceRecord();
                    record.Armor = new Interval(node.GetAttrFloat("armor_max"), node.GetAttrFloat("armor_min"));
                    record.DPS = new Interval(node.GetAttrFloat("dps_max"), node.GetAttrFloat("dps_min"));
                    record.Level = node.GetAttrInt("level");
                    record.Health = node.GetAttrFloat("base_hp");
                    // Index 0 and 1 of the per-level tables match the "0" and "1" suffixes of the
                    // attribute names.
                    record.CurrencyForLevel[0].Add(CurrencyEnum.Tags, node.GetAttrFloat("tags0"));
                    record.CurrencyForLevel[1].Add(CurrencyEnum.Tags, node.GetAttrFloat("tags1"));
                    record.CurrencyForLevel[0].Add(CurrencyEnum.Gold, node.GetAttrFloat("gold0"));
                    record.CurrencyForLevel[1].Add(CurrencyEnum.Gold, node.GetAttrFloat("gold1"));
                    // Attribute names are built from each Rarity member's lowercased name plus the
                    // suffix, so every Rarity value needs matching attributes in the node.
                    foreach (var value in Helper.GetEnumValues<Rarity>()) {
                        record.PartsForLevel[0].Add(value, node.GetAttrFloat(value.ToString().ToLower() + "0"));
                        record.PartsForLevel[1].Add(value, node.GetAttrFloat(value.ToString().ToLower() + "1"));
                    }
                    record.BaseUpgradePrice = node.GetAttrInt("base_upgrade_price");
                    // Upgrade prices scale with both rarity and step: prices[i] = (rarity + 1) *
                    // base * (i + 1). For base 100 and a rarity whose integer value is 2, the
                    // prices are 300, 600 and 900, and the second argument is 300.
                    foreach (var r in Helper.GetEnumValues<Rarity>()) {
                        var prices = new int[3];
                        for (var i = 0; i < prices.Length; ++i)
                            prices[i] = ((int)r + 1) * record.BaseUpgradePrice * (i + 1);
                        record.RarityData[r] = new BalanceRecord.RarityInfo(prices,
                            record.BaseUpgradePrice * ((int)r + 1));
                    }
                    BalanceList.Add(record);
                }
                
                // Re-sorting by Level leaves the list ordered even if the XML rows are shuffled.
                BalanceList = BalanceList.OrderBy(o => o.Level).ToList();
            }

            Weapons = new List<StuffWeapon>();
            // Built in code rather than read from XML, and always the first entry in Weapons. It
            // is the only weapon given a FixedDamage; every XML weapon keeps the NaN set by the
            // constructor.
            var grenade = new StuffWeapon();
            grenade.StuffId = -10;
            grenade.Key = "frag_grenade";
            grenade.DamageType = DamageTypeEnum.HandGrenade;
            grenade.Slot = WeaponSlotEnum.Grenade;
            grenade.BulletMass = 10;
            grenade.BulletSpeed = 10;
            grenade.Custom = 1.5f;
            grenade.FixedDamage = 1f;
            grenade.RateOfFireInterval = new Interval(1f, 1f);
            grenade.LevelInterval = new Interval(0, 99);
            Weapons.Add(grenade);

            if (stuffNode["weapons"] != null) {
                // Only nodes whose key appears here are kept, and order in this array has no
                // effect. Contains is a linear scan per node. A weapon node keyed frag_grenade
                // also passes and is added after the built-in grenade.
                var enabledKeys = new[] {
                    "melee7",
                    "melee9",
                    "shotgun9",
                    "exclusive_weapon_tier_1",
                    "rifle4",
                    "rifle_premium_3",
                    "rifle7",
                    "launcher5",
                    "sniperrifle_premium_1",
                    "sniperrifle2",
                    "shotgun5",
                    "sniperrifle3",
                    "melee8",
                    "sniperrifle6",
                    "sniperrifle1",
                    "exclusive_weapon_tier_5",
                    "exclusive_weapon_tier_3",
                    "_zombie_range",
                    "rifle3",
                    "launcher8",
                    "rifle2",
                    "melee_premium_2",
                    "shotgun1",
                    "rifle5",
                    "shotgun2",
                    "rifle9",
                    "launcher1",
                    "shotgun_premium_2",
                    "melee_premium_1",
                    "sniperrifle9",
                    "melee3",
                    "sniperrifle_premium_2",
                    "shotgun8",
                    "shotgun4",
                    "rifle8",
                    "melee5",
                    "rifle10",
                    "rifle6",
                    "_claw",
                    "rifle1",
                    "launcher10",
                    "launcher_premium_1",
                    "launcher7",
                    "sniperrifle8",
                    "launcher4",
                    "launcher2",
                    "launcher6",
                    "shotgun3",
                    "launcher3",
                    "launcher9",
                    "rifle_premium_2",
                    "melee2",
                    "melee_premium_3",
                    "sniperrifle10",
                    "shotgun_premium_3",
                    "frag_grenade",
                    "shotgun6",
                    "rifle11",
                    "sniperrifle7",
                    "exclusive_weapon_tier_2",
                    "shotgun_premium_1",
                    "sniperrifle5",
                    "rifle_premium_1",
                    "launcher_premium_2",
                    "shotgun7",
                    "sniperrifle4",
                    "melee6",
                    "melee1",
                    "exclusive_weapon_tier_4",
                    "melee4" };
                
                foreach (XmlNode node in stuffNode["weapons"].ChildNodes) {
                    var weapon = new StuffWeapon();
                    weapon.StuffId = node.GetAttrInt("id");
                    weapon.Key = node.GetAttrStr("key");
                    weapon.Rarity = (Rarity)node.GetAttrInt("rarity");
                    // The byte cast keeps only the low eight bits in an unchecked context, so a
                    // mech of 257 would become 1 before the enum cast.
                    weapon.DamageType = (DamageTypeEnum)(byte)node.GetAttrInt("mech");
                    weapon.LevelInterval = new Interval(node.GetAttrInt("level_min"),
                        node.GetAttrInt("level_max"));
                    weapon.BulletMass = node.GetAttrInt("bullet_mass");
                    weapon.BulletSpeed = node.GetAttrInt("bullet_speed");
                    weapon.Custom = node.GetAttrFloat("custom");
                    // Each bound is 1000 divided by its cooldown attribute, so a cooldown of 250
                    // gives 4 and a cooldown of 500 gives 2.
                    weapon.RateOfFireInterval =
                        new Interval(1000f / node.GetAttrInt("cooldown_min"),
                            1000f / node.GetAttrInt("cooldown_max"));
                    weapon.HeatPerShot = (int)node.GetAttrFloat("heat_per_shot");
                    // Melee goes to the melee slot, HandGrenade to the grenade slot, and every
                    // other type is primary.
                    if (weapon.DamageType == DamageTypeEnum.Melee) {
                        weapon.Slot = WeaponSlotEnum.Melee;
                    } else if (weapon.DamageType == DamageTypeEnum.HandGrenade) {
                        weapon.Slot = WeaponSlotEnum.Grenade;
                    } else {
                        weapon.Slot = WeaponSlotEnum.Primary;
                    }

                    // Non-listed weapons are still fully parsed, then dropped here.
                    if (enabledKeys.Contains(weapon.Key)) {
                        Weapons.Add(weapon);
                    }
                }
            }

            Armors = new List<StuffArmor>();
            if (stuffNode["armors"] != null) {
                // Same key filter as for weapons, applied to armor nodes.
                var enabledKeys = new [] {
                    "legs1",
                    "head15",
                    "head23",
                    "legs6",
                    "head21",
                    "body6",
                    "body9",
                    "body8",
                    "body1",
                    "head10",
                    "body15",
                    "legs5",
                    "head24",
                    "legs4",
                    "head18",
                    "body2",
                    "head1",
                    "head8",
                    "head22",
                    "head20",
                    "legs8",
                    "body26",
                    "body16",
                    "head5",
                    "body4",
                    "legs14",
                    "head17",
                    "body25",
                    "head13",
                    "body11",
                    "head7",
                    "head6",
                    "head3",
                    "head2",
                    "head16",
                    "head25",
                    "head14",
                    "legs9",
                    "legs2",
                    "legs12",
                    "legs13",
                    "legs15",
                    "legs25",
                    "body12",
                    "legs11",
                    "body10",
                    "body13",
                    "body5",
                    "legs10",
                    "body14",
                    "legs16",
                    "head4",
                    "legs7",
                    "head12",
                    "head11",
                    "body7",
                    "head19",
                    "legs26",
                    "head9",
                    "legs3",
                    "body3" };
                
                foreach (XmlNode node in stuffNode["armors"].ChildNodes) {
                    var armor = new StuffArmor();
                    armor.StuffId = node.GetAttrInt("id");
                    armor.Key = node.GetAttrStr("key");
                    armor.Rarity = (Rarity)node.GetAttrInt("rarity");
                    // Narrowed through byte like the weapon mech value before the slot enum cast.
                    armor.Slot = (ArmorSlotEnum)(byte)node.GetAttrInt("armor_type");
                    armor.LevelInterval = new Interval(node.GetAttrInt("level_min"), 
                        node.GetAttrInt("level_max"));
                    if (enabledKeys.Contains(armor.Key)) {
                        Armors.Add(armor);
                    }
                }
            }

            // Two built-in maps always come first: "random" with id -2, enabled for solo and team,
            // and "tutorial_level" with id -1, marked Disabled.
            Maps = new List<Map> {
                new Map("random", -2) {
                    Disabled = false,
                    SoloEligible = true,
                    TeamEligible = true,
                },
                new Map("tutorial_level", -1) { Disabled = true },
            };
            if (stuffNode["maps"] != null) {
                foreach (XmlNode node in stuffNode["maps"].ChildNodes) {
                    // Eligibility defaults to true when the attribute is absent. Disabled is never
                    // read from XML, so every XML map keeps the constructor's value.
                    var map = new Map(node.GetAttrStr("key"), node
                        .GetAttrInt("id")) {
                            MinLevel = node.GetAttrInt("min_level"),
                            TeamEligible = node.GetAttrBool("team_eligible", true),
                            SoloEligible = node.GetAttrBool("solo_eligible", true)
                    };
                    Maps.Add(map);
                }
            }
            
            Sales = new List<ShopItem>();
            var salesNode = stuffNode["sales"];
            if (salesNode != null) {
                // Each item under a sale type node becomes its own ShopItem. Discount, price,
                // currency, id and key come from the parent sale type node, so items in one group
                // share them.
                foreach (XmlNode saleTypeNode in salesNode.ChildNodes) {
                    foreach (XmlNode itemNode in saleTypeNode.ChildNodes) {
                        var sale = new ShopItem();

                        // A sale_type of 1 swaps in the ShopItemSpecialChest subtype; any other
                        // value, including the default 0, keeps a plain ShopItem.
                        var saleType = saleTypeNode.GetAttrInt("sale_type", 0);
                        if (saleType == 1) {
                            sale = new ShopItemSpecialChest();
                        }

                        sale.Discount = saleTypeNode.GetAttrInt("discount");
                        sale.Currency = (CurrencyEnum)saleTypeNode.GetAttrInt("currency");
                        sale.Price = (int) saleTypeNode.GetAttrFloat("price");
                        sale.Id = saleTypeNode.GetAttrInt("id");
                        sale.Key = saleTypeNode.GetAttrStr("key");
                        sale.SaleType = saleType;
                        var itemTypeStr = itemNode.GetAttrStr("item_type");
                        // The item_type string picks the purchase kind and which extra attributes
                        // are read. Chest items read extra time and value fields only when the
                        // group's sale type is 1.
                        switch (itemTypeStr) {
                            case "StuffPremium":
                                sale.ItemType = PurchaseType.Premium;
                                break;
                            case "StuffChest":
                                sale.ItemType = PurchaseType.Chest;
                                sale.Custom = itemNode.GetAttrInt("rarity");
                                sale.Value = itemNode.GetAttrInt("chest_type");
                                if (sale.SaleType == 1) {
                                    sale.TimePressIndex = itemNode.GetAttrInt("id");
                                    sale.ValueType = itemNode.GetAttrInt("chest_value");
                                }
                                break;
                            case "StuffCurrency":
                                sale.ItemType = PurchaseType.Tags;
                                sale.Value = itemNode.GetAttrInt("amount");
                                // For currency items, Custom comes from the parent node's meta
                                // attribute, while for chests it comes from the item's own rarity.
                                sale.Custom = saleTypeNode.GetAttrInt("meta");
                                break;
                            default:
                                Debug.LogWarning("[StuffManager] sales node has wrong item_type: "+itemTypeStr);
                                // Continue skips the Add below, so an unknown item_type leaves no
                                // entry in Sales.
                                continue;
                        }
                        
                        Sales.Add(sale);
                    }
                }
            }
            
            IAPs = new List<InApplicationPurchase>();
            var iaps = stuffNode["iaps"];
            if (iaps != null) {
                foreach (XmlNode saleItem in iaps.ChildNodes) {
                    var iap = new InApplicationPurchase();
                    // Each purchase parses its own node. The order of IAPs follows the XML.
                    iap.Load(saleItem);
                    IAPs.Add(iap);
                }
            }

            if (stuffNode["elo_rewards"] != null) {
                LadderScores = new List<LadderScore>();
                foreach (XmlNode node in stuffNode["elo_rewards"].ChildNodes) {
                    LadderScores.Add(new LadderScore {
                        League = node.GetAttrInt("league"),
                        Division = node.GetAttrInt("division"),
                        SoftReward = node.GetAttrInt("reward_soft"),
                        HardReward = node.GetAttrInt("reward_hard")
                    });
                }
            }

            // Publishes the game type list as selector values, then selects the first entry, which
            // is the type built for i = 1.
            Main.Instance.Data.Set(ListItemSelector.ValuesDataname("mission_gametype"), GameTypes.Cast<ISelectorItem>().ToList());
            var gameTypeSelected = GameTypes.First();
            Main.Instance.Data.Set("mission_gametype", gameTypeSelected);
            {
                // Candidate maps are non-disabled maps valid for the selected game type, lowest
                // MinLevel first. The lowest becomes the current map. First throws
                // InvalidOperationException if no map passes the filter.
                var maps = Instance.Maps.Where(o => !o.Disabled && o.IsValidGameType(gameTypeSelected.Type)).OrderBy(m => m.MinLevel).Cast<ISelectorItem>().ToList();
                Main.Instance.Data.Set("current_selected_map", maps.First());
                Main.Instance.Data.Set(ListItemSelector.ValuesDataname("current_selected_map"), maps);

                // The early return skips only the IsReady flag; all lists and data entries above
                // are already set by this point.
                if (Armors.Count == 0 || Weapons.Count == 0) {
                    return;
                }
                IsReady = true;
            }
        }
    }

    /// <summary>
    /// One perk row. Level-dependent text is built from its two values.
    /// </summary>
    public class StuffPerk
    {
        /// <summary>
        /// Looked up from the Id on every access rather than stored.
        /// </summary>
        public PerkTypeEnum PerkType => PerkInfo.GetPerkTypeById(Id);

        public int Id { get; set; }
        public int RequiredLevel { get; set; }
        public int MaxPerkLevel { get; set; }
        public int Cost { get; set; }
        public float Value1 { get; set; }
        public float Value2 { get; set; }

        public string Name => L._("perk_name_" + Id);

        /// <summary>
        /// Both values are multiplied by the level, with any level below 1 treated as 1. Level 3
        /// with Value1 2.5 gives 7.5, and level 0 gives 2.5.
        /// </summary>
        public string GetDescription(int level) {
            return L._("perk_desc_" + Id, Value1 * (level >= 1 ? level : 1), Value2 * (level >= 1 ? level : 1));
        }
    }

    /// <summary>
    /// One weapon row. Display text, prefab and icons are derived from Key, Rarity and DamageType
    /// on each access.
    /// </summary>
    public class StuffWeapon
    {
        /// <summary>
        /// NaN is the default for every weapon that does not assign FixedDamage.
        /// </summary>
        public StuffWeapon() {
            FixedDamage = float.NaN;
        }

        public int StuffId { get; set; }
        public string Key { get; set; }
        public Interval LevelInterval { get; set; }
        public float FixedDamage { get; set; }
        public Rarity Rarity { get; set; }
        public DamageTypeEnum DamageType { get; set; }
        public WeaponSlotEnum Slot { get; set; }
        public Interval RateOfFireInterval { get; set; }
        public float BulletSpeed { get; set; }
        public float BulletMass { get; set; }
        public float Custom { get; set; }
        public int HeatPerShot { get; set; }

        /// <summary>
        /// The key uses the integer values of rarity and damage type, so rarity 2 with damage type
        /// 3 looks up "weapon_rarity_2_3". All weapons with the same pair share one name.
        /// </summary>
        public string DisplayName {
            get {
                return L._(string.Format("weapon_rarity_{0}_{1}", (int)Rarity, (int)DamageType));
            }
        }

        public WeaponPrefabInfo PrefabInfo {
            get { return Prefab.GetComponent<WeaponPrefabInfo>(); }
        }

        /// <summary>
        /// Calls Resources.Load on every access with no caching here. PrefabInfo goes through this
        /// property, so each PrefabInfo read loads the prefab again.
        /// </summary>
        public GameObject Prefab {
            get { return Resources.Load<GameObject>("Weapons/__prefabs/" + Key); }
        }

        public Sprite Icon {
            get { return Resources.Load<Sprite>("Textures/WeaponIcons/" + Key); }
        }

        public Sprite MeshIcon {
            // The path depends on the damage type alone, so all weapons of one type share this
            // sprite.
            get { return Resources.Load<Sprite>("Textures/GunMesh/" + DamageType.ToString().ToLower()); }
        }

        public override string ToString() {
            return string.Format("[StuffWeapon] {0} {1} {2} {3}", StuffId, Key, Rarity, DamageType);
        }
    }

    /// <summary>
    /// String identifiers for achievements, referenced by name elsewhere.
    /// </summary>
    public static class Achievements
    {
        public const string achievementGrunt = "ACHIEVEMENT_ID_GRUNT";
        public const string achievementSeasoned = "ACHIEVEMENT_ID_SEASONED";
        public const string achievementHardboiled = "ACHIEVEMENT_ID_HARDBOILED";
        public const string achievementDestroyer = "ACHIEVEMENT_ID_DESTROYER";
        public const string achievementShooter = "ACHIEVEMENT_ID_SHOOTER";
        public const string achievementTrooper = "ACHIEVEMENT_ID_TROOPER";
        public const string achievementBullseye = "ACHIEVEMENT_ID_BULLSEYE";
        public const string achievementGrenadier = "ACHIEVEMENT_ID_GRENADIER";
        public const string achievementHasher = "ACHIEVEMENT_ID_HASHER";
        public const string achievementHeadHunter = "ACHIEVEMENT_ID_HEAD_HUNTER";
        public const string achievementAFistfulOfDollars = "ACHIEVEMENT_ID_A_FISTFUL_OF_DOLLARS";
        public const string achievementForAFewDollarsMore = "ACHIEVEMENT_ID_FOR_A_FEW_DOLLARS_MORE";
        public const string achievementLordOfWar = "ACHIEVEMENT_ID_LORD_OF_WAR";
        public const string achievementThreeInARow = "ACHIEVEMENT_ID_THREE_IN_A_ROW";
        public const string achievementSerialKiller = "ACHIEVEMENT_ID_SERIAL_KILLER";
        public const string achievementPayback = "ACHIEVEMENT_ID_PAYBACK";
        public const string achievementLiveDieRepeat = "ACHIEVEMENT_ID_LIVE_DIE_REPEAT";
        public const string achievementEverySecondCounts = "ACHIEVEMENT_ID_EVERY_SECOND_COUNTS";
        public const string achievementUltraviolence = "ACHIEVEMENT_ID_ULTRAVIOLENCE";
        public const string achievementExclusive = "ACHIEVEMENT_ID_EXCLUSIVE";
        public const string achievementBulletproof = "ACHIEVEMENT_ID_BULLETPROOF";
        public const string achievementWellBeTogetherInParadise = "ACHIEVEMENT_ID_WELL_BE_TOGETHER_IN_PARADISE";
        public const string achievementObstaclesInOurPath = "ACHIEVEMENT_ID_OBSTACLES_IN_OUR_PATH";
        public const string achievementGraduate = "ACHIEVEMENT_ID_GRADUATE";
        public const string achievementMyFirstTime = "ACHIEVEMENT_ID_MY_FIRST_TIME";
        
        /// <summary>
        /// Mutable static flag, starting true and shared by all code in the process.
        /// </summary>
        public static bool NeedAchieveBulletproof = true;
    }
}
