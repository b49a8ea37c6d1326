/*
 * A match room that reads its end time from the room's custom properties to tell how many seconds
 * the match has left.
 */
using System;
using ExitGames.Client.Photon.LoadBalancing;

namespace DalriVex.FlatArmy
{
    public class GameRoom : Room
    {
        public enum GameTypeEnum
        {
            Colors,
            Deathmatch,
            TeamDeathmatch,
            Conquest,
            Collect
        }

        public GameRoom(string roomName, RoomOptions options) : base(roomName, options)
        {
        }

        /// <summary>
        /// Seconds left until the room's EndTime, on the server clock.
        /// </summary>
        public float ElapsedTime
        {
            // EndTime holds DateTime ticks; past the end the result is negative.
            get { return (float)(new DateTime((long)CustomProperties["EndTime"]) - WebClient.Instance.ServerTime).TotalSeconds; }
        }
    }
}
