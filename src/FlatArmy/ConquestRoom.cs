/*
 * Runs a three-point capture mode. LoadLevel places three flags on bonus waypoints, each with an
 * arrow pointer. While the game is started, Service advances each flag's capture progress from
 * which living players stand near it, then publishes score text and mark colours to the shared
 * data store. Only the master client changes flag owners and adds up team scores, writing both
 * into room custom properties; UpdateProps, a 1-second timer method, makes other clients read them
 * back. LoadLevel must run before Service or UpdateProps, because both use flags and arrows.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UniLinq;
using System.Collections.Generic;
using DalriVex.FSM;
using UnityEngine;

namespace DalriVex.FlatArmy
{
	/// <summary>
	/// The game room for the conquest mode.
	/// </summary>
	public class ConquestRoom : GameRoom
	{
		public const string teamsScoreText = "teams_score_text";
		public const string marksColors = "team_mark_colors";
		public const string panelState = "conquest_panel_state";

		/// <summary>
		/// flags and arrows are parallel lists: arrows[i] points at flags[i], and SetFlagSide
		/// relies on the shared index.
		/// </summary>
		private List<CaptureFlagInfo> flags;
		private List<IngameArrowPointer> arrows;

		//Team, Score
		private Dictionary<int, float> scoreTeam = new Dictionary<int, float>();

		protected ZData Data { get { return Main.Instance.Data; } }
		public CaptureFlagInfo[] Flags
		{
			get
			{
				return flags.ToArray();
			}
		}

		public Dictionary<int, float> ScoreTeam
		{
			get
			{
				return scoreTeam;
			}
		}

		/// <summary>
		/// Maps team 1 to Ally or Enemy as seen by the local player; TeamTwoSide does the same for
		/// team 2.
		/// </summary>
		SideEnum TeamOneSide
		{
			get
			{
				return GameLocalPlayer.Team == 1 ? SideEnum.Ally : SideEnum.Enemy;
			}
		}

		SideEnum TeamTwoSide
		{
			get
			{
				return GameLocalPlayer.Team == 2 ? SideEnum.Ally : SideEnum.Enemy;
			}
		}

		public ConquestRoom (string roomName, RoomOptions options)
			: base(roomName, options)
		{
			Debug.Log("[ConquestRoom] init");
			// Key 0 is needed because neutral flags (Team 0) also add time in CaptureUpdate; keys
			// 1 and 2 are the two teams.
			scoreTeam[0] = 0;
			scoreTeam[1] = 0;
			scoreTeam[2] = 0;
		}


		protected override void FillScore(SquadGameInfo.EndGameStat stat)
		{
			// Scores are truncated to ints, and each player's realScore is their whole team's
			// score, so a player's team must be 0, 1 or 2.
			stat.teamScore = scoreTeam.ToDictionary(k=>k.Key, v=>(int)v.Value);
			for(int i = 0; i < stat.players.Count; i++)
				stat.players[i].realScore = stat.teamScore[stat.players[i].team];
		}
		
		public override void LoadLevel()
		{
			base.LoadLevel();
			// Flag spots: first and last are the bonus waypoints with the smallest and largest
			// x+y, and center is the one whose distances to them differ least. Example: points
			// (0,0), (5,5) and (10,10) give first (0,0), last (10,10), center (5,5) with a
			// difference of 0. The map needs at least one bonus waypoint, or First() throws.
			IEnumerable<Node> points = Map.WayPoints.Where(o=>o.isBonus);
			Node[] sorted = points.OrderBy(o=>o.Position.x+o.Position.y).ToArray();
			Node first = sorted.First();
			Node last = sorted.Last();
			Node center = points.OrderBy(o=>Mathf.Abs(Vector3.Distance(o.Position, first.Position) - Vector3.Distance(o.Position, last.Position))).First();
			CaptureFlagInfo prefab = Resources.Load<CaptureFlagInfo>("ingame_gui_elements/conquest/point_prefab");
			flags = new List<CaptureFlagInfo>();
			flags.Add(SpawnFlag(prefab, first.Position));
			flags.Add(SpawnFlag(prefab, center.Position));
			flags.Add(SpawnFlag(prefab, last.Position));
			Helper.SetCamera(Camera.main);
			IngameArrowPointer arrowPrefab = Resources.Load<IngameArrowPointer>("ingame_gui_elements/arrow/arrow_prefab");
			arrows = new List<IngameArrowPointer>();
			foreach(var flag in flags)
			{
				arrows.Add(SpawnArrow(arrowPrefab, flag.transform));
			}
			Data.Set(panelState, true);
		}

		IngameArrowPointer SpawnArrow(IngameArrowPointer prefab, Transform target)
		{
			IngameArrowPointer arrow = GameObject.Instantiate(prefab);
			arrow.Target = target;
			arrow.Color = Color.white;
			return arrow;
		}

		CaptureFlagInfo SpawnFlag(CaptureFlagInfo prefab, Vector2 position)
		{
			CaptureFlagInfo flag = GameObject.Instantiate(prefab);
			flag.transform.parent = Level.Instance.transform;
			flag.transform.position = position;
			flag.SetSide(SideEnum.None, 0);
			flag.Progress = 0;
			flag.SetProgressSide(SideEnum.None);
			return flag;
		}
		public override void Service (float delta)
		{
			base.Service (delta);
			if(GameStatus == GameStatusEnum.Started)
			{
				CaptureUpdate(delta);
				if(GameLocalPlayer.Team == 1)
				{
					// Order is always [enemy score, own score]: team 1 sees team 2's score first,
					// and team 2 sees team 1's.
					Data.Set(teamsScoreText, new string[]{scoreTeam[2].ToString("0"), scoreTeam[1].ToString("0")});
				}
				if(GameLocalPlayer.Team == 2)
				{
					Data.Set(teamsScoreText, new string[]{scoreTeam[1].ToString("0"), scoreTeam[2].ToString("0")});
				}
				// Mark colours follow each flag's Side: blue for Ally, red for Enemy, white
				// otherwise.
				Data.Set(marksColors, flags.Select(o=>
					{
						switch(o.Side)
						{
						case SideEnum.Ally: return Color.blue;
						case SideEnum.Enemy: return Color.red;
						default: return Color.white;
						}
					}
					).ToArray());
			}
		}

		/// <summary>
		/// Per flag, t1 and t2 record whether any living player of team 1 or team 2 is within 1
		/// unit. A lone attacker raises progress by 0.3 per second, so a capture from 0 takes about
		/// 3.3 seconds. Progress decays when the owner's opponent is absent, or when a neutral flag
		/// is empty. A neutral flag with both teams on it neither rises nor falls.
		/// </summary>
		void CaptureUpdate(float timeDelta)
		{
			for(int i = 0; i < flags.Count; i++)
			{
				CaptureFlagInfo flag = flags[i];
				bool t1 = false;
				bool t2 = false;
				foreach(var player in GamePlayers)
				{
					if(!player.Alive)
						continue;
					if(Vector2.Distance(flag.transform.position, player.Position) > 1f)
						continue;
					t1 = t1 || player.Team == 1;
					t2 = t2 || player.Team == 2;
				}
				if(t1 && !t2 && flag.Team != 1)
				{
					flag.Progress = Mathf.Clamp(flag.Progress+timeDelta*0.3f, 0, 1f);
					flag.SetProgressSide(TeamOneSide);
				}
				if(t2 && !t1 && flag.Team != 2)
				{
					flag.Progress = Mathf.Clamp(flag.Progress+timeDelta*0.3f, 0, 1f);
					flag.SetProgressSide(TeamTwoSide);
				}
				if(flag.Team == 1 && !t2 || flag.Team == 2 && !t1 || flag.Team == 0 && !t1 && !t2)
				{
					flag.Progress = Mathf.Clamp(flag.Progress-timeDelta*0.3f, 0, 1f);
					flag.SetProgress();
				}
				// Clamping makes an exact 1 reachable, so the master hands the flag to whichever
				// non-owning team is present once progress is full.
				if(GameLocalPlayer.IsMasterClient)
				{
					if(flag.Progress == 1f)
					{
						if(flag.Team != 2)
						{
							if(t2)
							{
								SetFlagSide(i, TeamTwoSide, 2);
								UpdateFlagsColors();
							}
						}
						if(flag.Team != 1)
						{
							if(t1)
							{
								SetFlagSide(i, TeamOneSide, 1);
								UpdateFlagsColors();
							}
						}
					}
					// Each flag adds its elapsed time to its owner's score every frame. Holding
					// two flags therefore earns about 2 points per second, while neutral time goes
					// to key 0.
					scoreTeam[flag.Team] += timeDelta;
				}
			}
		}

		[TimersManager.Timer(1f, false)]
		private void UpdateProps()
		{
			if(GameLocalPlayer.IsMasterClient)
			{
				SetCustomProperty("T1Score", (int)scoreTeam[1]);
				SetCustomProperty("T2Score", (int)scoreTeam[2]);
			}
			else
			{
				// Non-master clients pull the master's values, falling back to their current local
				// ones when a property is missing.
				scoreTeam[1] = GetCustomProperty<int>("T1Score", (int)scoreTeam[1]);
				scoreTeam[2] = GetCustomProperty<int>("T2Score", (int)scoreTeam[2]);
				int[] arrayFlags = GetCustomProperty<int[]>("FlagStatuses", flags.Select(o=>o.Team).ToArray());
				if(arrayFlags == null)
					return;
				// Bounded by three flags, the received array and the local list. Only changed
				// entries are applied, with team numbers turned into None, Ally or Enemy relative
				// to the local team.
				for(int i = 0; i < 3 && i < arrayFlags.Length && i < flags.Count; i++)
				{
					if(arrayFlags[i] != flags[i].Team)
					{
						if(arrayFlags[i] == 0)
						{
							SetFlagSide(i, SideEnum.None, arrayFlags[i]);
						}
						else if (arrayFlags[i] == GameLocalPlayer.Team)
						{
							SetFlagSide(i, SideEnum.Ally, arrayFlags[i]);
						}
						else
						{
							SetFlagSide(i, SideEnum.Enemy, arrayFlags[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// Also recolours the matching arrow: blue for Ally, red for Enemy, magenta for None.
		/// </summary>
		void SetFlagSide(int index, SideEnum side, int team)
		{
			flags[index].SetSide(side, team);
			switch(side)
			{
			case SideEnum.Ally:
				arrows[index].Color = Color.blue;
				break;
			case SideEnum.Enemy:
				arrows[index].Color = Color.red;
				break;
			case SideEnum.None:
				arrows[index].Color = Color.magenta;
				break;
			}
		}
		/// <summary>
		/// Publishes every flag's owning team in list order; the master calls this only when an
		/// owner changes, and other clients read it in UpdateProps.
		/// </summary>
		void UpdateFlagsColors()
		{
			SetCustomProperty("FlagStatuses", flags.Select(o=>o.Team).ToArray());
		}
	}
}
