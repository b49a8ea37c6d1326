/*
 * The game's Photon load-balancing client over UDP, together with the online status, squad and
 * easing types used around it.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace DalriVex.FlatArmy
{
    public enum OnlineClientStatusEnum
    {
        Offline,
        Connecting,
        BadConnection,
        Ready
    }

    /// <summary>
    /// The game's Photon client.
    /// </summary>
    public class Client : LoadBalancingClient
    {
        public Client() : base(ConnectionProtocol.Udp)
        {
            AppId = Constants.photonAppId;
        }

        public LocalPlayer LocalPlayer { get; set; }

        public List<BasePlayer> Players { get; } = new List<BasePlayer>();

        /// <summary>
        /// True once the base client holds a region list.
        /// </summary>
        public bool IsServersRecived
        {
            get { return AvailableRegions != null; }
        }

        public new GameRoom CurrentRoom
        {
            // The as-cast gives null when the current room is not a GameRoom.
            get { return base.CurrentRoom as GameRoom; }
            set { base.CurrentRoom = value; }
        }

        /// <summary>
        /// The delta is ignored; the base Service call dispatches received messages and sends
        /// queued ones.
        /// </summary>
        public void Service(float delta)
        {
            Service();
        }

        /// <summary>
        /// Back to the lobby of the region chosen before.
        /// </summary>
        public void ReconnectLobby()
        {
            ConnectToRegionMaster(CloudRegion);
        }
    }

    public enum SquadPlayerStatusEnum
    {
        Invited,
        Ready
    }

    public class SquadPlayerInfo
    {
        public string Nickname { get; set; }
        public SquadPlayerStatusEnum Status { get; set; }
        public int Team { get; set; }
        public int Level { get; set; }
    }

    /// <summary>
    /// A squad's match setup and its chat channel.
    /// </summary>
    public class SquadGameInfo
    {
        /// <summary>
        /// The strings and the player list start empty, so a new setup holds no nulls.
        /// </summary>
        public SquadGameInfo()
        {
            MapKey = string.Empty;
            Master = string.Empty;
            ChannelName = string.Empty;
            Players = new List<SquadPlayerInfo>();
        }

        public string MapKey { get; set; }
        public string Master { get; set; }
        public string ChannelName { get; set; }
        public GameRoom.GameTypeEnum GameType { get; set; }
        public List<SquadPlayerInfo> Players { get; set; }
    }

    public static class Easings
    {
        public static float CubicEaseIn(float p)
        {
            // Cubes the progress: 0.5 gives 0.125, so the curve starts slowly and reaches 1 at 1.
            return p * p * p;
        }
    }
}
