/*
 * Finds the fastest Photon region by pinging, joins its lobby, and reports connection quality and
 * online status to the bound Model. Update advances the timer manager, the step chain in
 * photonConnectPath and the client's Service on every frame. StartPhotonConnect queues steps that
 * connect to the name server, wait for the region list, ping each region and wait for the results;
 * the last of these appends the region-master connect and the lobby wait. Fail sets the failed
 * flag and disconnects, and CheckConnection, while in the hangar, then throws the client away and
 * ReInitClient builds a new one and restarts the chain.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using System.Threading;
using ExitGames.Client.Photon.LoadBalancing;
using System.Net;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using DalriVex.Center;

namespace DalriVex.FlatArmy
{
    public class OnlineClientManager : BaseBindableBehaviour
    {
        /// <summary>
        /// Values are set explicitly at 2 and 7, and the members after them count up from there, so
        /// PhotonNameServerConnectError is 3 and WrongVersion is 10; Fail reports only the member
        /// name.
        /// </summary>
        enum FailStatusEnum
        {
            PhotonPingFail = 2,
            PhotonNameServerConnectError,
            PhotonLobbyConnectError,
            PhotonRegionMasterConnectError,
            LoginFail = 7,
            ServerMaintenance,
            AccountDisabled,
            WrongVersion,
        }
        /// <summary>
        /// Set by Fail and cleared by CheckConnection in the hangar before it rebuilds the client;
        /// while it is set, further Fail calls return at once, so each failed attempt is logged a
        /// single time.
        /// </summary>
        private bool failed = false;

        public Client PhotonClient { get; set; }
        private TimersManager timer;
        /// <summary>
        /// Chain of connect steps; Update advances it only when the game is not in offline mode.
        /// </summary>
        private ContinuesPath photonConnectPath;

        /// <summary>
        /// Holds one entry per resolved region during PingServers and is emptied after the pings
        /// are read or when a step errors.
        /// </summary>
        private List<ServerInfo> infos = new List<ServerInfo>();

        /// <summary>
        /// Lowest-latency region under Constants.MaxPing, chosen by WaitForPingDone and used by
        /// TryingConnectToRegionMaster.
        /// </summary>
        private ServerInfo bestServer;

        public OnlineClientManager()
        {
        }

        /// <summary>
        /// True in every state except Disconnected, JoinedLobby included, which is why Status tests
        /// Connected first.
        /// </summary>
        private bool Connecting
        {
            get { return PhotonClient != null && PhotonClient.State != ClientState.Disconnected; }
        }

        private bool Connected
        {
            get { return PhotonClient != null && PhotonClient.State == ClientState.JoinedLobby; }
        }

        /// <summary>
        /// Reads PhotonClient without a null check; Status evaluates it only after Connected has
        /// confirmed a client exists.
        /// </summary>
        private bool GoodConnection
        {
            get { return PhotonClient.loadBalancingPeer.RoundTripTime < Constants.MaxPing && PhotonClient.loadBalancingPeer.RoundTripTimeVariance < Constants.MaxVariance; }
        }

        /// <summary>
        /// A client in the lobby with high round-trip time gives BadConnection, a client still
        /// between states gives Connecting, and a null client gives Offline.
        /// </summary>
        public OnlineClientStatusEnum Status
        {
            get
            {
                if (Connected)
                {
                    if(GoodConnection)
                    {
                        return OnlineClientStatusEnum.Ready;
                    }
                    else
                    {
                        return OnlineClientStatusEnum.BadConnection;
                    }
                }
                else if (Connecting)
                {
                    return OnlineClientStatusEnum.Connecting;
                }

                return OnlineClientStatusEnum.Offline;
            }
        }

        void Start()
        {
            timer = new TimersManager(this);
        }

        void Update()
        {
            timer.Service();

            // While in offline mode the connect steps pause, but the client's Service call below
            // still runs so the client keeps processing network traffic.
            if (photonConnectPath != null && !Main.Instance.IsOfflineMode) { photonConnectPath.Update(); }
            if(PhotonClient != null) { PhotonClient.Service(Time.deltaTime); }
        }

        void SetPingStatus(ConnectionQualityEnum status)
        {
            Model.Set("network_status_icon", (int)status);
        }

        /// <summary>
        /// Scheduled through TimersManager with an interval argument of 1f.
        /// </summary>
        [TimersManager.Timer(1f)]
        void CheckConnection()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                SetPingStatus(ConnectionQualityEnum.None);
                return;
            }

            if(Main.Instance.StateMachine.StateName == CombatState.StateName)
            {
                if (Main.Instance.IsOfflineMode)
                {
                    SetPingStatus(ConnectionQualityEnum.None);
                }
                else
                {
                    // Good needs round-trip time under 100 and variance under 10, while Bad needs
                    // both values above their limits; for example, high round-trip time with low
                    // variance shows Normal.
                    if (PhotonClient.loadBalancingPeer.RoundTripTime < 100 && PhotonClient.loadBalancingPeer.RoundTripTimeVariance < 10)
                    {
                        SetPingStatus(ConnectionQualityEnum.GoodConnection);
                    }
                    else if (PhotonClient.loadBalancingPeer.RoundTripTime > Constants.MaxPing && PhotonClient.loadBalancingPeer.RoundTripTimeVariance > Constants.MaxVariance)
                    {
                        SetPingStatus(ConnectionQualityEnum.BadConnection);
                    }
                    else
                    {
                        SetPingStatus(ConnectionQualityEnum.NormalConnection);
                    }
                }
            }

            // Online status is published and recovery is attempted only in the hangar; in any
            // other state the status is forced to Offline.
            if(Main.Instance.StateMachine.StateName == HangarState.StateName)
            {
                Model.Set("online_status", (int)Status);

                // After a Fail the old client is discarded, so ReInitClient sees null, creates a
                // new client and restarts the chain from the name server.
                if (failed)
                {
                    failed = false;

                    if(PhotonClient != null)
                    {
                        PhotonClient.Disconnect();
                    }
                    PhotonClient = null;
                    ReInitClient();
                }
                else if(PhotonClient != null && PhotonClient.State == ClientState.Disconnected)
                {
                    Debug.LogWarning("Photon disconnected. reconnecting...");
                    PhotonClient.ReconnectLobby();
                }
            }
            else
            {
                Model.Set("online_status", (int)OnlineClientStatusEnum.Offline);
            }            
        }

        protected override void OnDestroy()
        {
            if (PhotonClient != null) { PhotonClient.Disconnect(); }
            base.OnDestroy();
        }

        /// <summary>
        /// With no client, this creates one and queues the connect chain; with an existing client
        /// it only disconnects that client.
        /// </summary>
        public void ReInitClient()
        {
            if (PhotonClient != null) { PhotonClient.Disconnect(); }
            else
            {
                PhotonClient = new Client();
                StartPhotonConnect();
            }
        }

        private void StartPhotonConnect()
        {
            // Replaces any earlier chain; each step returns Next, Wait or Error to the chain.
            photonConnectPath = new ContinuesPath();
            photonConnectPath.Add(ConnectToNameServer);
            photonConnectPath.Add(WaitForServerListRecied);
            photonConnectPath.Add(PingServers);
            photonConnectPath.Add(WaitForPingDone);
        }

        /// <summary>
        /// Logs the reason and sends a ("Login", "Fail", reason) analytics event.
        /// </summary>
        private void Fail(FailStatusEnum status)
        {
            if (failed){return;}
            failed = true;

            PhotonClient.Disconnect();
            Debug.LogWarningFormat("Login failed: {0}", status.ToString());

            SGAnalytics.LogEvent("Login", "Fail", status.ToString());
        }

        #region PhotonConnect
        Statuses ConnectToNameServer(ContinuesPath p)
        {
            if (PhotonClient.ConnectToNameServer())
            {
                return Statuses.Next;
            }
            Fail(FailStatusEnum.PhotonNameServerConnectError);
            return Statuses.Error;
        }

        Statuses WaitForServerListRecied(ContinuesPath p)
        {
            if (PhotonClient.IsServersRecived && PhotonClient.AvailableRegions != null && PhotonClient.AvailableRegionsServers != null)
            {
                return Statuses.Next;
            }

            // Gives up on the region list once p.DeltaF exceeds 3.
            if (p.DeltaF > 3)
            {
                Fail(FailStatusEnum.PhotonNameServerConnectError);
                return Statuses.Error;
            }
            return Statuses.Wait;
        }

        Statuses PingServers(ContinuesPath p)
        {
            bestServer = null;

            // now start pinging
            for (int i = 0; i < PhotonClient.AvailableRegionsServers.Length; i++)
            {
                string regionServer = PhotonClient.AvailableRegionsServers[i];
                try
                {
                    var info = new ServerInfo();
                    // Region names and server addresses are read at the same index, so the two
                    // arrays are treated as parallel.
                    info.region = PhotonClient.AvailableRegions[i];

                    // The text before the first ':' is resolved by DNS, so "host:port" becomes
                    // "host", and the first returned address is pinged.
                    string region = regionServer.Split(':')[0];

                    info.ip = Dns.GetHostEntry(region).AddressList[0].ToString();
                    info.ping = new Ping(info.ip);

                    infos.Add(info);
                }
                catch (Exception x)
                {
                    // A failure on any single region aborts the whole step: the pings already
                    // started are destroyed and the list is emptied.
                    Debug.LogWarning(string.Format("Exception while adding a region. {0}: {1}", PhotonClient.AvailableRegions[i], x.Message));
                    Fail(FailStatusEnum.PhotonPingFail);
                    infos.ForEach(o => o.ping.DestroyPing());
                    infos.Clear();

                    return Statuses.Error;
                }
            }

            return Statuses.Next;
        }

        Statuses WaitForPingDone(ContinuesPath p)
        {
            // Keeps waiting while any ping is unfinished, up to a p.DeltaF of 3; after that the
            // results are read as they stand.
            if (!infos.All(o => o.ping.isDone) && p.DeltaF < 3)
            {
                return Statuses.Wait;
            }

            foreach (var info in infos)
            {
                info.latency = info.ping.time;
                info.ping.DestroyPing();
            }
            // Latencies of zero or less, and latencies at or above MaxPing, are skipped; for
            // example, latencies of -1, 40 and 25 pick the region at 25.
            bestServer = infos
                   .OrderBy(o => o.latency)
                   .FirstOrDefault(o => o.latency > 0 && o.latency < Constants.MaxPing);

            infos.ForEach(o =>
            {
                o.ping.DestroyPing();
            });
            infos.Clear();

            if (bestServer == null)
            {
                Debug.LogWarning("Can't choose best server");
                Fail(FailStatusEnum.PhotonPingFail);
                return Statuses.Error;
            }

            Main.Instance.Data.Set("hangar_info", bestServer.region);

            // The region-master steps are appended only here because they depend on bestServer.
            photonConnectPath.Add(TryingConnectToRegionMaster);
            photonConnectPath.Add(WaitForConnect);

            return Statuses.Next;
        }

        Statuses TryingConnectToRegionMaster(ContinuesPath p)
        {
            // The timeout is checked before each connect try, so the step fails once p.DeltaF
            // exceeds 10.
            if (p.DeltaF > 10)
            {
                Fail(FailStatusEnum.PhotonRegionMasterConnectError);
                return Statuses.Error;
            }

            PhotonClient.NickName = CharacterData.Instance.Nickname;
            PhotonClient.AppVersion = Constants.protocolVersion;

            // Custom authentication uses the nickname as UserId and sends the uid and pwd from
            // Options.Credentials as parameters.
            PhotonClient.AuthValues = new AuthenticationValues();

            PhotonClient.AuthValues.UserId = CharacterData.Instance.Nickname;
            PhotonClient.AuthValues.AuthType = CustomAuthenticationType.Custom;

            PhotonClient.AuthValues.AddAuthParameter("uid", Options.Credentials.Uid);
            PhotonClient.AuthValues.AddAuthParameter("pwd", Options.Credentials.Pwd);

            string region = bestServer.region;

            // On success, WaitForConnect polls until the client reaches JoinedLobby or p.DeltaF
            // exceeds 10.
            if (PhotonClient.ConnectToRegionMaster(region))
            {
                Debug.Log("Connected To RegionMaster " + region);
                return Statuses.Next;
            }
            Fail(FailStatusEnum.PhotonRegionMasterConnectError);
            return Statuses.Error;
        }

        Statuses WaitForConnect(ContinuesPath p)
        {
            if (p.DeltaF > 10)
            {
                Fail(FailStatusEnum.PhotonLobbyConnectError);
                return Statuses.Error;
            }

            if (PhotonClient.State == ClientState.JoinedLobby)
            {
                Debug.LogWarning("Online client READY");

                return Statuses.Next;
            }

            return Statuses.Wait;
        }

        #endregion
    }
}
