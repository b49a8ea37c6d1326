/*
 * Drives the squad chat panel. The send button reads the input field, clears it and sends the text
 * as a Text PrivateMessage to the stored squad channel through ChatManager. ChatManager posts each
 * incoming Text message as a ChatMessageLine event, and each becomes a clone of the line prefab.
 * Any change of the panel field destroys every line.
 */
using System.Collections.Generic;
using System.Linq;
using DalriVex.FSM;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace DalriVex.FlatArmy
{
    internal class SquadChatManager : BaseBindableBehaviour
    {
        [SerializeField]
        private Text linePrefab;

        /// <summary>
        /// Cap on shown lines: adding the 101st destroys the oldest, so at most 100 remain.
        /// </summary>
        const int maxLineCount = 100;

        private List<Text> currentLines = new List<Text>();

        void Awake()
        {
            BindEvent("squad_setup_chat_event", OnNewLine);
            BindEvent("squad_setup_chat_send_btn", OnSendButton);
            BindChangeField("panel", OnPanelChange);
        }
        

        private void OnPanelChange()
        {
            currentLines.ForEach(o => Destroy(o.gameObject));
            currentLines.Clear();
        }

        private void OnSendButton(ZEventArgs eventInfo)
        {

            SquadGameInfo data = Model.Get<SquadGameInfo>("squad_setup_game_info");           

            string message = Model.GetString("squad_setup_chat_input");

            // Empty input sends nothing and leaves the field as it is.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            Model.Set("squad_setup_chat_input", string.Empty);
            PrivateMessage pm = new PrivateMessage()
            {
                Type = PrivateMessage.TypeEnum.Text,
                Message = message
            };

            Main.Instance.Chat.SendChannelMessage(data.ChannelName, pm);
        }

        private void OnNewLine(ZEventArgs eventInfo)
        {
            
            ChatMessageLine line = eventInfo.Args[0] as ChatMessageLine;

            Text text = linePrefab.Clone(true);

            text.color = line.Color;

            // A null sender shows the message without a name prefix.
            if (line.Sender == null)
            {
                text.text = line.Message;
            }
            else
            {
                text.text = string.Format("[{0}] {1}", line.Sender, line.Message);
            }

            currentLines.Add(text);

            if (currentLines.Count > maxLineCount)
            {
                Text first = currentLines.First();
                Destroy(first.gameObject);
                currentLines.Remove(first);
            }            
        }
    }
}
