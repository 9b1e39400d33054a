// Stand-in for the game's server (a plain stand-in, run in-process by the host): an init request (custom operation
// 212, sub-operation 202) as parsed from its payload: string name, string user id, string grave-stone text, uint64
// login key, bool is-master, byte member count, int32 gear count and the gear ints, string ticket, bool rejoining
// (little-endian, 7-bit length-prefixed UTF-8 strings). Trailing zeros of the client's fixed-size buffer are ignored.
using System.IO;

namespace GameServerStandIn
{
	public class StandInInitRequest
	{
		internal StandInInitRequest(byte[] payload, string roomName)
		{
			RoomName = roomName;
			using (BinaryReader reader = new BinaryReader(new MemoryStream(payload)))
			{
				PlayerName = reader.ReadString();
				UserId = reader.ReadString();
				GraveStoneText = reader.ReadString();
				LoginKey = reader.ReadUInt64();
				IsMaster = reader.ReadBoolean();
				MemberCount = reader.ReadByte();
				int gearCount = reader.ReadInt32();
				Gear = new int[gearCount];
				for (int i = 0; i < gearCount; i++)
				{
					Gear[i] = reader.ReadInt32();
				}
				Ticket = reader.ReadString();
				Rejoining = reader.ReadBoolean();
			}
		}

		// The room the sender was in when it asked (null if none; then no answer was sent).
		public string RoomName { get; private set; }

		public string PlayerName { get; private set; }

		public string UserId { get; private set; }

		public string GraveStoneText { get; private set; }

		public ulong LoginKey { get; private set; }

		public bool IsMaster { get; private set; }

		public byte MemberCount { get; private set; }

		public int[] Gear { get; private set; }

		public string Ticket { get; private set; }

		public bool Rejoining { get; private set; }
	}
}
