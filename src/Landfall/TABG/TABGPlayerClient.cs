using Landfall.Network;
using TABGPhoton.Common;
using UnityEngine;

namespace Landfall.TABG
{
	/// <summary>
	/// What the client knows of one player in a network match. The values are kept here whether or
	/// not the player has a body; the ones the body shows are passed on to its NetworkPlayer.
	/// </summary>
	public class TABGPlayerClient
	{
		public byte PlayerIndex { get; private set; }
		/// <summary>
		/// The index the player had before the last UpdateIndex.
		/// </summary>
		public byte PreviousIndex { get; private set; }
		public byte GroupIndex { get; private set; }
		public string PlayerName { get; private set; }
		public int[] GearData { get; private set; }
		/// <summary>
		/// Item index of the carried weapon; int.MaxValue means none.
		/// </summary>
		public int WeaponType { get; private set; }
		public float Health { get; private set; }
		public bool IsDown { get; private set; }
		public bool IsDead { get; private set; }
		public bool IsAiming { get; private set; }
		public byte CurseMask { get; private set; }
		public TABGPlayerState PlayerState { get; private set; }
		public GameObject PlayerObject { get; private set; }
		/// <summary>
		/// The body's NetworkPlayer; Unity-null once the body is destroyed.
		/// </summary>
		public NetworkPlayer NetworkPlayerHandler { get; private set; }
		public Vector3 PlayerPosition { get; private set; }
		/// <summary>
		/// x is the pitch and y the yaw.
		/// </summary>
		public Vector2 PlayerRotation { get; private set; }
		public Vector3 MovementDirection { get; private set; }
		public byte MovementType { get; private set; }
		public TABGCarClient CurrentCar { get; private set; }
		public bool IsDriving { get; private set; }

		public Transform PlayerHip
		{
			get
			{
				if (PlayerObject == null)
				{
					return null;
				}
				Hip hip = PlayerObject.GetComponentInChildren<Hip>(true);
				return hip == null ? null : hip.transform;
			}
		}

		public TABGPlayerClient(byte playerIndex, byte groupIndex, string playerName, int[] gearData)
		{
			PlayerIndex = playerIndex;
			PreviousIndex = playerIndex;
			GroupIndex = groupIndex;
			PlayerName = playerName;
			GearData = gearData;
			WeaponType = int.MaxValue;
			Health = 100f;
		}

		public void Respawn()
		{
			IsDead = false;
			IsDown = false;
		}

		public void Revive()
		{
			IsDown = false;
		}

		public void Down()
		{
			IsDown = true;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdatePlayerState();
			}
		}

		public void Die()
		{
			IsDead = true;
			IsDown = false;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdatePlayerState();
			}
		}

		public void UpdateIndex(byte newIndex)
		{
			PreviousIndex = PlayerIndex;
			PlayerIndex = newIndex;
		}

		public void UpdateHealth(float health)
		{
			Health = health;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdateHealth(health);
			}
		}

		/// <summary>
		/// Binds a new body; its NetworkPlayer is added if the body has none.
		/// </summary>
		public void UpdateObject(GameObject playerObject)
		{
			PlayerObject = playerObject;
			NetworkPlayerHandler = playerObject.FetchComponent<NetworkPlayer>();
		}

		public void UpdatePosition(Vector3 position)
		{
			PlayerPosition = position;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdatePosition(position);
			}
		}

		public void UpdateRotation(Vector2 rotation)
		{
			PlayerRotation = rotation;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdateRotation(rotation);
			}
		}

		public void UpdateMovementDirection(Vector3 direction)
		{
			MovementDirection = direction;
		}

		/// <summary>
		/// The whole byte is kept, bit 7 (the jump flag) included.
		/// </summary>
		public void UpdateMovementType(byte movementType)
		{
			MovementType = movementType;
		}

		public void ChangeAimDownSightState(bool aiming)
		{
			IsAiming = aiming;
		}

		public void ChangeWeaponType(int weaponType)
		{
			WeaponType = weaponType;
		}

		public void AssignGearData(int[] gear)
		{
			GearData = gear;
		}

		public void UpdateCurses(byte curseMask)
		{
			CurseMask = curseMask;
		}

		public void UpdatePlayerState(TABGPlayerState state)
		{
			PlayerState = state;
			if (NetworkPlayerHandler != null)
			{
				NetworkPlayerHandler.UpdatePlayerState();
			}
		}

		/// <summary>
		/// (false, null) takes the player out of any car.
		/// </summary>
		public void UpdateDrivingState(bool isDriver, TABGCarClient car)
		{
			IsDriving = isDriver;
			CurrentCar = car;
		}
	}
}
