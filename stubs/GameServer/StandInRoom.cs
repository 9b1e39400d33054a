// Stand-in for the game's server (a plain stand-in, run in-process by the host): a room, with its custom properties,
// the clients in it, their actor index (join order, from 0; a user who comes back keeps its index) and one group per
// login key (from 0).
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace GameServerStandIn
{
	public class StandInRoom
	{
		private readonly List<StandInClient> m_Clients = new List<StandInClient>();
		private readonly Dictionary<string, int> m_ActorIndices = new Dictionary<string, int>();
		private readonly Dictionary<ulong, byte> m_Groups = new Dictionary<ulong, byte>();

		// A room the host can add to StandInServer.Rooms; custom property values are kept as given (boxed bytes for
		// the client's keys).
		public StandInRoom(string name, Hashtable properties)
		{
			Name = name;
			Properties = properties ?? new Hashtable();
			IsVisible = true;
		}

		public string Name { get; private set; }

		public Hashtable Properties { get; private set; }

		// Invisible rooms are only joined by name.
		public bool IsVisible { get; set; }

		// 0: no limit.
		public byte MaxPlayers { get; set; }

		// User ids of the clients in the room now, in join order.
		public string[] Members
		{
			get
			{
				return m_Clients.ConvertAll(c => c.UserId).ToArray();
			}
		}

		internal IReadOnlyList<StandInClient> Clients
		{
			get
			{
				return m_Clients.ToArray();
			}
		}

		internal bool IsFull
		{
			get
			{
				return MaxPlayers != 0 && m_Clients.Count >= MaxPlayers;
			}
		}

		// Every expected key is present with an equal value (a boxed byte only equals a boxed byte).
		internal bool Matches(Hashtable expected)
		{
			if (expected == null)
			{
				return true;
			}
			foreach (KeyValuePair<object, object> pair in expected)
			{
				if (!Properties.ContainsKey(pair.Key) || !Equals(Properties[pair.Key], pair.Value))
				{
					return false;
				}
			}
			return true;
		}

		// Returns the client's actor index.
		internal int Add(StandInClient client)
		{
			m_Clients.Add(client);
			return ActorIndexOf(client);
		}

		// Returns the client's actor index.
		internal int Remove(StandInClient client)
		{
			m_Clients.Remove(client);
			return ActorIndexOf(client);
		}

		internal int ActorIndexOf(StandInClient client)
		{
			int index;
			if (!m_ActorIndices.TryGetValue(client.UserId, out index))
			{
				index = m_ActorIndices.Count;
				m_ActorIndices[client.UserId] = index;
			}
			return index;
		}

		internal byte GroupIndexOf(ulong loginKey)
		{
			byte group;
			if (!m_Groups.TryGetValue(loginKey, out group))
			{
				group = (byte)m_Groups.Count;
				m_Groups[loginKey] = group;
			}
			return group;
		}

		// Photon actor numbers (actor index + 1) of the clients in the room.
		internal int[] ActorNumbers()
		{
			return m_Clients.ConvertAll(c => ActorIndexOf(c) + 1).ToArray();
		}

		// The custom properties plus the well-known visibility and size keys, as sent to a joining client.
		internal Hashtable GameProperties()
		{
			Hashtable properties = new Hashtable();
			foreach (KeyValuePair<object, object> pair in Properties)
			{
				properties[pair.Key] = pair.Value;
			}
			properties[GamePropertyKey.IsVisible] = IsVisible;
			properties[GamePropertyKey.MaxPlayers] = MaxPlayers;
			return properties;
		}
	}
}
