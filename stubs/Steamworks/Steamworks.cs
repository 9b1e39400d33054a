// Stand-in for the Steam client library (Steamworks.NET, namespace Steamworks): a local signed-in user with no friends
// online. Settings live in SteamStandIn; callbacks are queued and dispatched when SteamAPI.RunCallbacks() runs (the
// SteamManager component does that in its Update).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
	// Host/test settings of the stand-in. All static state returns to these defaults on EngineHost.Reset.
	public static class SteamStandIn
	{
		public const ulong DefaultSteamId = 76561190000000001UL;

		// SteamManager.Initialized returns this; false means the Steam client is not running.
		public static bool Initialized { get; set; } = true;
		public static string PersonaName { get; set; } = "Player";
		public static ulong SteamId { get; set; } = DefaultSteamId;

		internal static readonly List<object> Callbacks = new List<object>();
		internal static readonly List<Action> Pending = new List<Action>();
		internal static uint LastTicket;

		static SteamStandIn()
		{
			EngineHost.OnReset += Reset;
		}

		private static void Reset()
		{
			Initialized = true;
			PersonaName = "Player";
			SteamId = DefaultSteamId;
			Callbacks.Clear();
			Pending.Clear();
			LastTicket = 0;
		}

		// Queues a callback result for the next SteamAPI.RunCallbacks().
		internal static void Post<T>(T param) where T : struct
		{
			Pending.Add(() => Callback<T>.Dispatch(param));
		}
	}

	public struct CSteamID : IEquatable<CSteamID>
	{
		public static readonly CSteamID Nil = new CSteamID();

		public ulong m_SteamID;

		public CSteamID(ulong id)
		{
			m_SteamID = id;
		}

		public override string ToString()
		{
			return m_SteamID.ToString();
		}

		public bool Equals(CSteamID other)
		{
			return m_SteamID == other.m_SteamID;
		}

		public override bool Equals(object other)
		{
			return other is CSteamID && Equals((CSteamID)other);
		}

		public override int GetHashCode()
		{
			return m_SteamID.GetHashCode();
		}

		public static bool operator ==(CSteamID x, CSteamID y)
		{
			return x.m_SteamID == y.m_SteamID;
		}

		public static bool operator !=(CSteamID x, CSteamID y)
		{
			return x.m_SteamID != y.m_SteamID;
		}
	}

	public struct HAuthTicket
	{
		public uint m_HAuthTicket;

		public HAuthTicket(uint value)
		{
			m_HAuthTicket = value;
		}
	}

	public enum EResult
	{
		k_EResultOK = 1,
	}

	public struct GetAuthSessionTicketResponse_t
	{
		public HAuthTicket m_hAuthTicket;
		public EResult m_eResult;
	}

	public sealed class Callback<T> where T : struct
	{
		public delegate void DispatchDelegate(T param);

		private DispatchDelegate m_Func;

		private Callback(DispatchDelegate func)
		{
			m_Func = func;
		}

		// Registers func for every later result of type T (keep the returned object, as with the library).
		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			SteamStandIn.Callbacks.Add(callback);
			return callback;
		}

		public void Dispose()
		{
			SteamStandIn.Callbacks.Remove(this);
		}

		internal static void Dispatch(T param)
		{
			List<object> registered = new List<object>(SteamStandIn.Callbacks);
			for (int i = 0; i < registered.Count; i++)
			{
				Callback<T> callback = registered[i] as Callback<T>;
				if (callback != null)
				{
					callback.m_Func(param);
				}
			}
		}
	}

	public static class SteamAPI
	{
		// Dispatches the results queued so far; results queued while dispatching wait for the next call.
		public static void RunCallbacks()
		{
			List<Action> pending = new List<Action>(SteamStandIn.Pending);
			SteamStandIn.Pending.Clear();
			for (int i = 0; i < pending.Count; i++)
			{
				pending[i]();
			}
		}
	}

	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(SteamStandIn.SteamId);
		}

		// Fills pTicket at once with a 12-byte ticket (steam id and handle, little-endian) and returns a new handle; the
		// GetAuthSessionTicketResponse_t with the same handle arrives on a later SteamAPI.RunCallbacks().
		public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
		{
			SteamStandIn.LastTicket++;
			HAuthTicket handle = new HAuthTicket(SteamStandIn.LastTicket);
			byte[] id = BitConverter.GetBytes(SteamStandIn.SteamId);
			byte[] counter = BitConverter.GetBytes(handle.m_HAuthTicket);
			Array.Copy(id, 0, pTicket, 0, id.Length);
			Array.Copy(counter, 0, pTicket, id.Length, counter.Length);
			pcbTicket = (uint)(id.Length + counter.Length);
			GetAuthSessionTicketResponse_t response = new GetAuthSessionTicketResponse_t();
			response.m_hAuthTicket = handle;
			response.m_eResult = EResult.k_EResultOK;
			SteamStandIn.Post(response);
			return handle;
		}
	}

	public enum EFriendFlags
	{
		k_EFriendFlagImmediate = 4
	}

	public struct FriendGameInfo_t
	{
	}

	// The local user has no friends online, so the friend list is empty and nobody plays a game.
	public static class SteamFriends
	{
		public static string GetPersonaName()
		{
			return SteamStandIn.PersonaName;
		}

		public static int GetFriendCount(EFriendFlags iFriendFlags)
		{
			return 0;
		}

		public static CSteamID GetFriendByIndex(int iFriend, EFriendFlags iFriendFlags)
		{
			throw new ArgumentOutOfRangeException(nameof(iFriend));
		}

		public static bool GetFriendGamePlayed(CSteamID steamIDFriend, out FriendGameInfo_t pFriendGameInfo)
		{
			pFriendGameInfo = new FriendGameInfo_t();
			return false;
		}
	}

	public static class SteamMatchmaking
	{
		// Only friends can be invited, and the local user has none online.
		public static bool InviteUserToLobby(CSteamID steamIDLobby, CSteamID steamIDInvitee)
		{
			return false;
		}
	}

	public static class SteamApps
	{
		public static bool BIsVACBanned()
		{
			return false;
		}
	}
}
