// Stand-in for the Photon LoadBalancing client library and, behind it, the Photon cloud in this
// process: the name server answers the region list of PhotonCloud.Regions (hosts on this
// machine), the region master takes the client on to the lobby. States change in Service(), one
// step a call, as on the wire; a test's PhotonCloud call can make a step fail or drop a client.
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState
    {
        Uninitialized,
        PeerCreated,
        ConnectingToNameServer,
        ConnectedToNameServer,
        ConnectingToMasterserver,
        Authenticating,
        ConnectedToMaster,
        JoiningLobby,
        JoinedLobby,
        Disconnecting,
        Disconnected
    }

    public class AuthenticationValues
    {
        public string UserId { get; set; }
        public CustomAuthenticationType AuthType { get; set; }
        public string AuthGetParameters { get; private set; }

        public void AddAuthParameter(string key, string value)
        {
            string pair = System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? string.Empty);
            AuthGetParameters = string.IsNullOrEmpty(AuthGetParameters) ? pair : AuthGetParameters + "&" + pair;
        }
    }

    public class TypedLobby
    {
        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }
        public LobbyType Type { get; private set; }
    }

    public class RoomOptions
    {
        public bool IsOpen = true;
        public bool IsVisible = true;
        public byte MaxPlayers;
        public string[] CustomRoomPropertiesForLobby;
        public Hashtable CustomRoomProperties;
    }

    public class Room
    {
        public Room(string roomName, RoomOptions options)
        {
            Name = roomName;
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
            CustomProperties = (Hashtable)PhotonPeer.CrossWire(options.CustomRoomProperties ?? new Hashtable());
        }

        public string Name { get; private set; }
        public bool IsOpen { get; set; }
        public bool IsVisible { get; set; }
        public byte MaxPlayers { get; set; }
        public Hashtable CustomProperties { get; private set; }
    }

    public class LoadBalancingPeer
    {
        public int RoundTripTime { get; internal set; }
        public int RoundTripTimeVariance { get; internal set; }
    }

    /// <summary>
    /// The cloud's settings and the tests' calls on it.
    /// </summary>
    public static class PhotonCloud
    {
        /// <summary>
        /// The regions the name server lists, each with its master's host:port on this machine.
        /// </summary>
        public static Dictionary<string, string> Regions = new Dictionary<string, string>
        {
            { "eu", "127.0.0.1:5055" },
            { "us", "localhost:5055" }
        };

        public static int RoundTripTime = 40;
        public static int RoundTripTimeVariance = 5;

        internal static readonly HashSet<ClientState> failing = new HashSet<ClientState>();
        internal static readonly HashSet<LoadBalancingClient> dropped = new HashSet<LoadBalancingClient>();

        /// <summary>
        /// The next client to reach the step is disconnected there.
        /// </summary>
        public static void FailStep(ClientState step)
        {
            failing.Add(step);
        }

        public static void Drop(LoadBalancingClient client)
        {
            dropped.Add(client);
        }
    }

    public class LoadBalancingClient
    {
        /// <summary>
        /// The protocol argument is ignored in this stub, whereas Photon uses it to pick its
        /// transport.
        /// </summary>
        public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            loadBalancingPeer = new LoadBalancingPeer();
            State = ClientState.PeerCreated;
        }

        public ClientState State { get; protected set; }
        public string AppId { get; set; }
        public string NickName { get; set; }
        public string AppVersion { get; set; }
        public AuthenticationValues AuthValues { get; set; }
        public string CloudRegion { get; private set; }
        public string[] AvailableRegions { get; private set; }
        public string[] AvailableRegionsServers { get; private set; }
        public LoadBalancingPeer loadBalancingPeer { get; private set; }
        public Room CurrentRoom { get; set; }

        private bool CanConnect
        {
            get { return State == ClientState.PeerCreated || State == ClientState.Disconnected || State == ClientState.ConnectedToNameServer; }
        }

        public bool ConnectToNameServer()
        {
            if (!CanConnect)
            {
                return false;
            }
            State = ClientState.ConnectingToNameServer;
            return true;
        }

        public bool ConnectToRegionMaster(string region)
        {
            if (!CanConnect || region == null || !PhotonCloud.Regions.ContainsKey(region))
            {
                return false;
            }
            CloudRegion = region;
            State = ClientState.ConnectingToMasterserver;
            return true;
        }

        public void Disconnect()
        {
            if (State != ClientState.Disconnected && State != ClientState.PeerCreated)
            {
                State = ClientState.Disconnecting;
            }
        }

        /// <summary>
        /// In Photon, Service dispatches network traffic and states follow the server's responses.
        /// Here each call only moves the state one step by fixed rules and sends or receives
        /// nothing.
        /// </summary>
        public void Service()
        {
            if (PhotonCloud.dropped.Remove(this) || PhotonCloud.failing.Remove(State) || State == ClientState.Disconnecting)
            {
                State = ClientState.Disconnected;
                return;
            }
            switch (State)
            {
                case ClientState.ConnectingToNameServer:
                    AvailableRegions = PhotonCloud.Regions.Keys.ToArray();
                    AvailableRegionsServers = PhotonCloud.Regions.Values.ToArray();
                    State = ClientState.ConnectedToNameServer;
                    break;
                case ClientState.ConnectingToMasterserver:
                    State = PhotonCloud.Regions.ContainsKey(CloudRegion) ? ClientState.Authenticating : ClientState.Disconnected;
                    break;
                case ClientState.Authenticating:
                    State = AuthValues != null && !string.IsNullOrEmpty(AuthValues.UserId) ? ClientState.ConnectedToMaster : ClientState.Disconnected;
                    break;
                case ClientState.ConnectedToMaster:
                    State = ClientState.JoiningLobby;
                    break;
                case ClientState.JoiningLobby:
                    State = ClientState.JoinedLobby;
                    break;
            }
            // Round-trip values are copied from PhotonCloud's fixed settings rather than measured
            // on a connection as Photon does.
            loadBalancingPeer.RoundTripTime = PhotonCloud.RoundTripTime;
            loadBalancingPeer.RoundTripTimeVariance = PhotonCloud.RoundTripTimeVariance;
        }
    }
}
