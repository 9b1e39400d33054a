// Stand-in for the game's server (a plain stand-in, run in-process by the host): one connected client, as the server
// sees it.
using ExitGames.Client.Photon;

namespace GameServerStandIn
{
	public class StandInClient
	{
		internal StandInClient(StandInServer server, PhotonPeer peer)
		{
			Server = server;
			Peer = peer;
		}

		internal StandInServer Server { get; private set; }

		internal PhotonPeer Peer { get; private set; }

		// Set when the client authenticates (its own id, or one the server made up).
		public string UserId { get; internal set; }

		internal bool StatsDue;

		public bool InLobby { get; internal set; }

		// The room the client is in, or null.
		public StandInRoom Room { get; internal set; }
	}
}
