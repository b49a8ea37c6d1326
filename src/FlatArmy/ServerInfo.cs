/*
 * Holds a server's region, latency and ip with a Unity Ping, formats them for logging, and
 * destroys the ping on Dispose.
 */
using System;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class ServerInfo : IDisposable
    {
        public string region;
        public int latency;
        public string ip;
        
        /// <summary>
        /// Can be left null; Dispose then skips it.
        /// </summary>
        public Ping ping;
        
        public override string ToString()
        {
            return string.Format("ServerInfo[region={0}, latency={1}, ip=`{2}`]", this.region, this.latency, this.ip);
        }
        
        public void Dispose()
        {
            if (ping != null)
            {
                ping.DestroyPing();
            }
        }
    }
}
