/*
 * Turns server event payloads into client-side world changes: respawns, firing, movement and car
 * updates, chunk entry and exit, loot, chat, revives and game info. Each public handler takes the
 * byte array stored under parameter key 17 of an EventData and reads it in a fixed field order
 * with BinaryReader, so the read order must match the sender byte for byte. Parsed values go
 * through player lookups (FindAlivePlayer, FindDeadPlayer) into TABGPlayerClient and NetworkPlayer
 * calls. RespawnPlayer is shared by the respawn, update and chunk handlers to rebuild a remote
 * player's GameObject whenever it is missing. State shared across handlers includes the alive and
 * dead player lists, m_Cars, m_Weapons and m_weaponsToSpawn.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using Photon.Include;
using UEvent = UnityEngine.Event;
using TABGPhoton.Common;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.IO;
using Landfall.TABG.Inventory;
using System.Linq;
using Landfall.TABG;

namespace Landfall.Network
{
	public partial class PhotonServerHandler : MonoBehaviour
	{
		/// <summary>
		/// Reads a count byte and then one 23-byte record per player: old index, new index, health,
		/// three position floats, yaw and a mask byte. Each record is applied at once through
		/// RespawnClient, and then HandleAddCurse gets the mask. m_OnPlayersUpdatedAction fires
		/// once after the whole batch rather than once per player, so a packet with a count of 3
		/// raises it a single time.
		/// </summary>
		public void HandlePlayerRespawn(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					/*
					 * PLAYER RESPAWN PACKET
					 * 1b                    1b             1b                 4b       4b   4b   4b   4b         1b
					 * | Players In Packet - Player index - New Player index - health - x  - y  - z  - rotation | Curse
					 */

					byte playerCount = reader.ReadByte();
					// Every field of a record is read before anything is applied, so a record
					// whose player cannot be found still leaves the stream at the start of the
					// next record.
					for(int i = 0; i < playerCount; i++)
					{
						/*
						 * Read Packet Data
						 */
						byte index = reader.ReadByte();
						byte newIndex = reader.ReadByte();
						float health = reader.ReadSingle(); //4

						Vector3 pos;
						pos.x = reader.ReadSingle();
						pos.y = reader.ReadSingle();
						pos.z = reader.ReadSingle();

						float rot = reader.ReadSingle();

						byte blessingMask = reader.ReadByte();

						RespawnClient(index, newIndex, health, pos, rot);

						HandleAddCurse(index, blessingMask);
					}
				}
			}

			m_OnPlayersUpdatedAction?.Invoke();
		}

		/// <summary>
		/// Respawn a player for all clients
		/// </summary>
		/// <param name="index">The player to respawn</param>
		/// <param name="newIndex">Player new index</param>
		/// <param name="health">Player new health</param>
		/// <param name="pos">The position to respawn the player at</param>
		/// <param name="rot">The rotation to respawn the player with</param>
		private void RespawnClient(byte index, byte newIndex, float health, Vector3 pos, float rot)
		{
			//If its local player
			Debug.Log("Respawning Player: " + index + " New INdex: " + newIndex + " Health: " + health + " Pos: " + pos);
			TABGPlayerClient player;
			// The local player is matched by its current index, not newIndex, so the comparison
			// has to happen before RespawnLocalPlayer calls UpdateIndex.
			if (index == LocalPlayer.PlayerIndex)
			{
				player = LocalPlayer;
				RespawnLocalPlayer(health, pos, newIndex, rot);
			}
			else
			{
				// Remote players are looked up only in the dead set. A remote player who is still
				// listed as alive is logged and skipped, and the alive and dead lists stay
				// unchanged.
				player = FindDeadPlayer(index);

				if (player == null)
				{
					Debug.LogError("Cant find PLayer with index: " + index + " Cannot respawn...");
					return;
				}

				player.Respawn();

				RespawnPlayer(player, health, pos, newIndex, rot);

				if (player.GroupIndex == LocalPlayer.GroupIndex)
				{
					//Handle extra stuff if the player was our teammate.
					m_OnTeamMatesUpdatedAction?.Invoke();
				}
			}

			//Move the player from dead to alive list
			m_DeadPlayers.Remove(player);
			// The Contains check keeps m_AlivePlayers free of duplicates if the same respawn
			// arrives twice. Remove on the dead list needs no guard because it has no effect when
			// the player is absent.
			if (!m_AlivePlayers.Contains(player))
			{
				m_AlivePlayers.Add(player);
			}
		}

		/// <summary>
		/// Order matters here. The old spectator is removed and control is released before the old
		/// body is destroyed. UpdateObject attaches the new instance before GetControl is called on
		/// LocalPlayer.NetworkPlayerHandler, and gear is attached before SetActive(true). If the
		/// prefab has no CharacterGearHandler, the method returns early, so the object is never
		/// activated and no streamer is assigned.
		/// </summary>
		private void RespawnLocalPlayer(float health, Vector3 pos, byte newIndex, float rot)
		{
			Debug.Log("Respawning Local PLayer!");
			// We assume that we already know our grouping and that everything is in place to be able to respawn, the only things we need is position and health
			RemoveOldSpectator();

			if (LocalPlayer.NetworkPlayerHandler != null)
			{
				LocalPlayer.NetworkPlayerHandler.LoseControl();
				Destroy(LocalPlayer.PlayerObject);
			}

			LocalPlayer.Respawn();

			LocalPlayer.UpdateIndex(newIndex);
			LocalPlayer.UpdateHealth(health);

			// Only yaw comes from the packet. For example, rot = 90 produces Quaternion.Euler(0,
			// 90, 0), an upright body facing 90 degrees around the Y axis.
			m_SpawnedPlayer = Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0f, rot, 0f)));
			m_SpawnedPlayer.name = "(LOCAL)" + newIndex + " : " + PhotonServerConnector.PlayerName;

			LocalPlayer.UpdateObject(m_SpawnedPlayer);

			LocalPlayer.NetworkPlayerHandler.GetControl(/*Controller*/ this, /*Local*/ true, LocalPlayer);

			CharacterGearHandler gearHandler = m_SpawnedPlayer.GetComponent<CharacterGearHandler>();
			if (gearHandler == null)
			{
				Debug.LogError("No GearHandler can be found on player: " + PhotonServerConnector.PlayerName, m_SpawnedPlayer);
				return;
			}

			gearHandler.RemoveAllGear();
			gearHandler.AttachGear(LocalPlayer.GearData);

			m_SpawnedPlayer.SetActive(true);

			//Assign Streamer from character
			var streamerGetter = FindObjectOfType<AssignAllStreamers>();
			// FindObjectOfType may return null when no AssignAllStreamers exists in the scene, and
			// in that case the streamer step is skipped.
			if (streamerGetter)
			{
				streamerGetter.SetStreamerTransform(LocalPlayer.PlayerHip);
			}
		}

		/// <summary>
		/// Rebuilds a remote player's body from scratch. It destroys any existing object, updates
		/// index and health, instantiates the shared player prefab and hands control to this
		/// handler as non-local (false). Players outside the local group get the enemy material and
		/// isFriendly = false. A missing CharacterGearHandler ends the method before activation,
		/// the weapon pickup and m_OnPlayerSpawnedAction.
		/// </summary>
		private void RespawnPlayer(TABGPlayerClient player, float health, Vector3 pos, byte newIndex, float rot = 0f)
		{
			if (player.PlayerObject != null)
			{
				Destroy(player.PlayerObject);
			}

			player.UpdateIndex(newIndex);
			player.UpdateHealth(health);

			GameObject gameOb = Instantiate(m_PlayerObject, pos, Quaternion.Euler(new Vector3(0f, rot, 0f)));
			player.UpdateObject(gameOb);

			// The object name uses PlayerIndex after UpdateIndex, so it shows newIndex and not the
			// index the player had before.
			gameOb.name = player.PlayerName + " : " + player.PlayerIndex;

			player.NetworkPlayerHandler.GetControl(this, false, player);

			if (player.GroupIndex != LocalPlayer.GroupIndex)
			{
				//Change to enemy color
				gameOb.GetComponent<PlayerMaterialSwapper>().SetMaterial(m_enemyMaterial);
				gameOb.GetComponent<Player>().isFriendly = false;
			}

			CharacterGearHandler gearHandler = gameOb.GetComponent<CharacterGearHandler>();
			if (gearHandler == null)
			{
				Debug.LogError("No GearHandler can be found on player: " + player.PlayerName, gameOb);
				return;
			}

			gearHandler.RemoveAllGear();
			gearHandler.AttachGear(player.GearData);

			// Update their state which will set the read state once we have received this Players state.
			player.NetworkPlayerHandler.UpdatePlayerState();


			// Activation happens after gear and player state are set, so the body first appears
			// already dressed.
			gameOb.SetActive(true);

			// In case the player reconnected welcomed/respawned with a weapon, we attach weapon to hips.
			if (player.WeaponType != int.MaxValue && m_LootDatabase.HasDataEntry(player.WeaponType))
			{
				GameObject spawned = Instantiate(m_LootDatabase.GetDataEntry(player.WeaponType).prefab);
				gameOb.GetComponent<InteractionHandler>().NetworkPickUpWIthDelay(2, spawned.GetComponent<Pickup>());
			}

			m_OnPlayerSpawnedAction?.Invoke(player);
		}

		/// <summary>
		/// The payload is a single Int32 weapon id. An id that FindWeapon does not resolve changes
		/// nothing. A match has its pickup GameObject destroyed, if there is one, and is dropped
		/// from m_Weapons.
		/// </summary>
		public void HandleLootRemovedFromMap(EventData data)
		{
			int killedWeaponID;
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					killedWeaponID = reader.ReadInt32();
				}
			}

			NetworkGun g = FindWeapon(killedWeaponID);

			if (g != null)
			{
				if (g.PickUpGun)
				{
					Destroy(g.PickUpGun.gameObject);
				}

				if (m_Weapons.Contains(g))
				{
					m_Weapons.Remove(g);
				}
			}

		}

		/// <summary>
		/// Only the first byte of the payload is used, as the index of the player whose health
		/// regeneration starts. Dead or unknown indices are logged and ignored.
		/// </summary>
		public void HandlePlayerReg(EventData data)
		{
			byte playerIndex = ((byte[])data.Parameters[17])[0];

			TABGPlayerClient player = FindAlivePlayer(playerIndex);

			if (player == null)
			{
				Debug.LogError("Cant find player that is regging health");
				return;
			}

			player.NetworkPlayerHandler.StartRegHealth();
		}

		/// <summary>
		/// Events that arrive before m_Inited is set are dropped without being parsed.
		/// </summary>
		public void HandlePlayerFire(EventData data)
		{
			if (!m_Inited)
			{
				return;
			}

			// Layout: firing player byte, FiringMode flag byte, an Int32 timestamp that is
			// skipped, then seven floats (direction xyz, rotation xyzw) only when
			// ContainsDirection is set, then an Int32 sync value only when WantsToBeSynced is set.
			// A payload with both flags is therefore 1 + 1 + 4 + 28 + 4 = 38 bytes.
			byte firingPlayer;
			FiringMode firingMode;

			Vector3 direction = default;
			Quaternion rot = default;

			// int.MaxValue remains the sync value whenever WantsToBeSynced is absent, so
			// ShootDirectionWrapper receives it in that case.
			int sync = int.MaxValue;

			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					firingPlayer = reader.ReadByte();

					firingMode = (FiringMode)reader.ReadByte();
					reader.ReadInt32(); // Ignore Timestamp

					if ((firingMode & FiringMode.ContainsDirection) == FiringMode.ContainsDirection)
					{
						direction.x = reader.ReadSingle();
						direction.y = reader.ReadSingle();
						direction.z = reader.ReadSingle();

						rot.x = reader.ReadSingle();
						rot.y = reader.ReadSingle();
						rot.z = reader.ReadSingle();
						rot.w = reader.ReadSingle();
					}

					if ((firingMode & FiringMode.WantsToBeSynced) == FiringMode.WantsToBeSynced)
					{
						sync = reader.ReadInt32();
					}

				}
			}

			var aliveState = FindAlivePlayer(firingPlayer);
			if (aliveState == null)
			{
				return;
			}

			var np = aliveState.NetworkPlayerHandler;
			if (np != null)
			{
				ShootDirectionWrapper wrapper = null;

				// If we fire using a direction, pass it along as context
				var containsDirection = (firingMode & FiringMode.ContainsDirection) == FiringMode.ContainsDirection;
				// A wrapper is built only when a direction was sent. A sync value read without a
				// direction is therefore not passed on, and UpdateFireState receives null.
				if (containsDirection)
				{
					wrapper = new ShootDirectionWrapper(direction, rot, sync);
				}

				np.UpdateFireState(firingMode, wrapper);
			}
		}

		/// <summary>
		/// Player updates are stored in m_UpdateHandlerQueue instead of being parsed when the event
		/// arrives, unlike the other handlers here.
		/// </summary>
		public void EnquePlayerUpdate(EventData data)
		{
			m_UpdateHandlerQueue.Enque(data);
		}

		/// <summary>
		/// Parses a batch of per-player movement records followed by a separate block of car
		/// transforms. Each record's DrivingState byte selects one of three layouts: driver (pos,
		/// rot, angular velocity, look rotation, car state), Slow (pos plus one yaw float) or full
		/// on-foot (pos, look rotation, aim flag, move direction, movement type). Every branch
		/// reads its whole layout before any lookup can skip the player, which keeps the cursor
		/// aligned for the next record and for the car block.
		/// </summary>
		private void HandlePlayerUpdate(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte playerCount = reader.ReadByte();
					for (byte i = 0; i < playerCount; ++i)
					{
						byte index = reader.ReadByte();

						DrivingState drivingState = (DrivingState)reader.ReadByte();

						if ((drivingState & DrivingState.Driving) == DrivingState.Driving)
						{
							/*
							 * Read Driver Packet Data
							 * 
                             * V3     Q     V3          V2         1b
							 * | pos | rot | angularV | rotation | state |
							 */
							Vector3 carPos, angularVel;
							carPos.x = reader.ReadSingle();
							carPos.y = reader.ReadSingle();
							carPos.z = reader.ReadSingle();

							Quaternion carRot;
							carRot.x = reader.ReadSingle();
							carRot.y = reader.ReadSingle();
							carRot.z = reader.ReadSingle();
							carRot.w = reader.ReadSingle();

							angularVel.x = reader.ReadSingle();
							angularVel.y = reader.ReadSingle();
							angularVel.z = reader.ReadSingle();

							Vector2 rotation = Vector2.zero;
							rotation.x = reader.ReadSingle();
							rotation.y = reader.ReadSingle();

							CarDrivingState carState = (CarDrivingState)reader.ReadByte();

							// The local player's own echo is ignored, so local prediction is not
							// overwritten by the server copy.
							var player = FindAlivePlayer(index);
							if (player != null && player != LocalPlayer)
							{
								TABGCarClient carClient = player.CurrentCar;

								// A driver record for a player with no CurrentCar is dropped. The
								// error is logged only for players outside the local group.
								if (carClient == null)
								{
									if(player.GroupIndex != LocalPlayer.GroupIndex)
									{
										Debug.LogError("Got CarUpdate but players TABG Car is null, did not seatCommand RUN!??");
									}
								}
								else
								{
									player.UpdateRotation(rotation);

									Car actualCar = carClient.CarReference;

									// When the car's client wrapper exists but has no Car object,
									// the player's position is set to the car position instead, so
									// the player still moves.
									if (actualCar == null)
									{
										if (player.GroupIndex != LocalPlayer.GroupIndex)
										{
											Debug.LogError("Got CarUpdate but players car is null!");
										}
										player.UpdatePosition(carPos);
									}
									else
									{
										actualCar.NetworkUpdate(carPos, carRot, angularVel, carState);
									}

								}
							}
						}
						else
						{

							/*
							 * Read Player Packet Data - 
							 * 1byte			3F			2F			1Bool	   3F				 1byte
							 *	Driving state  V3[ pos ]   V2 [rot] bool [aiming] V3 [movementDir] [movementType]
							 */

							Vector3 pos;

							pos.x = reader.ReadSingle();
							pos.y = reader.ReadSingle();
							pos.z = reader.ReadSingle();

							// Stays zero unless the full on-foot layout below fills it in.
							Vector2 rotation = Vector2.zero;

							//Before indicated local was at a slow pace, don't update the movement dir, just do a fake position update to circumvent the Server Hitching
							if (drivingState != DrivingState.Slow)
							{
								rotation.x = reader.ReadSingle();
								rotation.y = reader.ReadSingle();

								bool aiming = reader.ReadBoolean();

								Vector3 moveDir;
								moveDir.x = reader.ReadSingle();
								moveDir.y = reader.ReadSingle();
								moveDir.z = reader.ReadSingle();

								byte movementType = reader.ReadByte();

								TABGPlayerClient player = FindAlivePlayer(index);
								if (player != null && player != LocalPlayer)
								{

									// Respawn using the OG update methods if not existing
									if (player.PlayerObject == null)
									{
										// The body is rebuilt 0.9387 units below the received
										// position. For example, y = 10 gives a spawn y of 9.0613.
										RespawnPlayer(player, player.Health, pos + (Vector3.up * -0.9387f), player.PlayerIndex);
									}

									// Position, move direction and movement type are applied only
									// when drivingState shares no bit with DrivingState.None.
									// Rotation and aim are applied either way.
									if ((drivingState & DrivingState.None) == 0)
									{
										player.UpdatePosition(pos);
										player.UpdateMovementDirection(moveDir);
										player.UpdateMovementType(movementType);
									}

									player.UpdateRotation(rotation);
									player.ChangeAimDownSightState(aiming);

									NetworkPlayer np = player.NetworkPlayerHandler;
									// A jump is replayed when IsBitSet reports bit 7 of
									// movementType, for example a movementType of 128 or above.
									if (np != null && movementType.IsBitSet(7))
									{
										np.NetworkJump();
									}
								}
							}
							else
							{
								TABGPlayerClient player = FindAlivePlayer(index);
								// The yaw float is read before the null check so that `continue`
								// leaves the stream at the next record. Pitch is kept from the
								// player's current rotation and only y is replaced.
								float rotationY = reader.ReadSingle();
								if (player == null)
								{
									continue;
								}

								rotation = player.PlayerRotation;
								rotation.y = rotationY;
								player.UpdatePosition(pos);
								player.UpdateRotation(rotation);
							}
						}
					}

					// 1 - CAR COUNT
					// 4 - CAR INDEX
					// 28 - Pos + rot
					byte curCarcount = reader.ReadByte();
					for (int i = 0; i < curCarcount; i++)
					{
						int carIndex = reader.ReadInt32();
						Vector3 pos;

						pos.x = reader.ReadSingle();
						pos.y = reader.ReadSingle();
						pos.z = reader.ReadSingle();

						Quaternion rot;
						rot.x = reader.ReadSingle();
						rot.y = reader.ReadSingle();
						rot.z = reader.ReadSingle();
						rot.w = reader.ReadSingle();

						// Cars are looked up in m_Cars by CarIndex. Angular velocity is sent as
						// zero with CarDrivingState.None because this block carries only position
						// and rotation.
						var car = m_Cars.Find(c => c.CarIndex == carIndex)?.CarReference;

						if (car == null)
						{
							Debug.LogError("Recieving temporary car update but cannot find car: " + carIndex);
						}
						else
						{
							car.NetworkUpdate(pos, rot, Vector3.zero, CarDrivingState.None);
						}
					}

				}
			}
		}

		/// <summary>
		/// The packet names one receiving player index, and every other client returns after the
		/// first byte. The header then gives a player count (byte), a loot count (UInt16) and a car
		/// count (UInt16), followed by that many player, loot and car records in that order. Every
		/// player record is read in full even for skipped players, because the loot and car
		/// sections start right after the last player record.
		/// </summary>
		public void HandleChunkEntry(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte receiverPlayerIndex = reader.ReadByte();
					//Make sure we have the correct index.
					if (LocalPlayer.PlayerIndex != receiverPlayerIndex)
					{
						return;
					}

					byte playerCount = reader.ReadByte();
					ushort localLootCount = reader.ReadUInt16();
					ushort carCount = reader.ReadUInt16();

					Debug.Log("HANDLE CHUNK ENTRY: Receiving loot count: " + localLootCount + " : " + Time.frameCount);

					for (byte i = 0; i < playerCount; i++)
					{
						byte index = reader.ReadByte();

						TABGPlayerState playerState = (TABGPlayerState)reader.ReadByte();
						int wepType = reader.ReadInt32();
						float health = reader.ReadSingle(); //4

						bool down = reader.ReadBoolean();
						bool skydiving = reader.ReadBoolean();

						// ReadGearCount rejects counts that cannot fit in the rest of the payload
						// before the array is allocated.
						int[] gearData = new int[ReadGearCount(reader)];
						for (int j = 0; j < gearData.Length; j++)
						{
							gearData[j] = reader.ReadInt32();
						}

						// Equipment is always four Int32 values. The first three and the fourth,
						// cast to a byte, go to ChangeWeapons with -1 in between.
						int[] equipment = new int[4];
						for (int j = 0; j < equipment.Length; j++)
						{
							equipment[j] = reader.ReadInt32();
						}

						byte attachmentCount = reader.ReadByte();
						int[] attachments = new int[attachmentCount];

						for (int j = 0; j < attachmentCount; j++)
						{
							attachments[j] = reader.ReadInt32();
						}


						// A record for the local player is read but not applied, so the cursor
						// still advances past it.
						if (index == LocalPlayer.PlayerIndex)
						{
							Debug.LogError("ChunkEntry, gets myself!?");
							continue;
						}

						TABGPlayerClient player = FindAlivePlayer(index);
						if (player != null)
						{
							player.ChangeWeaponType(wepType);
							player.AssignGearData(gearData);
							player.UpdateHealth(health);

							// Respawn using the OG update methods if not existing
							if (player.PlayerObject == null)
							{
								RespawnPlayer(player, health, player.PlayerPosition, index);
							}

							player.UpdatePlayerState(playerState);

							// equipment and attachments are declared inside the loop, so each
							// deferred lambda captures its own arrays. The lambda checks
							// NetworkPlayerHandler when it finally runs, two frames later through
							// WaitFramesThen, and does nothing if it is null by then.
							StartCoroutine(WaitFramesThen(2, () =>
							{
								if (player.NetworkPlayerHandler == null)
								{
									return;
								}

								player.NetworkPlayerHandler.ChangeWeapons(equipment[0], equipment[1], equipment[2], -1, (byte)equipment[3], attachments);

								if (skydiving)
								{
									player.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f);
								}
							}));

							// A downed player is shown by setting health to 0, calling WasDamaged,
							// and then restoring the sent health. Health ends at the sent value.
							if (down)
							{
								player.UpdateHealth(0f);
								player.NetworkPlayerHandler.WasDamaged(Vector3.zero);
								player.UpdateHealth(health);
							}

							player.UpdateDrivingState(false, null);
						}
					}

					Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Players " + playerCount + " : " + Time.frameCount);

					for (int i = 0; i < localLootCount; i++)
					{
						int weaponIndex = reader.ReadInt32();
						int uniqueIdentifier = reader.ReadInt32();
						int quantity = reader.ReadInt32();

						Vector3 pos;
						pos.x = reader.ReadSingle();
						pos.y = reader.ReadSingle();
						pos.z = reader.ReadSingle();

						// m_weaponsToSpawn is keyed by weapon index. A duplicate index keeps the
						// first stub and discards the later position and quantity. Each loot
						// record is 24 bytes: three Int32 values and three floats.
						if (!m_weaponsToSpawn.ContainsKey(weaponIndex))
						{
							m_weaponsToSpawn.Add(weaponIndex, new WeaponStub()
							{
								Index = weaponIndex,
								UniqueIdentifier = uniqueIdentifier,
								Quantity = quantity,
								SpawnPosition = pos
							});
						}						
					}

					Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Loot " + localLootCount + " : " + Time.frameCount);

					for (int i = 0; i < carCount; i++)
					{
						int carIndex = reader.ReadInt32();
						float health = reader.ReadSingle(); //4

						Vector3 pos;
						pos.x = reader.ReadSingle();
						pos.y = reader.ReadSingle();
						pos.z = reader.ReadSingle();

						Quaternion rot;
						rot.x = reader.ReadSingle();
						rot.y = reader.ReadSingle();
						rot.z = reader.ReadSingle();
						rot.w = reader.ReadSingle();

						// RespawnVisualCar returns the car's client wrapper. Its NumberOfSeats
						// decides how many occupant bytes are read next, so the sender must send
						// exactly one byte per seat as this client counts them.
						TABGCarClient client = RespawnVisualCar(carIndex, pos, rot, health);
						bool driving = false;

						for (int j = 0, length = client.NumberOfSeats; j < length; j++)
						{
							byte occupantIndex = reader.ReadByte();

							// An occupant byte of 255 is skipped without any seat handling.
							if (occupantIndex == 255)
							{
								continue;
							}

							if (occupantIndex == LocalPlayer.PlayerIndex)
							{
								// The local player counts as driving this car only if its
								// CurrentCar has this index and IsDriving is true. Either way the
								// local player is not re-seated here.
								if (LocalPlayer.CurrentCar.CarIndex == carIndex && LocalPlayer.IsDriving)
								{
									driving = true;
								}
								continue;
							}

							TABGPlayerClient player = FindAlivePlayer(occupantIndex);

							if (player == null)
							{
								Debug.LogError("Cant find player inside car: " + client.CarIndex);
								continue;
							}

							if (player.PlayerObject == null)
							{
								// A missing body is rebuilt at the car's mainRig position and then
								// seated by Sit below.
								RespawnPlayer(player, player.Health, client.CarReference.mainRig.position, player.PlayerIndex);
							}

							TABGClientSeat seat = client.GetSeat(j);

							if (seat.DriverSeat)
							{
								driving = true;
							}
							player.UpdateDrivingState(seat.DriverSeat, client);

							Seat seatRef = seat.SeatReference;
							player.NetworkPlayerHandler.Sit(seatRef, SeatAction.GetIn, client.CarReference.mainRig.position, client.CarReference.mainRig.rotation);
						}

						// A car with no driver found, either local or in a driver seat, is frozen.
						// For example, a car whose only occupant sits in a passenger seat is
						// frozen.
						if (!driving)
						{
							client.CarReference.Freeze();
						}
					}

					Debug.Log("CHUNK ENTRY COMMAND: Finished Receiving Cars " + carCount + " : " + Time.frameCount);
				}
			}

			Debug.Log("CHUNK ENTRY COMMAND: FINISHED! : " + Time.frameCount);
		}

		/// <summary>
		/// Payload: a UInt16 item count, then per item an Int32 loot database index and an Int32
		/// quantity, then a trailing Int32 timestamp that is read and ignored. Each item creates a
		/// new Pickup from the database prefab with the sent quantity, and that Pickup is passed to
		/// the local player's PickupWeapon.
		/// </summary>
		public void HandlePlayerLootRecieved(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					ushort lootCount = reader.ReadUInt16();
					for (int i = 0; i < lootCount; i++)
					{
						/*
						 * READ LOOT DATA
						 * 2b       4b     4b
						 * count  | type | quantity 
						 */

						int index = reader.ReadInt32();
						int quantity = reader.ReadInt32();

						var dataEntry = m_LootDatabase.GetDataEntry(index);
						Pickup spawned = Instantiate(dataEntry.prefab).GetComponent<Pickup>();
						spawned.m_quanitity = quantity;

						LocalPlayer.NetworkPlayerHandler.PickupWeapon(spawned, 0);
					}

					reader.ReadInt32(); // ignore packet timestmap.
				}
			}
		}

		/// <summary>
		/// Payload: sender index byte, a byte count of at most 255, then that many bytes decoded as
		/// UTF-16 (Encoding.Unicode). For example, a count of 10 yields a 5-character string.
		/// Messages from senders who are not alive are logged and dropped.
		/// </summary>
		public void HandleChatMessageRecieved(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte ID = reader.ReadByte();
					byte messageByteCount = reader.ReadByte();
					string message = System.Text.Encoding.Unicode.GetString(reader.ReadBytes(messageByteCount));

					TABGPlayerClient player = FindAlivePlayer(ID);

					if (player == null)
					{
						Debug.LogError("Player: " + ID + " Is trying to chat but is null");
						return;
					}

					NetworkPlayer np = player.NetworkPlayerHandler;
					if (np != null)
					{
						np.ShowChatMessage(message);
					}
				}
			}
		}


		/// <summary>
		/// The payload is read directly from the array: state at offset 0, revived index at 1,
		/// reviver index at 2, and at offset 3 a timer byte that is read only for Start. The
		/// revived player is looked up among alive players before the state is examined.
		/// </summary>
		public void HandleReviveState(EventData data)
		{
			byte[] bytes = (byte[])data.Parameters[17];

			ReviveState reviveState = (ReviveState)bytes[0];

			byte revivedIndex = bytes[1];
			byte revivingIndex = bytes[2];

			TABGPlayerClient revivedPlayer = FindAlivePlayer(revivedIndex);

			switch (reviveState)
			{
				// The local reviver runs StartReviving, a local revived player runs
				// StartBeingRevived, and for two remote players the revived player's handler shows
				// it.
				case ReviveState.Start:
					{
						byte reviveTimer = bytes[3];

						if (revivingIndex == LocalPlayer.PlayerIndex)
						{
							LocalPlayer.NetworkPlayerHandler.StartReviving(revivedPlayer, reviveTimer);
						}
						else if (revivedIndex == LocalPlayer.PlayerIndex)
						{
							LocalPlayer.NetworkPlayerHandler.StartBeingRevived(reviveTimer);
						}
						else
						{
							revivedPlayer.NetworkPlayerHandler.StartBeingRevived(reviveTimer);
						}
					}
					break;
				// When the local player is the reviver, Stop is not applied. The existing comment
				// refers to local handling of that case.
				case ReviveState.Stop:
					if (revivingIndex == LocalPlayer.PlayerIndex)
					{
						//If you are reviving someone else your self.
						//Do nothing, we already have local added revinge catch
					}
					else
					{
						revivedPlayer.NetworkPlayerHandler.StopBeingRevived();
					}
					break;
				// Revive() runs on the revived player in every Finished case. Then either the
				// local reviver gets FinishedReviving or the revived player's handler gets
				// GetRevived.
				case ReviveState.Finished:
					{
						revivedPlayer.Revive();
						if (revivingIndex == LocalPlayer.PlayerIndex)
						{
							LocalPlayer.NetworkPlayerHandler.FinishedReviving(revivedPlayer);
						}
						else
						{
							revivedPlayer.NetworkPlayerHandler.GetRevived();
						}
					}
					break;
			}
		}

		/// <summary>
		/// Handles one remote player entering the local chunk. Field order follows the layout
		/// comment below: state, weapon, health, down and skydiving flags, gear, four equipment
		/// values, attachments, three Int32 blessing values, a DrivingState byte and, when driving,
		/// a car index and one occupant byte per seat. Early returns leave the rest of the stream
		/// unread, which is harmless because the stream is discarded.
		/// </summary>
		public void HandlePlayerEnteredChunk(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					/*
					 * READ CHUNK ENTEREED DATA
					 * 1b   1b            4b           4b       1b          1b          4b + n*4b   4*4b        1b + n*4b     3*4b                              1b             4b + seats*1b
					 * [id|playerState|weaponType|health|downState|skydiving|gear     |equipment|attachments|curse [item | position|rotation]|drivingState|car | seat occupants]
					 */


					byte index = reader.ReadByte();

					// this should never happen, we should never recieve this packet if we are entering or leaving a chunk.
					if (index == LocalPlayer.PlayerIndex)
					{
						return;
					}

					TABGPlayerState playerState = (TABGPlayerState)reader.ReadByte();
					int wepType = reader.ReadInt32();
					float health = reader.ReadSingle(); //4

					var down = reader.ReadBoolean();
					var skydiving = reader.ReadBoolean();

					int[] gearData = new int[ReadGearCount(reader)];
					for (int i = 0; i < gearData.Length; i++)
					{
						gearData[i] = reader.ReadInt32();
					}

					int[] equipment = new int[4]; //16
					for (int i = 0; i < equipment.Length; i++)
					{
						equipment[i] = reader.ReadInt32();
					}

					byte attachmentCount = reader.ReadByte();
					int[] attachments = new int[attachmentCount];

					for (int i = 0; i < attachmentCount; i++)
					{
						attachments[i] = reader.ReadInt32();
					}

					//Handle blessings
					int curseItem = reader.ReadInt32(); //4
					int pos = reader.ReadInt32();//4
					int rot = reader.ReadInt32();//4
					// Blessing data goes to HandleAddBlessing before the player lookup, so it is
					// applied even when the player is not found alive.
					HandleAddBlessing(index, curseItem, pos, rot);

					TABGPlayerClient player = FindAlivePlayer(index);
					if (player == null)
					{
						return;
					}

					player.ChangeWeaponType(wepType);
					player.AssignGearData(gearData);
					player.UpdateHealth(health);

					// Respawn using the OG update methods if not existing
					if (player.PlayerObject == null)
					{
						RespawnPlayer(player, health, player.PlayerPosition, index);
					}

					player.UpdatePlayerState(playerState);

					StartCoroutine(WaitFramesThen(2, () =>
					{
						if (player.NetworkPlayerHandler == null)
						{
							return;
						}

						player.NetworkPlayerHandler?.ChangeWeapons(equipment[0], equipment[1], equipment[2], -1, (byte)equipment[3], attachments);

						if (skydiving)
						{
							player.NetworkPlayerHandler.AddEffect(WeaponEffect.Skydiving, 0f);
						}
					}));

					// Unlike HandleChunkEntry, a downed state here goes through player.Down(), and
					// health is then reset to the sent value.
					if (down)
					{
						player.Down();
						player.UpdateHealth(health);
					}

					DrivingState drivingState = (DrivingState)reader.ReadByte();

					if ((drivingState & DrivingState.Driving) == DrivingState.Driving) //15b
					{
						int carIndex = reader.ReadInt32();
						var carClient = m_Cars.Find(c => c.CarIndex == carIndex);

						if (carClient == null)
						{
							Debug.LogError("Cannot find car with index: " + carIndex);
							return;
						}

						// The car is rebuilt from its existing client wrapper. Its NumberOfSeats
						// sets how many occupant bytes follow.
						RespawnVisualCar(carClient);

						for (int i = 0, length = carClient.NumberOfSeats; i < length; i++)
						{
							byte occupantIndex = reader.ReadByte();

							// Empty seats (255) and the local player are skipped, while their
							// occupant bytes are still consumed.
							if (occupantIndex == 255 || occupantIndex == LocalPlayer.PlayerIndex)
							{
								continue;
							}

							TABGPlayerClient occupant = FindAlivePlayer(occupantIndex);

							if (occupant == null)
							{
								Debug.LogError("Cant find player in seat: With index: " + occupantIndex);
								// A missing occupant stops processing of the remaining seats
								// entirely, not only the current one.
								return;
							}

							if (occupant.PlayerObject == null)
							{
								// The body is rebuilt at the world origin with 100 health and then
								// placed at the car's mainRig by Sit.
								RespawnPlayer(occupant, 100f, Vector3.zero, occupant.PlayerIndex);
							}

							TABGClientSeat seat = carClient.GetSeat(i);
							occupant.UpdateDrivingState(seat.DriverSeat, carClient);

							Seat seatRef = seat.SeatReference;
							occupant.NetworkPlayerHandler.Sit(seatRef, SeatAction.GetIn, carClient.CarReference.mainRig.position, carClient.CarReference.mainRig.rotation);
						}
					}
					else
					{
						// Clears driving only when drivingState shares no bit with
						// DrivingState.None.
						if ((drivingState & DrivingState.None) == 0)
						{
							player.UpdateDrivingState(false, null);
						}
					}
				}
			}
		}

		/// <summary>
		/// Payload: the leaving player's index, a count n, then n player indices. Objects are
		/// removed only if the local player is among those n indices. For example, [7, 2, 3, 5]
		/// with local index 5 scans offsets 2 and 3, matches 5, and destroys player 7's body and
		/// the CarReference object of player 7's current car.
		/// </summary>
		public void HandlePlayerLeftChunk(EventData data)
		{
			byte[] bytes = (byte[])data.Parameters[17];

			byte index = bytes[0];
			byte length = bytes[1];

			for (int i = 2; i < length + 2; i++)
			{
				if (bytes[i] == LocalPlayer.PlayerIndex)
				{
					TABGPlayerClient player = FindAlivePlayer(index);
					if (player == null)
					{
						break;
					}

					if (player == LocalPlayer)
					{
						Debug.LogError("REMOVING MYSELF!??");
						return;
					}

					if (player.CurrentCar != null && player.CurrentCar.CarReference != null)
					{
						Destroy(player.CurrentCar.CarReference.gameObject);
					}

					if (player.PlayerObject != null)
					{
						Destroy(player.PlayerObject);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Reads an Int32 gear count and checks it against the bytes left in the stream, at four
		/// bytes per entry. With 20 bytes left the limit is 5, so a count of 6, or any negative
		/// count, throws InvalidDataException. That exception passes out of the calling handler
		/// after the using blocks dispose the reader and stream.
		/// </summary>
		private static int ReadGearCount(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			if (count < 0 || count > remaining / sizeof(int))
			{
				throw new InvalidDataException("Gear count " + count + " does not fit in packet");
			}
			return count;
		}

		/// <summary>
		/// Reads the mode byte. BattleRoyale has no further data, Brawl has one more byte that is
		/// read and discarded, and any other mode returns. Nothing read here is stored.
		/// </summary>
		public void HandleGameInfoUpdate(EventData data)
		{
			using (MemoryStream stream = new MemoryStream((byte[])data.Parameters[17]))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					var gameMode = (GameMode)reader.ReadByte();

					switch (gameMode)
					{
						case GameMode.BattleRoyale:
							break;
						case GameMode.Brawl:
							reader.ReadByte();
							break;
						default:
							return;
					}
				}
			}
		}

	}
}
