/*
 * Holds the plain data the client passes around about message boxes, friends, accounts and
 * finished matches, plus one behaviour that shows message boxes. MessageBox listens for
 * messagebox_show, takes a MessageContent from the event's first argument, and logs it as a
 * warning. It then stores that content in the model under messagebox_content and sets
 * messagebox_state to true.
 */
using System.Collections.Generic;

namespace DalriVex.FlatArmy
{
    public enum ResultCode
    {
        ResultOk = 0
    }

    /// <summary>
    /// What a message box shows: its kind ("notify", "fatal"), text and button caption.
    /// </summary>
    public class MessageContent
    {
        public string Type { get; private set; }
        public string Text { get; private set; }
        public string Button { get; private set; }

        /// <summary>
        /// This is the only way to build a MessageContent, because all three setters are private.
        /// Type and text are stored as given, and only the button caption is passed through L._
        /// first.
        /// </summary>
        public static MessageContent GetWindow(string type, string text, string button)
        {
            return new MessageContent { Type = type, Text = text, Button = L._(button) };
        }
    }

    /// <summary>
    /// Shows each messagebox_show to the player through the model: the content and the box's
    /// state.
    /// </summary>
    public class MessageBox : BaseBindableBehaviour
    {
        private void Start()
        {
            BindEvent("messagebox_show", OnShow);
        }

        private void OnShow(FSM.ZEventArgs args)
        {
            // A first argument of another type throws InvalidCastException here. A null one passes
            // the cast and then throws NullReferenceException on the next line.
            var content = (MessageContent)args.Args[0];
            UnityEngine.Debug.LogWarning("[MessageBox] " + content.Type + ": " + content.Text);
            Model.Set("messagebox_content", content);
            Model.Set("messagebox_state", true);
        }
    }

    public class FbFriend
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class PhotonAccountInfo : AccountInfo
    {
        public string FacebookId { get; set; }
        public string FacebookName { get; set; }
        public ChatUserStatusEnum Status { get; set; }
    }

    public class EndGamePlayerStat
    {
        public string nickname;
        public int team;
        public int score;
        public int realScore;
        public int place;
        public int keys;
        public float eloChange;
    }

    /// <summary>
    /// The end of a match as the client reports it.
    /// </summary>
    public class EndGameStat
    {
        /// <summary>
        /// Both names start as empty strings rather than null.
        /// </summary>
        public string roomName = string.Empty;
        public string mapKey = string.Empty;
        public GameRoom.GameTypeEnum gameType;
        public bool isOfflineMode;
        public bool isMaster;
        public float roomElo;
        public int kills;
        public int deaths;
        public int assists;
        public int headshots;
        public int killstreak;
        public int expChange;
        public float newElo;
        public int newLevel;
        public EndGamePlayerStat localPlayer;
        /// <summary>
        /// players starts as an empty list, while teamScore and localPlayer stay null until
        /// something assigns them.
        /// </summary>
        public List<EndGamePlayerStat> players = new List<EndGamePlayerStat>();
        public Dictionary<int, int> teamScore;
    }
}
