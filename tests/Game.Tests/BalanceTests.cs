/*
 * Checks the autoplay balance tool TestingBalance and the combat-result math in CharacterData
 * through the Host and Engine helpers. The first two tests start Main, create the tool with its
 * settings, then step frames until a log line or a stable game count shows the outcome. Match
 * builds the four-player EndGameStat records that the third test feeds to ApplyCombatStats. The
 * last test reaches the tool's non-public CraftOne and SalvageItems by reflection.
 * CharacterData.Instance is shared, so each test first resets the game with Host.StartMain or
 * Host.StartGame.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DalriVex.FlatArmy;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class BalanceTests
    {
        [Fact]
        public void AutoplayPlaysToTheLevelThenLogs()
        {
            Main main = Host.StartMain();
            string nickname = CharacterData.Instance.Nickname;
            // Autoplay should stop once the character reaches level 4, playing two games per
            // frame.
            var tool = Host.Make<TestingBalance>(("levelToReach", 4), ("gamesPerFrame", 2));
            var logged = new List<string>();
            // Every log line is captured so the run's end can be detected by its summary text.
            Application.LogCallback log = (text, stack, type) => logged.Add(text);
            // The handler sits on a static event and is removed in the finally block, so a failed
            // wait cannot leave it collecting lines for later tests.
            Application.logMessageReceived += log;
            try
            {
                UnityEngine.UI.Button start = Host.Button("start_autoplay");
                Engine.Frame(0.02f);
                start.Press();
                // Frames keep running, up to 20 seconds of game time, until the closing "tags need
                // total" line appears.
                Assert.True(Host.RunUntil(() => logged.Any(l => l.StartsWith("tags need total")), 20f));
            }
            finally
            {
                Application.logMessageReceived -= log;
            }
            // After the run, the character must be at level 4 or above and must still have its
            // original nickname.
            Assert.True(CharacterData.Instance.Level >= 4);
            Assert.Equal(nickname, CharacterData.Instance.Nickname);
            Assert.Contains(logged, l => l.StartsWith("games played: "));
            // Afterwards scene 2 is requested and the main screen panel is shown again.
            Assert.Equal(2, SceneManager.RequestedScene);
            Assert.Equal(PanelEnum.MainScreen, main.Data.Get("panel"));
        }

        [Fact]
        public void SecondTriggerStopsAndOutsideTheHangarNothingHappens()
        {
            Main main = Host.StartMain();
            // A target of level 99 keeps the run from ending by itself, so only the second trigger
            // can stop it.
            var tool = Host.Make<TestingBalance>(("levelToReach", 99), ("gamesPerFrame", 1));
            Engine.Frame(0.02f);
            // Outside the hangar the trigger is ignored: after 0.1 s the level is still 1 and Elo
            // is still 0.
            main.StateMachine.SetState(CombatState.StateName);
            Main.Send("start_autoplay", null);
            Engine.Run(0.1f);
            Assert.Equal(1, CharacterData.Instance.Level);
            Assert.Equal(0f, (float)CharacterData.Instance.Rating.Elo);

            main.StateMachine.SetState(HangarState.StateName);
            Main.Send("start_autoplay", null);
            Engine.Run(0.1f);
            // The second trigger stops the run. The game count is read after one more frame and
            // must not change over the next 0.2 s. The range 1 to 10 leaves room for however many
            // games fit into 0.1 s at one per frame.
            Main.Send("start_autoplay", null);
            Engine.Frame(0.02f);
            int games = Host.Get<int>(tool, "games");
            Assert.InRange(games, 1, 10);
            Engine.Run(0.2f);
            Assert.Equal(games, Host.Get<int>(tool, "games"));
        }

        /// <summary>
        /// Builds a four-player result with the local player at slot place. For example, Match(4,
        /// 1016) puts three other players ahead of it.
        /// </summary>
        internal static EndGameStat Match(int place, float roomElo)
        {
            var stat = new EndGameStat { roomElo = roomElo, localPlayer = new EndGamePlayerStat() };
            for (int i = 1; i <= 4; i++)
            {
                stat.players.Add(i == place ? stat.localPlayer : new EndGamePlayerStat());
            }
            return stat;
        }

        [Fact]
        public void CombatStatsSetPlaceKeysEloAndLevel()
        {
            Host.StartGame(1);
            CharacterData character = CharacterData.Instance;
            character.Rating.Elo = 1000;
            character.LevelProgress = 0;

            // With own Elo and room Elo both 1000, a win gives +16 Elo to 1016 and 3 keys. Its 100
            // experience takes level 1 to level 2 with zero progress left over.
            EndGameStat first = Match(1, 1000);
            character.ApplyCombatStats(first);
            Assert.Equal((1, 3), (first.localPlayer.place, first.localPlayer.keys));
            Assert.Equal(16f, first.localPlayer.eloChange, 3);
            Assert.Equal(1016f, first.newElo, 3);
            Assert.Equal((100, 2, 2), (first.expChange, first.newLevel, character.Level));
            Assert.Equal(0f, character.LevelProgress, 3);

            // Last place gives −16 Elo and no keys. The 25 experience gives 0.125 progress, so
            // level 2 needs 25 / 0.125 = 200 experience.
            EndGameStat last = Match(4, 1016);
            character.ApplyCombatStats(last);
            Assert.Equal((4, 0), (last.localPlayer.place, last.localPlayer.keys));
            Assert.Equal(-16f, last.localPlayer.eloChange, 3);
            Assert.Equal((25, 2), (last.expChange, last.newLevel));
            Assert.Equal(0.125f, character.LevelProgress, 3);

            // One point below the cap, a win against a max-Elo room would pass the cap, so newElo
            // is expected to clamp at Constants.maxElo.
            character.Rating.Elo = Constants.maxElo - 1;
            EndGameStat top = Match(1, Constants.maxElo);
            character.ApplyCombatStats(top);
            Assert.Equal(Constants.maxElo, top.newElo);

            int lastLevel = StuffManager.Instance.BalanceList.Last().Level;
            // The last balance level must equal the highest armor level bound, so items can still
            // be made at the top level.
            Assert.Equal(lastLevel, (int)StuffManager.Instance.Armors.Max(a => Mathf.Max(a.LevelInterval.Min, a.LevelInterval.Max)));
            character.Level = lastLevel;
            character.LevelProgress = 0.99f;
            // At the last level a win does not add a level, and progress stops at 1 instead of
            // rolling over.
            character.ApplyCombatStats(Match(1, 1000));
            Assert.Equal((lastLevel, 1f), (character.Level, character.LevelProgress));
            Assert.True(WeaponItem.Create(Rarity.Common).DPS > 0);
            Assert.True(ArmorItem.Create(Rarity.Common, ArmorSlotEnum.Body).Armor > 0);
            Assert.NotNull(Balance.GetChestItem(true));
        }

        [Fact]
        public void CraftTakesTagsAndPartsAndSalvageKeepsTheBest()
        {
            Host.StartGame(5);
            CharacterData character = CharacterData.Instance;
            var tool = Host.Make<TestingBalance>();
            // CraftOne is non-public, so it is called by reflection with a rarity and a flag.
            MethodInfo craft = typeof(TestingBalance).GetMethod("CraftOne", BindingFlags.Instance | BindingFlags.NonPublic);
            int price = StuffManager.Instance.GetBalanceInfo(5).RarityData[Rarity.Uncommon].CraftPrice;

            // With no tags and no parts, CraftOne returns false.
            Assert.False((bool)craft.Invoke(tool, new object[] { Rarity.Uncommon, true }));
            character.ChangeCurrency(CurrencyEnum.Tags, price + 5);
            Assert.False(CraftControl.CanCraftWithMoney(Rarity.Uncommon, true));
            Assert.True((bool)craft.Invoke(tool, new object[] { Rarity.Uncommon, true }));
            Assert.Empty(character.ArmoryInfo.Weapons);

            foreach (InventoryItem part in InventoryItem.CraftParts(Rarity.Uncommon, true))
            {
                character.AddRewardItem(part);
            }
            // Once the parts are added, crafting costs exactly the price: price + 5 tags leave 5,
            // and every part count drops to 0.
            Assert.True(CraftControl.CanCraftWithMoney(Rarity.Uncommon, true));
            Assert.True((bool)craft.Invoke(tool, new object[] { Rarity.Uncommon, true }));
            Assert.Equal(5, character.GetCurrency(CurrencyEnum.Tags));
            Assert.All(InventoryItem.CraftParts(Rarity.Uncommon, true), p => Assert.Equal(0, character.GetInventoryItemsAmount(p)));
            WeaponItem crafted = character.ArmoryInfo.Weapons.Single();
            Assert.Equal((Rarity.Uncommon, 5), (crafted.Rarity, crafted.Level));

            // Two extra copies of the crafted weapon are added at levels 3 and 7. SalvageItems
            // should keep only the level-7 copy, and the two salvaged weapons give 2 inventory
            // items in total.
            new[] { 3, 7 }.Select(level => new WeaponItem(crafted.StuffId, level, 0, 0, 0.5f, 0)).ToList().ForEach(character.AddRewardItem);
            typeof(TestingBalance).GetMethod("SalvageItems", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, null);
            Assert.Equal(new[] { 7 }, character.ArmoryInfo.Weapons.Select(w => w.Level));
            Assert.Equal(2, character.InventoryItems.Sum(i => i.Amount));
        }
    }
}
