using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using DalriVex.FlatArmy;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host's part: starts the game server stand-in and points the web server setting at it,
    /// creates the object holding Main and runs frames with real elapsed time for the seconds
    /// given as the argument (5 by default); the engine stand-in prints the log.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            double seconds = args.Length > 0 ? double.Parse(args[0], CultureInfo.InvariantCulture) : 5;

            var server = new GameServer.Server();
            Options.WebServerSetting = server.Address;

            var main = new GameObject("Main");
            main.AddComponent<DalriVex.FlatArmy.Main>();

            Stopwatch clock = Stopwatch.StartNew();
            double last = 0;
            while (clock.Elapsed.TotalSeconds < seconds)
            {
                Thread.Sleep(16);
                double now = clock.Elapsed.TotalSeconds;
                Engine.Frame((float)(now - last));
                last = now;
            }
            UnityEngine.Debug.Log("Stopped after " + Time.frameCount + " frames");
            server.Dispose();
            return 0;
        }
    }
}
