// Stand-in for the Photon client library (namespace ExitGames.Client.Photon): a peer that talks to the in-process
// stand-in game server (GameServerStandIn.StandInServer) instead of a socket. Operations are sent and responses, events
// and status changes reach the listener only inside Service(), as with the library. No EventCode, OperationCode or
// PhotonEventCode live here (the project keeps its own in TABGPhoton.Common).
using System;
using System.Collections.Generic;
using GameServerStandIn;

namespace ExitGames.Client.Photon
{
	// The four callbacks a peer makes to its owner.
	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);

		void OnOperationResponse(OperationResponse operationResponse);

		void OnStatusChanged(StatusCode statusCode);

		void OnEvent(EventData eventData);
	}

	public enum ConnectionProtocol : byte
	{
		Udp = 0,
	}

	public enum DebugLevel : byte
	{
		ERROR = 1,
	}

	public enum PeerStateValue : byte
	{
		Disconnected = 0,
		Connected = 3,
	}

	public enum StatusCode
	{
		ExceptionOnConnect = 1023,
		Connect = 1024,
		Disconnect = 1025,
		TimeoutDisconnect = 1040,
		DisconnectByServer = 1041,
	}

	public class EventData
	{
		public byte Code;
		// A missing key throws, as with the library.
		public Dictionary<byte, object> Parameters;
	}

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters;
	}

	// The library's property table: the indexer gives null for a missing key; values keep their boxed type.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get
			{
				object value;
				if (TryGetValue(key, out value))
				{
					return value;
				}
				return null;
			}
			set
			{
				base[key] = value;
			}
		}
	}

	public class PhotonPeer
	{
		private readonly Queue<Action> m_Incoming = new Queue<Action>();
		private readonly Queue<KeyValuePair<byte, Dictionary<byte, object>>> m_Outgoing = new Queue<KeyValuePair<byte, Dictionary<byte, object>>>();
		private readonly IPhotonPeerListener m_Listener;
		private StandInClient m_Connection;

		// Only UDP exists here; the protocol does not change anything in-process.
		public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
		{
			m_Listener = listener;
			DisconnectTimeout = 10000;
		}

		public PeerStateValue PeerState { get; private set; }

		// Milliseconds. Kept for the caller; the in-process connection never times out on its own.
		public int DisconnectTimeout { get; set; }

		// Reaches the running stand-in server whatever the address; with none running, Service() reports
		// ExceptionOnConnect then Disconnect. False if already connected or given no address.
		public virtual bool Connect(string serverAddress, string applicationName)
		{
			if (PeerState != PeerStateValue.Disconnected || string.IsNullOrEmpty(serverAddress))
			{
				return false;
			}
			StandInServer server = StandInServer.Instance;
			if (server == null)
			{
				EnqueueStatus(StatusCode.ExceptionOnConnect);
				EnqueueStatus(StatusCode.Disconnect);
				return true;
			}
			m_Connection = server.Accept(this);
			PeerState = PeerStateValue.Connected;
			EnqueueStatus(StatusCode.Connect);
			return true;
		}

		// Leaves the server; the Disconnect status arrives in the next Service().
		public virtual void Disconnect()
		{
			if (PeerState == PeerStateValue.Disconnected)
			{
				return;
			}
			CloseConnection();
			EnqueueStatus(StatusCode.Disconnect);
		}

		// Stops the peer: the connection is dropped and nothing queued is delivered any more.
		public virtual void StopThread()
		{
			CloseConnection();
			m_Incoming.Clear();
		}

		// Sends the queued operations to the server, then delivers everything received so far to the listener.
		public virtual void Service()
		{
			m_Connection?.Server.SendDueStats(m_Connection);
			while (m_Outgoing.Count > 0 && m_Connection != null)
			{
				KeyValuePair<byte, Dictionary<byte, object>> op = m_Outgoing.Dequeue();
				m_Connection.Server.Receive(m_Connection, op.Key, op.Value);
			}
			m_Outgoing.Clear();

			while (m_Incoming.Count > 0)
			{
				m_Incoming.Dequeue()();
			}
		}

		// Queues an operation for the next Service(); false (and a DebugReturn) when not connected.
		public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable)
		{
			if (PeerState != PeerStateValue.Connected)
			{
				m_Listener.DebugReturn(DebugLevel.ERROR, "Cannot send op: " + customOpCode + " Not connected. PeerState: " + PeerState);
				return false;
			}
			m_Outgoing.Enqueue(new KeyValuePair<byte, Dictionary<byte, object>>(customOpCode, StandInServer.CopyParameters(customOpParameters)));
			return true;
		}

		internal void ReceiveResponse(OperationResponse response)
		{
			m_Incoming.Enqueue(() => m_Listener.OnOperationResponse(response));
		}

		internal void ReceiveEvent(EventData eventData)
		{
			m_Incoming.Enqueue(() => m_Listener.OnEvent(eventData));
		}

		// The server closed the connection (reason: DisconnectByServer, or TimeoutDisconnect when it stopped).
		internal void ReceiveDisconnect(StatusCode reason)
		{
			m_Connection = null;
			m_Outgoing.Clear();
			PeerState = PeerStateValue.Disconnected;
			EnqueueStatus(reason);
			EnqueueStatus(StatusCode.Disconnect);
		}

		private void CloseConnection()
		{
			if (m_Connection != null)
			{
				m_Connection.Server.Leave(m_Connection);
				m_Connection = null;
			}
			m_Outgoing.Clear();
			PeerState = PeerStateValue.Disconnected;
		}

		private void EnqueueStatus(StatusCode status)
		{
			m_Incoming.Enqueue(() => m_Listener.OnStatusChanged(status));
		}
	}
}
