/*
 * Runs whole matches with no window and checks what the match handler does with server events and
 * what it sends back. Match resets the world, starts StandInServer, loads the menu, waits for a
 * client in the lobby, gives the local player gear, clicks Start and then the Bomb mode, and waits
 * for build index 1. Tests then push events through StandInServer.SendEvent with Program.Packet
 * payloads and run frames. They read results from private fields of the PhotonServerHandler
 * singleton by name and from StandInServer.Instance.Requests, filtered by sub-operation. Each
 * helper builds on the ones before it: Started is Match plus the game-state event plus a local
 * spawn, and Remote adds a live remote player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using GameServerStandIn;
using Landfall.Network;
using Landfall.TABG;
using PC = Landfall.TABG.TABGPlayerClient;
using TABGPhoton.Common;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Prefabs;
using static SceneData;
using static UnityEngine.EngineHost;
using static UnityEngine.Object;
using static Xunit.Assert;
using C = Landfall.Network.PhotonServerConnector;
using E = TABGPhoton.Common.PhotonEventCode;
using V = UnityEngine.Vector3;

public class MatchTests
{
	/// <summary>
	/// Typed as byte so each packed value keeps the byte type; NO puts 255 into byte slots.
	/// </summary>
	const byte B0 = 0, B1 = 1, B2 = 2, B3 = 3, NO = 255;
	/// <summary>
	/// An identity rotation given as x, y, z, w floats.
	/// </summary>
	static readonly object[] Q = { 0f, 0f, 0f, 1f };
	static PhotonServerHandler H => PhotonServerHandler.instance;
	static Player Me => Player.localPlayer;
	static T In<T>(Component c) => c.GetComponentInChildren<T>();
	static T Of<T>(string f) => Get<T>(H, f);
	static List<PC> Alive => Of<List<PC>>("m_AlivePlayers");
	static List<NetworkGun> Loot => Of<List<NetworkGun>>("m_Weapons");
	/// <summary>
	/// List.Find gives null when no alive player has that index, so Body then throws a
	/// NullReferenceException.
	/// </summary>
	static PC Find(byte i) => Alive.Find(p => p.PlayerIndex == i);
	static Player Body(byte i) => Find(i).PlayerObject.GetComponent<Player>();
	/// <summary>
	/// Payloads of every request with this sub-operation, in the order they were sent, so Last and
	/// Single refer to send order.
	/// </summary>
	static byte[][] Sent(byte op) => StandInServer.Instance.Requests.Where(r => r.SubOperation == op).Select(r => r.Payload).ToArray();
	static void F(int n) => RunFrames(n);
	static void Match()
	{
		World.Clean();
		StandInServer.Start();
		SceneManager.LoadScene(Scenes.Menu);
		Program.RunUntil(() => StandInServer.Instance.Clients.Any(x => x.InLobby), 5f);
		// Entry 9 is registered before AttachGear asks for gear 9, so spawned bodies carry a Gear
		// that later tests look for with In<Gear>.
		LootDatabase.Instance.AddEntry(9, CreatePrefab("Hat").AddComponent<Gear>().gameObject);
		FindObjectOfType<CharacterGearHandler>().AttachGear(new[] { 9 });
		// The clicks follow the array order: StartButton first, then Bomb.
		foreach (string b in new[] { "StartButton", "Bomb" }) FindObjectsOfType<Button>().First(x => x.name == b).onClick.Invoke();
		// The match scene must become active within 15 seconds; the two frames after it let the
		// scene's objects start up.
		True(Program.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 15f));
		F(2);
	}
	static void Started()
	{
		Match();
		// Damage only counts after this state event: in MatchStartBindsPlayerAndEvents the same
		// hit leaves health at 100 before it and at 74 after it.
		Send(E.GameState, B1);
		Spawn(0, 0f);
	}
	static EventData Ev(params object[] xs) => new EventData { Parameters = Program.Packet(xs) };
	static void Send(E c, params object[] xs) => Run(2, c, xs);
	static void Run(int frames, E c, params object[] xs)
	{
		StandInServer.Instance.SendEvent((byte)c, Program.Packet(xs));
		F(frames);
		// Checking for exceptions after every event means a handler that throws fails the test at
		// the event that caused it.
		Empty(Exceptions);
	}
	/// <summary>
	/// Respawn record: the index twice, health 100, a position on the x axis, the y rotation and a
	/// mask; the mask ends up as CurseMask, so Re(1, 5f, 3) gives CurseMask 3.
	/// </summary>
	static object[] Re(byte i, float x, byte mask = 0, float ry = 0f) => new object[] { i, i, 100f, new V(x, 0f, 0f), ry, mask };
	static void Spawn(byte i, float x, float ry = 0f) => Send(E.PlayerRespawn, B1, Re(i, x, 0, ry));
	static void Join(byte i, byte g) => Send(E.PlayerJoined, i, g, "R" + i, 1, 9);
	static void Die(byte i) => Send(E.PlayerDied, i);
	static PC Remote(byte i, byte g)
	{
		// The player dies before the spawn because the respawn event brings back dead players, as
		// RespawnSpawnsLocalAndDeadPlayers shows.
		Join(i, g);
		Die(i);
		Spawn(i, 5f);
		return Find(i);
	}
	static Gun Arm(PC p)
	{
		p.NetworkPlayerHandler.ChangeWeapons(GunItem, -1, -1, -1, 0, new int[0]);
		// In ChunkEventsPlaceAndDrop a weapon first shows on the third frame, so three frames are
		// enough for the Gun to exist.
		F(3);
		return In<Gun>(p.NetworkPlayerHandler);
	}
	static void Fire(FiringMode m, params object[] xs)
	{
		RunFor(0.2f);
		Run(1, E.PlayerFire, B1, (byte)m, 0, xs);
	}
	/// <summary>
	/// Update record: index, a zero byte, position, rotation 10 and 20 (read back as PlayerRotation
	/// (10, 20)), aiming, forward direction and the movement type t.
	/// </summary>
	static object[] Full(byte i, V p, byte t) => new object[] { i, B0, p, 10f, 20f, true, V.forward, t };

	[Fact]
	public void MatchStartBindsPlayerAndEvents()
	{
		Match();
		var l = H.LocalPlayer;
		Equal((C.PlayerIndex, C.GroupIndex, C.PlayerName, C.PlayerGearData ?? ""), (l.PlayerIndex, l.GroupIndex, l.PlayerName, string.Join(",", l.GearData)));
		Spawn(0, 0f);
		var d = Me.GetComponent<PlayerDeath>();
		Action hit = () => d.TakeDamage(V.forward * 40f, V.zero, false, null, false, true);
		// This hit happens before the game-state event, so health stays at 100.
		hit();
		Equal(100f, d.health);
		Send(E.GameState, B1);
		hit();
		Equal(74f, d.health);
		Join(1, 0);
		var r = Find(1);
		// A queued update is not applied until a frame runs: the position is still zero here and
		// becomes V.one after F(1).
		H.EnquePlayerUpdate(Ev(B1, Full(1, V.one, 0), B0));
		Equal(V.zero, r.PlayerPosition);
		F(1);
		Equal(V.one, r.PlayerPosition);
		Die(1);
		True(Of<List<PC>>("m_DeadPlayers").Contains(r) && r.IsDead);
	}

	[Fact]
	public void RespawnSpawnsLocalAndDeadPlayers()
	{
		Started();
		var old = Me.gameObject;
		var st = new GameObject("Streamer").AddComponent<SoltanixStreaming>();
		st.enabled = false;
		st.gameObject.AddComponent<AssignAllStreamers>();
		// Respawning the local player replaces its body: the old object is destroyed and the new
		// one gets control, gear, the name prefix and the sent x and yaw.
		Spawn(0, 3f, 90f);
		True(old == null && Me.gameObject.activeSelf && Me.GetComponent<HasControl>().hasControl && In<Gear>(Me) != null);
		Equal(("(LOCAL)0 : " + C.PlayerName, 3f, 90f), (Me.name, Me.transform.position.x, Mathf.Round(Me.transform.eulerAngles.y)));
		Equal(H.LocalPlayer.PlayerHip, Get<Transform>(st, "m_camera"));
		NotNull(InventoryUI.instance);
		Join(1, 1);
		Die(1);
		Join(2, C.GroupIndex);
		Die(2);
		int n = 0;
		// Swapping in a counter shows that the callback runs once for the whole three-record
		// event, not once per record.
		Set(H, "m_OnPlayersUpdatedAction", (Action)(() => n++));
		Send(E.PlayerRespawn, B3, Re(1, 5f, 3), Re(1, 9f, 3), Re(2, 7f));
		var r = Find(1);
		// Player 1 has two records but is counted once; with two records for one player, the first
		// record sets the body, so x is 5 and not 9.
		Equal((1, 2, 3), (n, Alive.Count(x => x == r || x == H.LocalPlayer), (int)r.CurseMask));
		var rp = Body(1);
		// Player 1 is in group 1, a different group from the local one, so it gets the enemy
		// material. Player 2 joined the local group and is friendly.
		False(rp.isFriendly || rp.GetComponent<HasControl>().hasControl || !rp.gameObject.activeSelf);
		Equal((EnemyMaterial, true, 5f), (In<Renderer>(rp).sharedMaterial, In<Gear>(rp) != null, rp.transform.position.x));
		True(Body(2).isFriendly && In<Renderer>(Body(2)).sharedMaterial != EnemyMaterial);
	}

	[Fact]
	public void RemoteShotIsReplayed()
	{
		Started();
		// A freshly armed remote gun holds no bullets, so replaying a shot does not depend on its
		// ammo.
		Equal(0, Arm(Remote(1, 1)).bullets);
		var at = new V(30f, 2f, 0f);
		// The rotation (0, .7071, 0, .7071) turns 90 degrees about y, so the projectile faces +x,
		// which is what forward.x > .9 checks.
		Fire((FiringMode)3, at, new object[] { 0f, .7071f, 0f, .7071f });
		var ph = FindObjectOfType<ProjectileHit>().transform;
		True(V.Distance(ph.position, at) < 10f && ph.forward.x > .9f);
		Fire(FiringMode.Fire);
		Set(H, "m_Inited", false);
		Fire(FiringMode.Fire);
		Equal(2, FindObjectsOfType<ProjectileHit>().Length);
	}

	[Fact]
	public void PlayerUpdateMovesPlayersAndCars()
	{
		Started();
		var r = Remote(1, 1);
		// The chunk entry places one car, index 5, for the player update below to move.
		Send(E.ChunkEntry, 0, (ushort)1, 5, 100f, V.zero, Q, NO, NO);
		var car = Of<List<TABGCarClient>>("m_Cars")[0];
		var p = new V(4f, 2f, 4f);
		// The record for index 9 matches no player and is skipped without an exception. The local
		// player's own record does not move its body (x stays below 1), while the car with index 5
		// moves to x 9.
		Run(1, E.PlayerUpdate, B3, Full(9, p, 0), Full(0, p, 0), Full(1, p, 0x81), B1, 5, new V(9f, 0f, 0f), Q);
		var hip = In<Hip>(Body(1)).transform;
		Equal((p, (byte)0x81, new Vector2(10f, 20f), true, V.forward), (r.PlayerPosition, r.MovementType, r.PlayerRotation, r.IsAiming, r.MovementDirection));
		// The remote hip is pulled towards the sent point from the ground, so its rigidbody gains
		// an upward speed.
		True(V.Distance(hip.position, p) < 0.5f && hip.GetComponent<Rigidbody>().velocity.y > 1f);
		True(Me.transform.position.x < 1f && car.CarReference.transform.position.x == 9f);
		// The yaw comes from the second rotation value and the pitch from the first, so (10, 20)
		// reads back as (20, 10).
		Func<Player, (float, float)> look = b => (Mathf.Round(b.xRot.eulerAngles.y), Mathf.Round(b.yRot.eulerAngles.x));
		Equal((20f, 10f), look(Body(1)));
		// Short records carry one angle, which replaces only the second rotation value: (10, 20)
		// becomes (10, 45). The local body's look stays at zero.
		Send(E.PlayerUpdate, B2, B1, B2, V.one, 45f, B0, B2, V.one, 45f, B0);
		Equal((V.one, new Vector2(10f, 45f)), (r.PlayerPosition, r.PlayerRotation));
		Equal(((45f, 10f), (0f, 0f)), (look(Body(1)), look(Me)));
		r.UpdateDrivingState(true, car);
		for (int i = 0; i < 2; i++)
		{
			// The car is destroyed after the first pass, so the second update (x 13) still moves
			// the player but has no car left to move; the car stays at the 12 from the first pass.
			Send(E.PlayerUpdate, B1, B1, B1, new V(12f + i, 0f, 3f), Q, V.zero, 1f, 2f, B0, B0);
			Equal(12f, car.CarReference.transform.position.x);
			DestroyImmediate(car.CarReference.gameObject);
		}
		Equal((new Vector2(1f, 2f), 13f), (r.PlayerRotation, r.PlayerPosition.x));
		DestroyImmediate(r.PlayerObject);
		float y = 0f;
		// With the body destroyed, the next update spawns a new one; the callback records its
		// height, which is 0.9387 below the reported y.
		Set(H, "m_OnPlayerSpawnedAction", (Action<PC>)(x => y = x.PlayerObject.transform.position.y));
		Send(E.PlayerUpdate, B1, Full(1, p, 0), B0);
		Equal(p.y - 0.9387f, y, 4);
	}
	/// <summary>
	/// Player record for chunk events; gear 1 adds gear id 9, any other value sends null.
	/// </summary>
	static object[] P(byte i, int gear) => new object[] { i, B3, GunItem, 50f, true, true, gear, gear == 1 ? 9 : null, GunItem, -1, -1, 0, B0 };

	[Fact]
	public void ChunkEventsPlaceAndDrop()
	{
		Started();
		LootDatabase.Instance.AddEntry(10, CreatePrefab("Bless").AddComponent<PublicInt>().gameObject);
		Join(1, 1);
		var r = Find(1);
		object[] loot = { AmmoItem, 77 }, c = { 100f, V.zero, Q };
		Func<(bool, bool)> w = () => (Get<GameObject>(r.NetworkPlayerHandler, "m_SpawnedWeapon") != null, Body(1).skyDiving.enabled);
		// Two players, two loot items and cars 5 and 6 in one event; trailing NO bytes fill slots
		// that are left empty.
		Run(1, E.ChunkEntry, B0, B2, (ushort)2, (ushort)2, P(0, 1), P(1, 1), loot, 5, V.one, loot, 6, V.one, 5, c, B1, NO, 6, c, NO, NO);
		// The weapon and the sky-diving state appear only from the third frame (f > 1), not at the
		// event itself.
		for (int f = 0; f < 3; f++, F(1)) Equal((f > 1, f > 1), w());
		var cars = Of<List<TABGCarClient>>("m_Cars");
		var rp = Body(1);
		Equal((GunItem, 50f, true, 5, 5, 3), (r.WeaponType, r.Health, r.IsDown, r.CurrentCar.CarIndex, Loot.Single().PickUpGun.m_quanitity, (int)r.PlayerState));
		True(rp.skyDiving.enabled && rp.GetComponent<PlayerDeath>().isDown && rp.m_sitting.isSeated && r.IsDriving);
		True(In<Gun>(rp) != null && In<Gear>(rp) != null);
		Equal((false, true, 6), (cars[0].CarReference.mainRig.isKinematic, cars[1].CarReference.mainRig.isKinematic, cars[1].CarIndex));
		// The same record with a leading 1 is accepted, but with a leading 0 it throws
		// InvalidDataException.
		H.HandleChunkEntry(Ev(B1, B1, 0, P(1, 99)));
		Throws<System.IO.InvalidDataException>(() => H.HandleChunkEntry(Ev(B0, B1, 0, P(1, 99))));
		// Entry 10 is the PublicInt prefab, so the value 3 lands in its publicInt; the player also
		// moves to car 6.
		Send(E.PlayerEnteredChunk, P(1, 0), 10, 3, 90, B1, 6, B1, NO);
		Equal((3, 6), (In<PublicInt>(rp).publicInt, r.CurrentCar.CarIndex));
		Send(E.PlayerLeftChunk, B1, B1, B3);
		True(r.PlayerObject != null);
		// The first leave event keeps the player; the longer second one removes the player and car
		// 6 but leaves car 5.
		Send(E.PlayerLeftChunk, B1, B2, B3, B0);
		True(r.PlayerObject == null && cars[1].CarReference == null && cars[0].CarReference != null);
	}

	[Fact]
	public void LootChatRegenAndReviveEvents()
	{
		Started();
		var r = Remote(1, 0);
		Send(E.ChunkEntry, B0, B0, B1, B0, B0, B0, AmmoItem, 77, 5, V.one);
		var loot = Loot[0].PickUpGun;
		Send(E.LootRemovedFromMap, 77);
		True(loot == null && Loot.Count == 0);
		// Three frames give the item time to reach the local inventory.
		Run(3, E.PlayerLootRecieved, B1, B0, AmmoItem, 50, 0);
		Equal(50, Me.m_inventory.HowManyExistsInInventoryOfType(AmmoItem));
		var d = Body(1).GetComponent<PlayerDeath>();
		d.AssignNewHealth(50f);
		Run(30, E.PlayerRegeneration, B1);
		True(d.health > 50f);
		// Four bytes, two per character with the low byte first, give the two-character text "hé".
		Send(E.ChatMessage, B1, (byte)4, (byte)'h', B0, (byte)0xE9, B0);
		Equal("hé", r.NetworkPlayerHandler.LastChatMessage);
		string helped = "";
		foreach (string x in new[] { "0103", "1103", "1123", "0123", "0013" })
		{
			// Each digit string becomes the byte payload; the second digit chooses whose
			// PlayerDeath is checked. Of the five steps, only 1123 leaves that player not being
			// helped up.
			Send(E.ReviveState, x.Select(c => (byte)(c - '0')).ToArray());
			helped += (x[1] == '1' ? d : Me.GetComponent<PlayerDeath>()).isBeingHelpedUp ? 1 : 0;
		}
		Equal("11011", helped);
		r.Down();
		Send(E.ReviveState, B2, B1, B2);
		Send(E.GameInfo, (byte)GameMode.Brawl, B0);
		// An empty GameInfo packet ends the read early, and the error is recorded as an
		// EndOfStreamException rather than thrown out of the frame.
		StandInServer.Instance.SendEvent((byte)E.GameInfo, Program.Packet());
		F(2);
		IsType<System.IO.EndOfStreamException>(Exceptions.Single());
		Exceptions.Clear();
		False(r.IsDown || d.isDown);
	}

	[Fact]
	public void LocalRequestsReachTheServer()
	{
		Started();
		var d = Me.GetComponent<PlayerDeath>();
		var r = Remote(1, 0);
		d.AssignNewHealth(50f);
		// Health is set to 50 and then healed by 10.
		d.Heal(10f);
		Me.GetComponent<NetworkPlayer>().GetRiptDawg();
		r.NetworkPlayerHandler.GetRiptDawg();
		var g = World.GiveGun(Me, 60);
		RunFor(1f);
		for (int i = 0; i < 3; i++)
		{
			World.Press(KeyCode.Mouse0);
			g.networkSyncProjectile = true;
			RunFor(0.2f);
			// The watcher is added to the projectile prefab after the second shot, so only the
			// third shot carries a watcher index.
			if (i == 1) Prefabs.Projectile.AddComponent<ProjectileSyncWatcher>();
		}
		int id = FindObjectOfType<ProjectileSyncWatcher>().WatcherIndex;
		d.Kill(true);
		F(2);
		// The second Kill sends nothing more: sub-operations 204 and 205 each hold exactly one
		// request.
		d.Kill(true);
		F(2);
		var shots = Sent(206);
		Equal((60f, 0, 0), (BitConverter.ToSingle(Sent(203).Last(), 0), Sent(204).Single()[0], Sent(205).Single()[0]));
		// The third shot carries the watcher's index, read as an int at offset 33, and that index
		// is negative.
		Equal((1, 5, 3, 33, 7, id, true), (shots[0][0], shots[0].Length, shots[1][0], shots[1].Length, shots[2][0], BitConverter.ToInt32(shots[2], 33), id < 0));
		Func<int, float> f = k => BitConverter.ToSingle(shots[1], k);
		// In the second shot, the four floats from offset 17 make a unit quaternion and the three
		// from offset 5 make a non-zero vector.
		True(Math.Abs(f(17) * f(17) + f(21) * f(21) + f(25) * f(25) + f(29) * f(29) - 1) < .01 && new V(f(5), f(9), f(13)) != V.zero);
	}

	[Fact]
	public void HitsOnOtherPlayersReachTheServer()
	{
		Started();
		Spawn(0, 0f, 90f);
		var r = Remote(1, 1);
		Remote(2, 1);
		World.GiveGun(Me, 60);
		Arm(r);
		RunFor(1f);
		// Remote 1 stands at x 10 and remote 2 at x 30, both in the line of a local player who
		// faces +x after the 90-degree spawn.
		Send(E.PlayerUpdate, B2, Full(1, new V(10f, 1.6f, 0f), 0), Full(2, new V(30f, 1.6f, 0f), 0), B0);
		Run(1, E.PlayerFire, B1, (byte)3, 0, new V(28f, 1.6f, 0f), new object[] { 0f, .7071f, 0f, .7071f });
		World.Press(KeyCode.Mouse0);
		F(3);
		var hit = Sent(208).Single();
		Func<int, float> f = k => BitConverter.ToSingle(hit, k);
		// Only the nearer player 1 is hit; the force vector in the request is as long as the
		// health that player lost.
		Equal((B1, 100f - Body(1).GetComponent<PlayerDeath>().health), (hit[0], new V(f(1), f(5), f(9)).magnitude));
		True(FindObjectOfType<ProjectileHit>() == null && Body(2).GetComponent<PlayerDeath>().health == 100f);
	}

	[Fact]
	public void ProjectileSyncIsRelayed()
	{
		Started();
		var all = Of<Dictionary<int, ProjectileSyncWatcher>>("m_SyncWatchers");
		var r = Remote(1, 0);
		Arm(r).networkSyncProjectile = true;
		Prefabs.Projectile.AddComponent<ProjectileSyncWatcher>();
		var got = new List<object>();
		// A remote shot with watcher index -5 makes a local copy registered under -5.
		Fire((FiringMode)7, V.one, Q, -5);
		var copy = all[-5];
		copy.DoStuffWithFloatAction += v => got.Add(v);
		Send(E.ProjectileSync, B1, -5, false, false, 5, B3, 2.5f);
		// The sync event turns off the copy's control and passes 2.5 to its float action.
		Equal((false, 2.5f), (copy.m_HasControl, got[0]));
		var w = new GameObject("Preset").AddComponent<ProjectileSyncWatcher>();
		Set(w, "m_PresetWatcherIndex", 42);
		var curse = Child(r.PlayerObject, "Curse");
		curse.AddComponent<Curse>();
		curse.AddComponent<PublicInt>().publicInt = 2;
		var cw = curse.AddComponent<ProjectileSyncWatcher>();
		F(1);
		// A preset index registers the watcher under 42 with control. A watcher on a remote
		// player's Curse is registered under 30001 without control.
		True(all[42] == w && w.m_HasControl && all[30001] == cw && !cw.m_HasControl);
		w.DoStuffWithBoolAction += v => got.Add(v);
		w.DoStuffWithIntAction += v => got.Add(v);
		w.DoStuffWithFloatAction += v => got.Add(v);
		w.DoStuffWithVector3Action += v => got.Add(v);
		w.DoStuffWithRigAndVector3Action += (rig, v) => got.Add(rig);
		Get<UnityEngine.Events.UnityEvent>(w, "ActionEvent").AddListener(() => got.Add(w));
		w.DoStuff(true);
		var hip = In<Hip>(Body(1)).GetComponent<Rigidbody>();
		w.CallDoStuffWithBool(true);
		w.CallDoStuffWithInt(5);
		w.CallDoStuffWithFloat(1.5f);
		w.CallDoStuffWithVector3(V.one);
		w.CallDoStuffWithTwoVector3(V.one, V.up);
		w.CallDoStuffWithRig(hip);
		w.CallDoStuffWithRigAndVector3(hip, V.up);
		H.LocalPlayer.UpdateIndex(9);
		F(2);
		// After DoStuff adds w, each value from the calls appears twice in the list, in call
		// order.
		Equal(new object[] { 2.5f, w, true, 5, 1.5f, V.one, hip, true, 5, 1.5f, V.one, hip }, got);
		// Lengths after removing 11 bytes; destroying w later adds an eighth message that holds
		// index 42 at offset 1.
		Equal(new[] { 2, 5, 5, 13, 25, 3, 15 }, Sent(207).Select(x => x.Length - 11));
		Destroy(w.gameObject);
		F(2);
		var last = Sent(207).Last();
		Equal((8, 42, 1), (Sent(207).Length, BitConverter.ToInt32(last, 1), last[5]));
		// A float packs as its four raw bytes.
		Equal(BitConverter.GetBytes(1.5f), new SyncWatcherDataFloat(1.5f).GetPackedData());
	}
	static int TeamWalls(byte mode)
	{
		// Writes the mode into the current room's properties before the selector object becomes
		// active.
		C.Client.CurrentRoom.CustomProperties[TABGKeys.MATCHMODE_KEY] = mode;
		var g = new GameObject("Walls");
		// The object starts inactive so that both wall fields are set before the selector's
		// start-up code runs.
		g.SetActive(false);
		var s = g.AddComponent<TeamSoloSelectorBrawl>();
		var so = new GameObject("Solo");
		Set(s, "m_SoloWalls", so);
		Set(s, "m_TeamWalls", g = new GameObject("Team"));
		s.gameObject.SetActive(true);
		// 2 means the team walls are active and 1 means the solo walls are, so mode 1 gives 2 and
		// modes 0 and 2 give 1.
		return (g.activeSelf ? 2 : 0) + (so.activeSelf ? 1 : 0);
	}

	[Fact]
	public void PodiumWallsAndDeadTeamMates()
	{
		Started();
		var r = Remote(1, 1);
		r.ChangeWeaponType(GunItem);
		// A weapon type with no item: the local podium body never gets a Gun, while the remote one
		// gets its Gun from the second frame.
		H.LocalPlayer.ChangeWeaponType(777);
		var root = new GameObject("Podiums");
		// Two podium slots at x 50 and 51, each with a name text.
		for (int i = 0; i < 2; i++) Child(Child(root, "P", V.right * (50 + i)), "Name").AddComponent<TextMeshPro>();
		root.AddComponent<ScorePodiumHandler>().Populate(new List<PC> { H.LocalPlayer, r });
		var b = FindObjectsOfType<Player>().Where(x => x.transform.position.x >= 50f).OrderBy(x => x.transform.position.x).ToArray();
		for (int f = 0; f < 4; f++, F(1)) Equal((false, f > 1), (In<Gun>(b[0]) != null, In<Gun>(b[1]) != null));
		Equal(new[] { C.PlayerName.ToUpper(), "R1" }, root.GetComponentsInChildren<TextMeshPro>().Select(x => x.text));
		True(b.Length == 2 && b.All(x => !x.GetComponent<HasControl>().hasControl) && b[0].isFriendly && !b[1].isFriendly);
		Equal((EnemyMaterial, true), (In<Renderer>(b[1]).sharedMaterial, In<Gear>(b[1]) != null && In<Gun>(b[1]) != null));
		Equal((2, 1, 1), (TeamWalls(1), TeamWalls(0), TeamWalls(2)));
		C.SetNetworkMatch(false);
		Equal(2, TeamWalls(0));
		Func<bool> dead = H.HasDeadTeamMates;
		// Player 2 joins group 0, which the later asserts count as the local group; player 1 is in
		// group 1 and does not count.
		Join(2, 0);
		Die(1);
		False(dead());
		Die(2);
		True(dead());
		Spawn(2, 8f);
		False(dead());
	}

	[Fact]
	public void NetworkTestChangesGroups()
	{
		Match();
		var t = new GameObject("NetworkTest").AddComponent<NetworkTest>();
		F(2);
		var sent = Get<Queue<KeyValuePair<byte, Dictionary<byte, object>>>>(Get<PhotonPeer>(t, "m_Peer"), "m_Outgoing");
		var ops = new List<string>();
		foreach (var k in new[] { KeyCode.Alpha2, KeyCode.Alpha3 })
		{
			// Each key is held for one frame and then released; the message at the head of the
			// outgoing queue is recorded for each key.
			Input.HoldKey(k);
			F(1);
			Input.ReleaseKey(k);
			ops.Add(sent.Peek().Key + string.Concat(sent.Peek().Value.Select(x => " " + x.Key + ":" + ((byte[])x.Value)[0])));
		}
		F(1);
		Equal(new[] { "248 238:2", "248 239:2 238:3" }, ops);
		True(Debug.Messages.Contains("Status: Connect") && Debug.Messages.Contains("Group: 3"));
	}
}
