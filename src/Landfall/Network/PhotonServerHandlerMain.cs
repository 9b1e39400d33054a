using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ExitGames.Client.Photon;
using Landfall.TABG;
using Landfall.TABG.Inventory;
using Photon.Include;
using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// The match side of the network: owns what the client knows of the players, cars and loot,
	/// keeps the connection serviced, takes the server's events and sends the client's requests.
	/// </summary>
	public partial class PhotonServerHandler : MonoBehaviour
	{
		// The server's custom operation and its parameters: 19 is the sub-operation, 18 the payload.
		private const byte CUSTOM_OPERATION = 212;
		private const byte SUB_OPERATION_KEY = 19;
		private const byte PAYLOAD_KEY = 18;
		private const byte PROJECTILE_SYNC = 207;

		public static PhotonServerHandler instance;

		[SerializeField] GameObject m_PlayerObject;
		[SerializeField] Material m_enemyMaterial;
		/// <summary>
		/// The car prefab. Without one, a car is a plain object with a Car and a Rigidbody.
		/// </summary>
		[SerializeField] GameObject m_CarObject;

		GameObject m_SpawnedPlayer;
		bool m_Inited;
		LootDatabase m_LootDatabase;

		List<TABGPlayerClient> m_AlivePlayers;
		List<TABGPlayerClient> m_DeadPlayers;
		List<TABGCarClient> m_Cars;
		List<NetworkGun> m_Weapons;
		Dictionary<int, WeaponStub> m_weaponsToSpawn;
		Dictionary<int, ProjectileSyncWatcher> m_SyncWatchers;

		Action<TABGPlayerClient> m_OnPlayerSpawnedAction;
		Action m_OnPlayersUpdatedAction;
		Action m_OnTeamMatesUpdatedAction;

		/// <summary>
		/// Player updates may be queued from another thread; Update drains them.
		/// </summary>
		ThreadSafeQueue<EventData> m_UpdateHandlerQueue;

		public GameObject PlayerObject
		{
			get
			{
				return m_PlayerObject;
			}
		}

		public Material EnemyMaterial
		{
			get
			{
				return m_enemyMaterial;
			}
		}

		public TABGPlayerClient LocalPlayer { get; private set; }

		private void Awake()
		{
			instance = this;
			m_LootDatabase = LootDatabase.Instance;
			m_AlivePlayers = new List<TABGPlayerClient>();
			m_DeadPlayers = new List<TABGPlayerClient>();
			m_Cars = new List<TABGCarClient>();
			m_Weapons = new List<NetworkGun>();
			m_weaponsToSpawn = new Dictionary<int, WeaponStub>();
			m_SyncWatchers = new Dictionary<int, ProjectileSyncWatcher>();
			m_UpdateHandlerQueue = new ThreadSafeQueue<EventData>();
			// A new match has not started until the server says so.
			ClientGameHandler.CurrentGameState = GameState.Waiting;
		}

		/// <summary>
		/// The local player is built from what the menu's connector learned at init; its body comes
		/// with the server's respawn.
		/// </summary>
		private void Start()
		{
			LocalPlayer = new TABGPlayerClient(PhotonServerConnector.PlayerIndex, PhotonServerConnector.GroupIndex, PhotonServerConnector.PlayerName, ParseGearData(PhotonServerConnector.PlayerGearData));
			m_AlivePlayers.Add(LocalPlayer);

			PhotonLoadBalancingClient client = PhotonServerConnector.Client;
			if (client != null && client.CurrentRoom != null)
			{
				PhotonServerConnector.LastRoom = client.CurrentRoom.Name;
			}

			m_Inited = true;
		}

		/// <summary>
		/// Gear data is a comma-separated list of gear indices, e.g. "3,17,22".
		/// </summary>
		private static int[] ParseGearData(string gearData)
		{
			if (string.IsNullOrEmpty(gearData))
			{
				return new int[0];
			}
			string[] parts = gearData.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			int[] gear = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				gear[i] = int.Parse(parts[i]);
			}
			return gear;
		}

		/// <summary>
		/// The menu's connector is gone in the match scene, so the connection is serviced here.
		/// </summary>
		private void Update()
		{
			PhotonServerConnector.Client?.Run();

			EventData data;
			while (m_UpdateHandlerQueue.TryDeque(out data))
			{
				HandlePlayerUpdate(data);
			}

			SpawnWeapons();
		}

		/// <summary>
		/// Sends a request to the server: the custom operation with a sub-operation and its payload.
		/// Without a connection (offline) nothing is sent.
		/// </summary>
		public void SendRequest(byte subOperation, byte[] payload)
		{
			PhotonLoadBalancingClient client = PhotonServerConnector.Client;
			if (client == null)
			{
				return;
			}
			Dictionary<byte, object> parameters = new Dictionary<byte, object> { { SUB_OPERATION_KEY, subOperation }, { PAYLOAD_KEY, payload } };
			client.loadBalancingPeer.OpCustom(CUSTOM_OPERATION, parameters, true);
		}

		/// <summary>
		/// PLAYER JOINED: byte index, byte group, string name, int32 gear count, gear count × int32
		/// gear. A player already known is left as it is.
		/// </summary>
		public void HandlePlayerJoined(EventData data)
		{
			TABGPlayerClient player;
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte index = reader.ReadByte();
					byte group = reader.ReadByte();
					string playerName = reader.ReadString();
					int[] gear = new int[ReadGearCount(reader)];
					for (int i = 0; i < gear.Length; i++)
					{
						gear[i] = reader.ReadInt32();
					}

					if (FindAlivePlayer(index) != null || FindDeadPlayer(index) != null)
					{
						return;
					}
					player = new TABGPlayerClient(index, group, playerName, gear);
				}
			}

			Debug.Log("Player joined: " + player.PlayerName + " Index: " + player.PlayerIndex + " Group: " + player.GroupIndex);
			m_AlivePlayers.Add(player);
			m_OnPlayersUpdatedAction?.Invoke();
			if (player.GroupIndex == LocalPlayer.GroupIndex)
			{
				m_OnTeamMatesUpdatedAction?.Invoke();
			}
		}

		/// <summary>
		/// PLAYER DIED: byte index. The player moves to the dead list and its body dies.
		/// </summary>
		public void HandlePlayerDied(EventData data)
		{
			byte index = ((byte[])data.Parameters[17])[0];
			TABGPlayerClient player = FindAlivePlayer(index);
			if (player == null)
			{
				Debug.LogError("Cant find player that died: " + index);
				return;
			}

			m_AlivePlayers.Remove(player);
			if (!m_DeadPlayers.Contains(player))
			{
				m_DeadPlayers.Add(player);
			}
			player.Die();

			m_OnPlayersUpdatedAction?.Invoke();
			if (player != LocalPlayer && player.GroupIndex == LocalPlayer.GroupIndex)
			{
				m_OnTeamMatesUpdatedAction?.Invoke();
			}
		}

		/// <summary>
		/// GAME STATE: byte GameState.
		/// </summary>
		public void HandleGameState(EventData data)
		{
			GameState state = (GameState)((byte[])data.Parameters[17])[0];
			Debug.Log("Game state: " + state);
			ClientGameHandler.CurrentGameState = state;
		}

		/// <summary>
		/// True when a player of the local group, other than the local player, is dead.
		/// </summary>
		public bool HasDeadTeamMates()
		{
			foreach (TABGPlayerClient player in m_DeadPlayers)
			{
				if (player != LocalPlayer && player.GroupIndex == LocalPlayer.GroupIndex)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Alive, not downed players of the given player's group, the player not counted.
		/// </summary>
		public int GetVeryAliveTeamMateCount(TABGPlayerClient player)
		{
			int count = 0;
			foreach (TABGPlayerClient other in m_AlivePlayers)
			{
				if (other != player && other.GroupIndex == player.GroupIndex && !other.IsDown && !other.IsDead)
				{
					count++;
				}
			}
			return count;
		}

		TABGPlayerClient FindAlivePlayer(byte index)
		{
			return m_AlivePlayers.Find(p => p.PlayerIndex == index);
		}

		TABGPlayerClient FindDeadPlayer(byte index)
		{
			return m_DeadPlayers.Find(p => p.PlayerIndex == index);
		}

		NetworkGun FindWeapon(int weaponId)
		{
			return m_Weapons.Find(w => w.UniqueIdentifier == weaponId);
		}

		/// <summary>
		/// Spawns the loot the server placed (queued by chunk entries) once the world is in: each
		/// stub becomes a pickup at its position, known by its unique identifier.
		/// </summary>
		private void SpawnWeapons()
		{
			if (!m_Inited || m_weaponsToSpawn.Count == 0)
			{
				return;
			}
			foreach (WeaponStub stub in m_weaponsToSpawn.Values)
			{
				if (!m_LootDatabase.HasDataEntry(stub.Index))
				{
					Debug.LogError("Cannot spawn loot with unknown item index: " + stub.Index);
					continue;
				}
				GameObject spawned = Instantiate(m_LootDatabase.GetDataEntry(stub.Index).prefab, stub.SpawnPosition, Quaternion.identity);
				Pickup pickup = spawned.GetComponent<Pickup>();
				pickup.m_quanitity = stub.Quantity;
				m_Weapons.Add(new NetworkGun(stub.UniqueIdentifier, pickup));
			}
			m_weaponsToSpawn.Clear();
		}

		/// <summary>
		/// The curses a player holds after a respawn, as a bit mask. It is called with the index
		/// the player had before the respawn, so a player whose index just changed is found by its
		/// previous index.
		/// </summary>
		void HandleAddCurse(byte playerIndex, byte blessingMask)
		{
			TABGPlayerClient player = m_AlivePlayers.Find(p => p.PreviousIndex == playerIndex && p.PlayerIndex != playerIndex) ?? FindAlivePlayer(playerIndex);
			if (player == null)
			{
				return;
			}
			player.UpdateCurses(blessingMask);
		}

		/// <summary>
		/// A blessing item on a player: the item's prefab is put on the player's body, with the
		/// position as its slot (PublicInt) and the rotation as its yaw in degrees. It applies to a
		/// player in either list; a player without a body or an unknown item gets nothing.
		/// </summary>
		void HandleAddBlessing(byte playerIndex, int item, int position, int rotation)
		{
			TABGPlayerClient player = FindAlivePlayer(playerIndex) ?? FindDeadPlayer(playerIndex);
			if (player == null || player.PlayerObject == null || !m_LootDatabase.HasDataEntry(item))
			{
				return;
			}
			GameObject blessing = Instantiate(m_LootDatabase.GetDataEntry(item).prefab);
			blessing.transform.SetParent(player.PlayerObject.transform);
			blessing.transform.localPosition = Vector3.zero;
			blessing.transform.localRotation = Quaternion.Euler(0f, rotation, 0f);
			PublicInt slot = blessing.GetComponent<PublicInt>();
			if (slot != null)
			{
				slot.publicInt = position;
			}
		}

		/// <summary>
		/// The local player is alive again, so it spectates nobody.
		/// </summary>
		void RemoveOldSpectator()
		{
			Player.spectatingPlayer = null;
		}

		/// <summary>
		/// Finds or makes the car client, places the car with the given health and makes its object
		/// if it has none.
		/// </summary>
		TABGCarClient RespawnVisualCar(int carIndex, Vector3 pos, Quaternion rot, float health)
		{
			TABGCarClient car = m_Cars.Find(c => c.CarIndex == carIndex);
			if (car == null)
			{
				car = new TABGCarClient(carIndex);
				m_Cars.Add(car);
			}
			car.UpdateHealth(health);
			car.UpdatePlacement(pos, rot);
			RespawnVisualCar(car);
			return car;
		}

		/// <summary>
		/// Makes the car object again where the car was last placed, if it was destroyed.
		/// </summary>
		void RespawnVisualCar(TABGCarClient car)
		{
			if (car.CarReference != null)
			{
				return;
			}
			Car carObject = Instantiate(m_CarObject, car.Position, car.Rotation).GetComponent<Car>();
			carObject.gameObject.name = "Car " + car.CarIndex;
			car.UpdateObject(carObject);
		}

		IEnumerator WaitFramesThen(int frames, Action action)
		{
			for (int i = 0; i < frames; i++)
			{
				yield return null;
			}
			action();
		}

		public void AddSyncWatcher(ProjectileSyncWatcher watcher)
		{
			m_SyncWatchers[watcher.WatcherIndex] = watcher;
		}

		/// <summary>
		/// Unknown indices are ignored.
		/// </summary>
		public void RemoveSyncWatcher(int watcherIndex)
		{
			m_SyncWatchers.Remove(watcherIndex);
		}

		/// <summary>
		/// PROJECTILE SYNC request (sub-operation 207), relayed by the server as the
		/// ProjectileSync event with the same bytes: byte sender index, int32 watcher index, bool
		/// destroyed, bool everyone, int32 data length, data (null data is length 0). With
		/// includeSelf the sender's own watcher runs the action at once, and the sender ignores the
		/// relayed copy of its own request.
		/// </summary>
		public void ClientRequestProjectileSyncEvent(int watcherIndex, bool destroyed, byte[] data, bool everyone, bool includeSelf)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(LocalPlayer.PlayerIndex);
					writer.Write(watcherIndex);
					writer.Write(destroyed);
					writer.Write(everyone);
					writer.Write(data == null ? 0 : data.Length);
					if (data != null)
					{
						writer.Write(data);
					}
				}
				SendRequest(PROJECTILE_SYNC, stream.ToArray());
			}

			if (includeSelf)
			{
				RunSyncEvent(watcherIndex, destroyed, data, true);
			}
		}

		public void HandleProjectileSync(EventData data)
		{
			byte sender;
			int watcherIndex;
			bool destroyed;
			byte[] syncData;
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					sender = reader.ReadByte();
					watcherIndex = reader.ReadInt32();
					destroyed = reader.ReadBoolean();
					reader.ReadBoolean(); // everyone: only the server uses it
					syncData = reader.ReadBytes(reader.ReadInt32());
				}
			}

			// The sender ran its own copy when it sent the request, if it wanted to.
			if (sender == LocalPlayer.PlayerIndex)
			{
				return;
			}
			RunSyncEvent(watcherIndex, destroyed, syncData, false);
		}

		/// <summary>
		/// Runs a sync action on the watcher with that index. Byte 0 of the data is the type tag;
		/// empty data runs the watcher's action event. A destroyed watcher is dropped, and a copy
		/// that is not the sender's own is destroyed.
		/// </summary>
		private void RunSyncEvent(int watcherIndex, bool destroyed, byte[] data, bool own)
		{
			ProjectileSyncWatcher watcher;
			if (!m_SyncWatchers.TryGetValue(watcherIndex, out watcher) || watcher == null)
			{
				return;
			}

			if (destroyed)
			{
				m_SyncWatchers.Remove(watcherIndex);
				if (!own)
				{
					Destroy(watcher.gameObject);
				}
				return;
			}

			if (data == null || data.Length == 0)
			{
				watcher.DoStuff(true);
				return;
			}

			using (MemoryStream stream = new MemoryStream(data))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					switch ((SyncProjectileDataType)reader.ReadByte())
					{
						case SyncProjectileDataType.None:
							watcher.DoActionEvent();
							break;
						case SyncProjectileDataType.Bool:
							watcher.DoStuffWithBool(reader.ReadByte() != 0);
							break;
						case SyncProjectileDataType.Int:
							watcher.DoStuffWithInt(reader.ReadInt32());
							break;
						case SyncProjectileDataType.Float:
							watcher.DoStuffWithFloat(reader.ReadSingle());
							break;
						case SyncProjectileDataType.Vector3:
							watcher.DoStuffWithVector3(ReadVector3(reader));
							break;
						case SyncProjectileDataType.Vector3Vector3:
							{
								Vector3 first = ReadVector3(reader);
								watcher.DoStuffWithTwoVector3(first, ReadVector3(reader));
							}
							break;
						case SyncProjectileDataType.RigidBody:
							watcher.DoStuffWithRig(FindRig(reader.ReadByte(), reader.ReadByte()));
							break;
						case SyncProjectileDataType.RigidBodyVector3:
							{
								Rigidbody rig = FindRig(reader.ReadByte(), reader.ReadByte());
								watcher.DoStuffWithRigAndVector3(rig, ReadVector3(reader));
							}
							break;
					}
				}
			}
		}

		private static Vector3 ReadVector3(BinaryReader reader)
		{
			float x = reader.ReadSingle();
			float y = reader.ReadSingle();
			float z = reader.ReadSingle();
			return new Vector3(x, y, z);
		}

		/// <summary>
		/// The rig a sync payload names: the RigidBodyIndex with that index on that player's body.
		/// </summary>
		private Rigidbody FindRig(byte playerIndex, byte rigIndex)
		{
			TABGPlayerClient player = FindAlivePlayer(playerIndex) ?? FindDeadPlayer(playerIndex);
			if (player == null || player.PlayerObject == null)
			{
				return null;
			}
			foreach (RigidBodyIndex index in player.PlayerObject.GetComponentsInChildren<RigidBodyIndex>(true))
			{
				if (index.Index == rigIndex)
				{
					return index.GetComponent<Rigidbody>();
				}
			}
			return null;
		}
	}
}
