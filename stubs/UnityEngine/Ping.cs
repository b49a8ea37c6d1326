// Stand-in for the Unity engine's Ping: a real ICMP echo through
// System.Net.NetworkInformation.Ping; time is -1 until it is done, then whole milliseconds, at
// least 1.
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private readonly System.Net.NetworkInformation.Ping sender = new System.Net.NetworkInformation.Ping();
        private readonly Task<System.Net.NetworkInformation.PingReply> reply;

        public Ping(string address)
        {
            ip = address;
            reply = sender.SendPingAsync(address, 2000);
        }

        public string ip { get; private set; }

        public bool isDone
        {
            get { return reply.IsCompleted; }
        }

        public int time
        {
            get
            {
                if (!reply.IsCompletedSuccessfully || reply.Result.Status != System.Net.NetworkInformation.IPStatus.Success)
                {
                    return -1;
                }
                return System.Math.Max(1, (int)reply.Result.RoundtripTime);
            }
        }

        public void DestroyPing()
        {
            sender.Dispose();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
