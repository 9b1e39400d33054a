using System.Collections;
using System.IO;
using Landfall.TABG;
using TABGPhoton.Common;
using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// Binds a player body to a TABGPlayerClient in a network match. The controlling client's body
	/// sends its health, death and shots to the server; the other bodies replay what the server
	/// tells about them, and send the hits the local player deals them.
	/// </summary>
	public class NetworkPlayer : MonoBehaviour
	{
		// Sub-operations of the server's custom operation.
		private const byte REQUEST_HEALTH_STATE = 203;
		private const byte GET_RIPT_DAWG = 204;
		private const byte PLAYER_DIED = 205;
		private const byte PLAYER_FIRE = 206;
		private const byte PLAYER_HIT = 208;

		/// <summary>
		/// Health points regained per second while regenerating, and for how many seconds.
		/// </summary>
		[SerializeField] float m_RegHealthPerSecond = 5f;
		[SerializeField] float m_RegHealthSeconds = 4f;

		/// <summary>
		/// Upward speed a network jump gives the body's rigs.
		/// </summary>
		[SerializeField] float m_JumpSpeed = 5f;

		private PhotonServerHandler m_Handler;
		private TABGPlayerClient m_Client;
		private Player m_Player;
		private PlayerDeath m_PlayerDeath;
		private bool m_HasControl;
		private bool m_InitializePending;
		private bool m_StatePending;
		private bool m_HooksAdded;
		private Coroutine m_RegRoutine;
		private GameObject m_SpawnedWeapon;
		private int m_SpawnedWeaponIndex = int.MaxValue;

		/// <summary>
		/// The player's index on the server.
		/// </summary>
		public byte Index { get; private set; }

		/// <summary>
		/// The last chat message this player sent.
		/// </summary>
		public string LastChatMessage { get; private set; }

		/// <summary>
		/// Binds the body to a player. The body need not be active yet, nor be the client's
		/// PlayerObject (the podium makes extra bodies).
		/// </summary>
		public void GetControl(PhotonServerHandler handler, bool local, TABGPlayerClient client)
		{
			m_Handler = handler;
			m_Client = client;
			m_HasControl = local;
			Index = client.PlayerIndex;

			GetComponent<HasControl>().hasControl = local;
			m_Player = GetComponent<Player>();
			m_PlayerDeath = GetComponent<PlayerDeath>();
			// Initialize looks up the body's parts, which an inactive body does not show; a body
			// that is not active yet is set up when it wakes.
			if (gameObject.activeInHierarchy)
			{
				m_Player.Initialize(local);
			}
			else
			{
				m_InitializePending = true;
			}

			// Every rig is named by this player's index and its place in the body, so a sync
			// payload can name a rig.
			Rigidbody[] rigs = GetComponentsInChildren<Rigidbody>(true);
			for (int i = 0; i < rigs.Length; i++)
			{
				RigidBodyIndex rigIndex = rigs[i].gameObject.FetchComponent<RigidBodyIndex>();
				rigIndex.Player = Index;
				rigIndex.Index = (byte)i;
			}

			m_PlayerDeath.IsNetownerTakeDamageAction -= SendHit;
			m_PlayerDeath.IsNetownerTakeDamageAction += SendHit;
			if (local && !m_HooksAdded)
			{
				m_HooksAdded = true;
				m_PlayerDeath.AddOnDamageEvent(OnLocalDamaged);
				m_PlayerDeath.DieAction += OnLocalDied;
			}

			// A new body starts with the health the player has now.
			UpdateHealth(client.Health);
		}

		/// <summary>
		/// Stops sending for this body, before it is destroyed.
		/// </summary>
		public void LoseControl()
		{
			m_HasControl = false;
		}

		/// <summary>
		/// Puts the bound player's health, downed and dead state on the body. A body that is not
		/// active yet gets it at its Start.
		/// </summary>
		public void UpdatePlayerState()
		{
			if (m_Client == null)
			{
				return;
			}
			if (!gameObject.activeInHierarchy)
			{
				m_StatePending = true;
				return;
			}
			m_StatePending = false;
			m_PlayerDeath.SetAliveState(m_Client.IsDead, m_Client.IsDown, m_Client.Health);
		}

		private void Awake()
		{
			if (m_InitializePending)
			{
				m_InitializePending = false;
				m_Player.Initialize(m_HasControl);
			}
		}

		private void Start()
		{
			if (m_StatePending)
			{
				UpdatePlayerState();
			}
		}

		public void UpdateHealth(float health)
		{
			if (m_Client == null)
			{
				return;
			}
			if (!gameObject.activeInHierarchy)
			{
				m_StatePending = true;
				return;
			}
			m_PlayerDeath.AssignNewHealth(health);
		}

		/// <summary>
		/// Moves a remote body so its hip is at the position. The controlling client moves its own
		/// body.
		/// </summary>
		public void UpdatePosition(Vector3 position)
		{
			if (m_Client == null || m_HasControl || !gameObject.activeInHierarchy)
			{
				return;
			}
			m_Player.MovePlayer(position);
		}

		/// <summary>
		/// Turns a remote body's look pivots to the rotation (x pitch, y yaw, in degrees). The
		/// controlling client turns its own body.
		/// </summary>
		public void UpdateRotation(Vector2 rotation)
		{
			if (m_Client == null || m_HasControl || !gameObject.activeInHierarchy)
			{
				return;
			}
			m_Player.LookAt(m_Player.m_head.transform.position + Quaternion.Euler(rotation.x, rotation.y, 0f) * Vector3.forward);
		}

		/// <summary>
		/// Replays a remote player's shot through the gun it holds.
		/// </summary>
		public void UpdateFireState(FiringMode mode, ShootDirectionWrapper wrapper)
		{
			// The controlling client fired this shot itself already.
			if (m_HasControl || (mode & FiringMode.Fire) != FiringMode.Fire)
			{
				return;
			}
			Gun gun = HeldGun();
			if (gun == null)
			{
				return;
			}
			gun.Shoot(transform, m_Client.IsAiming, null, false, wrapper);
		}

		private Gun HeldGun()
		{
			GameObject weapon = m_Player.m_inventory.GetEquipmentPickup(m_Player.m_weaponHandler.CurrentWeapon);
			return weapon ? weapon.GetComponent<Gun>() : null;
		}

		/// <summary>
		/// The local shot sender handed to Gun.Shoot. A shot with a pose sends it; a shot whose
		/// projectile has a sync watcher also sends the watcher's index (the receiver needs the
		/// pose to build its copy, so the index only goes with a pose).
		/// </summary>
		public void SendShoot(ShootWrapper wrapper)
		{
			if (!m_HasControl || m_Handler == null)
			{
				return;
			}

			FiringMode mode = FiringMode.Fire;
			if (wrapper.HasDirection)
			{
				mode |= FiringMode.ContainsDirection;
				if (wrapper.SyncWatcher != null)
				{
					mode |= FiringMode.WantsToBeSynced;
					// The shooter's own watcher is registered too, so requests that include the
					// sender can find it.
					m_Handler.AddSyncWatcher(wrapper.SyncWatcher);
				}
			}

			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write((byte)mode);
					writer.Write((int)(Time.time * 1000f));
					if ((mode & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
					{
						writer.Write(wrapper.Position.x);
						writer.Write(wrapper.Position.y);
						writer.Write(wrapper.Position.z);
						writer.Write(wrapper.Rotation.x);
						writer.Write(wrapper.Rotation.y);
						writer.Write(wrapper.Rotation.z);
						writer.Write(wrapper.Rotation.w);
					}
					if ((mode & FiringMode.WantsToBeSynced) == FiringMode.WantsToBeSynced)
					{
						writer.Write(wrapper.SyncWatcher.WatcherIndex);
					}
				}
				m_Handler.SendRequest(PLAYER_FIRE, stream.ToArray());
			}
		}

		/// <summary>
		/// Asks the server to set this player's health.
		/// </summary>
		public void RequestNewHealthState(float newHealth)
		{
			if (!m_HasControl || m_Handler == null)
			{
				return;
			}
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(newHealth);
				}
				m_Handler.SendRequest(REQUEST_HEALTH_STATE, stream.ToArray());
			}
		}

		/// <summary>
		/// Tells the server this player got ripped. Only the controlling client sends it, so a
		/// replayed GetRipt does not echo back.
		/// </summary>
		public void GetRiptDawg()
		{
			if (!m_HasControl || m_Handler == null)
			{
				return;
			}
			m_Handler.SendRequest(GET_RIPT_DAWG, new byte[] { Index });
		}

		/// <summary>
		/// Reports a death of the controlling client's body. Outside a network match no handler is
		/// bound and nothing is sent.
		/// </summary>
		public void DieLocal()
		{
			if (!m_HasControl || m_Handler == null)
			{
				return;
			}
			m_Handler.SendRequest(PLAYER_DIED, new byte[] { Index });
		}

		/// <summary>
		/// A hit the local player dealt to this body: this player's index, the damage, the hit
		/// point, whether it was down damage and the hit rig's index (255 for none).
		/// </summary>
		private void SendHit(Vector3 damage, Vector3 hitPoint, bool downDamage, Rigidbody hitRig)
		{
			if (m_Handler == null)
			{
				return;
			}
			RigidBodyIndex rigIndex = hitRig ? hitRig.GetComponent<RigidBodyIndex>() : null;
			using (MemoryStream stream = new MemoryStream())
			{
				using (BinaryWriter writer = new BinaryWriter(stream))
				{
					writer.Write(Index);
					writer.Write(damage.x);
					writer.Write(damage.y);
					writer.Write(damage.z);
					writer.Write(hitPoint.x);
					writer.Write(hitPoint.y);
					writer.Write(hitPoint.z);
					writer.Write(downDamage);
					writer.Write(rigIndex ? rigIndex.Index : byte.MaxValue);
				}
				m_Handler.SendRequest(PLAYER_HIT, stream.ToArray());
			}
		}

		private void OnLocalDamaged(Vector3 damage, ForceWrapper wrapper, byte owner)
		{
			RequestNewHealthState(m_PlayerDeath.health);
		}

		private void OnLocalDied()
		{
			DieLocal();
		}

		/// <summary>
		/// Teammates of this player (same group, not this player) that are alive and not downed.
		/// </summary>
		public int GetVeryAliveTeamMateCount()
		{
			if (m_Handler == null || m_Client == null)
			{
				return 0;
			}
			return m_Handler.GetVeryAliveTeamMateCount(m_Client);
		}

		/// <summary>
		/// Hit feedback; a player whose health is gone is downed.
		/// </summary>
		public void WasDamaged(Vector3 direction)
		{
			m_PlayerDeath.DamagePlayer(direction.magnitude, direction);
			if (m_Client.Health <= 0f && !m_PlayerDeath.isDown)
			{
				m_Client.Down();
				m_PlayerDeath.GetDowned();
			}
		}

		/// <summary>
		/// Gives the local player an item, after that many frames (0 = at once).
		/// </summary>
		public void PickupWeapon(Pickup pickup, int delayFrames)
		{
			m_Player.m_interactionHandler.NetworkPickUpWIthDelay(delayFrames, pickup);
		}

		/// <summary>
		/// The item indices in the three weapon slots, a throwable (-1 = none), the slot in hand
		/// (0 to 2) and the attachments. A remote body is given the weapon of the slot in hand,
		/// unless it already holds one of that item.
		/// </summary>
		public void ChangeWeapons(int weapon1, int weapon2, int weapon3, int throwable, byte currentSlot, int[] attachments)
		{
			if (m_HasControl)
			{
				return;
			}
			int[] weapons = { weapon1, weapon2, weapon3 };
			int weaponIndex = currentSlot < weapons.Length ? weapons[currentSlot] : int.MaxValue;
			if (weaponIndex == m_SpawnedWeaponIndex && m_SpawnedWeapon != null)
			{
				return;
			}
			if (!LootDatabase.Instance.HasDataEntry(weaponIndex))
			{
				return;
			}
			if (m_SpawnedWeapon != null)
			{
				Destroy(m_SpawnedWeapon);
			}
			m_SpawnedWeapon = Instantiate(LootDatabase.Instance.GetDataEntry(weaponIndex).prefab);
			m_SpawnedWeaponIndex = weaponIndex;
			m_Player.m_interactionHandler.NetworkPickUpWIthDelay(0, m_SpawnedWeapon.GetComponent<Pickup>());
		}

		/// <summary>
		/// Puts the body in a car seat: it is moved to the seat (or to the car without one) and
		/// marked seated.
		/// </summary>
		public void Sit(Seat seat, SeatAction action, Vector3 carPosition, Quaternion carRotation)
		{
			Vector3 position = seat != null ? seat.transform.position : carPosition;
			if (gameObject.activeInHierarchy)
			{
				m_Player.MovePlayer(position);
			}
			m_Player.m_sitting.isSeated = true;
			m_Player.m_sitting.currentSeat = seat;
		}

		public void AddEffect(WeaponEffect effect, float value)
		{
			switch (effect)
			{
				case WeaponEffect.Skydiving:
					if (m_Player.skyDiving)
					{
						m_Player.skyDiving.enabled = true;
					}
					break;
			}
		}

		public void ShowChatMessage(string message)
		{
			LastChatMessage = message;
			Debug.Log(m_Client.PlayerName + ": " + message);
		}

		/// <summary>
		/// The local player starts reviving another, who is shown being helped up.
		/// </summary>
		public void StartReviving(TABGPlayerClient revived, byte seconds)
		{
			if (revived != null && revived.NetworkPlayerHandler != null)
			{
				revived.NetworkPlayerHandler.StartBeingRevived(seconds);
			}
		}

		public void StartBeingRevived(float seconds)
		{
			m_PlayerDeath.isBeingHelpedUp = true;
		}

		public void StopBeingRevived()
		{
			m_PlayerDeath.isBeingHelpedUp = false;
		}

		/// <summary>
		/// The local player finished reviving another, whose body stands up.
		/// </summary>
		public void FinishedReviving(TABGPlayerClient revived)
		{
			if (revived != null && revived.NetworkPlayerHandler != null)
			{
				revived.NetworkPlayerHandler.GetRevived();
			}
		}

		public void GetRevived()
		{
			m_PlayerDeath.Ressurect();
		}

		public void NetworkJump()
		{
			foreach (Rigidbody rig in GetComponentsInChildren<Rigidbody>())
			{
				rig.AddForce(Vector3.up * m_JumpSpeed, ForceMode.VelocityChange);
			}
		}

		/// <summary>
		/// The server says this player regenerates: the body regains health for a while, until it
		/// is full, downed or dead. A new start replaces a running one.
		/// </summary>
		public void StartRegHealth()
		{
			if (m_RegRoutine != null)
			{
				StopCoroutine(m_RegRoutine);
			}
			m_RegRoutine = StartCoroutine(RegHealth());
		}

		private IEnumerator RegHealth()
		{
			float left = m_RegHealthSeconds;
			while (left > 0f && !m_PlayerDeath.dead && !m_PlayerDeath.isDown && m_PlayerDeath.health < 100f)
			{
				m_PlayerDeath.AssignNewHealth(m_PlayerDeath.health + m_RegHealthPerSecond * Time.deltaTime);
				left -= Time.deltaTime;
				yield return null;
			}
			m_RegRoutine = null;
		}
	}
}
