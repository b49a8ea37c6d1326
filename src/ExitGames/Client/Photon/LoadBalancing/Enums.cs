using System;

namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>Options for optional "Custom Authentication" services used with Photon. Used by OpAuthenticate after connecting to Photon.</summary>
    /// <remarks>Each messaging client needs to logon to Photon with a unique username. This is not the userID, which can be set freely in the client.
    /// The Photon server will ask the Auth service if the username is authentic by giving a token (based on a shared secret).
    /// https://doc.photonengine.com/en-us/realtime/current/reference/custom-authentication
    /// </remarks>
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

    /// <summary>The type of Event Caching to be used per event in OpRaiseEvent (for regular, room specific events).</summary>
    /// <remarks>
    /// Caching of events assigns a room's state. Events that create a room state should not be removed out of that state (if the creating player leaves the room).
    /// 
    /// Caching can keep events in the room (AddToRoomCache) per event code or per player (using AddToRoomCacheGlobal).
    /// 
    /// It can remove events of a specific player, matching your event code, including one type of caching: 
    /// RemoveFromRoomCache will remove the event if a player creates another event with the same event code.
    /// 
    /// Event caching sometimes replaces older with newer events using one of these Replace* options.
    /// This is the place where you can make sense out of events: If you always just add (e.g. a trail of bullets) you keep track of a sequence.
    /// If you replace (e.g. the most recent trajectory of a projectile) you don't have to remove older ones in your code (no matter what actor created
    /// them).
    /// </remarks>
    public enum EventCaching : byte
    {
        /// <summary>Default value (not sent). Do not cache this event.</summary>
        DoNotCache = 0,
        /// <summary>Will merge this event's keys into those already stored for the room.</summary>
        [Obsolete]
        MergeCache = 1,
        /// <summary>
        /// Replace the event stored for this player (followed by their actorNumber).
        /// </summary>
        [Obsolete]
        ReplaceCache = 2,
        /// <summary>Remove this player's event from the room's cache.</summary>
        /// <remarks>Will not remove any event if it's not already in the cache.</remarks>
        [Obsolete]
        RemoveCache = 3,
        /// <summary>
        /// Add this event to the the room's cache (if the event-code is not in the cache yet).
        /// </summary>
        /// <remarks>Cached events will be sent to players who join later automatically.</remarks>
        AddToRoomCache = 4,
        /// <summary>
        /// Add this event to the room's cache, no matter which player created it.
        /// </summary>
        /// <remarks>
        /// Cached events will be sent to players who join later automatically.
        /// 
        /// Caching an event for all players will mean it is no longer "per player", but a global event for all.
        /// </remarks>
        AddToRoomCacheGlobal = 5,
        /// <summary>Remove this event from the cache, if the event exists. Local player must be event's creator.</summary>
        RemoveFromRoomCache = 6,
        /// <summary>Remove events for all actors who left. Local player must be Master.</summary>
        /// <remarks>
        /// This removes any event a player created and also removes any event raised with target of that player.
        ///
        /// If one such event triggers the event-sender to despawn a networked GameObject, the despawn will conflict with 
        /// auto-cleanup of PUN (PhotonNetwork.autoCleanupObjects which is true by default) and spawn/despawn or destroy should not
        /// be done by game logic.
        /// </remarks>
        RemoveFromRoomCacheForActorsLeft = 7,
        /// <summary>Increase the index of the "slice" a cached events belongs to. Old caches are left behind and removable.</summary>
        /// <remarks>Useful when you intend to keep a cache and still clean it up from time to time. To clear caches of a "slice", send this event with the index to remove.</remarks>
        SliceIncreaseIndex = 10,
        /// <summary>Adjust the index of the currently used "slice" a cached events belongs to. Distribution start with index 0. Using a higher index adds new slices.</summary>
        /// <remarks>Could be useful when you start a new round / set of actions and want the older to be distinguishable. You can keep older caches by index or clear them.</remarks>
        SliceSetIndex = 11,
        /// <summary>Removes all events for a "slice" as specified by event: ((byte)0, slice index).</summary>
        SlicePurgeIndex = 12,
        /// <summary>Remove cache slices that are no longer needed. Out of range slices may be used for other purposes.</summary>
        /// <remarks>If you don't keep caches from older rounds/turns/etc you may want to clean up.</remarks>
        SlicePurgeUpToIndex = 13
    }

    /// <summary>Type of matchmaking that a room uses. Set in OpCreate via Hashtable.</summary>
    public enum MatchmakingMode : byte
    {
        /// <summary>Fills up rooms (oldest first) to get players together as fast as possible. Default.</summary>
        /// <remarks>Makes for a more "natural" distribution of players across rooms in a region.</remarks>
        FillRoom = 0,
        /// <summary>Distributes players across available rooms sequentially but takes filter into account. Without filter, rooms get players evenly distributed.</summary>
        SerialMatching = 1,
        /// <summary>Joins a (fully) random room. Expected properties must match but aside from this, any available room might be selected.</summary>
        RandomMatching = 2
    }

    /// <summary>
    /// Lobby type defines how matchmaking uses name, filter and SQL-like where clause. Used in OpJoin and OpCreate.
    /// </summary>
    public enum LobbyType : byte
    {
        /// <summary>Standard lobby: Simple matching by name.</summary>
        Default = 0,
        /// <summary>"Matchmaking" lobby: Using filter and SQL-like where.</summary>
        SqlLobby = 2,
        /// <summary>Rooms of this type do random matching when joining a room without specifying a actual name. Used for Quickmatch in a lobby similar to Default.</summary>
        AsyncRandomLobby = 3
    }

    /// <summary>Defines how a room is joined.</summary>
    public enum JoinMode : byte
    {
        /// <summary>
        /// Regular join. The room must exist.
        /// </summary>
        Default = 0,
        /// <summary>
        /// Join the room or create it if it doesn't exist.
        /// </summary>
        CreateIfNotExists = 1,
        /// <summary>
        /// Join the room or rejoin it as the same actor.
        /// </summary>
        JoinOrRejoin = 2,
        /// <summary>
        /// Only rejoin the room as the same actor.
        /// </summary>
        RejoinOnly = 3
    }

    /// <summary>Receivers for PUN RPCs. Values are also used internally and as parameter for background Photon OpRaiseEvent op.</summary>
    /// <remarks>Only the receivers of an event can cache it (ReceiverGroup cannot be combined with CachingOption AddToRoomCache*).</remarks>
    public enum ReceiverGroup : byte
    {
        /// <summary>Default value (not sent). Anyone else gets my event.</summary>
        Others = 0,
        /// <summary>Everyone in the current room (including this peer) will get this event.</summary>
        All = 1,
        /// <summary>The server's MasterClient will get this event (only).</summary>
        MasterClient = 2
    }


    /// <summary>Per-Event type flags that can be combined to get a filter for properties to forward to lobby (Actor, Game or both).</summary>
    [Flags]
    public enum PropertyTypeFlag : byte
    {
        /// <summary>Only forward updates of properties stored for room</summary>
        Game = 0x01,
        /// <summary>Only forward updates of properties stored for actor</summary>
        Actor = 0x02,
        /// <summary>Only forward updates of both, properties stored for room and actor</summary>
        GameAndActor = 0x03,
        /// <summary>Do not forward updates.</summary>
        None = 0x00,
    }
    /// <summary>
    /// Members have no explicit values, so they number from 0 in declaration order. Inserting or
    /// reordering a member changes the integer of every member after it.
    /// </summary>
    public enum JoinType
    {
        CreateRoom,
        JoinRoom,
        JoinRandomRoom,
        JoinOrCreateRoom,
    }
}
