using System;
using System.IO;
using ExitGames.Client.Photon.LoadBalancing;
using FMODUnity;
using GameServerStandIn;
using Landfall.Network;
using TABGPhoton.Common;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Gear;
using static Pickup;
using static UnityEngine.EngineHost;
using static Xunit.Assert;
using Object = UnityEngine.Object;

public class PlayerTests : IDisposable
{
	public void Dispose()
	{
		StandInServer.Stop();
		PhotonServerConnector.SetNetworkMatch(false);
	}

	/// <summary>
	/// Each step waits on the one before it: RunUntil allows 5 seconds for the lobby and 15 for the
	/// scene switch. Player.localPlayer is returned only after the respawn event for the local
	/// index has been handled.
	/// </summary>
	private static Player Match()
	{
		World.Clean();
		StandInServer.Start();
		SceneManager.LoadScene(Scenes.Menu);
		var c = Object.FindObjectOfType<PhotonServerConnector>();
		Program.RunUntil(() => PhotonServerConnector.Client.State == ClientState.JoinedLobby, 5f);
		SceneData.Get<Button>(c, "m_StartButton").onClick.Invoke();
		SceneData.Get<GameObject>(c, "m_GameModeSelectorObject").transform.Find("Grid/Bomb").GetComponent<Button>().onClick.Invoke();
		Program.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 15f);
		// Two frames let the new scene's components start before the local player index is read.
		RunFrames(2);
		byte i = PhotonServerHandler.instance.LocalPlayer.PlayerIndex;
		Send(PhotonEventCode.PlayerRespawn, w => { w.Write(new byte[] { 1, i, i }); w.Write(100f); w.Write(new byte[17]); });
		return Player.localPlayer;
	}

	/// <summary>
	/// Switches the match to Started through a server event; the damage and healing checks depend
	/// on whether this has happened yet.
	/// </summary>
	private static void Begin()
	{
		Send(PhotonEventCode.GameState, w => w.Write((byte)GameState.Started));
	}

	/// <summary>
	/// The two frames after SendEvent let the client receive and handle the event before the caller
	/// asserts.
	/// </summary>
	private static void Send(PhotonEventCode code, Action<BinaryWriter> write)
	{
		StandInServer.Instance.SendEvent((byte)code, Program.Payload(write));
		RunFrames(2);
	}

	/// <summary>
	/// Counts every recorded request with this sub-operation since the server started, not only new
	/// ones, so callers compare counts taken before and after. The frames first let anything still
	/// pending arrive.
	/// </summary>
	private static int Sent(byte op)
	{
		RunFrames(2);
		return StandInServer.Instance.Requests.FindAll(r => r.SubOperation == op).Count;
	}

	/// <summary>
	/// Only the raw amount along forward varies. The position is zero and no damager is passed,
	/// which leaves the down and self flags as the inputs the damage checks change.
	/// </summary>
	private static void Hit(PlayerDeath d, float raw, bool down = false, bool self = false)
	{
		d.TakeDamage(Vector3.forward * raw, Vector3.zero, down, null, false, self);
	}

	/// <summary>
	/// Two points count as the same when their distance is zero to three decimal places.
	/// </summary>
	private static void Near(Vector3 a, Vector3 b)
	{
		Equal(0f, Vector3.Distance(a, b), 3);
	}

	private static Gear NewGear(GearType type)
	{
		Gear gear = CreatePrefab("Gear").AddComponent<Gear>();
		SceneData.Child(gear.gameObject, "Visual");
		gear.gearType = type;
		return gear;
	}

	[Fact]
	public void SetupMakesLocalAndRemotePlayers()
	{
		World.Clean();
		SceneManager.LoadScene(Scenes.Menu);
		PhotonServerConnector.SetNetworkMatch(false);
		Object.Instantiate(Prefabs.Player);
		RunFrames(3);
		Null(InventoryUI.instance);
		Player p = World.Offline();
		True(p.m_head.gameObject.layer == 13 && p.transform.Find("TabsUnit").gameObject.layer == 13 && p.m_inventory != null
			&& p.m_studioListener.enabled && p.m_playerCamera.GetComponent<PostProcessingBehaviour>().enabled);
		string log = "";
		var actions = new GameObject().AddComponent<GM_SpawnPlayerAction>();
		// Spawn callbacks log in order. The remote player raises only the general one, and the
		// local player raises the local one before the general one, which gives "any local any ".
		actions.spawnLocalPlayerAction += o => log += "local ";
		actions.spawnPlayerAction += o => log += "any ";
		var control = Prefabs.Player.GetComponent<HasControl>();
		// Toggling hasControl on the prefab, not on an instance, makes the next copy remote; it is
		// restored before the local copy is spawned.
		control.hasControl = false;
		var remote = Object.Instantiate(Prefabs.Player).GetComponent<Player>();
		control.hasControl = true;
		Object.Instantiate(Prefabs.Player);
		RunFrames(1);
		// Layer 13, the listener and post-processing stay off for the remote copy.
		False(remote.m_studioListener.enabled || remote.m_playerCamera.GetComponent<PostProcessingBehaviour>().enabled || remote.m_head.gameObject.layer == 13);
		Equal("any local any ", log);
		Single(Object.FindObjectsOfType<InventoryUI>());
		Equal(3, RuntimeManager.Instances.FindAll(i => i.Path == "event:/Music/Holding").Count);
		Equal(13, Match().m_head.gameObject.layer);
	}

	[Fact]
	public void PlayerHelpers()
	{
		Player p = World.Offline();
		Vector3 head = p.m_head.transform.position;
		// The target is 3 right and 4 up from the head. xRot turns to face right, while yRot
		// points along the normalized (3,4,0)/5 = (0.6, 0.8, 0).
		p.LookAt(head + new Vector3(3f, 4f, 0f));
		Near(Vector3.right, p.xRot.forward);
		Near(new Vector3(0.6f, 0.8f, 0f), p.yRot.forward);
		// With the flag set, yRot points straight forward even though the target is 4 up and 3
		// ahead, so the vertical part is dropped.
		p.LookAt(head + new Vector3(0f, 4f, 3f), true);
		Near(Vector3.forward, p.yRot.forward);
		// A factor of 0.5 moves only halfway from forward to right, which leaves xRot 45 degrees
		// from right.
		p.LookAt(head + Vector3.right, false, 0.5f);
		Equal(45f, Vector3.Angle(p.xRot.forward, Vector3.right), 1);
		var guard = p.m_hip.gameObject.AddComponent<MakeSureIDontGoThroughThings>();
		RunFrames(2);
		Vector3 to = new Vector3(5f, 1f, 5f);
		// An absolute move puts the hip at the point and clears the guard's m_hasLastPosition.
		// With true, the vector is added as an offset instead.
		p.MovePlayer(to);
		Near(to, p.m_hip.transform.position);
		False(SceneData.Get<bool>(guard, "m_hasLastPosition"));
		p.MovePlayer(Vector3.up, true);
		Near(to + Vector3.up, p.m_hip.transform.position);
		// A second save under the same key overwrites the first, and a missing key returns the
		// supplied default.
		p.SaveFloat("a", 1f);
		p.SaveFloat("a", 2f);
		Equal(new[] { 2f, 7f }, new[] { p.LoadFloat("a", 0f), p.LoadFloat("b", 7f) });
		p.m_weaponHandler.CurrentWeapon = EquipSlots.WeaponSlot01;
		p.ForceHolster = true;
		Equal(EquipSlots.HolsterSlot, p.m_weaponHandler.CurrentWeapon);
		// Each of the four flags alone makes IsInterface true. Each is reset to false before the
		// next, so the False check at the top of the loop proves the others are off.
		foreach (Action<bool> f in new Action<bool>[] { v => Player.usingInterface = v, v => MapHandler.isMiniMap = v, v => CA_BuyMenu.IsOpen = v, v => Minigame_Healing.isHealing = v })
		{
			False(Player.IsInterface());
			f(true);
			True(Player.IsInterface());
			f(false);
		}
		// Offline, any object maps to the local player. In the match below, a plain object maps to
		// null and only a NetworkOwner resolves to its player.
		Same(p, Player.GetNetWorkOwner(new GameObject()));
		var torso = p.Torso.GetComponent<Rigidbody>();
		// Without a streaming object, LockPlayer leaves the torso dynamic. Once a
		// SoltanixStreaming with AssignAllStreamers exists, it points the streamer's camera at the
		// hip, makes the torso kinematic and disables Gravity.
		p.LockPlayer();
		False(torso.isKinematic);
		var streamer = new GameObject().AddComponent<SoltanixStreaming>();
		streamer.gameObject.AddComponent<AssignAllStreamers>();
		p.LockPlayer();
		Same(p.m_hip.transform, SceneData.Get<Transform>(streamer, "m_camera"));
		True(torso.isKinematic && !p.GetComponent<Gravity>().enabled);
		p = Match();
		var owned = new GameObject();
		Null(Player.GetNetWorkOwner(owned));
		owned.AddComponent<NetworkOwner>().Init(0, p.transform);
		Same(p, Player.GetNetWorkOwner(owned));
	}

	[Fact]
	public void StatModsComeOffAndScaleRigs()
	{
		Player p = World.Offline();
		var torso = p.Torso.GetComponent<Rigidbody>();
		var mods = new CharacterStatMods { healthAdd = 1f, spreadMultiplier = 2f };
		// Adding healthAdd 1 and spreadMultiplier 2 raises torso mass to 1.2498 and halves
		// selfKnockbackMultiplier. Removing the same mods returns every stat to its neutral value.
		p.ChangeStats(mods, true);
		Equal(new[] { 1.2498f, 0.5f }, new[] { (float)Math.Round(torso.mass, 4), p.stats.selfKnockbackMultiplier });
		p.ChangeStats(mods, false);
		Equal(new[] { 0f, 1f, 1f, 1f }, new[] { p.stats.healthAdd, p.stats.healthMultiplier, p.stats.spreadMultiplier, p.stats.selfKnockbackMultiplier });
	}

	[Fact]
	public void DamageTakesScaledHealth()
	{
		Player p = World.Offline();
		PlayerDeath d = p.m_playerDeath;
		var ragdoll = p.GetComponent<RagdollHandler>();
		int owner = 0, actions = 0;
		// Damage listeners receive 255 as the owner index for a hit with no damager.
		d.AddOnDamageEvent((a, w, o) => owner += o);
		d.TakeDamageAction += (a, b, c, e) => actions++;
		// Raw 100 leaves 35 health, so 65 is taken. Later steps keep the same 0.65 ratio: 90 takes
		// 58.5 and 10 takes 6.5.
		Hit(d, 100f);
		Equal(new[] { 35f, 0.2f, 65f, 0.5f }, new[] { d.health, ragdoll.timeToFall, p.GetComponent<DamageEffects>().Strength, p.GetComponent<MovementHandler>().MovementMultiplier });
		Contains(RuntimeManager.PlayedOneShots, s => s.Path == p.m_player2dSFX.takeDamageSound);
		True(p.GetComponentInChildren<Eyes>().IsClosed && owner == 255);
		RunFrames(1);
		True(actions == 1 && p.GetComponent<WobbleShake>().Offset != Vector3.zero);
		RunFor(0.3f);
		d.health = 100f;
		// At 90 raw the ragdoll does not fall (timeToFall -1), unlike the 0.2 seconds set by the
		// hit of 100.
		Hit(d, 90f);
		Equal(-1f, ragdoll.timeToFall);
		// At 0.9 seconds into a 1-second immunity, the down and self-flagged hit changes nothing,
		// so health stays at 100 - 58.5 = 41.5.
		d.MakeImmuneFor(1f);
		RunFor(0.9f);
		Hit(d, 10f, true, true);
		Equal(41.5f, d.health, 3);
		RunFor(0.2f);
		// Immunity has lapsed by 1.1 seconds, so this hit takes 6.5 and leaves 35. Once dead is
		// set, further hits are ignored.
		Hit(d, 10f);
		d.dead = true;
		Hit(d, 10f);
		Equal(35f, d.health, 3);
		// In a match, before Begin even a down-flagged hit is ignored, and after it a plain hit is
		// too. Only down or self hits apply, at 6.5 each: 100 - 13 = 87.
		d = Match().m_playerDeath;
		Hit(d, 10f, true);
		Begin();
		Hit(d, 10f);
		Equal(100f, d.health);
		Hit(d, 10f, true);
		Hit(d, 10f, false, true);
		Equal(87f, d.health, 3);
	}

	[Fact]
	public void DownKillAndDie()
	{
		Player p = World.Offline();
		PlayerDeath d = p.m_playerDeath;
		CharacterGearHandler gear = p.m_characterGearHandler;
		// 200 raw downs the player without killing; Ressurect brings them back up at 15 health.
		Hit(d, 200f);
		True(d.isDown && !d.dead);
		d.Ressurect();
		True(d.health == 15f && !d.isDown && !d.dead);
		foreach (var t in new[] { GearType.ARMOR, GearType.HELMET })
		{
			var worn = Object.Instantiate(Prefabs.Ammo).GetComponent<Pickup>();
			worn.gameObject.AddComponent<GearPickup>().gear = NewGear(t);
			p.m_inventory.SetEquipmentInSlot(t == GearType.ARMOR ? EquipSlots.ArmorSlot : EquipSlots.HeadSlot, worn);
		}
		// Going down with 40 health takes the armor instance off. The dead call then restores both
		// gear instances instead of clearing them.
		d.SetAliveState(false, true, 40f);
		True(d.isDown && d.health == 40f && gear.GetGearInstance(GearType.ARMOR) == null);
		d.SetAliveState(true, false, 0f);
		True(d.dead && gear.GetGearInstance(GearType.ARMOR) != null && gear.GetGearInstance(GearType.HELMET) != null);
		// AssignNewHealth clamps 150 to 100 and turns a negative value into -1.
		d.AssignNewHealth(150f);
		Equal(100f, d.health);
		d.AssignNewHealth(-20f);
		Equal(-1f, d.health);
		Gun first = World.GiveGun(p, 60);
		var sight = SceneData.Child(first.gameObject, "Sight").AddComponent<WeaponAttatchment>();
		Func<EquipSlots, Gun> arm = s => { var g = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>(); p.m_weaponHandler.Equip(g, s); return g; };
		Gun third = arm(EquipSlots.WeaponSlot03), second = arm(EquipSlots.WeaponSlot02);
		second.gameObject.SetActive(false);
		// Bringing the player back up reactivates the hidden second gun.
		d.SetAliveState(false, false, 100f);
		True(second.gameObject.activeSelf);
		RunFrames(1);
		p.m_sitting.isSeated = true;
		InventoryUI.SetState(true);
		int dies = 0;
		d.DieAction += () => dies++;
		d.DieActionWithPlayer += x => dies += x == p ? 1 : 9;
		// After a downing hit, Kill(true) first leaves the player down. The inventory closes, and
		// the slot-1 gun and its sight are unparented and cleared from the slot; death itself
		// lands two frames later.
		Hit(d, 200f);
		d.Kill(true);
		True(d.isDown && !d.dead && !InventoryUI.instance.IsOpen && first.transform.parent == null && sight.transform.parent == null);
		Null(p.m_inventory.GetEquipmentInSlot(EquipSlots.WeaponSlot01));
		Equal(EquipSlots.WeaponSlot01, p.m_weaponHandler.CurrentWeapon);
		Equal(2f, p.GetComponent<RagdollHandler>().timeToFall, 3);
		RunFrames(2);
		// Death counts once on each event, destroys the guns in slots 2 and 3, keeps the dropped
		// gun and sight, unseats the player and clears both gear instances.
		True(d.dead && dies == 2 && d.health == 0f && second == null && third == null && first != null && sight != null && !p.m_sitting.isSeated);
		True(gear.GetGearInstance(GearType.ARMOR) == null && gear.GetGearInstance(GearType.HELMET) == null);
		// Timed from death, the lockout screen is gone by 2.1 seconds, and the player object
		// survives to 9.8 seconds but not to 10.1.
		var lockout = Object.FindObjectOfType<UILockedOutScreen>().gameObject;
		RunFor(1.9f);
		True(lockout.activeSelf);
		RunFor(0.2f);
		False(lockout.activeSelf);
		RunFor(7.7f);
		True(p != null);
		RunFor(0.3f);
		True(p == null);
	}

	[Fact]
	public void Healing()
	{
		Player p = World.Offline();
		PlayerDeath d = p.m_playerDeath;
		d.healingPart = new GameObject().AddComponent<ParticleSystem>();
		d.bodyHealingPart = new GameObject().AddComponent<ParticleSystem>();
		d.bodyHealingPartFull = new GameObject().AddComponent<ParticleSystem>();
		Func<int[]> state = () => new[] { d.healingPart.particleCount, d.bodyHealingPart.particleCount, d.bodyHealingPartFull.particleCount, (int)d.health };
		// At full health only the full-body particles emit, 10 for a heal of 10.
		d.Heal(10f);
		Equal(new[] { 0, 0, 10, 100 }, state());
		d.health = 50f;
		p.stats.healthMultiplier = 2f;
		// With healthMultiplier 2, a heal of 10 raises health from 50 to 55 and emits 20 and 10
		// particles; the 10 full-body particles from the first heal remain.
		d.Heal(10f);
		Equal(new[] { 20, 10, 10, 55 }, state());
		// Lifesteal 0.5 on a 20-damage hitmark heals 5 more, from 55 to 60.
		p.stats.lifeStealAdd = 0.5f;
		p.m_player2dSFX.hitmarkAction(Vector3.zero, 20f, 1f, null, 0f);
		Equal(60f, d.health, 3);
		// Regeneration 5 adds 2.5 over 1.1 seconds, reaching 62.5, and stops once there is no
		// local player.
		p.stats.regenerationAdd = 5f;
		RunFor(1.1f);
		Equal(62.5f, d.health, 3);
		Player.localPlayer = null;
		RunFor(1.1f);
		Equal(62.5f, d.health, 3);
		// In a match, a down-flagged hit of 20 takes 13 and leaves 87. The heal goes out as a
		// sub-operation 203 request whose payload float is 97, while local health stays at 87.
		d = Match().m_playerDeath;
		Begin();
		Hit(d, 20f, true);
		int sent = Sent(203);
		d.Heal(10f);
		Equal(sent + 1, Sent(203));
		Equal(97f, BitConverter.ToSingle(StandInServer.Instance.Requests.FindLast(r => r.SubOperation == 203).Payload));
		Equal(87f, d.health, 3);
	}

	[Fact]
	public void DamagePlayerAndKnockback()
	{
		Player p = World.Offline();
		PlayerDeath d = p.m_playerDeath;
		var ragdoll = p.GetComponent<RagdollHandler>();
		// DamagePlayer drives fall and screen effects but leaves health at 100. 80 does not topple
		// the ragdoll, while 90 sets a 0.5-second fall and effect strength 90.
		d.DamagePlayer(80f, Vector3.back);
		Equal(-1f, ragdoll.timeToFall);
		d.DamagePlayer(90f, Vector3.back);
		Equal(new[] { 0.5f, 90f, 100f }, new[] { ragdoll.timeToFall, p.GetComponent<DamageEffects>().Strength, d.health });
		var hip = p.m_hip.GetComponent<Rigidbody>();
		var torso = p.Torso.GetComponent<Rigidbody>();
		hip.velocity = torso.velocity = Vector3.zero;
		var knockback = p.GetComponent<PlayerKnockback>();
		// A force of 300 on the hip sets hip and torso upward velocity to 600 each. With no body
		// given, 100 adds 2000 to the torso, reaching 2600.
		knockback.AddForce(Vector3.up * 300f, hip);
		Equal(new[] { 600f, 600f }, new[] { hip.velocity.y, torso.velocity.y });
		knockback.AddForce(Vector3.up * 100f, null);
		Equal(2600f, torso.velocity.y);
	}

	[Fact]
	public void CameraAndGodCam()
	{
		Player p = World.Offline();
		PlayerCamera cam = p.m_playerCamera;
		var post = cam.GetComponent<PostProcessingBehaviour>();
		var normal = post.profile;
		// A nulled profile is restored within a frame. After SetUIPost, putting the normal profile
		// back does not stick.
		post.profile = null;
		RunFrames(1);
		Same(normal, post.profile);
		cam.SetUIPost();
		post.profile = normal;
		RunFrames(1);
		NotSame(normal, post.profile);
		// The offset one unit ahead of the parent shows in currentPos for one frame and is back to
		// zero on the next.
		cam.SetPos(cam.transform.parent.position + Vector3.forward);
		RunFrames(1);
		Equal(Vector3.forward, cam.currentPos);
		RunFrames(1);
		Equal(Vector3.zero, cam.currentPos);
		// Adding GodCam takes control from the player until the GodCam is disabled.
		var god = SceneData.Child(p.gameObject, "GodCam").AddComponent<GodCam>();
		False(p.m_hasControl.hasControl);
		p.LookAt(p.m_head.transform.position + Vector3.right);
		// Holding W while looking right gives a unit velocity to the right after one 0.02-second
		// frame. After the shift frame and release, x is 2.8025 and the position advances by
		// velocity times 0.004.
		Input.HoldKey(KeyCode.W);
		RunFrame(0.02f);
		Near(Vector3.right, god.velocity);
		Input.HoldKey(KeyCode.LeftShift);
		RunFrame(0.02f);
		Input.ReleaseAll();
		Vector3 at = god.transform.position;
		RunFrame(0.02f);
		Equal(2.8025f, god.velocity.x, 3);
		Near(at + god.velocity * 0.004f, god.transform.position);
		god.velocity = Vector3.zero;
		// With all four move keys held, each opposing vertical pair cancels, so velocity stays
		// zero.
		foreach (var k in new[] { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D })
		{
			Input.HoldKey(k);
		}
		foreach (var (up, down) in new[] { (KeyCode.E, KeyCode.Q), (KeyCode.Space, KeyCode.LeftControl) })
		{
			Input.HoldKey(up);
			Input.HoldKey(down);
			RunFrame(0.02f);
			Near(Vector3.zero, god.velocity);
			Input.ReleaseKey(up);
			Input.ReleaseKey(down);
		}
		god.enabled = false;
		True(p.m_hasControl.hasControl);
	}

	private static Gains Gains(Player p)
	{
		// The ripped body starts inactive, with a MeleeWeapon on its Arm child; one frame lets
		// Gains start.
		var g = p.gameObject.AddComponent<Gains>();
		g.defaultBody = SceneData.Child(p.gameObject, "Body");
		g.newBody = SceneData.Child(p.gameObject, "Ripped");
		SceneData.Child(g.newBody, "Arm").AddComponent<MeleeWeapon>();
		g.newBody.SetActive(false);
		RunFrames(1);
		return g;
	}

	[Fact]
	public void FiftyFirstLiftGetsRipt()
	{
		Player p = World.Offline();
		p.m_characterGearHandler.AttachGear(NewGear(GearType.TORSO));
		Gains g = Gains(p);
		// The lift made without control is not counted. Fifty counted lifts then do nothing, and
		// the next one, the 51st, activates the ripped body.
		p.m_hasControl.hasControl = false;
		g.AddLift();
		p.m_hasControl.hasControl = true;
		for (int i = 0; i < 50; i++)
		{
			g.AddLift();
		}
		False(g.hasGains || g.newBody.activeSelf);
		g.AddLift();
		var arm = g.newBody.GetComponentInChildren<MeleeWeapon>();
		True(g.hasGains && g.newBody.activeSelf && !g.defaultBody.activeSelf);
		// The activated arm moves to layer 13 with 150 damage and 2000 force, and the torso gear's
		// first child is hidden.
		Equal(new[] { 13f, 150f, 2000f }, new[] { arm.gameObject.layer, arm.damageOnHit, arm.forceOnHit });
		False(p.m_characterGearHandler.GetGearInstance(GearType.TORSO).transform.GetChild(0).gameObject.activeSelf);
		// Lifts after the change do not raise the count past 51.
		g.AddLift();
		Equal(51, g.numberOfLifts);
		// In a match, GetRipt sends one sub-operation 204 request.
		Gains(Match()).GetRipt();
		Equal(1, Sent(204));
	}

	[Fact]
	public void AltarAndAdsDebugger()
	{
		Player p = Match();
		Transform cam = p.m_playerCamera.transform;
		var altar = SceneData.Box(null, "Altar", cam.position + cam.forward * 2f, Vector3.one, false).AddComponent<Altar>();
		RunFrames(1);
		// The prompt follows souls and teammates: no souls at first, a soul after the loot event,
		// then a dead teammate in the local group. It goes back to no souls once the ServerClient
		// is destroyed.
		Equal("YOU NEED SOULS TO USE THIS ALTAR!", altar.GetPrompt());
		Send(PhotonEventCode.PlayerLootRecieved, w => { w.Write((ushort)1); w.Write(Prefabs.SoulItem); w.Write(1); w.Write(0); });
		Equal("PRESS [ E ] TO GET A BLESSING", altar.GetPrompt());
		byte group = PhotonServerHandler.instance.LocalPlayer.GroupIndex;
		Send(PhotonEventCode.PlayerJoined, w => { w.Write(new byte[] { 5, group }); w.Write("Mate"); w.Write(0); });
		Send(PhotonEventCode.PlayerDied, w => w.Write((byte)5));
		Equal("PRESS [ E ] TO SUMMON BACK YOUR FRIENDS", altar.GetPrompt());
		Object.DestroyImmediate(Object.FindObjectOfType<ServerClient>());
		Equal("YOU NEED SOULS TO USE THIS ALTAR!", altar.GetPrompt());
		False(Player.IsInterface());
		// Pressing E with the altar 4 units ahead opens nothing. At 2 units it opens the blessing
		// menu bound to the player's altar summon.
		altar.transform.position += cam.forward * 2f;
		World.Press(KeyCode.E);
		False(Player.IsInterface());
		altar.transform.position -= cam.forward * 2f;
		World.Press(KeyCode.E);
		Same(p.m_altarSummon, p.BlessingMenu.Altar);
		True(Player.IsInterface());
		var root = new GameObject();
		// The root starts inactive so sctipsToDisable is set before activation. On activation the
		// debugger disables the listed script and RemoveMouse and becomes Instance.
		root.SetActive(false);
		var mouse = root.AddComponent<RemoveMouse>();
		MonoBehaviour listed = root.AddComponent<MeleeWeapon>();
		var ads = SceneData.Child(root, "Debugger").AddComponent<ADSDEBUGGER>();
		ads.sctipsToDisable = new[] { listed };
		root.SetActive(true);
		False(listed.enabled || mouse.enabled);
		Same(ads, ADSDEBUGGER.Instance);
	}
}
