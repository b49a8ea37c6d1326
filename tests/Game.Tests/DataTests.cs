/*
 * Checks the loaded game data and the item, armory, reward, team and weapon-preference logic built
 * on it. Host.StartGame loads the config and sets the character level, and StuffManager.Instance
 * then answers balance queries for that level. Many expected values are worked out from the
 * balance record, by interpolating within its Min–Max ranges, rather than written as constants.
 * One test edits the shared level-5 chest tables and restores them in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy;
using Prime31;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DataTests
    {
        [Fact]
        public void StuffConfigParses()
        {
            // The config is expected to parse into ready data.
            Main main = Host.StartGame();
            StuffManager stuff = StuffManager.Instance;

            Assert.True(stuff.IsReady);
            // The first weapon is the frag grenade with fixed damage 1. Entries marked disabled
            // are dropped, and the balance table covers levels 1 to 40.
            Assert.Equal("frag_grenade", stuff.Weapons[0].Key);
            Assert.Equal(1f, stuff.Weapons[0].FixedDamage);
            Assert.DoesNotContain(stuff.Weapons, w => w.Key == "rifle_disabled");
            Assert.DoesNotContain(stuff.Armors, a => a.Key == "head_disabled");
            Assert.Equal(new[] { 1, 2, 3 }, stuff.Perks.Select(p => p.Id));
            Assert.Equal(Enumerable.Range(1, 40), stuff.BalanceList.Select(b => b.Level));
            BalanceRecord record = stuff.GetBalanceInfo(2);
            Assert.Equal(new[] { 90, 180, 270 }, record.RarityData[Rarity.Rare].UpgradePrices);
            Assert.Equal(60, record.RarityData[Rarity.Uncommon].CraftPrice);

            // The special chest is parsed as its own subclass, and its numeric fields come through
            // unchanged.
            ShopItem special = stuff.Sales.First(s => s.Key == "special_chest");
            Assert.IsType<ShopItemSpecialChest>(special);
            Assert.Equal((20, CurrencyEnum.Gold, 40, 1, 2, 3), (special.Discount, special.Currency, special.Price, special.TimePressIndex, special.Custom, special.ValueType));
            ShopItem tags = stuff.Sales.First(s => s.ItemType == PurchaseType.Tags);
            Assert.Equal((500, 5), (tags.Value, tags.Custom));
            Assert.Equal(4, stuff.Sales.Count(s => s.ItemType == PurchaseType.Chest));

            // Selector options are stored under a key derived by ValuesDataname. The map list
            // starts with "random".
            var maps = main.Data.Get<List<ISelectorItem>>(ListItemSelector.ValuesDataname("current_selected_map"));
            Assert.Equal(new[] { "random", "warehouse", "docks" }, maps.Select(m => m.SelectorKey));
            Assert.Equal(4, main.Data.Get<List<ISelectorItem>>(ListItemSelector.ValuesDataname("mission_gametype")).Count);
            Assert.Equal(GameRoom.GameTypeEnum.Deathmatch, main.Data.Get<GameTypeInfo>("mission_gametype").Type);

            L.Load("Russian", Host.Xml(OptionsTests.Locales));
            Assert.Equal("Privacy policy", stuff.PrivacyPolicy[0]);
            Assert.Equal(2, stuff.TermsOfUse.Length);
        }

        [Fact]
        public void UnknownSaleTypeIsDroppedAndNoArmorIsNotReady()
        {
            Host.StartGame();
            var stuff = new StuffManager();
            // The unknown type "Gift" is dropped and "StuffPremium" maps to Premium. With no
            // armors loaded the manager is not ready.
            stuff.Load(Host.Xml("<stuff><sales><group id='1' key='x'><item item_type='Gift' /><item item_type='StuffPremium' /></group></sales></stuff>"));

            Assert.Equal(PurchaseType.Premium, stuff.Sales.Single().ItemType);
            Assert.False(stuff.IsReady);
        }

        [Fact]
        public void WeaponStatsComeFromTheBalanceRecord()
        {
            Host.StartGame(5);
            StuffWeapon stuff = StuffManager.Instance.Weapons.First(w => w.Key == "rifle3");
            // The arguments after the level give the fractions that the interpolations below use.
            var weapon = new WeaponItem(stuff.StuffId, 5, 0.5f, 0.25f, 0.5f, 1);
            BalanceRecord record = StuffManager.Instance.GetBalanceInfo(5);

            // Rate of fire sits 0.25 of the way through the weapon's interval. DPS sits 0.5 + 0.25
            // + 0.1 = 0.85 of the way through the level's range. Damage per shot is DPS divided by
            // rate.
            float rate = stuff.RateOfFireInterval.Min + (stuff.RateOfFireInterval.Max - stuff.RateOfFireInterval.Min) * 0.25f;
            float dps = record.DPS.Min + (record.DPS.Max - record.DPS.Min) * (0.5f + 0.25f + 0.1f);
            Assert.Equal(rate, weapon.RateOfFire, 3);
            Assert.Equal(dps, weapon.DPS, 3);
            Assert.Equal(dps / rate, weapon.Damage, 3);
            // Uncommon weapons allow 3 upgrades, and the price is the one at the current upgrade
            // count, index 1. At the maximum the price becomes 0.
            Assert.Equal(3, weapon.MaximumUpgrades);
            Assert.Equal(record.RarityData[Rarity.Uncommon].UpgradePrices[1], weapon.UpgradePrice);
            weapon.Upgrades = 3;
            Assert.Equal(0, weapon.UpgradePrice);

            // A negative id gives the grenade with damage 1. The unknown id 999 falls back to an
            // ExplosiveBelt weapon firing at rate 1.
            var grenade = new WeaponItem(-10, 5, 0, 0, 0, 0);
            Assert.Equal(1f, grenade.Damage);
            var unknown = new WeaponItem(999, 5, 0, 0, 0, 0);
            Assert.Equal(WeaponSlotEnum.ExplosiveBelt, unknown.StuffWeapon.Slot);
            Assert.Equal(1f, unknown.RateOfFire);
            // Salvage yields an Uncommon inventory item that is not an armor part.
            var salvage = (InventoryItem)weapon.Salvage();
            Assert.Equal(Rarity.Uncommon, salvage.Rarity);
            Assert.NotEqual(InventoryItem.InventoryItemTypeEnum.ArmorPart, salvage.ItemType);
        }

        [Fact]
        public void ArmorSharesSlotsAndItemsAreMadeByRarityTypeAndSlot()
        {
            Host.StartGame(5);
            BalanceRecord record = StuffManager.Instance.GetBalanceInfo(5);
            float armor = record.Armor.Min + (record.Armor.Max - record.Armor.Min) * 0.5f;
            // Armor is the midpoint of the level range times a slot share: 0.3 for id 101 and 0.4
            // for id 107. An unknown id gives 0.
            Assert.Equal(armor * 0.3f, new ArmorItem(101, 5, 0.5f, 0).Armor, 3);
            Assert.Equal(armor * 0.4f, new ArmorItem(107, 5, 0.5f, 0).Armor, 3);
            Assert.Equal(0f, new ArmorItem(999, 5, 0.5f, 0).Armor);
            // The upgrade price is indexed by upgrade count. Index 2 is valid, while 3 is past the
            // price list and throws.
            Assert.Equal(record.RarityData[Rarity.Common].UpgradePrices[2], new ArmorItem(101, 5, 0, 2).UpgradePrice);
            Assert.ThrowsAny<Exception>(() => new ArmorItem(101, 5, 0, 3).UpgradePrice);

            // Create picks an item at the current level, 5, with the asked rarity, damage type or
            // slot. The DPS modifier falls between 0.3 and 0.7.
            WeaponItem sniper = WeaponItem.Create(Rarity.Rare, DamageTypeEnum.Sniper);
            Assert.Equal((Rarity.Rare, DamageTypeEnum.Sniper, 5), (sniper.Rarity, sniper.StuffWeapon.DamageType, sniper.Level));
            Assert.InRange(sniper.DpsModifier, 0.3f, 0.7f);
            Assert.Equal(Rarity.Uncommon, WeaponItem.Create(Rarity.Uncommon).Rarity);
            ArmorItem legs = ArmorItem.Create(Rarity.Uncommon, ArmorSlotEnum.Legs);
            Assert.Equal((Rarity.Uncommon, ArmorSlotEnum.Legs), (legs.Rarity, legs.StuffArmor.Slot));
            Assert.Equal(Rarity.Rare, ArmorItem.Create(Rarity.Rare).Rarity);

            // Requests with no matching stuff, such as a hand grenade type or level 50, are
            // expected to throw NullReferenceException.
            Assert.Throws<NullReferenceException>(() => WeaponItem.Create(Rarity.Rare, DamageTypeEnum.HandGrenade));
            Assert.Throws<NullReferenceException>(() => WeaponItem.Create(Rarity.Rare, DamageTypeEnum.Rifle, 0.5f, 50));
            Assert.Throws<NullReferenceException>(() => ArmorItem.Create(Rarity.Rare, ArmorSlotEnum.Body, 0.5f, 50));
        }

        [Fact]
        public void ArmoryEquipsRestoresAndReplaces()
        {
            Host.StartGame(5);
            Armory armory = CharacterData.Instance.ArmoryInfo;
            var weak = new WeaponItem(StuffManager.Instance.Weapons.First(w => w.Key == "rifle1").StuffId, 5, 0, 0, 0.1f, 0);
            var strong = new WeaponItem(weak.StuffId, 5, 0, 0, 0.9f, 0);
            var shotgun = new WeaponItem(StuffManager.Instance.Weapons.First(w => w.Key == "shotgun1").StuffId, 5, 0, 0, 0.5f, 0);
            var head = new ArmorItem(101, 5, 0.2f, 0);
            var betterHead = new ArmorItem(102, 5, 0.8f, 0);
            armory.SetItems(new List<WeaponItem> { weak, strong, shotgun }, new List<ArmorItem> { head, betterHead });

            // The strong rifle (0.9) beats both the weak rifle and the shotgun (0.5) as primary.
            // The better helmet is equipped, and the body slot stays empty.
            armory.EquipBestItems();
            Assert.Same(strong, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.Same(betterHead, armory.GetEquippedArmor(ArmorSlotEnum.Headgear));
            Assert.Null(armory.GetEquippedArmor(ArmorSlotEnum.Body));
            // Armor indexes are one per armor slot, pointing into the armor list, with −1 for an
            // empty slot.
            Assert.Equal(new[] { 1, -1, -1 }, armory.GetEquipedArmorIndexes());
            Assert.Equal(betterHead.Armor, armory.GetTotalDurability());

            // Index 2 selects the shotgun and armor index 0 the first helmet. Out-of-range indexes
            // such as 17 and 9 are skipped.
            armory.RestoreEquippedItems(new[] { 2, 17 }, new[] { 0, -1, 9 });
            Assert.Same(shotgun, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.Same(head, armory.GetEquippedArmor(ArmorSlotEnum.Headgear));
            Assert.Contains(2, armory.GetEquipedWeaponsIndexes());

            // Removing the equipped weak rifle equips and selects the strong rifle in its place.
            armory.EquipWeapon(weak);
            armory.RemoveItem(weak);
            Assert.Same(strong, Main.Instance.Data.Get("current_selected_item"));
            Assert.Same(strong, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.Equal(new[] { strong }, armory.TopWeapons().Where(w => w.StuffWeapon.DamageType == DamageTypeEnum.Rifle));

            // Each removal falls back to the best remaining item. Once none is left, the slots are
            // empty and durability is 0.
            armory.RemoveItem(strong);
            Assert.Same(shotgun, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            armory.RemoveItem(shotgun);
            armory.RemoveItem(head);
            Assert.Same(betterHead, armory.GetEquippedArmor(ArmorSlotEnum.Headgear));
            armory.RemoveItem(betterHead);
            Assert.Null(armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.Null(armory.GetEquippedArmor(ArmorSlotEnum.Headgear));
            Assert.Equal(0f, armory.GetTotalDurability());
        }

        [Fact]
        public void ChestsRollTheHighestRarity()
        {
            Host.StartGame(5);
            Dictionary<Rarity, float> parts = StuffManager.Instance.GetBalanceInfo(5).PartsForLevel[0];
            Dictionary<CurrencyEnum, float> currency = StuffManager.Instance.GetBalanceInfo(5).CurrencyForLevel[0];
            // The tables belong to the shared StuffManager, so copies are kept and written back in
            // finally.
            var saved = (new Dictionary<Rarity, float>(parts), new Dictionary<CurrencyEnum, float>(currency));
            try
            {
                // With Common and Rare both at 100, the roll yields Rare, the highest rarity with
                // a nonzero weight.
                parts[Rarity.Common] = 100;
                parts[Rarity.Uncommon] = 0;
                parts[Rarity.Rare] = 100;
                currency[CurrencyEnum.Gold] = 0;
                Assert.Equal(Rarity.Rare, ((InventoryItem)Balance.GetChestItem(false)).Rarity);

                // With every part weight at 0 and gold at 0, the chest gives tags within ±20% of
                // the table value.
                parts[Rarity.Common] = 0;
                parts[Rarity.Rare] = 0;
                var tags = (CurrencyItem)Balance.GetChestItem(false);
                Assert.Equal(CurrencyEnum.Tags, tags.CurrencyType);
                Assert.InRange(tags.Amount, (int)(currency[CurrencyEnum.Tags] * 0.8f), (int)(currency[CurrencyEnum.Tags] * 1.2f));

                // The expected amount goes through the same CurrencyItem constructor, so any
                // scaling it applies appears on both sides.
                currency[CurrencyEnum.Gold] = 5;
                Assert.Equal(new CurrencyItem(CurrencyEnum.Gold, 5).Amount, ((CurrencyItem)Balance.GetChestItem(false)).Amount);
            }
            finally
            {
                foreach (var pair in saved.Item1) parts[pair.Key] = pair.Value;
                foreach (var pair in saved.Item2) currency[pair.Key] = pair.Value;
            }
        }

        [Fact]
        public void TutorialLevelAndBoughtRewards()
        {
            Host.StartGame(5);
            // Tutorial chest 0 gives common part 0, and chest 2 gives weapon part 1.
            var first = (InventoryItem)Balance.GetTutorChestItem(0);
            var third = (InventoryItem)Balance.GetTutorChestItem(2);
            Assert.Equal((InventoryItem.InventoryItemTypeEnum.CommonPart, 0), (first.ItemType, first.ItemSubtype));
            Assert.Equal((InventoryItem.InventoryItemTypeEnum.WeaponPart, 1), (third.ItemType, third.ItemSubtype));

            // With 5 of each of these common parts held, the level reward contains 2 generic
            // common parts and one Uncommon item.
            CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, InventoryItem.InventoryItemTypeEnum.WeaponPart, 0) { Amount = 5 });
            CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, InventoryItem.InventoryItemTypeEnum.WeaponPart, 1) { Amount = 5 });
            CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, InventoryItem.InventoryItemTypeEnum.WeaponPart, 2) { Amount = 5 });
            CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, InventoryItem.InventoryItemTypeEnum.ArmorPart, 0) { Amount = 5 });
            CharacterData.Instance.ChangeInventoryItemsAmount(new InventoryItem(Rarity.Common, InventoryItem.InventoryItemTypeEnum.ArmorPart, 1) { Amount = 5 });
            List<InventoryItem> level = Balance.GetLevelItemsReward(5).ToList();
            InventoryItem common = level.Single(i => i.Rarity == Rarity.Common);
            Assert.Equal((InventoryItem.InventoryItemTypeEnum.CommonPart, 2), (common.ItemType, common.Amount));
            Assert.Equal(Rarity.Uncommon, level.Single(i => i.Rarity != Rarity.Common).Rarity);

            // Custom 2 on a random chest gives a Rare weapon.
            Assert.Equal(Rarity.Rare, ((WeaponItem)Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Chest, Custom = 2, Value = 1 })).Rarity);
            // On a defined chest, ValueType selects the item: 2 gives legs armor and 4 gives a
            // launcher.
            var definedArmor = (ArmorItem)Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Chest, SaleType = PurchaseSaleType.DefinedChest, Custom = 1, Value = 0, ValueType = 2 });
            Assert.Equal(ArmorSlotEnum.Legs, definedArmor.StuffArmor.Slot);
            var definedWeapon = (WeaponItem)Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Chest, SaleType = PurchaseSaleType.DefinedChest, Value = 1, ValueType = 4 });
            Assert.Equal(DamageTypeEnum.Launcher, definedWeapon.StuffWeapon.DamageType);
            Assert.Equal(300, ((CurrencyItem)Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Tags, Value = 300 })).Amount);
            // A random part purchase returns null.
            Assert.Null(Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.RandomPart }));
            // Chest value 2 and unknown sale type 5 both throw.
            Assert.Throws<Exception>(() => Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Chest, Value = 2 }));
            Assert.Throws<Exception>(() => Balance.GetPurchasedItem(new ShopItem { ItemType = PurchaseType.Chest, SaleType = 5 }));
        }

        [Fact]
        public void RewardsArriveInTheCharacter()
        {
            Host.StartGame(5);
            CharacterData character = CharacterData.Instance;
            int rebuilds = 0;
            // rebuild_armory fires once for each weapon or armor added, twice here, and not for
            // currency or parts.
            Main.Instance.Events.AddEvent("rebuild_armory", () => rebuilds++);

            character.AddRewardItem(new CurrencyItem(CurrencyEnum.Gold, 7));
            character.AddRewardItem(new CurrencyItem(CurrencyEnum.Gold, 3));
            character.AddRewardItem(new InventoryItem(Rarity.Rare, InventoryItem.InventoryItemTypeEnum.ArmorPart, 1) { Amount = 2 });
            // The part added without an Amount counts as 1, so the total is 2 + 1 = 3. Gold adds
            // up to 7 + 3 = 10.
            character.AddRewardItem(new InventoryItem(Rarity.Rare, InventoryItem.InventoryItemTypeEnum.ArmorPart, 1));
            WeaponItem weapon = WeaponItem.Create(Rarity.Common);
            character.AddRewardItem(weapon);
            character.AddRewardItem(ArmorItem.Create(Rarity.Common));

            Assert.Equal(10, character.GetCurrency(CurrencyEnum.Gold));
            Assert.Equal(3, character.GetInventoryItemsAmount(new InventoryItem(Rarity.Rare, InventoryItem.InventoryItemTypeEnum.ArmorPart, 1)));
            Assert.Contains(weapon, character.ArmoryInfo.Weapons);
            Assert.Single(character.ArmoryInfo.Armors);
            Assert.Equal(2, rebuilds);
        }

        [Fact]
        public void TeamInfoLoadsAndPlaces()
        {
            Host.StartGame();
            var team = new TeamInfo();
            // Members come out sorted by Elo, highest first, and placed 1 and 2. join_type 1 reads
            // as invite, and Elo 2500 maps to league index 2 with 3 next.
            team.Load(Host.Xml("<team><id>7</id><name>Wolves</name><elo>2500</elo><join_type>1</join_type>" +
                "<members><m id='1' elo='100'>ann</m><m id='2' elo='900'>bob</m></members></team>"));

            Assert.True(team.Exist);
            Assert.Equal(TeamInfo.JoinTypeEnum.invite, team.JoinType);
            Assert.Equal(new[] { "bob", "ann" }, team.Members.Select(m => m.Nickname));
            Assert.Equal(new[] { 1, 2 }, team.Members.Select(m => m.Place));
            Assert.Equal(2, team.CurrentLeague.Index);
            Assert.Equal(3, team.NextLeague.Index);

            var a = new TeamInfo { Id = 3 };
            var b = new TeamInfo { Id = 7 };
            var c = new TeamInfo { Id = 5 };
            a.Rating.Elo = 1500;
            b.Rating.Elo = 1500;
            c.Rating.Elo = 2000;
            // Sorting is by Elo, highest first. At the 1500 tie, Id 7 goes ahead of Id 3. Places
            // are written back, so a ends up 3rd.
            Assert.Equal(new[] { c, b, a }, TeamInfo.PlaceOrder(new List<TeamInfo> { a, b, c }));
            Assert.Equal(3, a.Place);
        }

        [Fact]
        public void WeaponUsageOrderPersists()
        {
            Host.StartGame(5);
            var one = new WeaponItem(1, 5, 0, 0, 0.2f, 0);
            var two = new WeaponItem(3, 5, 0, 0, 0.6f, 0);
            CharacterData.Instance.ArmoryInfo.SetItems(new List<WeaponItem> { one, two }, new List<ArmorItem>());
            var prefs = new PlayerWeaponPrefs();
            // The list is kept most recent first without duplicates: saving one, two, one gives
            // one, two.
            prefs.SaveLastUsedWeapon(one);
            prefs.SaveLastUsedWeapon(two);
            prefs.SaveLastUsedWeapon(one);
            Assert.Equal(new[] { one.UniqueId, two.UniqueId }, prefs.UsedWeaponIds);

            // Loading drops ids no longer in the armory, while the stored string still holds both
            // ids joined by ';'.
            CharacterData.Instance.ArmoryInfo.SetItems(new List<WeaponItem> { two }, new List<ArmorItem>());
            Assert.Equal(new[] { two.UniqueId }, new PlayerWeaponPrefs().UsedWeaponIds);
            Assert.Equal(one.UniqueId + ";" + two.UniqueId, P31Prefs.getString("weapons_usage", ""));
            // Across levels 1 to 40, ordering by UniqueId matches ordering by DPS.
            var byLevel = new[] { 1, 10, 20, 30, 40 }.Select(level => new WeaponItem(1, level, 0, 0, 0.2f, 0)).ToList();
            Assert.Equal(byLevel.OrderBy(w => w.DPS), byLevel.OrderBy(w => w.UniqueId));
        }
    }
}
