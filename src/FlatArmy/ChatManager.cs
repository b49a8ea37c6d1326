/*
 * Wraps a Photon Chat client: Unity's Update pumps the client's Service, which raises the
 * IChatClientListener callbacks here, and pumps a TimersManager that reconnects a dropped client.
 * Connect builds a new client signed in with the local nickname; OnConnected then registers the
 * stored friends again, joins the squad channel when squad setup info is stored, and reports
 * Online. Friend data lives in currentFriends, kept current by UpdateFacebookFriends and
 * OnStatusUpdate. Channel messages sent before a subscription completes wait in channelsQues and
 * are published from OnSubscribed, while incoming channel and private messages go to handlers
 * bound through channelsEventManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.Chat;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class ChatManager : MonoBehaviour, IChatClientListener
    {
        public const string PrivateMessageEvent = "private";

        /// <summary>
        /// Signature for OnPlayerStatusChange, which is raised only for names already held in
        /// currentFriends.
        /// </summary>
        public delegate void PlayerStatusChange(string nickname, ChatUserStatusEnum status);

        private ChatClient chatClient;

        /// <summary>
        /// Known friends keyed by nickname; each value carries the last status the chat service
        /// reported for that name.
        /// </summary>
        private Dictionary<string, PhotonAccountInfo> currentFriends = new Dictionary<string, PhotonAccountInfo>();

        /// <summary>
        /// Maps a channel name, or PrivateMessageEvent for private messages, to bound handlers;
        /// OnGetMessages and OnPrivateMessage build the argument arrays they receive.
        /// </summary>
        private EventManager channelsEventManager = new EventManager();

        /// <summary>
        /// Messages per channel waiting for a successful subscription; OnSubscribed empties them
        /// oldest first, SubscribeChannel and UnsubscribeChannel clear them, and Connect replaces
        /// the whole dictionary.
        /// </summary>
        private Dictionary<string, Queue<object>> channelsQues = new Dictionary<string, Queue<object>>();

        private TimersManager timer;

        public event PlayerStatusChange OnPlayerStatusChange;

        /// <summary>
        /// True as soon as a client object exists, whether or not it is connected; IsConnected
        /// tracks the connection itself.
        /// </summary>
        public bool IsInited
        {
            get
            {
                return this.chatClient != null;
            }
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Starts true in Awake and turns false on the first UpdateFacebookFriends call, whatever
        /// list that call brings.
        /// </summary>
        public bool IsLoading { get; private set; }

        public bool IsHaveFriends
        {
            get
            {
                return this.currentFriends.Count > 0;
            }
        }

        public List<PhotonAccountInfo> Friends
        {
            get
            {
                // Builds a new list on each call, so callers changing it do not touch the stored
                // friends.
                return this.currentFriends.Values.ToList();
            }
        }

        private void Awake()
        {
            this.IsConnected = false;
            this.IsLoading = true;
            this.timer = new TimersManager(this);
        }

        /// <summary>
        /// Does nothing while connected. Otherwise any old client is shut down before a new UDP
        /// client is created, so Update only services the newest one, and messages still queued for
        /// channels are discarded with the old dictionary.
        /// </summary>
        public void Connect()
        {
            if (this.IsConnected)
            {
                return;
            }
            this.IsConnected = false;
            this.channelsQues = new Dictionary<string, Queue<object>>();
            if (this.chatClient != null)
            {
                this.chatClient.Disconnect();
                this.chatClient.StopThread();
            }
            this.chatClient = new ChatClient(this, ConnectionProtocol.Udp);
            // OnConnected and the other callbacks arrive later, from Update's Service calls, not
            // during this call.
            this.chatClient.Connect(Constants.photonChatAppId, Constants.protocolVersion, new AuthenticationValues(CharacterData.Instance.Nickname));
        }

        /// <summary>
        /// Reconciles currentFriends with list. Example: stored {A, B} and list {B, C} send
        /// RemoveFriends([A]) and AddFriends([C]), and the dictionary ends as {B, C} with B keeping
        /// its status. A null or empty list changes nothing besides IsLoading.
        /// </summary>
        public void UpdateFacebookFriends(List<PhotonAccountInfo> list)
        {
            IsLoading = false;
            Debug.Log("UpdateFacebookFriends");
            if (list != null && list.Count > 0)
            {
                // While offline, only the dictionary is updated; OnConnected later sends every
                // stored name in one AddFriends call.
                if (IsConnected && chatClient != null)
                {
                    string[] removedFriends = (from o in currentFriends.Keys
                                               where list.Count(f => f.Nickname == o) == 0
                                               select o).ToArray();
                    if (removedFriends.Length > 0)
                    {
                        chatClient.RemoveFriends(removedFriends);
                    }
                    string[] addedFriends = (from o in list
                                             where !currentFriends.ContainsKey(o.Nickname)
                                             select o.Nickname).ToArray();
                    if (addedFriends.Length > 0)
                    {
                        chatClient.AddFriends(addedFriends);
                    }
                }
                else
                {
                    Connect();
                }
                // Names no longer listed are dropped, and incoming entries replace stored ones but
                // keep the known status; the dictionary is updated after AddFriends, so addedFriends
                // sees only names that were missing before this call.
                foreach (string name in currentFriends.Keys.Except(list.Select(f => f.Nickname)).ToArray())
                    currentFriends.Remove(name);
                foreach (PhotonAccountInfo item in list)
                {
                    if (currentFriends.ContainsKey(item.Nickname))
                    {
                        item.Status = currentFriends[item.Nickname].Status;
                    }
                    currentFriends[item.Nickname] = item;
                }
            }
        }

        /// <summary>
        /// Periodic check driven by the TimersManager serviced in Update; it reconnects only when a
        /// client exists, the device reports some network, and the client has reached Disconnected.
        /// </summary>
        [TimersManager.Timer(3f, false)]
        private void UpdateConnectionStatus()
        {
            if (this.chatClient == null)
            {
                return;
            }
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return;
            }
            if (this.chatClient.State == ChatState.Disconnected)
            {
                this.Connect();
            }
        }

        /// <summary>
        /// Recreated on each enable because OnDisable sets the timer to null.
        /// </summary>
        private void OnEnable()
        {
            this.timer = new TimersManager(this);
        }

        private void OnApplicationQuit()
        {
            this.OnDisable();
        }

        /// <summary>
        /// After this, chatClient is null, so Update stops servicing it and UpdateConnectionStatus
        /// returns early; chatting again needs an explicit Connect call.
        /// </summary>
        private void OnDisable()
        {
            if (this.chatClient != null)
            {
                this.chatClient.StopThread();
                this.chatClient.Disconnect();
                this.chatClient = null;
            }
            // Dropping the timer also stops the periodic reconnect check until the component is
            // enabled again.
            this.timer = null;
            this.IsConnected = false;
        }

        /// <summary>
        /// Service has to run every frame for the chat client to send, receive and raise the
        /// listener callbacks below.
        /// </summary>
        public void Update()
        {
            if (this.chatClient != null)
            {
                this.chatClient.Service();
            }
            if (this.timer != null)
            {
                this.timer.Service();
            }
        }

        public void DebugReturn(DebugLevel level, string message)
        {
            if (level == DebugLevel.WARNING)
            {
                Debug.LogWarning(message);
            }
            else if (level == DebugLevel.ERROR)
            {
                Debug.LogWarning(message);
            }
            else
            {
                Debug.Log(message);
            }
        }

        public void OnChatStateChange(ChatState state)
        {
            Debug.Log("[ChatManager] OnChatStateChange " + state);
        }

        /// <summary>
        /// Runs on every successful connect, reconnects included, so friends, the squad channel and
        /// the online status are registered again each time.
        /// </summary>
        public void OnConnected()
        {
            IsConnected = true;
            Debug.Log("[ChatManager] OnConnected");
            string[] friendNames = currentFriends.Keys.ToArray();
            if (friendNames.Length > 0)
            {
                chatClient.AddFriends(friendNames);
            }
            SquadGameInfo squadGameInfo = Main.Instance.Data.Get<SquadGameInfo>("squad_setup_game_info");
            if (squadGameInfo != null)
            {
                SubscribeChannel(squadGameInfo.ChannelName);
            }
            chatClient.SetOnlineStatus(ChatUserStatus.Online);
        }

        /// <summary>
        /// The enum goes out as its raw integer, which OnStatusUpdate on receiving clients casts
        /// back to ChatUserStatusEnum.
        /// </summary>
        public void SetOnlineStatus(ChatUserStatusEnum status)
        {
            chatClient.SetOnlineStatus((int)status);
        }

        /// <summary>
        /// Publishes at once when the channel is already subscribed; otherwise the message waits in
        /// that channel's queue until OnSubscribed reports success.
        /// </summary>
        public void SendChannelMessage(string channel, object message)
        {
            if (chatClient.PublicChannels.ContainsKey(channel))
            {
                chatClient.PublishMessage(channel, message);
                return;
            }
            if (!channelsQues.ContainsKey(channel))
            {
                channelsQues.Add(channel, new Queue<object>());
            }
            channelsQues[channel].Enqueue(message);
        }

        public void SendPrivateMessage(string target, object message)
        {
            chatClient.SendPrivateMessage(target, message);
        }

        /// <summary>
        /// Clears the queue first, so only messages sent after this call are published once the
        /// subscription succeeds.
        /// </summary>
        public void SubscribeChannel(string channel)
        {
            if (channelsQues.ContainsKey(channel))
            {
                channelsQues[channel].Clear();
            }
            Debug.Log("SubscribeChannel " + channel);
            chatClient.Subscribe(new string[]
            {
                channel
            });
        }

        /// <summary>
        /// Handlers receive the argument arrays built in OnGetMessages or OnPrivateMessage; binding
        /// to PrivateMessageEvent listens for private messages.
        /// </summary>
        public void BindChannelAction(string channelName, DZEvent action)
        {
            channelsEventManager.AddEvent(channelName, action);
        }

        public void UnbindChannelAction(DZEvent action)
        {
            channelsEventManager.RemoveEvent(action);
        }

        /// <summary>
        /// Messages still waiting for this channel are dropped together with the subscription.
        /// </summary>
        public void UnsubscribeChannel(string channel)
        {
            Debug.Log("UnsubscribeChannel " + channel);
            if (channelsQues.ContainsKey(channel))
            {
                channelsQues[channel].Clear();
            }
            chatClient.Unsubscribe(new string[]
            {
                channel
            });
        }

        public void OnDisconnected()
        {
            IsConnected = false;
            Debug.LogWarning("[ChatManager] OnDisconnected");
        }

        public void OnGetMessages(string channelName, string[] senders, object[] messages)
        {
            Debug.Log("[ChatManager] OnGetMessages from " + channelName + " : " + messages.Last().ToString());
            // Text on the squad's channel is shown on the squad panel.
            SquadGameInfo squad = Main.Instance.Data.Get<SquadGameInfo>("squad_setup_game_info");
            for (int i = 0; squad != null && squad.ChannelName == channelName && i < messages.Length; i++)
            {
                // Only PrivateMessage payloads of Text type become panel lines; other payloads and
                // types are left to the bound handlers.
                var text = messages[i] as PrivateMessage;
                if (text != null && text.Type == PrivateMessage.TypeEnum.Text)
                {
                    Main.Send("squad_setup_chat_event", this, new ChatMessageLine { Sender = senders[i], Message = (string)text.Message, Color = Color.white });
                }
            }
            // Every bound handler gets the raw arrays as args {senders, messages}, the squad
            // channel included.
            channelsEventManager.Invoke(channelName, null, new object[]
            {
                senders,
                messages
            });
        }

        /// <summary>
        /// Messages under the local nickname are ignored, so PrivateMessageEvent handlers see only
        /// other players' messages, as args {sender, message}.
        /// </summary>
        public void OnPrivateMessage(string sender, object message, string channelName)
        {
            if (sender == CharacterData.Instance.Nickname)
            {
                return;
            }
            Debug.Log("[ChatManager] OnPrivateMessage " + sender + " " + message);
            channelsEventManager.Invoke(PrivateMessageEvent, null, new object[]
            {
                sender,
                message
            });
        }

        /// <summary>
        /// The raw status is cast straight to ChatUserStatusEnum and stored on the friend entry, so
        /// FriendInfo.Setup shows it on its next call; statuses for names not in currentFriends are
        /// only logged.
        /// </summary>
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
        {
            Debug.Log("[ChatManager] OnStatusUpdate: " + string.Format("{0} is {1}. Msg:{2}", user, status, message));
            if (this.currentFriends.ContainsKey(user))
            {
                this.currentFriends[user].Status = (ChatUserStatusEnum)status;
                if (this.OnPlayerStatusChange != null)
                {
                    this.OnPlayerStatusChange(user, (ChatUserStatusEnum)status);
                }
            }
            else
            {
                Debug.LogWarning("[ChatManager] OnStatusUpdate. recived status from not inited friend " + user);
            }
        }

        /// <summary>
        /// results[i] belongs to channels[i]. On success the channel's queue is published oldest
        /// first until empty; on failure it stays queued for a later successful subscription or
        /// until it is cleared.
        /// </summary>
        public void OnSubscribed(string[] channels, bool[] results)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                string channel = channels[i];
                bool subscribed = results[i];
                Debug.Log("[ChatManager] OnSubscribed " + channel + " : " + subscribed.ToString());
                if (subscribed && channelsQues.ContainsKey(channel))
                {
                    while (channelsQues[channel].Count > 0)
                    {
                        chatClient.PublishMessage(channel, channelsQues[channel].Dequeue());
                    }
                }
            }
        }

        public void OnUnsubscribed(string[] channels)
        {
            for (int i = 0; i < channels.Length; i++)
            {
                string channel = channels[i];
                Debug.Log("[ChatManager] OnUnsubscribed " + channel);
            }
        }
    }
}
