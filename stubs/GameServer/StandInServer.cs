// Stand-in for the game's server: a plain stand-in, run in-process by the host (example/tests). It is not the game's
// server rebuilt: it keeps the connected clients, a lobby (the players-online count is sent as AppStats after lobby join)
// and rooms with custom properties (create, join by name, join a random room whose properties match), answers the init
// request (custom operation 212, sub-operation 202) with the init event, relays the projectile-sync request (207) to the
// room, records every other request, and lets the host send events to the clients or drop them. Every PhotonPeer.Connect
// reaches the running instance; no socket is opened. The numbers it shares with the client are the client's.
using System;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

namespace GameServerStandIn
{
	public class StandInServer
	{
		// Custom operation: parameter 19 = sub-operation (byte), 18 = payload (byte[]).
		private const byte CUSTOM_OPERATION = 212;
		private const byte SUB_OPERATION_KEY = 19;
		private const byte REQUEST_PAYLOAD_KEY = 18;
		private const byte INIT_REQUEST = 202;
		private const byte PROJECTILE_SYNC_REQUEST = 207;

		// Events: parameter 17 = payload (byte[]), 14 = receiver user id, 15 = sender user id.
		private const byte EVENT_PAYLOAD_KEY = 17;
		private const byte RECEIVER_KEY = 14;
		private const byte SENDER_KEY = 15;
		private const byte ROOM_INIT_EVENT = 1;
		private const byte PROJECTILE_SYNC_EVENT = 17;
		private const byte RESPONSE_ACCEPTED = 0;

		private readonly List<StandInClient> m_Clients = new List<StandInClient>();
		private int m_PlayersOnline = -1;

		private StandInServer()
		{
			Rooms = new List<StandInRoom>();
			Requests = new List<(string UserId, byte SubOperation, byte[] Payload)>();
			InitRequests = new List<StandInInitRequest>();
		}

		// The running server, or null.
		public static StandInServer Instance { get; private set; }

		// Starts a new running instance (a running one is stopped first).
		public static StandInServer Start()
		{
			Stop();
			Instance = new StandInServer();
			return Instance;
		}

		// Stops the running instance; its clients see TimeoutDisconnect.
		public static void Stop()
		{
			if (Instance == null)
			{
				return;
			}
			StandInServer server = Instance;
			Instance = null;
			foreach (StandInClient client in server.m_Clients.ToArray())
			{
				server.Drop(client, StatusCode.TimeoutDisconnect);
			}
		}

		// The count sent as AppStats when a client joins the lobby: the number of connected clients until set.
		public int PlayersOnline
		{
			get
			{
				return m_PlayersOnline >= 0 ? m_PlayersOnline : m_Clients.Count;
			}
			set
			{
				m_PlayersOnline = value;
			}
		}

		// Rooms in creation order; the host may add its own (random joins take the first that matches).
		public List<StandInRoom> Rooms { get; private set; }

		// Connected clients.
		public IReadOnlyList<StandInClient> Clients
		{
			get
			{
				return m_Clients;
			}
		}

		// Every custom-operation request other than init (202), in arrival order; projectile sync (207) is also relayed.
		public List<(string UserId, byte SubOperation, byte[] Payload)> Requests { get; private set; }

		// Every init request (202), parsed, in arrival order.
		public List<StandInInitRequest> InitRequests { get; private set; }

		// Sends an event to every client in every room.
		public void SendEvent(byte code, Dictionary<byte, object> parameters)
		{
			foreach (StandInClient client in m_Clients.ToArray())
			{
				if (client.Room != null)
				{
					SendEvent(client, code, parameters);
				}
			}
		}

		// Sends an event to the connected client(s) with this user id.
		public void SendEvent(byte code, Dictionary<byte, object> parameters, string targetUserId)
		{
			foreach (StandInClient client in m_Clients.ToArray())
			{
				if (client.UserId == targetUserId)
				{
					SendEvent(client, code, parameters);
				}
			}
		}

		// Drops every client; each sees StatusCode.DisconnectByServer.
		public void DisconnectAll()
		{
			foreach (StandInClient client in m_Clients.ToArray())
			{
				Drop(client, StatusCode.DisconnectByServer);
			}
		}

		internal StandInClient Accept(PhotonPeer peer)
		{
			StandInClient client = new StandInClient(this, peer);
			m_Clients.Add(client);
			return client;
		}

		// The client disconnected itself.
		internal void Leave(StandInClient client)
		{
			LeaveRoom(client);
			m_Clients.Remove(client);
		}

		// The statistics reach a client that joined the lobby at its next service, not with the join's answer.
		internal void SendDueStats(StandInClient client)
		{
			if (client.StatsDue)
			{
				client.StatsDue = false;
				Dictionary<byte, object> stats = new Dictionary<byte, object>();
				stats[ParameterCode.MasterPeerCount] = PlayersOnline;
				SendEvent(client, EventCode.AppStats, stats);
			}
		}

		internal void Receive(StandInClient client, byte operationCode, Dictionary<byte, object> parameters)
		{
			switch (operationCode)
			{
				case OperationCode.Authenticate:
					Authenticate(client, parameters);
					break;
				case OperationCode.JoinLobby:
					client.InLobby = true;
					Respond(client, operationCode, ErrorCode.Ok, null, new Dictionary<byte, object>());
					client.StatsDue = true;
					break;
				case OperationCode.JoinRandomGame:
					JoinRandomRoom(client, parameters);
					break;
				case OperationCode.JoinGame:
					JoinRoom(client, parameters);
					break;
				case OperationCode.CreateGame:
					CreateRoom(client, parameters);
					break;
				case OperationCode.Leave:
					LeaveRoom(client);
					Respond(client, operationCode, ErrorCode.Ok, null, new Dictionary<byte, object>());
					break;
				case CUSTOM_OPERATION:
					HandleCustomOperation(client, parameters);
					break;
			}
		}

		private void Authenticate(StandInClient client, Dictionary<byte, object> parameters)
		{
			string userId = null;
			if (parameters.ContainsKey(ParameterCode.UserId))
			{
				userId = (string)parameters[ParameterCode.UserId];
			}
			if (string.IsNullOrEmpty(userId))
			{
				userId = Guid.NewGuid().ToString();
			}
			client.UserId = userId;
			Dictionary<byte, object> answer = new Dictionary<byte, object>();
			answer[ParameterCode.UserId] = userId;
			Respond(client, OperationCode.Authenticate, ErrorCode.Ok, null, answer);
		}

		private void JoinRandomRoom(StandInClient client, Dictionary<byte, object> parameters)
		{
			Hashtable expected = null;
			if (parameters.ContainsKey(ParameterCode.GameProperties))
			{
				expected = (Hashtable)parameters[ParameterCode.GameProperties];
			}
			foreach (StandInRoom room in Rooms)
			{
				if (room.IsVisible && !room.IsFull && room.Matches(expected))
				{
					Join(client, room, OperationCode.JoinRandomGame);
					return;
				}
			}
			Respond(client, OperationCode.JoinRandomGame, ErrorCode.NoRandomMatchFound, "No match found", new Dictionary<byte, object>());
		}

		private void JoinRoom(StandInClient client, Dictionary<byte, object> parameters)
		{
			string name = (string)parameters[ParameterCode.RoomName];
			StandInRoom room = FindRoom(name);
			if (room == null)
			{
				Respond(client, OperationCode.JoinGame, ErrorCode.GameDoesNotExist, "Game does not exist", new Dictionary<byte, object>());
				return;
			}
			if (room.IsFull)
			{
				Respond(client, OperationCode.JoinGame, ErrorCode.GameFull, "Game full", new Dictionary<byte, object>());
				return;
			}
			Join(client, room, OperationCode.JoinGame);
		}

		private void CreateRoom(StandInClient client, Dictionary<byte, object> parameters)
		{
			string name = null;
			if (parameters.ContainsKey(ParameterCode.RoomName))
			{
				name = (string)parameters[ParameterCode.RoomName];
			}
			if (string.IsNullOrEmpty(name))
			{
				name = Guid.NewGuid().ToString();
			}
			if (FindRoom(name) != null)
			{
				Respond(client, OperationCode.CreateGame, ErrorCode.GameIdAlreadyExists, "A game with this name exists", new Dictionary<byte, object>());
				return;
			}

			Hashtable custom = new Hashtable();
			StandInRoom room = new StandInRoom(name, custom);
			if (parameters.ContainsKey(ParameterCode.GameProperties))
			{
				foreach (KeyValuePair<object, object> pair in (Hashtable)parameters[ParameterCode.GameProperties])
				{
					if (pair.Key is string)
					{
						custom[pair.Key] = pair.Value;
					}
					else if (pair.Key.Equals(GamePropertyKey.IsVisible))
					{
						room.IsVisible = (bool)pair.Value;
					}
					else if (pair.Key.Equals(GamePropertyKey.MaxPlayers))
					{
						room.MaxPlayers = (byte)pair.Value;
					}
				}
			}
			Rooms.Add(room);
			Join(client, room, OperationCode.CreateGame);
		}

		private StandInRoom FindRoom(string name)
		{
			return Rooms.Find(r => r.Name == name);
		}

		// Answers the join, then tells everyone in the room (the joiner too) with a Join event.
		private void Join(StandInClient client, StandInRoom room, byte operationCode)
		{
			LeaveRoom(client);
			client.InLobby = false;
			client.Room = room;
			int actorNumber = room.Add(client) + 1;
			int[] actors = room.ActorNumbers();

			Dictionary<byte, object> answer = new Dictionary<byte, object>();
			answer[ParameterCode.RoomName] = room.Name;
			answer[ParameterCode.GameProperties] = room.GameProperties();
			answer[ParameterCode.ActorList] = actors;
			answer[ParameterCode.ActorNr] = actorNumber;
			Respond(client, operationCode, ErrorCode.Ok, null, answer);

			Dictionary<byte, object> joined = new Dictionary<byte, object>();
			joined[ParameterCode.ActorNr] = actorNumber;
			joined[ParameterCode.ActorList] = actors;
			SendRoomEvent(room, EventCode.Join, joined);
		}

		private void LeaveRoom(StandInClient client)
		{
			StandInRoom room = client.Room;
			if (room == null)
			{
				return;
			}
			client.Room = null;
			int actorNumber = room.Remove(client) + 1;
			Dictionary<byte, object> left = new Dictionary<byte, object>();
			left[ParameterCode.ActorNr] = actorNumber;
			left[ParameterCode.ActorList] = room.ActorNumbers();
			SendRoomEvent(room, EventCode.Leave, left);
		}

		private void HandleCustomOperation(StandInClient client, Dictionary<byte, object> parameters)
		{
			byte subOperation = (byte)parameters[SUB_OPERATION_KEY];
			byte[] payload = parameters.ContainsKey(REQUEST_PAYLOAD_KEY) ? (byte[])parameters[REQUEST_PAYLOAD_KEY] : new byte[0];
			switch (subOperation)
			{
				case INIT_REQUEST:
					AnswerInit(client, payload);
					break;
				case PROJECTILE_SYNC_REQUEST:
					Requests.Add((client.UserId, subOperation, payload));
					if (client.Room != null)
					{
						Dictionary<byte, object> relayed = new Dictionary<byte, object>();
						relayed[EVENT_PAYLOAD_KEY] = payload;
						relayed[SENDER_KEY] = client.UserId;
						SendRoomEvent(client.Room, PROJECTILE_SYNC_EVENT, relayed);
					}
					break;
				default:
					Requests.Add((client.UserId, subOperation, payload));
					break;
			}
		}

		// Accepted; actor index = join order in the room; group index = one per login key in the room; target = the
		// requesting user. Sent to the requester only (receiver = its user id).
		private void AnswerInit(StandInClient client, byte[] payload)
		{
			StandInRoom room = client.Room;
			StandInInitRequest request = new StandInInitRequest(payload, room != null ? room.Name : null);
			InitRequests.Add(request);
			if (room == null)
			{
				return;
			}

			byte[] answer;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(RESPONSE_ACCEPTED);
					writer.Write((byte)room.ActorIndexOf(client));
					writer.Write(room.GroupIndexOf(request.LoginKey));
					writer.Write(string.Empty);
					writer.Write(client.UserId);
				}
				answer = stream.ToArray();
			}

			Dictionary<byte, object> parameters = new Dictionary<byte, object>();
			parameters[EVENT_PAYLOAD_KEY] = answer;
			parameters[RECEIVER_KEY] = client.UserId;
			SendEvent(client, ROOM_INIT_EVENT, parameters);
		}

		private void SendRoomEvent(StandInRoom room, byte code, Dictionary<byte, object> parameters)
		{
			foreach (StandInClient member in room.Clients)
			{
				SendEvent(member, code, parameters);
			}
		}

		private void SendEvent(StandInClient client, byte code, Dictionary<byte, object> parameters)
		{
			EventData eventData = new EventData();
			eventData.Code = code;
			eventData.Parameters = CopyParameters(parameters);
			client.Peer.ReceiveEvent(eventData);
		}

		private void Respond(StandInClient client, byte operationCode, int returnCode, string message, Dictionary<byte, object> parameters)
		{
			OperationResponse response = new OperationResponse();
			response.OperationCode = operationCode;
			response.ReturnCode = (short)returnCode;
			response.DebugMessage = message;
			response.Parameters = CopyParameters(parameters);
			client.Peer.ReceiveResponse(response);
		}

		private void Drop(StandInClient client, StatusCode reason)
		{
			LeaveRoom(client);
			m_Clients.Remove(client);
			client.Peer.ReceiveDisconnect(reason);
		}

		// What crosses the in-process "wire" is copied, so neither side sees the other change it later.
		internal static Dictionary<byte, object> CopyParameters(Dictionary<byte, object> parameters)
		{
			Dictionary<byte, object> copy = new Dictionary<byte, object>();
			if (parameters == null)
			{
				return copy;
			}
			foreach (KeyValuePair<byte, object> pair in parameters)
			{
				copy[pair.Key] = CopyValue(pair.Value);
			}
			return copy;
		}

		private static object CopyValue(object value)
		{
			Hashtable table = value as Hashtable;
			if (table != null)
			{
				Hashtable copy = new Hashtable();
				foreach (KeyValuePair<object, object> pair in table)
				{
					copy[pair.Key] = CopyValue(pair.Value);
				}
				return copy;
			}
			Dictionary<byte, object> dictionary = value as Dictionary<byte, object>;
			if (dictionary != null)
			{
				return CopyParameters(dictionary);
			}
			Array array = value as Array;
			if (array != null)
			{
				return array.Clone();
			}
			return value;
		}
	}
}
