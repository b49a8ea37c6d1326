/*
 * Holds the settings for a new game room and turns them into Photon RoomOptions. The constructors
 * default the duration to Options.LevelDuration, mark the room open at start and use the default
 * lobby; the parameterless form uses an empty map key and the Colors game type. GetRoomOptions
 * adds the player's Elo and Level from CharacterData, the map, the game type and a computed end
 * time as custom properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace DalriVex.FlatArmy
{
    public class RoomSettings
    {
        public RoomSettings()
            : this(string.Empty, GameRoom.GameTypeEnum.Colors)
        {
            
        }

        public RoomSettings(string mapKey, GameRoom.GameTypeEnum gameType)
        {
            Duration = Options.LevelDuration;
            MapKey = mapKey;
            GameType = gameType;

            IsOpenAtStart = true;

            Lobby = new TypedLobby(null, LobbyType.Default);
        }

        public string MapKey { get; set; }
        public bool Hidden { get; set; }
        public int Difficulty { get; set; }
        public GameRoom.GameTypeEnum GameType { get; set; }

        public string[] PropsVisibleInLobby { get; set; }

        public TypedLobby Lobby { get; set; }
        public int Duration { get; set; }

        public bool IsRandomMap { get; set; }

        public List<string> AvailabeMaps { get; set; }

        public bool IsOpenAtStart { get; set; }

        public SquadPlayerInfo[] ExpectedFriends { get; set; }

        public RoomOptions GetRoomOptions()
        {
            var roomOptions = new RoomOptions();
            roomOptions.IsOpen = true;
            roomOptions.IsVisible = true;
            roomOptions.MaxPlayers = Constants.maxPlayersInRoom;
            // Only these six keys are exposed to the lobby; FirstBlood, Hash and EF are room
            // properties that do not appear in this list.
            roomOptions.CustomRoomPropertiesForLobby = new string[] {"Elo", "Level", "MapKey", "GameType", "Opened", "EndTime"};
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();

            // Elo is stored as a float.
            roomOptions.CustomRoomProperties.Add("Elo", (float)CharacterData.Instance.Rating.Elo);
            roomOptions.CustomRoomProperties.Add("Level", CharacterData.Instance.Level);

            // Server-adjusted UTC now plus Duration seconds, stored as ticks; for example, a
            // Duration of 300 gives five minutes after the server's current time.
            var dt = DateTime.UtcNow + WebClient.Instance.ServerDeltaTime + new TimeSpan(0, 0, Duration);
            roomOptions.CustomRoomProperties.Add("EndTime", dt.Ticks);
            roomOptions.CustomRoomProperties.Add("MapKey", MapKey);
            roomOptions.CustomRoomProperties.Add("GameType", (int)GameType);
            roomOptions.CustomRoomProperties.Add("FirstBlood", false);

            roomOptions.CustomRoomProperties.Add("Opened", IsOpenAtStart);
            // An integer drawn from 0 up to but not including int.MaxValue.
            roomOptions.CustomRoomProperties.Add("Hash", Random.Range(0, int.MaxValue));

            roomOptions.CustomRoomProperties.Add("EF", ExpectedFriends);

            return roomOptions;
        }
    }
}
