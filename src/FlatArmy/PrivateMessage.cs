/*
 * Chat payload with a type tag; Text payloads carry a string and become squad chat lines.
 */
namespace DalriVex.FlatArmy
{
	public class PrivateMessage
	{
		public PrivateMessage.TypeEnum Type { get; set; }

		public object Message { get; set; }

		public enum TypeEnum
		{
			None,
			InviteToSquad,
			RemoveFromSquad,
			StartGame,
			Text,
			LeaveSquad
		}
	}
}
