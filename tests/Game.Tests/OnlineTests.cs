/*
 * Drives the game's Photon online client through the test host and its engine and cloud stubs. The
 * tests cover the hangar connect chain, recovery after a failed region, a refused name-server
 * step, a dropped connection, the combat connection-quality icon, room options, the match timer
 * and the custom wire types. Every test starts the game through Host and then advances time with
 * Host.RunUntil or Engine.Run. Results are read back from main.Data keys such as online_status,
 * hangar_info and network_status_icon. Tests that change the shared PhotonCloud settings put them
 * back in finally blocks so later tests start from the same values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DalriVex.FlatArmy;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class OnlineTests
    {
        /// <summary>
        /// True once the model's online_status integer equals the Ready member of
        /// OnlineClientStatusEnum; tests poll this through Host.RunUntil instead of reading the
        /// client state.
        /// </summary>
        private static bool Ready(Main main)
        {
            return main.Data.GetInt("online_status") == (int)OnlineClientStatusEnum.Ready;
        }

        [Fact]
        public void HangarConnectsThroughTheChain()
        {
            Main main = Host.StartMain();
            // The whole connect chain has to finish within the 10f RunUntil timeout, or the
            // assertion fails.
            Assert.True(Host.RunUntil(() => Ready(main), 10f));

            Client client = main.PhotonClient;
            Assert.Equal(ClientState.JoinedLobby, client.State);
            // The hangar is expected to pick the first configured region and record it both in
            // hangar_info and as the client's CloudRegion.
            Assert.Equal(PhotonCloud.Regions.Keys.First(), main.Data.Get("hangar_info"));
            Assert.Equal(client.CloudRegion, main.Data.Get("hangar_info"));
            // Authentication is expected to be custom, keyed to the character nickname, with a
            // uid= parameter in the query string.
            Assert.Equal(CharacterData.Instance.Nickname, client.AuthValues.UserId);
            Assert.Equal(CustomAuthenticationType.Custom, client.AuthValues.AuthType);
            Assert.Contains("uid=", client.AuthValues.AuthGetParameters);
            Assert.StartsWith("mobile.", client.AppVersion);
        }

        [Fact]
        public void UnresolvedRegionFailsTheCycleAndTheClientIsRebuilt()
        {
            var regions = PhotonCloud.Regions;
            // Swaps in a region table where one entry is a loopback address and the other a host
            // under the reserved .invalid domain, which never resolves, so no region is expected
            // to reach a ready lobby.
            PhotonCloud.Regions = new Dictionary<string, string> { { "gone", "127.0.0.1:5055" }, { "nowhere", "no-such-host.invalid:5055" } };
            try
            {
                Main main = Host.StartMain();
                // One short frame runs before the first client is captured; a failed cycle then
                // shows up as main swapping in a different Client instance.
                Engine.Frame(0.02f);
                Client first = main.PhotonClient;
                Assert.True(Host.RunUntil(() => main.PhotonClient != first, 3f));
                Assert.False(Ready(main));
                // The real regions come back mid-test so the rebuilt client can succeed, after
                // which hangar_info must hold one of the original keys.
                PhotonCloud.Regions = regions;
                Assert.True(Host.RunUntil(() => main.Data.Get("hangar_info") != null, 10f));
                Assert.Contains((string)main.Data.Get("hangar_info"), regions.Keys);
                Assert.True(Host.RunUntil(() => Ready(main), 10f));
            }
            finally
            {
                // Restored again here so the table is right even when an assertion above throws.
                PhotonCloud.Regions = regions;
            }
        }

        [Fact]
        public void RefusedNameServerStepIsRetriedWithoutARegion()
        {
            var logged = new List<LogType>();
            // Records only the log type of every message, so the test can check afterwards that no
            // exception was logged while the refused step was retried.
            Application.LogCallback log = (text, stack, type) => logged.Add(type);
            Application.logMessageReceived += log;
            try
            {
                // The stub refuses the ConnectingToNameServer step; the client must still reach
                // Ready within 15 and log no exception along the way.
                PhotonCloud.FailStep(ClientState.ConnectingToNameServer);
                Main main = Host.StartMain();
                Assert.True(Host.RunUntil(() => Ready(main), 15f));
                Assert.DoesNotContain(LogType.Exception, logged);
            }
            finally
            {
                // Unsubscribes so this handler stops collecting messages from later tests.
                Application.logMessageReceived -= log;
            }
        }

        [Fact]
        public void DroppedConnectionRejoinsTheLobby()
        {
            Main main = Host.StartMain();
            Assert.True(Host.RunUntil(() => Ready(main), 10f));
            Client client = main.PhotonClient;

            // After a drop the client has to show Disconnected within 1 and JoinedLobby within 3,
            // and unlike the failed-region case the same Client instance is kept.
            PhotonCloud.Drop(client);
            Assert.True(Host.RunUntil(() => client.State == ClientState.Disconnected, 1f));
            Assert.True(Host.RunUntil(() => client.State == ClientState.JoinedLobby, 3f));
            Assert.Same(client, main.PhotonClient);
        }

        [Fact]
        public void ConnectionIconChangesOnlyInCombat()
        {
            Main main = Host.StartMain();
            Assert.True(Host.RunUntil(() => Ready(main), 10f));
            // After 1.1 of engine time in the hangar the icon key is still unset.
            Engine.Run(1.1f);
            Assert.Null(main.Data.Get("network_status_icon"));

            // Entering combat sets the icon to GoodConnection at the default round trip, while
            // online_status reads Offline during combat.
            main.StateMachine.SetState(CombatState.StateName);
            Engine.Run(1.1f);
            Assert.Equal((int)ConnectionQualityEnum.GoodConnection, main.Data.Get("network_status_icon"));
            Assert.Equal((int)OnlineClientStatusEnum.Offline, main.Data.Get("online_status"));
            // A 300 round trip with 200 variance gives BadConnection; cutting only the variance to
            // 20 at the same 300 round trip gives NormalConnection.
            PhotonCloud.RoundTripTime = 300;
            PhotonCloud.RoundTripTimeVariance = 200;
            try
            {
                Engine.Run(1.1f);
                Assert.Equal((int)ConnectionQualityEnum.BadConnection, main.Data.Get("network_status_icon"));
                PhotonCloud.RoundTripTimeVariance = 20;
                Engine.Run(1.1f);
                Assert.Equal((int)ConnectionQualityEnum.NormalConnection, main.Data.Get("network_status_icon"));

                // Back in the hangar, even with the round trip lowered to 40, the icon keeps its
                // last combat value, and online_status returns to Ready.
                main.StateMachine.SetState(HangarState.StateName);
                PhotonCloud.RoundTripTime = 40;
                Engine.Run(1.1f);
                Assert.Equal((int)ConnectionQualityEnum.NormalConnection, main.Data.Get("network_status_icon"));
                Assert.Equal((int)OnlineClientStatusEnum.Ready, main.Data.Get("online_status"));
            }
            finally
            {
                // Puts the stub back to a 40 round trip and a variance of 5.
                PhotonCloud.RoundTripTime = 40;
                PhotonCloud.RoundTripTimeVariance = 5;
            }
        }

        /// <summary>
        /// Builds a team deathmatch room on map docks whose EndTime property is server time plus
        /// secondsLeft, stored as DateTime ticks; a negative secondsLeft gives a room whose end
        /// time has already passed.
        /// </summary>
        private static GameRoom Room(double secondsLeft)
        {
            var options = new RoomSettings("docks", GameRoom.GameTypeEnum.TeamDeathmatch).GetRoomOptions();
            options.CustomRoomProperties["EndTime"] = (WebClient.Instance.ServerTime + TimeSpan.FromSeconds(secondsLeft)).Ticks;
            return new GameRoom("room", options);
        }

        [Fact]
        public void RoomOptionsCarryTheCharacterAndTheEndTime()
        {
            Host.StartMain();
            // The Elo and Level set on the character must show up in the room properties, next to
            // the map key and game type 2 for TeamDeathmatch.
            CharacterData.Instance.Rating.Elo = 1234.5f;
            CharacterData.Instance.Level = 6;
            var settings = new RoomSettings("docks", GameRoom.GameTypeEnum.TeamDeathmatch);
            Hashtable props = settings.GetRoomOptions().CustomRoomProperties;

            Assert.Equal((1234.5f, 6, "docks", 2), ((float)props["Elo"], (int)props["Level"], (string)props["MapKey"], (int)props["GameType"]));
            // The default duration is Options.LevelDuration, and a room built straight from these
            // options reports ElapsedTime within one second below that duration.
            Assert.Equal(Options.LevelDuration, settings.Duration);
            var room = new GameRoom("room", settings.GetRoomOptions());
            Assert.InRange(room.ElapsedTime, settings.Duration - 1, settings.Duration);
            // A RoomSettings built with no arguments uses the Colors game type.
            Assert.Equal(GameRoom.GameTypeEnum.Colors, new RoomSettings().GameType);
        }

        [Fact]
        public void MatchTimerShowsClockCountdownAndNothing()
        {
            Main main = Host.StartMain();
            // Host.Make builds a GameTimer with its named fields filled in: two counter texts, the
            // clock text, and the tick and win sounds; the AudioSource read next records its
            // one-shot plays.
            var timer = Host.Make<GameTimer>(("counter", new GameObject("c").AddComponent<Text>()), ("counter2", new GameObject("c2").AddComponent<Text>()),
                ("timer", new GameObject("t").AddComponent<Text>()), ("tickSound", new AudioClip()), ("winSound", new AudioClip()));
            AudioSource source = timer.GetComponent<AudioSource>();

            // With 125.5 seconds left the clock shows 02:05, meaning 2 minutes and 5 whole seconds
            // with the half second dropped, and the endgame flag stays off.
            main.PhotonClient.CurrentRoom = Room(125.5);
            Engine.Run(0.3f);
            Assert.Equal("02:05", timer.timer.text);
            Assert.False(main.Data.GetBool(GameTimer.endgameCounterState));

            // At 9.5 seconds left the timer switches to the countdown: both counters show 9, the
            // clock is blank, the endgame flag is set and one tick sound plays.
            main.PhotonClient.CurrentRoom = Room(9.5);
            Engine.Run(0.3f);
            Assert.Equal(("9", "9", string.Empty), (timer.counter.text, timer.counter2.text, timer.timer.text));
            Assert.True(main.Data.GetBool(GameTimer.endgameCounterState));
            Assert.Single(source.OneShots);
            // Moving to 8.5 shows 8 and adds a second one-shot, so each new whole second plays one
            // tick.
            main.PhotonClient.CurrentRoom = Room(8.5);
            Engine.Run(0.3f);
            Assert.Equal("8", timer.counter.text);
            Assert.Equal(2, source.OneShots.Count);

            // More time left than a full LevelDuration blanks both the counter and the clock.
            main.PhotonClient.CurrentRoom = Room(Options.LevelDuration + 30);
            Engine.Run(0.3f);
            Assert.Equal((string.Empty, string.Empty), (timer.counter.text, timer.timer.text));
            // A room that ended 5 seconds ago must leave AudioListener.volume at 1.
            main.PhotonClient.CurrentRoom = Room(-5);
            Engine.Run(0.3f);
            Assert.Equal(1f, AudioListener.volume);
            // With 30 seconds left the clock shows text again, and clearing CurrentRoom blanks it.
            main.PhotonClient.CurrentRoom = Room(30);
            Engine.Run(0.3f);
            Assert.NotEqual(string.Empty, timer.timer.text);
            main.PhotonClient.CurrentRoom = null;
            Engine.Run(0.3f);
            Assert.Equal(string.Empty, timer.timer.text);
        }

        /// <summary>
        /// Calls a private static CustomTypes method by name through reflection with one byte array
        /// and returns whatever that method returns; the tests use it to feed malformed payloads
        /// straight to the deserializers.
        /// </summary>
        private static object Read(string method, byte[] bytes)
        {
            return typeof(CustomTypes).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { bytes });
        }

        [Fact]
        public void CustomTypesCrossTheWire()
        {
            Host.StartGame(5);
            // PhotonPeer.CrossWire round-trips a value through the registered custom types.
            Assert.Equal(new Vector2(1, 2), PhotonPeer.CrossWire(new Vector2(1, 2)));
            Assert.Equal(new Vector3(1, 2, 3), PhotonPeer.CrossWire(new Vector3(1, 2, 3)));
            // The rotation is checked through eulerAngles.z to 3 decimal places rather than by
            // exact equality.
            var turn = (Quaternion)PhotonPeer.CrossWire(Quaternion.Euler(0, 0, 30));
            Assert.Equal(30f, turn.eulerAngles.z, 3);

            // The weapon's StuffId is taken from the first Rare entry in the catalog, and the
            // derived AccuracyModifierTotal and DPS are compared as well as the stored fields.
            var armor = (ArmorItem)PhotonPeer.CrossWire(new ArmorItem(105, 5, 0.5f, 2));
            Assert.Equal((105, 5, 0.5f, 2), (armor.StuffId, armor.Level, armor.Modifier, armor.Upgrades));
            var sent = new WeaponItem(StuffManager.Instance.Weapons.First(w => w.Rarity == Rarity.Rare).StuffId, 5, 0.3f, 0.4f, 0.6f, 1);
            var weapon = (WeaponItem)PhotonPeer.CrossWire(sent);
            Assert.Equal((sent.StuffId, sent.AccuracyModifierTotal, sent.DPS, sent.Upgrades), (weapon.StuffId, weapon.AccuracyModifierTotal, weapon.DPS, weapon.Upgrades));

            // The squad info travels nested inside a PrivateMessage, and every squad and player
            // field must survive the trip; a plain text message round-trips too.
            var squad = new SquadGameInfo { MapKey = "docks", Master = "ann", ChannelName = "squad_ann", GameType = GameRoom.GameTypeEnum.Conquest };
            squad.Players.Add(new SquadPlayerInfo { Nickname = "bob", Status = SquadPlayerStatusEnum.Ready, Team = 2, Level = 9 });
            var invite = (PrivateMessage)PhotonPeer.CrossWire(new PrivateMessage { Type = PrivateMessage.TypeEnum.InviteToSquad, Message = squad });
            var got = (SquadGameInfo)invite.Message;
            Assert.Equal(("docks", "ann", "squad_ann", GameRoom.GameTypeEnum.Conquest), (got.MapKey, got.Master, got.ChannelName, got.GameType));
            Assert.Equal(("bob", SquadPlayerStatusEnum.Ready, 2, 9), (got.Players[0].Nickname, got.Players[0].Status, got.Players[0].Team, got.Players[0].Level));
            Assert.Equal("hi", ((PrivateMessage)PhotonPeer.CrossWire(new PrivateMessage { Type = PrivateMessage.TypeEnum.Text, Message = "hi" })).Message);
            // An armor item with StuffId 999 must come back as null.
            Assert.Null(PhotonPeer.CrossWire(new ArmorItem(999, 1, 0, 0)));

            // Writes into a MemoryStream and flushes the writer before ToArray so that no buffered
            // bytes are left out.
            byte[] Bytes(Action<BinaryWriter> write)
            {
                var m = new MemoryStream();
                var writer = new BinaryWriter(m);
                write(writer);
                writer.Flush();
                return m.ToArray();
            }
            // Each payload is either cut short or carries a count or value outside the range the
            // reader accepts, and each deserializer must return null rather than throw.
            Assert.Null(Read("DeserializePrivate", Bytes(w => { w.Write((int)PrivateMessage.TypeEnum.InviteToSquad); w.Write(500); w.Write(1); })));
            Assert.Null(Read("DeserializePrivate", Bytes(w => { w.Write((int)PrivateMessage.TypeEnum.InviteToSquad); w.Write(-1); })));
            Assert.Null(Read("DeserializeSquadInfo", Bytes(w => { w.Write("m"); w.Write("a"); w.Write("c"); w.Write(1); w.Write(1000); })));
            Assert.Null(Read("DeserializeSquadInfo", Bytes(w => { w.Write("m"); w.Write("a"); w.Write("c"); w.Write(1); w.Write(1); w.Write(99); })));
        }
    }
}
