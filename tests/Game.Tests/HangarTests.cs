using System;
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class HangarTests
    {
        private static T Ui<T>(string name, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent);
            return go.AddComponent<T>();
        }

        /// <summary>
        /// The free chest screen as the scene holds it; its chest button.
        /// </summary>
        internal static Button FreeChestScreen()
        {
            Ui<Camera>("camera");
            Button chest = Ui<Button>("chest");
            chest.gameObject.AddComponent<Animator>();
            Host.Make<FreeChestControl>(("chest", chest), ("itemCardPrefab", Card()), ("currencyCardPrefab", Card()), ("particles", new GameObject("particles")));
            return chest;
        }

        private static GameObject Card()
        {
            RewardCard card = Host.Make<RewardCard>(("icon", Ui<Image>("icon")), ("background", Ui<Image>("bg")), ("amount", Ui<Text>("amount")));
            card.gameObject.SetActive(false);
            return card.gameObject;
        }

        internal static int Wealth(CharacterData c)
        {
            return c.GetCurrency(CurrencyEnum.Tags) + c.GetCurrency(CurrencyEnum.Gold) + c.InventoryItems.Sum(i => i.Amount);
        }

        [Fact]
        public void FreeChestCoolsDownOpensAndCloses()
        {
            Main main = Host.StartMain();
            CharacterData character = CharacterData.Instance;
            character.WheelLastDate = DateTime.Now.AddMinutes(-1);
            Button chest = FreeChestScreen();
            var blink = new GameObject("blink");
            Button open = Host.Button("free_chest_button", blink);
            Button background = Host.Button("free_chest_bg_button");
            Engine.Frame(0.02f);

            Assert.False(open.interactable);
            Assert.False(blink.activeSelf);
            Assert.Matches("^03:5[89]:[0-5][0-9]$", main.Data.GetString("free_chest_timer"));
            open.Press();
            Assert.NotEqual(PanelEnum.FreeChest, main.Data.Get("panel"));

            character.WheelLastDate = DateTime.Now.AddHours(-5);
            Engine.Run(1.1f);
            Assert.True(open.interactable);
            Assert.True(blink.activeSelf);
            Assert.Equal(string.Empty, main.Data.GetString("free_chest_timer"));

            open.Press();
            Assert.Equal(PanelEnum.FreeChest, main.Data.Get("panel"));
            int before = Wealth(character);
            chest.Press();
            Assert.True(chest.GetComponent<Animator>().IsTriggerSet("open"));
            Assert.Equal(before, Wealth(character));
            chest.Press();
            background.Press();
            Assert.Equal(PanelEnum.FreeChest, main.Data.Get("panel"));
            Engine.Run(0.5f);
            Assert.True(Wealth(character) > before);
            Assert.Contains(AndroidJavaClass.Notifications.Values, n => (string)n.Value[4] == L._("free_chest_description") && (long)n.Value[2] == (4 * 3600 + 600) * 1000L);
            Assert.True(Host.RunUntil(() => Host.Server.Players.Any(p => p.Data != null && p.Data.Contains(character.WheelLastDate.ToString("yyyy-MM-ddTHH:mm")))));

            Engine.Run(0.7f);
            chest.Press();
            Assert.Equal(PanelEnum.MainScreen, main.Data.Get("panel"));

            main.Data.Set("tutorial_in_progress", true);
            Engine.Run(1.1f);
            Assert.False(open.interactable);
            Assert.Equal(string.Empty, main.Data.GetString("free_chest_timer"));
        }

        private class QueuedWindow : IHangarWindow
        {
            public int opened;
            public bool ready;
            public bool IsNeedShow { get { return ready && opened == 0; } }
            public int Index { get { return 3; } }
            public void Open() { opened++; }
            public event Action<IHangarWindow> OnWindowClosed { add { } remove { } }
        }

        [Fact]
        public void RankRewardShowsThroughTheQueue()
        {
            Main main = Host.StartMain();
            var info = Host.Make<EloRewardInfo>(("RatingIcon", Ui<Image>("icon")), ("RatingText", Ui<Text>("rank")), ("GoldBlock", new GameObject("gold")),
                ("Gold", Ui<Text>("goldText")), ("TagsBlock", new GameObject("tags")), ("Tags", Ui<Text>("tagsText")), ("Particles", new GameObject("particles")));
            var window = info.gameObject.AddComponent<EloRewardWindow>();
            var next = new QueuedWindow();
            HangarWindowManager.Instance.Register(next);
            Engine.Frame(0.02f);
            Assert.Same(window, EloRewardWindow.Instance);

            CharacterData character = CharacterData.Instance;
            character.Rating.Elo = 970;
            (int tags, int gold) = (character.GetCurrency(CurrencyEnum.Tags), character.GetCurrency(CurrencyEnum.Gold));
            character.ApplyCombatStats(BalanceTests.Match(1, 970));
            Engine.Frame(0.02f);
            Assert.False(main.Data.GetBool(EloRewardWindow.Fields.EloRewardWindowState));
            Assert.Equal((tags, gold), (character.GetCurrency(CurrencyEnum.Tags), character.GetCurrency(CurrencyEnum.Gold)));

            character.ApplyCombatStats(BalanceTests.Match(1, 970));
            LadderScore score = StuffManager.Instance.LadderScores[1];
            next.ready = true;
            Engine.Frame(0.02f);
            Assert.True(main.Data.GetBool(EloRewardWindow.Fields.EloRewardWindowState));
            Assert.True(info.TagsBlock.activeSelf && info.GoldBlock.activeSelf);
            Assert.Equal((score.SoftReward.ToString(), score.HardReward.ToString(), score.RankName), (info.Tags.text, info.Gold.text, info.RatingText.text));
            Assert.Equal((tags + score.SoftReward, gold + score.HardReward), (character.GetCurrency(CurrencyEnum.Tags), character.GetCurrency(CurrencyEnum.Gold)));
            Engine.Frame(0.02f);
            Assert.Equal(0, next.opened);

            Host.Button(EloRewardWindow.Events.CloseEloRewardWindow).Press();
            Assert.False(main.Data.GetBool(EloRewardWindow.Fields.EloRewardWindowState));
            Engine.Frame(0.02f);
            Assert.Equal(1, next.opened);
        }

        [Fact]
        public void FriendEntryShowsLevelEloAndStatus()
        {
            Host.StartMain();
            var info = Host.Make<FriendInfo>(("EloText", Ui<Text>("elo")), ("IconImage", Ui<Image>("icon")), ("NicknameText", Ui<Text>("nick")),
                ("FbNameText", Ui<Text>("fb")), ("StatusText", Ui<Text>("status")), ("Btn", Ui<Button>("btn")), ("BtnText", Ui<Text>("btnText")));
            var friend = new PhotonAccountInfo { Level = 7, Nickname = "ann", FacebookName = "Ann A." };
            friend.Rating.Elo = 1534.6f;

            var seen = new List<(Color, string)>();
            foreach (ChatUserStatusEnum status in Enum.GetValues(typeof(ChatUserStatusEnum)))
            {
                friend.Status = status;
                info.Setup(friend);
                seen.Add((info.StatusText.color, info.StatusText.text));
            }

            Assert.Equal(("[7] ann", "1535", "Ann A."), (info.NicknameText.text, info.EloText.text, info.FbNameText.text));

            var invited = new List<string>();
            Host.Get<Button>(info, "Btn").transform.SetParent(info.transform);
            FriendInfo second = UnityEngine.Object.Instantiate(info);
            info.SetupButton("invite", () => invited.Add("ann"));
            second.SetupButton("invite", () => invited.Add("bob"));
            Host.Get<Button>(info, "Btn").Press();
            Assert.Equal(new[] { "ann" }, invited);
            Assert.Equal(new[]
            {
                (Color.gray, L._("player_offline")), (Color.gray, L._("player_offline")), (Color.white, L._("player_inlobby")),
                (Color.yellow, L._("player_insquad")), (Color.red, L._("player_ingame"))
            }, seen);
        }

        [Fact]
        public void InventoryListsFiltersAndRebuilds()
        {
            Main main = Host.StartMain();
            Armory armory = CharacterData.Instance.ArmoryInfo;
            WeaponItem rifle = armory.GetEquippedWeapon(WeaponSlotEnum.Primary);
            var strongRifle = new WeaponItem(rifle.StuffId, rifle.Level, 0, 0, 1f, 0);
            armory.Weapons.Add(strongRifle);
            ArmorItem body = armory.GetEquippedArmor(ArmorSlotEnum.Body);
            armory.Armors.Add(new ArmorItem(body.StuffId, body.Level, 0f, 0));
            Func<bool> saved = () => Host.Server.Players.Any(p => p.Data == CharacterDataManager.Serialize(CharacterData.Instance));
            armory.Armors.RemoveAll(a => a.StuffArmor.Slot == ArmorSlotEnum.Legs);

            var list = new GameObject("list");
            var prefab = Host.Make<EquipListButton>(new[] { typeof(Button) }, ("Icon", Ui<Image>("icon")), ("selectionImage", new GameObject("selected")),
                ("armorStats", new GameObject("armorStats")), ("weaponStats", new GameObject("weaponStats")), ("bg", new List<Image> { Ui<Image>("bg") }),
                ("mainValue", Ui<Text>("value")), ("typeIcon", Ui<Image>("type")), ("level", Ui<Text>("level")), ("upgradeBg", Ui<Image>("upBg")),
                ("upgradeBar", Ui<Image>("upBar")), ("equippedMark", new GameObject("equipped")));
            foreach (string child in new[] { "icon", "selected", "armorStats", "weaponStats", "bg", "value", "type", "level", "upBg", "upBar", "equipped" })
            {
                GameObject.Scene.First(g => g.name == child && g.transform.parent == null).transform.SetParent(prefab.transform);
            }
            prefab.transform.SetParent(list.transform);

            var slots = Helper.GetEnumValues<ArmorSlotEnum>().Select(s => new EquipSelector.ToggleSlot { Key = s, Toggle = Ui<Toggle>("slot"), GlowImage = new GameObject("glow") }).ToList();
            var mechs = Helper.GetWeaponTypes().Select(t => new EquipSelector.ToggleMech { Key = t, Toggle = Ui<Toggle>("mech"), GlowImage = new GameObject("glow") }).ToList();
            main.Data.Set(EquipSelector.Fields.NewWeaponsList, new List<DamageTypeEnum> { DamageTypeEnum.Sniper });
            var selector = Host.Make<EquipSelector>(("prefab", prefab), ("armorFilters", slots), ("weaponFilters", mechs));
            Engine.Frame(0.02f);

            List<EquipListButton> buttons = list.GetComponentsInChildren<EquipListButton>(true).Where(b => b != prefab).ToList();
            Assert.Equal(armory.Weapons.Count + armory.Armors.Count, buttons.Count);
            ToggleMech(mechs, DamageTypeEnum.Rifle).ForEach(t => Assert.True(t.Toggle.isOn));
            List<EquipListButton> shown = buttons.Where(b => b.gameObject.activeSelf).ToList();
            Assert.Equal(new[] { strongRifle.StuffWeapon.Key, rifle.StuffWeapon.Key }, shown.Select(b => b.name));
            Assert.True(shown[0].transform.GetSiblingIndex() < shown[1].transform.GetSiblingIndex());
            Assert.Equal(strongRifle.DPS.ToString("0"), shown[0].mainValue.text);
            Assert.True(shown[1].equippedMark.activeSelf);
            Assert.True(shown[1].selectionImage.activeSelf);
            shown[1].GetComponent<Button>().Press();
            Assert.Same(rifle, main.Data.Get("current_selected_item"));
            shown[0].GetComponent<Button>().Press();
            Assert.Same(strongRifle, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.True(shown[0].equippedMark.activeSelf && shown[0].selectionImage.activeSelf);
            Assert.False(shown[1].equippedMark.activeSelf || shown[1].selectionImage.activeSelf);
            Assert.True(Host.RunUntil(saved));
            Assert.False(slots.Single(s => s.Key == ArmorSlotEnum.Legs).Toggle.interactable);
            Assert.True(mechs.Single(m => m.Key == DamageTypeEnum.Sniper).GlowImage.activeSelf);
            Assert.True(main.Data.GetBool(ButtonControl.GetBlinkKey("armory")));

            slots.Single(s => s.Key == ArmorSlotEnum.Body).Toggle.isOn = true;
            Assert.Equal(new[] { ArmorSlotEnum.Body, ArmorSlotEnum.Body }, buttons.Where(b => b.gameObject.activeSelf).Select(b => armory.Armors.First(a => a.StuffArmor.Key == b.name).StuffArmor.Slot));
            EquipListButton worn = buttons.Single(b => b.gameObject.activeSelf && b.equippedMark.activeSelf);
            EquipListButton other = buttons.First(b => b.gameObject.activeSelf && !b.equippedMark.activeSelf);
            other.GetComponent<Button>().Press();
            Assert.NotSame(body, armory.GetEquippedArmor(ArmorSlotEnum.Body));
            Assert.True(other.equippedMark.activeSelf && other.selectionImage.activeSelf);
            Assert.False(worn.equippedMark.activeSelf || worn.selectionImage.activeSelf);
            Assert.True(Host.RunUntil(saved));

            main.Data.Set(EquipSelector.Fields.NewWeaponsList, new List<DamageTypeEnum>());
            Assert.False(mechs.Single(m => m.Key == DamageTypeEnum.Sniper).GlowImage.activeSelf);
            Assert.False(main.Data.GetBool(ButtonControl.GetBlinkKey("armory")));

            WeaponItem melee = armory.GetEquippedWeapon(WeaponSlotEnum.Melee);
            main.Data.Set("current_selected_item", melee);
            Assert.True(mechs.Single(m => m.Key == DamageTypeEnum.Melee).Toggle.isOn);

            WeaponItem sniper = WeaponItem.Create(Rarity.Common, DamageTypeEnum.Sniper);
            CharacterData.Instance.AddRewardItem(sniper);
            armory.RemoveItem(strongRifle);
            Assert.Same(rifle, armory.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Main.Send("rebuild_armory", null);
            buttons = list.GetComponentsInChildren<EquipListButton>(true).Where(b => b != prefab).ToList();
            Assert.Contains(buttons, b => b.name == sniper.StuffWeapon.Key);
            Assert.Equal(1, buttons.Count(b => b.name == rifle.StuffWeapon.Key));
            Assert.True(mechs.Single(m => m.Key == DamageTypeEnum.Sniper).GlowImage.activeSelf);

            Assert.True(Host.RunUntil(saved));
            Host.Restart();
            Assert.Equal(armory.GetEquipedWeaponsIndexes(), CharacterData.Instance.ArmoryInfo.GetEquipedWeaponsIndexes());
            Assert.Equal(armory.GetEquipedArmorIndexes(), CharacterData.Instance.ArmoryInfo.GetEquipedArmorIndexes());
        }

        private static List<EquipSelector.ToggleMech> ToggleMech(List<EquipSelector.ToggleMech> mechs, DamageTypeEnum type)
        {
            return mechs.Where(m => m.Key == type).ToList();
        }
    }
}
