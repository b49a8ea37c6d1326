/*
 * Game room that, after the base bonus update, spawns Collect bonus items using the
 * "collect_spawn_time" setting and the value 6, except while the character still needs tutorial
 * registration.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UniLinq;
using DalriVex.FSM;
using UnityEngine;
using DalriVex.FlatArmy;

namespace DalriVex.FlatArmy
{	
	/// <summary>
	/// The game room for the collect mode.
	/// </summary>
	public class CollectRoom : GameRoom 
	{

		public CollectRoom(string roomName, RoomOptions options)
			: base(roomName, options)
		{
		}

		protected override void UpdateBonuses()
		{
			base.UpdateBonuses();
			// Returning here skips only the collect spawn; the base bonus update above has already
			// run.
			if(CharacterData.Instance.TutorialNeedRegistration) return;
			SpawnItem(BonusTypeEnum.Collect, "collect_spawn_time",6);
		}
	}
}
