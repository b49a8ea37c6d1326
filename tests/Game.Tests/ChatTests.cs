/*
 * Runs ChatManager against the in-process ChatServer. Two managers in one process exchange status
 * changes, channel messages and private messages. A dropped connection must come back once the
 * network is reachable, and SquadChatManager must send and show squad lines. Pump switches
 * CharacterData.Instance before each Update, so each manager is serviced as its own player. Join
 * sets the character before adding and connecting the component. Nothing is delivered between Pump
 * calls, so the asserts show what has arrived up to each point.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FlatArmy;
using ExitGames.Client.Photon.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ChatTests
    {
        /// <summary>
        /// Two devices in one process: each services its chat with its own character current.
        /// </summary>
        private static void Pump(params (ChatManager chat, CharacterData who)[] players)
        {
            // Three passes per Pump; the tests expect anything sent before a Pump to arrive within
            // it.
            for (int i = 0; i < 3; i++)
            {
                foreach (var (chat, who) in players)
                {
                    CharacterData.Instance = who;
                    chat.Update();
                }
            }
        }

        /// <summary>
        /// The character is made current first, so Connect runs as that player.
        /// </summary>
        private static ChatManager Join(CharacterData who)
        {
            CharacterData.Instance = who;
            ChatManager chat = new GameObject("chat " + who.Nickname).AddComponent<ChatManager>();
            chat.Connect();
            return chat;
        }

        [Fact]
        public void TwoPlayersTalkThroughTheChat()
        {
            Host.StartMain();
            var ann = new CharacterData { Nickname = "ann" };
            var bob = new CharacterData { Nickname = "bob" };
            ChatManager a = Join(ann);
            ChatManager b = Join(bob);
            Pump((a, ann), (b, bob));
            Assert.True(a.IsConnected && b.IsConnected);

            var statuses = new List<(string, ChatUserStatusEnum)>();
            a.OnPlayerStatusChange += (nick, status) => statuses.Add((nick, status));
            CharacterData.Instance = ann;
            // Ann lists bob as a friend. The expected events are Online from that listing, then
            // InGame after bob's status change, both delivered in the next Pump.
            a.UpdateFacebookFriends(new List<PhotonAccountInfo> { new PhotonAccountInfo { Nickname = "bob" } });
            b.SetOnlineStatus(ChatUserStatusEnum.InGame);
            Pump((a, ann), (b, bob));
            Assert.Equal(new[] { ("bob", ChatUserStatusEnum.Online), ("bob", ChatUserStatusEnum.InGame) }, statuses);

            var received = new List<string>();
            // Args[1] holds an object array of message bodies, and the handler takes the first
            // one.
            b.BindChannelAction("room", e => received.Add((string)((object[])e.Args[1])[0]));
            b.SubscribeChannel("room");
            Pump((b, bob));
            // "lost" is sent before ann subscribes to the room and is expected never to arrive.
            // "one" and "two" arrive in order, and only once a Pump runs.
            a.SendChannelMessage("room", "lost");
            a.SubscribeChannel("room");
            a.SendChannelMessage("room", "one");
            a.SendChannelMessage("room", "two");
            Assert.Empty(received);
            Pump((a, ann), (b, bob));
            Assert.Equal(new[] { "one", "two" }, received);

            var privateToB = new List<string>();
            var privateToA = new List<string>();
            // Bob's handler gets the sender's nick in Args[0] and the PrivateMessage in Args[1].
            // Ann, the sender, is expected to get nothing on her own private event.
            b.BindChannelAction(ChatManager.PrivateMessageEvent, e => privateToB.Add(e.Args[0] + ": " + ((PrivateMessage)e.Args[1]).Message));
            a.BindChannelAction(ChatManager.PrivateMessageEvent, e => privateToA.Add((string)e.Args[0]));
            a.SendPrivateMessage("bob", new PrivateMessage { Type = PrivateMessage.TypeEnum.Text, Message = "hi" });
            Pump((a, ann), (b, bob));
            Assert.Equal(new[] { "ann: hi" }, privateToB);
            Assert.Empty(privateToA);

            statuses.Clear();
            CharacterData.Instance = ann;
            // A friend entry passed in as Offline is updated in place to bob's current InGame, and
            // no status event is raised. The unknown nick "cid" is kept in the list.
            var stale = new PhotonAccountInfo { Nickname = "bob", Status = ChatUserStatusEnum.Offline };
            a.UpdateFacebookFriends(new List<PhotonAccountInfo> { stale, new PhotonAccountInfo { Nickname = "cid" } });
            Pump((a, ann));
            Assert.Equal(ChatUserStatusEnum.InGame, stale.Status);
            Assert.Empty(statuses);
            // Once bob is off the friend list, his later status changes raise no events for ann.
            a.UpdateFacebookFriends(new List<PhotonAccountInfo> { new PhotonAccountInfo { Nickname = "cid" } });
            b.SetOnlineStatus(ChatUserStatusEnum.InSquad);
            Pump((a, ann), (b, bob));
            Assert.Empty(statuses);
            Assert.Equal(new[] { "cid" }, a.Friends.Select(f => f.Nickname));

            // Destroying the GameObject disconnects bob and removes him from the server's user
            // table.
            Object.Destroy(b.gameObject);
            Assert.False(b.IsConnected);
            Assert.False(ChatServer.users.ContainsKey("bob"));
        }

        [Fact]
        public void DroppedChatIsRemadeWhenTheNetworkIsReachable()
        {
            Host.StartMain();
            ChatManager chat = Main.Instance.Chat;
            Engine.Run(0.1f);
            Assert.True(chat.IsConnected);

            // The server drops the player while the network reads as unreachable, so the manager
            // must stay disconnected through 3.5 s.
            ChatServer.Drop(CharacterData.Instance.Nickname);
            Application.internetReachability = NetworkReachability.NotReachable;
            try
            {
                Engine.Run(3.5f);
                Assert.False(chat.IsConnected);
            }
            finally
            {
                // Reachability is a static setting and is restored here even if the assert fails.
                // Otherwise later tests would start offline.
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            Engine.Run(3.5f);
            Assert.True(chat.IsConnected);
        }

        [Fact]
        public void SquadPanelSendsAndShowsLines()
        {
            Main main = Host.StartMain();
            var lines = new GameObject("lines");
            // The line prefab is inactive, and GetComponentsInChildren skips inactive objects by
            // default, so only shown lines are counted.
            Text prefab = new GameObject("line").AddComponent<Text>();
            prefab.transform.SetParent(lines.transform);
            prefab.gameObject.SetActive(false);
            var panel = Host.Make<SquadChatManager>(("linePrefab", prefab));
            // The panel takes its channel name from the squad game info. Main.Chat subscribes to
            // the same channel to hear what the panel sends.
            main.Data.Set("squad_setup_game_info", new SquadGameInfo { ChannelName = "squad_1" });
            var heard = new List<object>();
            main.Chat.BindChannelAction("squad_1", e => heard.Add(((object[])e.Args[1])[0]));
            main.Chat.SubscribeChannel("squad_1");
            Engine.Run(0.1f);

            Button send = Host.Button("squad_setup_chat_send_btn");
            main.Data.Set("squad_setup_chat_input", "hello");
            // The first press sends "hello" and clears the input. The second press, with empty
            // input, must send nothing, which the Single check below confirms.
            send.Press();
            Assert.Equal(string.Empty, main.Data.GetString("squad_setup_chat_input"));
            send.Press();
            Engine.Run(0.1f);

            var message = (PrivateMessage)Assert.Single(heard);
            Assert.Equal((PrivateMessage.TypeEnum.Text, "hello"), (message.Type, message.Message));
            List<Text> shown = lines.GetComponentsInChildren<Text>().ToList();
            Assert.Equal("[" + CharacterData.Instance.Nickname + "] hello", Assert.Single(shown).text);

            // All 100 added lines are kept, and each keeps its own text and color.
            for (int i = 0; i < 100; i++)
            {
                Main.Send("squad_setup_chat_event", null, new ChatMessageLine { Message = "line " + i, Color = Color.red });
            }
            shown = lines.GetComponentsInChildren<Text>().ToList();
            Assert.Equal(100, shown.Count);
            Assert.Equal(("line 0", Color.red), (shown[0].text, shown[0].color));

            // Switching to another panel removes every shown line.
            main.PanelSelect(PanelEnum.FreeChest);
            Assert.Empty(lines.GetComponentsInChildren<Text>());
        }
    }
}
