// Stand-in for the Photon load-balancing client (namespace ExitGames.Client.Photon.LoadBalancing): connect to the
// master, authenticate, join the lobby, join/create rooms, and keep State and CurrentRoom in step with the answers of
// the in-process stand-in game server. Subclasses override the listener callbacks and call the base first.
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
	public enum ClientState
	{
		PeerCreated,
		ConnectingToMasterserver,
		Authenticating,
		ConnectedToMaster,
		JoinedLobby,
		Joining,
		Joined,
		Leaving,
		Disconnected,
	}

	public class EventCode
	{
		public const byte AppStats = 226;
		public const byte Leave = 254;
		public const byte Join = 255;
	}

	public class OperationCode
	{
		public const byte JoinRandomGame = 225;
		public const byte JoinGame = 226;
		public const byte CreateGame = 227;
		public const byte JoinLobby = 229;
		public const byte Authenticate = 230;
		public const byte Leave = 254;
	}

	public class ParameterCode
	{
		public const byte UserId = 225;
		public const byte MasterPeerCount = 227;
		public const byte Add = 238;
		public const byte Remove = 239;
		public const byte GameProperties = 248;
		public const byte ActorList = 252;
		public const byte ActorNr = 254;
		public const byte RoomName = 255;
	}

	// Well-known (byte) keys inside the game properties, next to the custom (string) ones.
	public class GamePropertyKey
	{
		public const byte IsVisible = 254;
		public const byte MaxPlayers = 255;
	}

	public class ErrorCode
	{
		public const int Ok = 0;
		public const int GameDoesNotExist = 32758;
		public const int NoRandomMatchFound = 32760;
		public const int GameFull = 32765;
		public const int GameIdAlreadyExists = 32766;
	}

	public class LoadBalancingPeer : PhotonPeer
	{
		public LoadBalancingPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : base(listener, protocolType)
		{
		}
	}

	public class RoomOptions
	{
		public bool IsVisible = true;
		// 0: no limit.
		public byte MaxPlayers;
		public Hashtable CustomRoomProperties;
	}

	public class Room
	{
		internal Room(string name, Hashtable gameProperties)
		{
			Name = name;
			CustomProperties = new Hashtable();
			foreach (KeyValuePair<object, object> pair in gameProperties)
			{
				if (pair.Key is string)
				{
					CustomProperties[pair.Key] = pair.Value;
				}
			}
		}

		public string Name { get; private set; }

		// The custom (string-keyed) room properties; a missing key reads as null.
		public Hashtable CustomProperties { get; private set; }
	}

	public class LoadBalancingClient : IPhotonPeerListener
	{
		public LoadBalancingPeer loadBalancingPeer;

		private ClientState m_StateBeforeJoin;

		public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
		{
			loadBalancingPeer = new LoadBalancingPeer(this, protocol);
			State = ClientState.PeerCreated;
		}

		public string MasterServerAddress { get; set; }

		public string AppId { get; set; }

		// Sent when authenticating; when empty, the server's answer fills it.
		public string UserId { get; set; }

		public ClientState State { get; private set; }

		// Null until a room is joined.
		public Room CurrentRoom { get; private set; }

		public virtual bool Connect()
		{
			if (!loadBalancingPeer.Connect(MasterServerAddress, AppId))
			{
				return false;
			}
			State = ClientState.ConnectingToMasterserver;
			return true;
		}

		public void Service()
		{
			loadBalancingPeer.Service();
		}

		public bool OpJoinLobby()
		{
			return loadBalancingPeer.OpCustom(OperationCode.JoinLobby, new Dictionary<byte, object>(), true);
		}

		// Joins the first open, visible room whose custom properties hold every expected key with an equal value.
		public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			if (expectedCustomRoomProperties != null)
			{
				parameters[ParameterCode.GameProperties] = expectedCustomRoomProperties;
			}
			return SendJoin(OperationCode.JoinRandomGame, parameters);
		}

		// A null name lets the server name the room.
		public bool OpCreateRoom(string roomName, RoomOptions roomOptions)
		{
			Hashtable gameProperties = new Hashtable();
			if (roomOptions.CustomRoomProperties != null)
			{
				foreach (KeyValuePair<object, object> pair in roomOptions.CustomRoomProperties)
				{
					gameProperties[pair.Key] = pair.Value;
				}
			}
			gameProperties[GamePropertyKey.IsVisible] = roomOptions.IsVisible;
			gameProperties[GamePropertyKey.MaxPlayers] = roomOptions.MaxPlayers;

			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.GameProperties] = gameProperties;
			if (roomName != null)
			{
				parameters[ParameterCode.RoomName] = roomName;
			}
			return SendJoin(OperationCode.CreateGame, parameters);
		}

		public bool OpJoinRoom(string roomName)
		{
			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[ParameterCode.RoomName] = roomName;
			return SendJoin(OperationCode.JoinGame, parameters);
		}

		public bool OpLeaveRoom()
		{
			if (!loadBalancingPeer.OpCustom(OperationCode.Leave, new Dictionary<byte, object>(), true))
			{
				return false;
			}
			State = ClientState.Leaving;
			return true;
		}

		private bool SendJoin(byte operationCode, Dictionary<byte, object> parameters)
		{
			if (!loadBalancingPeer.OpCustom(operationCode, parameters, true))
			{
				return false;
			}
			if (State != ClientState.Joining)
			{
				m_StateBeforeJoin = State;
			}
			State = ClientState.Joining;
			return true;
		}

		public virtual void DebugReturn(DebugLevel level, string message)
		{
			System.Diagnostics.Debug.WriteLine(level + ": " + message);
		}

		// Keeps State, UserId and CurrentRoom in step: authenticated → ConnectedToMaster; lobby joined → JoinedLobby;
		// room joined or created → Joined (a failed join returns to the state before it); room left → ConnectedToMaster.
		public virtual void OnOperationResponse(OperationResponse operationResponse)
		{
			bool ok = operationResponse.ReturnCode == ErrorCode.Ok;
			switch (operationResponse.OperationCode)
			{
				case OperationCode.Authenticate:
					if (ok)
					{
						if (operationResponse.Parameters.ContainsKey(ParameterCode.UserId))
						{
							UserId = (string)operationResponse.Parameters[ParameterCode.UserId];
						}
						State = ClientState.ConnectedToMaster;
					}
					break;
				case OperationCode.JoinLobby:
					if (ok)
					{
						State = ClientState.JoinedLobby;
					}
					break;
				case OperationCode.JoinRandomGame:
				case OperationCode.JoinGame:
				case OperationCode.CreateGame:
					if (ok)
					{
						CurrentRoom = new Room((string)operationResponse.Parameters[ParameterCode.RoomName], (Hashtable)operationResponse.Parameters[ParameterCode.GameProperties]);
						State = ClientState.Joined;
					}
					else
					{
						State = m_StateBeforeJoin;
					}
					break;
				case OperationCode.Leave:
					CurrentRoom = null;
					State = ClientState.ConnectedToMaster;
					break;
			}
		}

		// Connected → authenticate (with UserId); disconnected → Disconnected, no room.
		public virtual void OnStatusChanged(StatusCode statusCode)
		{
			switch (statusCode)
			{
				case StatusCode.Connect:
					State = ClientState.Authenticating;
					Dictionary<byte, object> parameters = new Dictionary<byte, object>();
					if (!string.IsNullOrEmpty(UserId))
					{
						parameters[ParameterCode.UserId] = UserId;
					}
					loadBalancingPeer.OpCustom(OperationCode.Authenticate, parameters, true);
					break;
				case StatusCode.Disconnect:
					CurrentRoom = null;
					State = ClientState.Disconnected;
					break;
			}
		}

		// The client keeps no state from events; subclasses read them.
		public virtual void OnEvent(EventData photonEvent)
		{
		}
	}
}
