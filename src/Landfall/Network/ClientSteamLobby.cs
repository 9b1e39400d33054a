using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// The Steam party the player queues with. It lives across scene loads (the connector keeps it in a static field)
	/// and drives the menu connector it is bound to: the players-in-lobby text, the leave button, the dropdowns, the
	/// party's gear and, when every member is ready, StartGame. The master decides region, match mode and room; the
	/// other members follow. A party is keyed by its owner's Steam id (the login key the server groups players by).
	/// </summary>
	public class ClientSteamLobby
	{
		private const string ROOM_KEY = "Room";

		private class Member
		{
			public Steamworks.CSteamID Id;
			public string Name = string.Empty;
			public string PhotonId = string.Empty;
			public string Gear = string.Empty;
			public bool Ready;
		}

		private PhotonServerConnector m_Connector;
		private readonly Member m_Local = new Member();
		private readonly List<Member> m_Members = new List<Member>();
		private readonly Dictionary<string, string> m_LobbyData = new Dictionary<string, string>();
		private Steamworks.CSteamID m_Lobby = Steamworks.CSteamID.Nil;
		private Steamworks.CSteamID m_Owner = Steamworks.CSteamID.Nil;
		private string m_FollowedRoom = string.Empty;
		private bool m_Open;

		public ClientSteamLobby(PhotonServerConnector connector)
		{
			m_Connector = connector;
			IsActive = true;
		}

		/// <summary>
		/// False while the bound connector is gone (in a match, or offline): nothing calls into it then.
		/// </summary>
		public bool IsActive { get; set; }

		public int NumberOfMembers
		{
			get
			{
				return IsInsideLobby ? m_Members.Count : 1;
			}
		}

		public bool IsMaster
		{
			get
			{
				return !IsInsideLobby || m_Owner == m_Local.Id;
			}
		}

		public bool IsInsideLobby
		{
			get
			{
				return m_Lobby != Steamworks.CSteamID.Nil;
			}
		}

		/// <summary>
		/// Nil (0) when not in a lobby.
		/// </summary>
		public Steamworks.CSteamID CurrentLobby
		{
			get
			{
				return m_Lobby;
			}
		}

		/// <summary>
		/// Whether friends may join (open in the menu, hidden while searching).
		/// </summary>
		public bool IsOpen
		{
			get
			{
				return m_Open;
			}
		}

		public void AssignNewServerHandler(PhotonServerConnector connector)
		{
			m_Connector = connector;
		}

		/// <summary>
		/// The master starts the game once every member (the master too) is ready.
		/// </summary>
		public void ReadyUp(bool ready)
		{
			m_Local.Ready = ready;
			if (IsInsideLobby)
			{
				OnLobbyChanged();
			}
			else
			{
				CheckAllReady();
			}
		}

		public void OpenLobby()
		{
			m_Open = true;
		}

		public void HideLobby()
		{
			m_Open = false;
		}

		/// <summary>
		/// Makes a party of one, owned by the local player.
		/// </summary>
		public void CreateLobby()
		{
			if (!SteamManager.Initialized || IsInsideLobby)
			{
				return;
			}
			m_Local.Id = Steamworks.SteamUser.GetSteamID();
			m_Local.Name = Steamworks.SteamFriends.GetPersonaName();
			m_Lobby = m_Local.Id;
			m_Owner = m_Local.Id;
			m_Members.Clear();
			m_Members.Add(m_Local);
			m_LobbyData.Clear();
			m_FollowedRoom = string.Empty;
			Debug.Log("Created lobby: " + m_Lobby);
			Refresh();
		}

		/// <summary>
		/// Publishes this member's Photon id (and, for the master, region and match mode) and updates the menu.
		/// </summary>
		public void Refresh()
		{
			if (!IsInsideLobby || !IsActive)
			{
				return;
			}
			m_Local.PhotonId = m_Connector.GetUserID();
			if (IsMaster)
			{
				m_LobbyData[TABGKeys.REGION_KEY] = m_Connector.CurrentRegion.ToString();
				m_LobbyData[TABGKeys.MATCHMODE_KEY] = m_Connector.CurrentMatchMode.ToString();
			}
			OnLobbyChanged();
		}

		/// <summary>
		/// Leaves the party and starts a new one of one.
		/// </summary>
		public void LeaveLobby()
		{
			if (!IsInsideLobby)
			{
				return;
			}
			Debug.Log("Leaving lobby: " + m_Lobby);
			ClearLobby();
			CreateLobby();
		}

		public void GoOffline()
		{
			ClearLobby();
			IsActive = false;
		}

		public void UpdateMatchMode()
		{
			if (!IsInsideLobby || !IsActive || !IsMaster)
			{
				return;
			}
			m_LobbyData[TABGKeys.MATCHMODE_KEY] = m_Connector.CurrentMatchMode.ToString();
			OnLobbyChanged();
		}

		public void UpdateRegion()
		{
			if (!IsInsideLobby || !IsActive || !IsMaster)
			{
				return;
			}
			m_LobbyData[TABGKeys.REGION_KEY] = m_Connector.CurrentRegion.ToString();
			OnLobbyChanged();
		}

		public void UpdateGear(string gearCsv)
		{
			m_Local.Gear = gearCsv;
			if (IsInsideLobby)
			{
				OnLobbyChanged();
			}
		}

		public void InviteFriend(Steamworks.CSteamID friend)
		{
			Debug.Log("Inviting " + friend + " to lobby " + m_Lobby + ": " + Steamworks.SteamMatchmaking.InviteUserToLobby(m_Lobby, friend));
		}

		/// <summary>
		/// The friends who are in a game.
		/// </summary>
		public void GetFriendsPlayingTABG(Action<List<Steamworks.CSteamID>> onFound)
		{
			List<Steamworks.CSteamID> found = new List<Steamworks.CSteamID>();
			int count = Steamworks.SteamFriends.GetFriendCount(Steamworks.EFriendFlags.k_EFriendFlagImmediate);
			for (int i = 0; i < count; i++)
			{
				Steamworks.CSteamID friend = Steamworks.SteamFriends.GetFriendByIndex(i, Steamworks.EFriendFlags.k_EFriendFlagImmediate);
				if (Steamworks.SteamFriends.GetFriendGamePlayed(friend, out Steamworks.FriendGameInfo_t game))
				{
					found.Add(friend);
				}
			}
			onFound(found);
		}

		/// <summary>
		/// The master publishes the room for the members to follow. The match scene loads next and the connector goes
		/// with it, so the lobby stops calling it until a menu binds it again.
		/// </summary>
		public void JoinedRoom(string roomName)
		{
			if (IsInsideLobby && IsMaster)
			{
				m_LobbyData[ROOM_KEY] = roomName;
				m_FollowedRoom = roomName;
			}
			IsActive = false;
		}

		public string[] GetPhotonIDsOfMembers()
		{
			if (!IsInsideLobby)
			{
				return new string[] { m_Connector.GetUserID() };
			}
			return m_Members.ConvertAll(m => m.PhotonId).ToArray();
		}

		private void ClearLobby()
		{
			m_Lobby = Steamworks.CSteamID.Nil;
			m_Owner = Steamworks.CSteamID.Nil;
			m_Members.Clear();
			m_LobbyData.Clear();
			m_FollowedRoom = string.Empty;
		}

		/// <summary>
		/// A member or the lobby data changed: update the menu, follow the master (non-masters), start when all are
		/// ready (master).
		/// </summary>
		private void OnLobbyChanged()
		{
			if (!IsActive)
			{
				return;
			}
			m_Connector.SteamLobbyChanged(BuildLobbyText());
			m_Connector.SetLeaveLobbyButtonActive(NumberOfMembers > 1);
			m_Connector.ValidateMatchMode();

			List<SteamPlayerWrapper> others = new List<SteamPlayerWrapper>();
			foreach (Member member in m_Members)
			{
				if (member != m_Local)
				{
					SteamPlayerWrapper wrapper = new SteamPlayerWrapper();
					wrapper.PlayerName = member.Name;
					wrapper.GearData = member.Gear;
					others.Add(wrapper);
				}
			}
			m_Connector.SteamLobbyGearChanged(others);

			m_Connector.SetRegionDropdownActive(IsMaster);
			m_Connector.SetMatchModeDropdownActive(IsMaster);
			if (!IsMaster)
			{
				FollowMaster();
			}
			CheckAllReady();
		}

		private void FollowMaster()
		{
			string region;
			if (m_LobbyData.TryGetValue(TABGKeys.REGION_KEY, out region) && region != m_Connector.CurrentRegion.ToString())
			{
				m_Connector.SetRegion(region);
				m_Connector.TryConnect(region);
			}
			string matchMode;
			if (m_LobbyData.TryGetValue(TABGKeys.MATCHMODE_KEY, out matchMode))
			{
				m_Connector.SetMatchMode(matchMode);
			}
			string room;
			if (m_LobbyData.TryGetValue(ROOM_KEY, out room) && room != m_FollowedRoom)
			{
				m_FollowedRoom = room;
				m_Connector.ForceJoinRoom(room);
			}
		}

		private void CheckAllReady()
		{
			if (!IsActive || !IsMaster || !m_Local.Ready)
			{
				return;
			}
			foreach (Member member in m_Members)
			{
				if (!member.Ready)
				{
					return;
				}
			}
			m_Connector.StartGame();
		}

		private string BuildLobbyText()
		{
			StringBuilder text = new StringBuilder();
			text.Append("PLAYERS IN LOBBY: ").Append(NumberOfMembers);
			foreach (Member member in m_Members)
			{
				text.Append('\n').Append(member.Name);
				if (member.Ready)
				{
					text.Append(" (READY)");
				}
			}
			return text.ToString();
		}
	}
}
