// Stand-in for the Photon chat client and, behind it, a chat server shared by every ChatClient of
// the process. The listener's callbacks come from Service(); a channel message reaches every
// subscriber with its sender; a private message reaches its target and comes back to its sender;
// a status change reaches those who added the user as a friend; payloads cross through
// PhotonPeer's registry. A test's ChatServer.Drop call drops a client's connection.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.Chat
{
    public class AuthenticationValues
    {
        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public string UserId { get; set; }
    }

    public class ChatChannel
    {
        public ChatChannel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class ChatServer
    {
        internal static readonly Dictionary<string, ChatClient> users = new Dictionary<string, ChatClient>();
        internal static readonly Dictionary<string, HashSet<string>> channels = new Dictionary<string, HashSet<string>>();
        internal static readonly Dictionary<string, int> statuses = new Dictionary<string, int>();

        public static void Drop(string userId)
        {
            ChatClient client;
            if (users.TryGetValue(userId, out client))
            {
                client.Lose();
            }
        }

        internal static void SetStatus(string userId, int status)
        {
            statuses[userId] = status;
            foreach (ChatClient client in users.Values.Where(c => c.friends.Contains(userId)))
            {
                client.Post(l => l.OnStatusUpdate(userId, status, false, null));
            }
        }
    }

    public class ChatClient
    {
        private readonly IChatClientListener listener;
        private readonly Queue<Action<IChatClientListener>> inbox = new Queue<Action<IChatClientListener>>();
        internal readonly HashSet<string> friends = new HashSet<string>();

        /// <summary>
        /// The protocol argument is ignored in this stub, whereas Photon's ChatClient uses it to
        /// choose its transport.
        /// </summary>
        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
            State = ChatState.Uninitialized;
            PublicChannels = new Dictionary<string, ChatChannel>();
        }

        public ChatState State { get; private set; }
        public string UserId { get; private set; }
        public Dictionary<string, ChatChannel> PublicChannels { get; private set; }

        private bool Connected
        {
            get { return State == ChatState.ConnectedToFrontEnd; }
        }

        internal void Post(Action<IChatClientListener> callback)
        {
            inbox.Enqueue(callback);
        }

        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            UserId = authValues.UserId;
            State = ChatState.ConnectingToFrontEnd;
            Post(l =>
            {
                ChatClient other;
                if (ChatServer.users.TryGetValue(UserId, out other) && other != this)
                {
                    other.Lose();
                }
                ChatServer.users[UserId] = this;
                State = ChatState.ConnectedToFrontEnd;
                l.OnChatStateChange(State);
                l.OnConnected();
            });
            return true;
        }

        public void Disconnect()
        {
            if (State != ChatState.Disconnected && State != ChatState.Uninitialized)
            {
                Lose();
            }
        }

        internal void Lose()
        {
            State = ChatState.Disconnected;
            PublicChannels.Clear();
            foreach (HashSet<string> members in ChatServer.channels.Values)
            {
                members.Remove(UserId);
            }
            if (ChatServer.users.ContainsKey(UserId) && ChatServer.users[UserId] == this)
            {
                ChatServer.users.Remove(UserId);
                ChatServer.SetStatus(UserId, ChatUserStatus.Offline);
            }
            Post(l => l.OnDisconnected());
        }

        /// <summary>
        /// Empty in this stub, so it stops nothing, whereas Photon's StopThread stops the peer's
        /// background thread.
        /// </summary>
        public void StopThread()
        {
        }

        public void Service()
        {
            while (inbox.Count > 0)
            {
                inbox.Dequeue()(listener);
            }
        }

        /// <summary>
        /// Friends are recorded and known statuses are posted even while not connected. Photon's
        /// AddFriends returns false without doing anything when it cannot chat.
        /// </summary>
        public bool AddFriends(string[] friendsToAdd)
        {
            foreach (string friend in friendsToAdd)
            {
                friends.Add(friend);
                int status;
                if (ChatServer.statuses.TryGetValue(friend, out status))
                {
                    Post(l => l.OnStatusUpdate(friend, status, false, null));
                }
            }
            return Connected;
        }

        public bool RemoveFriends(string[] friendsToRemove)
        {
            friends.ExceptWith(friendsToRemove);
            return Connected;
        }

        public bool SetOnlineStatus(int status)
        {
            if (Connected)
            {
                ChatServer.SetStatus(UserId, status);
            }
            return Connected;
        }

        /// <summary>
        /// Photon's Subscribe returns false and sends nothing when it cannot chat. This stub
        /// instead joins the channels and posts OnSubscribed with every result true even while
        /// disconnected, and only then returns the connection state.
        /// </summary>
        public bool Subscribe(string[] channels)
        {
            foreach (string channel in channels)
            {
                if (!ChatServer.channels.ContainsKey(channel))
                {
                    ChatServer.channels[channel] = new HashSet<string>();
                }
                ChatServer.channels[channel].Add(UserId);
            }
            Post(l =>
            {
                foreach (string channel in channels)
                {
                    PublicChannels[channel] = new ChatChannel(channel);
                }
                l.OnSubscribed(channels, channels.Select(c => true).ToArray());
            });
            return Connected;
        }

        public bool Unsubscribe(string[] channels)
        {
            foreach (string channel in channels.Where(ChatServer.channels.ContainsKey))
            {
                ChatServer.channels[channel].Remove(UserId);
            }
            Post(l =>
            {
                foreach (string channel in channels)
                {
                    PublicChannels.Remove(channel);
                }
                l.OnUnsubscribed(channels);
            });
            return Connected;
        }

        public bool PublishMessage(string channelName, object message)
        {
            HashSet<string> members;
            if (!Connected || !ChatServer.channels.TryGetValue(channelName, out members) || !members.Contains(UserId))
            {
                return false;
            }
            string sender = UserId;
            foreach (string member in members.Where(ChatServer.users.ContainsKey))
            {
                object received = PhotonPeer.CrossWire(message);
                ChatServer.users[member].Post(l => l.OnGetMessages(channelName, new[] { sender }, new[] { received }));
            }
            return true;
        }

        public bool SendPrivateMessage(string target, object message)
        {
            ChatClient receiver;
            if (!Connected || !ChatServer.users.TryGetValue(target, out receiver))
            {
                return false;
            }
            string sender = UserId;
            string channel = sender + ":" + target;
            object received = PhotonPeer.CrossWire(message);
            receiver.Post(l => l.OnPrivateMessage(sender, received, channel));
            object echo = PhotonPeer.CrossWire(message);
            Post(l => l.OnPrivateMessage(sender, echo, channel));
            return true;
        }
    }
}
