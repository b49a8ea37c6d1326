/*
 * Holds one squad chat line: text color, optional sender and message.
 */
using UnityEngine;

namespace DalriVex.FlatArmy
{
	public class ChatMessageLine
	{
		public Color Color { get; set; }

		public string Sender { get; set; }

		public string Message { get; set; }
	}
}
