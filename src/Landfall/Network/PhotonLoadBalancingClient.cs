using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using UnityEngine;
using GameEvent = TABGPhoton.Common.PhotonEventCode;

namespace Landfall.Network
{
	/// <summary>
	/// The menu connector's Photon client: connects to the region's master (after a Steam ticket is at hand), joins the
	/// lobby, finds or creates a room for the match settings, asks the server to init the player there, and hands the
	/// server's events to the connector (init) or to the match's PhotonServerHandler (everything in a match).
	/// </summary>
	public class PhotonLoadBalancingClient : LoadBalancingClient
	{
		private const int DEFAULT_PORT = 5055;

		private readonly PhotonServerConnector m_Connector;
		private readonly List<Action> m_OnConnectedToLobbyActions = new List<Action>();
		private readonly List<Action<ConnectionError>> m_OnConnectionFailedActions = new List<Action<ConnectionError>>();

		// Matchmaking asked for before the lobby was joined; runs on JoinedLobby.
		private Action m_PendingMatchmaking;
		private List<string> m_RoomBlackList = new List<string>();
		private bool m_LeavingBlackListedRoom;
		private bool m_ConnectionFailed;
		private bool m_DroppedFromMatch;

		public PhotonLoadBalancingClient(PhotonServerConnector connector, string masterAddress)
		{
			m_Connector = connector;
			MasterServerAddress = masterAddress + ":" + DEFAULT_PORT;
		}

		/// <summary>
		/// Called every frame: sends what is queued and delivers what arrived.
		/// </summary>
		public void Run()
		{
			Service();
		}

		/// <summary>
		/// Signs in as the Steam user and connects once the Steam ticket is there (at once if one is cached).
		/// </summary>
		public void StartClient()
		{
			UserId = m_Connector.GetSteamID();
			uint ticketHandle;
			m_Connector.RequestSteamTicket(ticket =>
			{
				Debug.Log("Connecting to master: " + MasterServerAddress);
				if (!Connect())
				{
					ConnectionFailed(ConnectionError.Master);
				}
			}, out ticketHandle);
		}

		public void AddOnConnectedToLobbyAction(Action a)
		{
			m_OnConnectedToLobbyActions.Add(a);
		}

		public void AddOnConnectectionToLobbyFailed(Action<ConnectionError> a)
		{
			m_OnConnectionFailedActions.Add(a);
		}

		/// <summary>
		/// Joins a random room with the settings' game mode and match mode, never one in the blacklist; creates one
		/// when none matches. Waits for the lobby if the client is not in it yet.
		/// </summary>
		public void JoinFirstRoom(int numberOfGroupMembers, MatchmakingSettings settings, List<string> roomBlackList)
		{
			Debug.Log("Searching a room for " + numberOfGroupMembers + " player(s): " + settings.GameMode + " " + settings.MatchMode);
			m_Connector.OnStartSearching();
			m_RoomBlackList = roomBlackList;
			Action join = () =>
			{
				if (!OpJoinRandomRoom(GetRoomProperties(settings)))
				{
					RoomJoinFailed(ConnectionError.RoomJoin);
				}
			};

			if (State == ClientState.JoinedLobby)
			{
				join();
			}
			else
			{
				m_PendingMatchmaking = join;
			}
		}

		public void JoinRoom(string roomName)
		{
			Debug.Log("Joining room: " + roomName);
			if (!OpJoinRoom(roomName))
			{
				JoinRoomFailed();
			}
		}

		/// <summary>
		/// Creates a room whose properties hold the settings' game mode and match mode as bytes. False if the request
		/// could not be sent.
		/// </summary>
		public bool CreateRoom(MatchmakingSettings settings)
		{
			RoomOptions options = new RoomOptions();
			options.CustomRoomProperties = GetRoomProperties(settings);
			return OpCreateRoom(null, options);
		}

		private static Hashtable GetRoomProperties(MatchmakingSettings settings)
		{
			Hashtable properties = new Hashtable();
			properties[TABGKeys.GAMEMODE_KEY] = (byte)settings.GameMode;
			properties[TABGKeys.MATCHMODE_KEY] = (byte)settings.MatchMode;
			return properties;
		}

		public override void DebugReturn(DebugLevel level, string message)
		{
			Debug.Log("Photon " + level + ": " + message);
		}

		public override void OnOperationResponse(OperationResponse operationResponse)
		{
			base.OnOperationResponse(operationResponse);
			bool ok = operationResponse.ReturnCode == ErrorCode.Ok;
			if (!ok)
			{
				Debug.Log("Operation " + operationResponse.OperationCode + " failed: " + operationResponse.ReturnCode + " " + operationResponse.DebugMessage);
			}

			switch (operationResponse.OperationCode)
			{
				case OperationCode.Authenticate:
					if (ok)
					{
						OpJoinLobby();
					}
					else
					{
						ConnectionFailed(ConnectionError.Master);
					}
					break;
				case OperationCode.JoinLobby:
					if (ok)
					{
						OnJoinedLobby();
					}
					break;
				case OperationCode.JoinRandomGame:
					if (ok)
					{
						if (m_RoomBlackList.Contains(CurrentRoom.Name))
						{
							Debug.Log("Room is blacklisted, making a new one: " + CurrentRoom.Name);
							m_LeavingBlackListedRoom = true;
							OpLeaveRoom();
						}
						else
						{
							m_Connector.RequestInit();
						}
					}
					else if (operationResponse.ReturnCode == ErrorCode.NoRandomMatchFound)
					{
						m_Connector.CreateRoom();
					}
					else
					{
						RoomJoinFailed(ConnectionError.RoomJoin);
					}
					break;
				case OperationCode.JoinGame:
					if (ok)
					{
						m_Connector.RequestInit();
					}
					else
					{
						JoinRoomFailed();
					}
					break;
				case OperationCode.CreateGame:
					if (ok)
					{
						m_Connector.RequestInit();
					}
					else
					{
						RoomJoinFailed(ConnectionError.ServerBusy);
					}
					break;
				case OperationCode.Leave:
					if (m_LeavingBlackListedRoom)
					{
						m_LeavingBlackListedRoom = false;
						m_Connector.CreateRoom();
					}
					break;
			}
		}

		/// <summary>
		/// A lost connection ends a match (back to the menu with an error) or, in the menu, fails the connection.
		/// </summary>
		public override void OnStatusChanged(StatusCode statusCode)
		{
			base.OnStatusChanged(statusCode);
			Debug.Log("Photon status: " + statusCode);
			switch (statusCode)
			{
				case StatusCode.ExceptionOnConnect:
				case StatusCode.TimeoutDisconnect:
				case StatusCode.DisconnectByServer:
					if (PhotonServerHandler.instance != null)
					{
						DroppedFromMatch();
					}
					else
					{
						ConnectionFailed(ConnectionError.Master);
					}
					break;
			}
		}

		public override void OnEvent(EventData photonEvent)
		{
			base.OnEvent(photonEvent);
			if (photonEvent.Code == EventCode.AppStats)
			{
				if (m_Connector != null)
				{
					m_Connector.UpdatePlayersOnline((int)photonEvent.Parameters[ParameterCode.MasterPeerCount]);
				}
				return;
			}

			if (photonEvent.Code == (byte)GameEvent.RoomInit)
			{
				if (m_Connector != null)
				{
					m_Connector.HandlePlayerRoomInit(photonEvent);
				}
				return;
			}

			PhotonServerHandler handler = PhotonServerHandler.instance;
			if (handler == null)
			{
				return;
			}
			switch ((GameEvent)photonEvent.Code)
			{
				case GameEvent.PlayerRespawn:
					handler.HandlePlayerRespawn(photonEvent);
					break;
				case GameEvent.LootRemovedFromMap:
					handler.HandleLootRemovedFromMap(photonEvent);
					break;
				case GameEvent.PlayerRegeneration:
					handler.HandlePlayerReg(photonEvent);
					break;
				case GameEvent.PlayerFire:
					handler.HandlePlayerFire(photonEvent);
					break;
				case GameEvent.PlayerUpdate:
					handler.EnquePlayerUpdate(photonEvent);
					break;
				case GameEvent.ChunkEntry:
					handler.HandleChunkEntry(photonEvent);
					break;
				case GameEvent.PlayerLootRecieved:
					handler.HandlePlayerLootRecieved(photonEvent);
					break;
				case GameEvent.ChatMessage:
					handler.HandleChatMessageRecieved(photonEvent);
					break;
				case GameEvent.ReviveState:
					handler.HandleReviveState(photonEvent);
					break;
				case GameEvent.PlayerEnteredChunk:
					handler.HandlePlayerEnteredChunk(photonEvent);
					break;
				case GameEvent.PlayerLeftChunk:
					handler.HandlePlayerLeftChunk(photonEvent);
					break;
				case GameEvent.GameInfo:
					handler.HandleGameInfoUpdate(photonEvent);
					break;
				case GameEvent.PlayerJoined:
					handler.HandlePlayerJoined(photonEvent);
					break;
				case GameEvent.PlayerDied:
					handler.HandlePlayerDied(photonEvent);
					break;
				case GameEvent.GameState:
					handler.HandleGameState(photonEvent);
					break;
				case GameEvent.ProjectileSync:
					handler.HandleProjectileSync(photonEvent);
					break;
			}
		}

		private void OnJoinedLobby()
		{
			Debug.Log("Joined lobby as " + UserId);
			m_Connector.ConnectedToRegion();
			foreach (Action action in m_OnConnectedToLobbyActions.ToArray())
			{
				action();
			}
			if (m_PendingMatchmaking != null)
			{
				Action matchmaking = m_PendingMatchmaking;
				m_PendingMatchmaking = null;
				matchmaking();
			}
		}

		/// <summary>
		/// A failed rejoin was already reported by the connector; any other failed join is a room-join failure.
		/// </summary>
		private void JoinRoomFailed()
		{
			if (m_Connector.CheckRejoiningFailed())
			{
				return;
			}
			RoomJoinFailed(ConnectionError.RoomJoin);
		}

		/// <summary>
		/// Ends the search; a client that left the lobby on the way goes back to it.
		/// </summary>
		private void RoomJoinFailed(ConnectionError error)
		{
			InvokeFailedActions(error);
			m_Connector.OnStoppedSearching();
			if (State == ClientState.ConnectedToMaster)
			{
				OpJoinLobby();
			}
		}

		/// <summary>
		/// Reported once per client.
		/// </summary>
		private void ConnectionFailed(ConnectionError error)
		{
			if (m_ConnectionFailed)
			{
				return;
			}
			m_ConnectionFailed = true;
			m_PendingMatchmaking = null;
			InvokeFailedActions(error);
		}

		private void InvokeFailedActions(ConnectionError error)
		{
			foreach (Action<ConnectionError> action in m_OnConnectionFailedActions.ToArray())
			{
				action(error);
			}
		}

		private void DroppedFromMatch()
		{
			if (m_DroppedFromMatch)
			{
				return;
			}
			m_DroppedFromMatch = true;
			PhotonServerConnector.MenuError = MenuError.Disconnect;
			ReloadScene.LoadMenuSceneNow();
		}
	}
}
