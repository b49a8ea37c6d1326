/*
 * These xUnit tests drive the game's WebClient against a test server that Host provides, and step
 * frames with Host.RunUntil until a callback or condition fires. They check request results by
 * status code: 1 for a 401 answer, -2 for a body that is not a result document, and -1 after every
 * retry times out. They also check the message box stored under "messagebox_content", the boot
 * flow that creates, saves and reloads a character, and the XML sent for combat reports and friend
 * lookups. Tests that point Options.WebServerSetting at a local socket call Host.UseServer in
 * finally, so later tests get the shared server's address back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using WebClient = DalriVex.FlatArmy.WebClient;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using DalriVex.FlatArmy;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class WebTests
    {
        /// <summary>
        /// Runs WebClient.Request as a coroutine on WebClient.Instance with no form, keeps the
        /// (status, node) pair its callback delivers, and pumps frames until that arrives or
        /// `seconds` run out. A null result means no callback came in time, so callers reading
        /// .Value would throw.
        /// </summary>
        private static (int status, XmlNode node)? Call(string url, int retries, bool suppress, float seconds = 40f)
        {
            (int, XmlNode)? reply = null;
            WebClient.Instance.StartCoroutine(WebClient.Request(url, (WWWForm)null, retries, suppress, (status, node) => reply = (status, node)));
            Host.RunUntil(() => reply != null, seconds);
            return reply;
        }

        /// <summary>
        /// Null when no message box has been shown since the key was last cleared.
        /// </summary>
        private static MessageContent Popup()
        {
            return Main.Instance.Data.Get<MessageContent>("messagebox_content");
        }

        [Fact]
        public void HeadersReachTheServer()
        {
            Host.StartMain();
            // Data is the serialized current character, so a load with the right password returns
            // a node whose uid attribute is 900.
            Host.Server.Players.Add(new GameServer.Player { Uid = "900", Pwd = "secret", Data = CharacterDataManager.Serialize(CharacterData.Instance) });
            XmlNode loaded = null;
            bool answered = false;

            WebClient.LoadSavedData(new CredentialsInfo { Uid = "900", Pwd = "secret" }, node => { loaded = node; answered = true; });
            Host.RunUntil(() => answered);
            Assert.Equal("900", loaded.GetAttrStr("uid"));

            answered = false;
            // Same uid with a wrong password: the callback still fires, but with a null node,
            // which shows the credentials really reach the server.
            WebClient.LoadSavedData(new CredentialsInfo { Uid = "900", Pwd = "wrong" }, node => { loaded = node; answered = true; });
            Host.RunUntil(() => answered);
            Assert.Null(loaded);
        }

        [Fact]
        public void ServerStatusReachesTheCallbackAndThePopup()
        {
            Host.StartMain();
            // Empty credentials make the server answer 401. WebClient reports that as status 1
            // and, unless suppressed, shows the localized request_error text, which contains the
            // code.
            Options.Credentials = new CredentialsInfo { Uid = string.Empty, Pwd = string.Empty };

            Assert.Equal(1, Call(WebClient.RequestUrls.GetLegacyUserData, 0, false).Value.status);
            Assert.Equal(L._("request_error", 401), Popup().Text);
            Assert.Contains("401", Popup().Text);

            // Clearing the key lets the next, suppressed call prove it raised no popup of its own.
            Main.Instance.Data.Set("messagebox_content", null);
            Assert.Equal(1, Call(WebClient.RequestUrls.GetLegacyUserData, 0, true).Value.status);
            Assert.Null(Popup());
        }

        [Fact]
        public void NotAResultDocumentGivesMinusTwo()
        {
            Host.StartMain();
            var listener = new HttpListener();
            // Binding port 0 makes the OS pick a free port; the probe is stopped at once so
            // HttpListener can claim that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string address = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(address + "/");
            listener.Start();
            // Serves exactly one request, answering with an HTML page instead of a result
            // document.
            Task.Run(async () =>
            {
                HttpListenerContext context = await listener.GetContextAsync();
                byte[] page = Encoding.UTF8.GetBytes("<html>hello</html>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
            });
            try
            {
                Options.WebServerSetting = address;
                // With retries 0 there is a single attempt, which yields -2 and the
                // connection_problem popup.
                Assert.Equal(-2, Call(WebClient.RequestUrls.Stuff, 0, false).Value.status);
                Assert.Equal(L._("connection_problem"), Popup().Text);
            }
            finally
            {
                // Puts the shared server's address back into the options.
                Host.UseServer(Host.Server);
                listener.Close();
            }
        }

        [Fact]
        public void SilentServerIsRetriedThenGivesMinusOne()
        {
            Host.StartMain();
            // This listener accepts connections but never answers, so every request waits until it
            // times out.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var timeouts = new List<string>();
            // Each attempt that times out logs a line containing "timed out", so the list counts
            // attempts.
            Application.LogCallback log = (text, stack, type) => { if (text.Contains("timed out")) timeouts.Add(text); };
            Application.logMessageReceived += log;
            try
            {
                Options.WebServerSetting = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port;
                float start = Time.time;
                // Retries 2 means three attempts. The 30 to 31 second window together with three
                // timeout logs bears out about ten seconds per attempt.
                var reply = Call(WebClient.RequestUrls.Stuff, 2, false, 40f);
                Assert.Equal(-1, reply.Value.status);
                Assert.InRange(Time.time - start, 30f, 31f);
                Assert.Equal(3, timeouts.Count);
                Assert.Equal(L._("connection_problem"), Popup().Text);
            }
            finally
            {
                Application.logMessageReceived -= log;
                Host.UseServer(Host.Server);
                silent.Stop();
            }
        }

        [Fact]
        public void BootMakesSavesAndLoadsTheCharacter()
        {
            Host.UseServer(new GameServer.Server());
            Host.StartMain();
            CharacterData first = CharacterData.Instance;
            Assert.True(first.TutorialNeedRegistration);
            Assert.NotNull(first.ArmoryInfo.GetEquippedWeapon(WeaponSlotEnum.Primary));
            Assert.All(Helper.GetEnumValues<ArmorSlotEnum>(), slot => Assert.NotNull(first.ArmoryInfo.GetEquippedArmor(slot)));
            // Boot registers a new player and saves, and this waits until that first save has
            // arrived.
            Assert.True(Host.RunUntil(() => Host.Server.Players.Any(p => p.Data != null)));

            first.WheelLastDate = new DateTime(2026, 1, 2, 3, 4, 5);
            first.ChangeCurrency(CurrencyEnum.Tags, 250);
            first.AddRewardItem(new InventoryItem(Rarity.Rare, InventoryItem.InventoryItemTypeEnum.WeaponPart, 2) { Amount = 4 });
            first.ArmoryInfo.EquipWeapon(first.ArmoryInfo.Weapons[0]);
            var shotgun = new WeaponItem(StuffManager.Instance.Weapons.First(w => w.Key == "shotgun1").StuffId, 1, 0.5f, 0.7f, 0.5f, 0);
            first.AddRewardItem(shotgun);
            Button chest = HangarTests.FreeChestScreen();
            Button open = Host.Button("free_chest_button");
            Engine.Frame(0.02f);
            int wealth = HangarTests.Wealth(first);
            open.Press();
            chest.Press();
            // Snapshot taken at the click. SpinWait blocks the thread without stepping frames, so
            // the save triggered by the press must match this state, before the chest reward is
            // applied during Engine.Run.
            string atClick = CharacterDataManager.Serialize(first);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => Host.Server.Players.Single().Data == atClick, 10000));
            Engine.Run(0.5f);
            Assert.True(HangarTests.Wealth(first) > wealth);
            // A later save must carry the state after the reward as well.
            Assert.True(Host.RunUntil(() => Host.Server.Players.Single().Data == CharacterDataManager.Serialize(first)));

            // Restart boots again and loads the character from the server, so each field below is
            // compared between the saved and the reloaded copy.
            Host.Restart();
            CharacterData second = CharacterData.Instance;
            Assert.NotSame(first, second);
            Assert.Equal(first.Nickname, second.Nickname);
            Assert.Equal(first.WheelLastDate, second.WheelLastDate);
            Assert.Equal(Helper.GetEnumValues<CurrencyEnum>().Select(first.GetCurrency), Helper.GetEnumValues<CurrencyEnum>().Select(second.GetCurrency));
            Assert.Equal(first.InventoryItems.Select(i => (i.Rarity, i.ItemType, i.ItemSubtype, i.Amount)), second.InventoryItems.Select(i => (i.Rarity, i.ItemType, i.ItemSubtype, i.Amount)));
            // The shotgun's index in the first list locates its reloaded copy, which relies on the
            // weapon order being kept.
            WeaponItem back = second.ArmoryInfo.Weapons[first.ArmoryInfo.Weapons.IndexOf(shotgun)];
            Assert.Equal((shotgun.RateOfFire, shotgun.Damage), (back.RateOfFire, back.Damage));
            Assert.Equal(first.ArmoryInfo.Weapons.Select(w => w.UniqueId), second.ArmoryInfo.Weapons.Select(w => w.UniqueId));
            Assert.Equal(first.ArmoryInfo.GetEquipedWeaponsIndexes(), second.ArmoryInfo.GetEquipedWeaponsIndexes());
            // Reloading logs in as the existing player and adds no second registration.
            Assert.Single(Host.Server.Players);
        }

        [Fact]
        public void BootStopsWithAPopupWhenTheServerIsAway()
        {
            Host.StartMain();
            var away = new TcpListener(IPAddress.Loopback, 0);
            away.Start();
            Options.WebServerSetting = "http://127.0.0.1:" + ((IPEndPoint)away.LocalEndpoint).Port;
            // The port is freed again, so connections to this address are refused.
            away.Stop();
            try
            {
                // Clearing the scene lets a fresh Main boot from scratch against the unreachable
                // address.
                foreach (GameObject go in GameObject.Scene.ToArray())
                {
                    UnityEngine.Object.DestroyImmediate(go);
                }
                Main main = new GameObject("Main").AddComponent<Main>();
                Assert.True(Host.RunUntil(() => Popup() != null));
                Assert.Equal("fatal", Popup().Type);
                // The boot halts on a fatal popup and the state machine never enters a state.
                Assert.Null(main.StateMachine.StateName);
            }
            finally
            {
                Host.UseServer(Host.Server);
            }
        }

        [Fact]
        public void BootBringsTheLadderWithTheLocalPlayerOnceAndSendsThePushId()
        {
            Host.UseServer(new GameServer.Server());
            var me = new CharacterData { Nickname = "me" };
            me.Rating.Elo = 1500;
            var registered = new GameServer.Player { Uid = "1", Pwd = "pw", Nickname = "me", Elo = 1500, Data = CharacterDataManager.Serialize(me) };
            Host.Server.Players.Add(registered);
            Host.Server.Players.Add(new GameServer.Player { Uid = "2", Nickname = "ann", Elo = 1200 });
            Host.Server.Players.Add(new GameServer.Player { Uid = "3", Nickname = "bob", Elo = 1800 });
            // cid's 5000 rating leaves it out of the league list but puts it first in the global
            // list.
            Host.Server.Players.Add(new GameServer.Player { Uid = "4", Nickname = "cid", Elo = 5000 });
            PlayerPrefs.DeleteAll();
            // Boot reads these PlayerPrefs credentials and logs in as player 1.
            PlayerPrefs.SetString("uid", "1");
            PlayerPrefs.SetString("pwd", "pw");

            Host.Restart();
            // Both the ladder data and the push token arrive asynchronously after boot, so the
            // wait covers both.
            Assert.True(Host.RunUntil(() => Main.Instance.Data.Get("top_players_league") != null && registered.PushToken != null));
            Assert.Equal(OneSignal.PushToken, registered.PushToken);

            var league = Main.Instance.Data.Get<List<AccountInfo>>("top_players_league");
            // League entries are ordered by rating, highest first: bob 1800, me 1500, ann 1200.
            // The local player appears once, with places numbered from 1.
            Assert.Equal(new[] { "bob", "me", "ann" }, league.Select(p => p.Nickname));
            Assert.Equal(new[] { 1, 2, 3 }, league.Select(p => p.Place));
            var top = Main.Instance.Data.Get<List<AccountInfo>>("top_players_global");
            Assert.Equal("cid", top[0].Nickname);
            // Clears the stored credentials so later boots do not log in as this player.
            PlayerPrefs.DeleteAll();
            Options.Credentials = new CredentialsInfo { Uid = string.Empty, Pwd = string.Empty };
        }

        [Fact]
        public void ReportCombatSendsInvariantXml()
        {
            Host.UseServer(new GameServer.Server());
            Host.StartMain();
            Host.Server.Players.Add(new GameServer.Player { Uid = "7", Pwd = "pw" });
            Options.Credentials = new CredentialsInfo { Uid = "7", Pwd = "pw" };
            // German culture writes 12.5 as "12,5", so the "12.5" strings below prove the report
            // is formatted with the invariant culture.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var local = new EndGamePlayerStat { realScore = 12, eloChange = 12.5f, keys = 2 };
                var stat = new EndGameStat { localPlayer = local, newElo = 1512.5f, newLevel = 3, gameType = GameRoom.GameTypeEnum.Deathmatch };
                // Adding local second gives it index 1, which is the player_index the report must
                // carry.
                stat.players.Add(new EndGamePlayerStat());
                stat.players.Add(local);
                WebClient.ReportCombat(stat, new IRewardItem[] { new CurrencyItem(CurrencyEnum.Gold, 5), new InventoryItem(Rarity.Rare, InventoryItem.InventoryItemTypeEnum.ArmorPart, 1) });
                GameServer.Player player = Host.Server.Players.Single(p => p.Uid == "7");
                Assert.True(Host.RunUntil(() => player.Reports.Count > 0));

                System.Xml.Linq.XElement report = player.Reports[0];
                Assert.Equal("12.5", (string)report.Attribute("elo"));
                Assert.Equal("1512.5", (string)report.Attribute("newElo"));
                Assert.Equal("1", (string)report.Attribute("player_index"));
                // Each reward becomes one element under items, carrying type, subtype and amount
                // attributes, kept in the order given.
                Assert.Equal(new[] { "CurrencyItem:2:5", "InventoryItem:2:0" }, report.Element("items").Elements().Select(e => e.Attribute("type").Value + ":" + e.Attribute("subtype").Value + ":" + e.Attribute("amount").Value));
                // The server stores the new rating 1512.5 as the whole number 1512.
                Assert.Equal(1512, player.Elo);
            }
            finally
            {
                // Restores the culture so later tests do not format numbers the German way.
                CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
                Options.Credentials = new CredentialsInfo { Uid = string.Empty, Pwd = string.Empty };
            }
        }

        [Fact]
        public void FriendsComeBackByTheirRequestedIds()
        {
            Host.UseServer(new GameServer.Server());
            Host.StartMain();
            Host.Server.Players.Add(new GameServer.Player { Uid = "2", Nickname = "ann", FacebookId = "fa", Level = 4 });
            Host.Server.Players.Add(new GameServer.Player { Uid = "3", Nickname = "bob", FacebookId = "fb" });
            List<PhotonAccountInfo> friends = null;

            // "zz" matches no server player and is dropped. "fa" matches ann by FacebookId.
            WebClient.GetFriends(new List<FbFriend> { new FbFriend { Id = "fa", Name = "Ann A." }, new FbFriend { Id = "zz", Name = "Nobody" } }, list => friends = list);
            Host.RunUntil(() => friends != null);

            PhotonAccountInfo ann = Assert.Single(friends);
            // The result combines the server's nickname, level and uid with the name from the
            // Facebook list.
            Assert.Equal(("ann", "Ann A.", 4, 2), (ann.Nickname, ann.FacebookName, ann.Level, ann.Id));
        }
    }
}
