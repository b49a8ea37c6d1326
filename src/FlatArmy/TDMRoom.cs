/*
 * Team deathmatch room whose end-game scoring sums player scores per team and gives each player
 * their team's total.
 */
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon.LoadBalancing;
using DalriVex.FlatArmy.Server;
using DalriVex.FlatArmy.Service;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class TDMRoom : GameRoom
    {
        public TDMRoom(string roomName, RoomOptions options) : base(roomName, options)
        {
        }

        protected override void FillScore(EndGameStat stat)
        {
            stat.teamScore = new Dictionary<int, int>();
            // Team 0 gets an entry of zero so that players on team 0 still find a key below; any
            // other team number would throw KeyNotFoundException.
            stat.teamScore[0] = 0;
            stat.teamScore[1] = stat.players.Where(o => o.team == 1).Sum(o => o.score);
            stat.teamScore[2] = stat.players.Where(o => o.team == 2).Sum(o => o.score);

            for (int i = 0; i < stat.players.Count; i++)
            {
                stat.players[i].realScore = stat.teamScore[stat.players[i].team];
            }
        }
    }
}
