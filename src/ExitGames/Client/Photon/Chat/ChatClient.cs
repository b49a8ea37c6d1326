namespace ExitGames.Client.Photon.Chat
{
    using System;

    using ExitGames.Client.Photon;
    using ExitGames.Client.Photon.LoadBalancing;
    #if UNITY_PRO_LICENSE || UNITY_5 || UNITY_5_3_OR_NEWER
    using UnityEngine;
    #endif

    /// <summary>User cause for disconnection, that was saved by this client.</summary>
    public enum ChatDisconnectCause
    {
        /// <summary>No error was tracked - is "None".</summary>
        None,

        /// <summary>Disconnect happened by the server becaue its user limit was hit.</summary>
        DisconnectByServerUserLimit,

        /// <summary>Network exception on connect (on Connect(), etc).</summary>
        ExceptionOnConnect,

        /// <summary>Disconnect by server either by explicit logic or seemingly because of a timeout (no ping-response).</summary>
        DisconnectByServer,

        /// <summary>The connection timed out.</summary>
        TimeoutDisconnect,

        /// <summary>Network exception was thrown and caught by SocketImplementation code (network lost).</summary>
        Exception,

        /// <summary>The authentication values were not accepted.</summary>
        InvalidAuthentication,

        /// <summary>A server-side maximum CCU limit was reached.</summary>
        MaxCcuReached,

        /// <summary>Authentication could not be completed because the provided region code was not available or invalid.</summary>
        InvalidRegion,

        /// <summary>Authentication could not be completed because an operation is not permitted in the client's current state (eg. WebGL protocol mismatch).</summary>
        OperationNotAllowedInCurrentState,

        /// <summary>Something in the custom authentication steps went wrong.</summary>
        CustomAuthenticationFailed,
    }

    /// <summary>
    /// State values for a ChatClient, which are very useful to understand which operations are allowed at any time.
    /// </summary>
    public enum ChatState
    {
        /// <summary>This client is disconnected, not connected to anything.</summary>
        /// <remarks>Before you can use the client, you should call one of the Connect methods.</remarks>
        Uninitialized,

        /// <summary>This client started to connect to the nameserver to fetch some initial information and to find the chat server.</summary>
        ConnectingToNameServer,

        /// <summary>This client is connected to the nameserver and will receive some initial settings before connecting to the chat server.</summary>
        ConnectedToNameServer,

        /// <summary>This client is currently authenticating on the nameserver.</summary>
        Authenticating,

        /// <summary>This client is authenticated on the nameserver and will soon disconnect from that server.</summary>
        Authenticated,

        /// <summary>This client is disconnecting from the nameserver (to connect to the chat server).</summary>
        DisconnectingFromNameServer,

        /// <summary>This client is connecting to the assigned chat server.</summary>
        ConnectingToFrontEnd,

        /// <summary>This client is connected to a chat server and usually authenticating or already done that.</summary>
        ConnectedToFrontEnd,

        /// <summary>This client is disconnection from a chat server.</summary>
        DisconnectingFromFrontEnd,

        /// <summary>The client is queued for the chat server.</summary>
        QueuedComingFromFrontEnd,

        /// <summary>This client is disconnecting.</summary>
        Disconnecting,

        /// <summary>Contact with the chat server were lost. Only a manual reconnect gets you back online.</summary>
        Disconnected

    }

    /// <summary>
    /// Common status values for a chat user.
    /// </summary>
    public static class ChatUserStatus
    {
        /// <summary>
        /// To show your friend you are not available in chat (AppOnline = false)
        /// </summary>
        public const int Offline = 0;

        /// <summary>
        /// To show invisibility to your friends  (AppOnline = false)
        /// </summary>
        public const int Invisible = 1;

        /// <summary>
        /// Use when your player is online  (AppOnline = true)
        /// </summary>
        public const int Online = 2;

        /// <summary>
        /// You can use that to let others know you are away  (AppOnline = true)
        /// </summary>
        public const int Away = 3;

        /// <summary>
        /// DND = Do Not Disturb  (AppOnline = true)
        /// </summary>
        public const int DND = 4;

        /// <summary>
        /// LFG = Looking for Game / Group  (AppOnline = true)
        /// </summary>
        public const int LFG = 5;

        /// <summary>
        /// Playing - you could use this when your player is in a room  (AppOnline = true)
        /// </summary>
        public const int Playing = 6;
    }

    /// <summary>
    /// Enumeration of available Authentication methods for Custom Authentication.
    /// </summary>
    public enum CustomAuthenticationType : byte
    {
        /// <summary>Use a custom authentification service. Currently the only implemented option.</summary>
        Custom = 0,
        /// <summary>Authenticates users by their Steam Account. Set auth values accordingly!</summary>
        Steam = 1,
        /// <summary>Authenticates users by their Facebook Account. Set auth values accordingly!</summary>
        Facebook = 2,
        /// <summary>Disables custom authentification. Same as not providing any AuthenticationValues for connect (more precisely for: ChatClient.Connect/ConnectOnFrontEnd/ConnectToNameServer).</summary>
        None = byte.MaxValue
    }

    /// <summary>
    /// This interface for the ChatClient is all you need to implement to have a chat working.
    /// </summary>
    /// <remarks>
    /// Basically, you need to call ChatClient.Service() regularily and provide actions/code for the various callback methods. In there, you react
    /// on incoming messages and client status changes.
    /// </remarks>
    public interface IChatClientListener
    {
        /// <summary>getting called when an internal method needs to debug something (if debugging is enabled in ChatClient)</summary>
        void DebugReturn(DebugLevel level, string message);

        /// <summary>getting called when the server disconnects the it and enters offline mode</summary>
        void OnDisconnected();

        /// <summary>getting called after the chatclient connected to Photon Chat (you can chat now)</summary>
        void OnConnected();

        /// <summary>getting called when the state changes (so you can react / update your UI)</summary>
        void OnChatStateChange(ChatState state);

        /// <summary>getting called when messages arrived for a channel</summary>
        /// <remarks>"senders" are all users that wrote a message. "messages" are the senders corresponding texts. a pair of string[] with same length.</remarks>
        void OnGetMessages(string channelName, string[] senders, object[] messages);

        /// <summary>getting called when you receive a new private message (or get one after subscribing to a channel)</summary>
        void OnPrivateMessage(string sender, object message, string channelName);

        /// <summary>getting called for every subscribed channel (in response to ChatClient.Subscribe)</summary>
        /// <remarks>"results" is an array per channel. "true" means that you successfully subscribed to that channel "false" means something went wrong (check logs for details).</remarks>
        void OnSubscribed(string[] channels, bool[] results);

        /// <summary>getting called for every unsubscribed channel (in response to ChatClient.Unsubscribe)</summary>
        void OnUnsubscribed(string[] channels);

        /// <summary>getting called after a chat user's status was sent by the server or on login. Statuses are like: Invisible, Away, LFG, etc.</summary>
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }
}
