/*
 * Holds shared game tuning values and server and service identifiers, and builds strings that
 * depend on runtime state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class Constants 
	{
		/// <summary>
		/// Rebuilt on every read from the cheater flag and the test option, joined with dots: a
		/// flagged cheater on the test server gets mobile.cheater.test.6, and a normal player gets
		/// mobile.6.
		/// </summary>
		public static string protocolVersion
		{
			get
			{
				List<string> parts = new List<string>();
				parts.Add("mobile");
				if (CharacterData.Instance.IsCheater)
				{
					parts.Add("cheater");
				}
				if (Options.IsServerTest)
				{
					parts.Add("test");
				}
				parts.Add(ProtocolVersion.ToString());
				return string.Join(".", parts.ToArray());
			}
		}
		public const string WebServerPublic = "https://game.example";
		public const string WebServerStage = "http://game-stage.example";

		public const string photonAppId = "YOUR_PHOTON_APP_ID";
		public const string photonChatAppId = "YOUR_PHOTON_CHAT_APP_ID";

		public const float tickInterval = 0.05f;
		public const float maxPlayerSpeed = 4f;
		
		public const int respawnCooldown = 4;
		public const int maxPlayersInRoom = 4;
		public const float maxElo = 9000;

		public const int serverVersion = 1;

		/// <summary>
		/// Number of part subtypes one craft consumes, as used by the crafting routine in
		/// TestingBalance.
		/// </summary>
		public const int maxArmorParts = 2;
		public const int maxWeaponParts = 3;
		public const int maxCommonParts = 1;

		public const int MaxPing = 220;
		public const int MaxVariance = 150;

		public const float RegenPower = 0.3f;
		public const float RegenInterval = 0.1f;

		public const float BerserkPower = 1.5f;
		public const float BerserkDamage = 2f;

		public const float CoolingSpeed = 25f;

		public const float InvulnerableDuration = 1.5f;

		public const int BonusSpawnInterval = 30;
		public const int BigBonusSpawnInterval = 61;

		public const int CollectSpawnInterval = 6;

		public const int StartGrenadesCount = 2;
		public const int MaxGrenades = 3;

		public const int ProtocolVersion = 6;
		/// <summary>
		/// Store page address built from the app's bundle identifier.
		/// </summary>
		public static string MarketLink
		{
			get
			{
				return "market://details?id=" + Bundle.identifier;
			}
		}
	}
}
