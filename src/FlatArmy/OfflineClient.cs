/*
 * Simulates joining a room locally. The client starts out as if already in the lobby. Creating a
 * room schedules a delayed step that builds the room object and raises the join callbacks on this
 * client itself. That step runs only while Service is being called, because Service pumps the
 * timer before the base service.
 */
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;

namespace DalriVex.FlatArmy
{
    public class OfflineClient : Client
    {
        TimersManager timer;
        public OfflineClient()
        {
            State = ClientState.JoinedLobby;
            timer = new TimersManager(this);
            SetupPlayerInfo();
        }

        void SetupPlayerInfo()
        {
            NickName = CharacterData.Instance.Nickname;
            AuthValues = new AuthenticationValues();
            AuthValues.UserId = CharacterData.Instance.Nickname;
            AuthValues.AuthType = CustomAuthenticationType.Custom;
            AuthValues.AddAuthParameter("uid", Options.Credentials.Uid);
            AuthValues.AddAuthParameter("pwd", Options.Credentials.Pwd);
        }

        public override bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby, string[] expectedUsers = null)
        {
            Debug.Log("[OfflineClient] OpCreateRoom");
            State = ClientState.Joined;
            // MakeRoom fires during a later Service call, so it reads enterRoomParamsCache after
            // the base call below has returned.
            timer.AddTask(0.5f, MakeRoom);

            return base.OpCreateRoom(roomName, roomOptions, lobby, expectedUsers);
        }

        public override void Service(float delta)
        {
            timer.Service();
            base.Service(delta);
        }

        protected void MakeRoom()
        {
            Debug.Log("[OfflineClient] MakeRoom");
            CurrentRoom = CreateRoom(enterRoomParamsCache.RoomName, enterRoomParamsCache.RoomOptions);
            // Links the room back to this client and marks the local player as inside before the
            // join callbacks run.
            CurrentRoom.LoadBalancingClient = this;
            CurrentRoom.IsLocalClientInside = true;

            CallOnJoinRoom();
            OnEnterGameroom();
            ChangeLocalID(1);
            OnEventCustom(255, LocalPlayer, null);
        }
    }
}
