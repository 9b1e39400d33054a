/*
 * Exercises Gun firing, reloading, fire modes, attachments, projectiles and gun UI helpers on an
 * offline player, mostly through simulated keys. Arm builds a player and gun, optionally reshaping
 * the shared Gun prefab first. It then hooks SpawnProjectileAction so that m_shots, m_spawns and
 * m_times record each projectile, its spawn point and its spawn time in the same order. Fire
 * readies the gun for direct Shoot calls, Step advances one 60 Hz frame, and Slot and Ammo read
 * the slot's loaded count and the loose ammo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using Landfall.Network;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WeaponTests
{
	private Player m_player;
	/// <summary>
	/// These are parallel lists: index n in each refers to the same projectile.
	/// </summary>
	private readonly List<ProjectileHit> m_shots = new List<ProjectileHit>();
	private readonly List<Vector3> m_spawns = new List<Vector3>();
	private readonly List<float> m_times = new List<float>();

	private Gun Arm(int ammo, Action<GameObject> buildGun = null)
	{
		m_player = World.Offline();
		// The callback edits Prefabs.Gun itself before GiveGun runs, so its children and stats
		// appear on the gun handed out.
		buildGun?.Invoke(Prefabs.Gun);
		Gun gun = World.GiveGun(m_player, ammo);
		m_player.SpawnProjectileAction += h => { m_shots.Add(h); m_spawns.Add(h.transform.position); m_times.Add(Time.time); };
		EngineHost.RunFor(1f);
		return gun;
	}

	private static void Fire(Gun gun, bool ads = false, Action<ShootWrapper> net = null)
	{
		// Shoot is called directly, so counter is set to 1 first; the multiplier check sees both
		// counters back at 0 after the shot.
		gun.counter = 1f;
		gun.Shoot(null, ads, net);
	}

	private static void Step() => EngineHost.RunFrame(1f / 60f);

	private int Slot => m_player.m_inventory.GetWeaponAmmo(Pickup.EquipSlots.WeaponSlot01);

	private int Ammo => m_player.m_inventory.HowManyExistsInInventoryOfType(Prefabs.AmmoItem);

	private static float Spread(ProjectileHit shot) => shot.GetComponent<RandomizeRotation>().spread;

	[Fact]
	public void EveryActionGivesEdgesFromItsBoundKey()
	{
		World.Offline();
		TABGInput.PlayerActions a = TABGInput.PlayerActions.Instance;
		Assert.Equal("Mouse0 Mouse1 R E", string.Join(" ", new[] { a.m_Fire, a.m_AimDownSight, a.m_Reload, a.m_Interact }.Select(TABGInput.PlayerActions.GetCurrentBinds)));
		// Each m_ field holds the bound action, and the field named without the prefix holds its
		// edge tracker. The bound key must give WasPressed only on the first frame, IsPressed
		// while held, and WasReleased only on the release frame.
		foreach (FieldInfo raw in a.GetType().GetFields().Where(f => f.Name.StartsWith("m_")))
		{
			var edge = (TABGInput.PlayerAction)a.GetType().GetField(raw.Name.Substring(2)).GetValue(a);
			KeyCode key = ((TABGInput.PlayerAction)raw.GetValue(a)).Binding;
			Input.HoldKey(key);
			Step();
			bool first = edge.WasPressed && edge.IsPressed;
			Step();
			bool second = !edge.WasPressed && edge.IsPressed;
			Input.ReleaseKey(key);
			Step();
			bool released = edge.WasReleased && !edge.IsPressed;
			Step();
			Assert.True(first && second && released && !edge.WasReleased, raw.Name);
		}
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SingleBurstAndFullAutoFireFromTheFireKey()
	{
		Gun gun = Arm(60);
		GameObject last = EngineHost.CreatePrefab("Last");
		last.AddComponent<ProjectileHit>();
		gun.lastBurstProjectile = last;
		int firsts = 0;
		gun.FirstShotOfBurstEvent.AddListener(() => firsts++);
		// Mode 0 fires once however long the key is held, 10 frames here. Mode 1 fires a
		// three-shot burst: one at once and two more 0.03 to 0.07 seconds apart, the last using
		// lastBurstProjectile, raising FirstShotOfBurstEvent once. Mode 2 fires about 10 rounds
		// per held second.
		gun.currentFireMode = 0;
		World.Press(KeyCode.Mouse0, 10);
		Assert.Single(m_shots);

		gun.currentFireMode = 1;
		World.Press(KeyCode.Mouse0);
		Assert.Equal(2, m_shots.Count);
		EngineHost.RunFor(0.5f);
		Assert.Equal(4, m_shots.Count);
		Assert.Equal(1, firsts);
		Assert.Equal(new[] { false, false, true }, m_shots.Skip(1).Select(s => s.name.StartsWith("Last")));
		Assert.All(new[] { m_times[2] - m_times[1], m_times[3] - m_times[2] }, t => Assert.InRange(t, 0.03f, 0.07f));

		gun.currentFireMode = 2;
		Input.HoldKey(KeyCode.Mouse0);
		EngineHost.RunFor(1f);
		Input.ReleaseKey(KeyCode.Mouse0);
		Assert.InRange(m_shots.Count - 4, 9, 11);
		// Every shot spends one of the 30 loaded rounds, and the inventory slot tracks the gun's
		// count.
		Assert.Equal(30 - m_shots.Count, gun.bullets);
		Assert.Equal(gun.bullets, Slot);
	}

	[Fact]
	public void EachShotSpawnsAtTheMuzzleWithTheGunsMultipliers()
	{
		// The grip doubles damage to 100. Bullet speed applies the grip's 1.5 and the player's 1.2
		// together to give startForce 540.
		Gun gun = Arm(60, g =>
		{
			AttachmentStats stats = SceneData.Child(g, "Grip").AddComponent<AttachmentStats>();
			stats.damageMultiplier = 2f;
			stats.bulletSpeedMultiplier = 1.5f;
		});
		m_player.stats.bulletSpeedMultiplier = 1.2f;
		gun.ignoreFirstShotMultiplier = true;
		int events = 0, actions = 0;
		gun.shootEvent.AddListener(() => events++);
		gun.AddShootAction(() => actions++);
		Step();
		Transform muzzle = gun.GetComponentInChildren<ShootPosition>().transform;
		// Projectiles spawn 0.05 behind the muzzle along its forward axis.
		Vector3 expected = muzzle.position - muzzle.forward * 0.05f;

		World.Press(KeyCode.Mouse0);

		Assert.True(Vector3.Distance(expected, m_spawns[0]) < 1e-4f);
		Assert.Equal(100f, m_shots[0].damage);
		Assert.Equal(540f, m_shots[0].GetComponent<MoveTransform>().startForce, 3);
		// Spread is 2 from the hip, 0 while Mouse1 aims, and 7 when dual-wielding.
		Assert.Equal(2f, Spread(m_shots[0]));
		Assert.Equal(29, gun.bullets);
		Assert.Equal(29, Slot);
		Assert.Equal((1, 1), (events, actions));
		gun.counter = 1f;
		Input.HoldKey(KeyCode.Mouse1);
		World.Press(KeyCode.Mouse0);
		Assert.Equal(0f, Spread(m_shots[1]));
		gun.isDualWeilding = true;
		Fire(gun);
		Assert.Equal(7f, Spread(m_shots[2]));
		Assert.Equal((0f, 0f), (gun.counter, gun.counter2));
	}

	[Fact]
	public void EmptyMagClicksAndTheEmptyingShotRaisesOutOfBulletsOnce()
	{
		// The emptying shot raises the event once, and a press on the empty mag within 0.2 seconds
		// only plays the empty sound. Reloading one round and emptying again runs the action a
		// second time but not the event.
		Gun gun = Arm(30);
		int outs = 0, outActions = 0;
		gun.outOfBulletsEvent.AddListener(() => outs++);
		gun.AddOutOfBulletsAction(() => outActions++);
		gun.bullets = 1;
		World.Press(KeyCode.Mouse0);
		EngineHost.RunFor(0.2f);
		World.Press(KeyCode.Mouse0);

		Assert.Single(m_shots);
		Assert.Equal(0, gun.bullets);
		Assert.Single(RuntimeManager.PlayedOneShots, s => s.Path == gun.GetComponent<GunSFX>().emptySound);
		gun.bullets = 1;
		Fire(gun);
		Assert.Equal((1, 2), (outs, outActions));
	}

	[Fact]
	public void FireModeCyclesDownAndSkipsMissingModes()
	{
		// Each B press steps the mode down from 2 to 0 and wraps to 2. With only burst left,
		// ChangeFireMode returns 1 and adds 2 of upward rig velocity per call; with no mode left
		// it returns -1.
		Gun gun = World.GiveGun(World.Offline(), 0);
		List<int> modes = new List<int> { gun.currentFireMode };
		for (int i = 0; i < 3; i++)
		{
			World.Press(KeyCode.B);
			modes.Add(gun.currentFireMode);
		}
		Assert.Equal(new[] { 2, 1, 0, 2 }, modes);

		gun.hasSingleFire = gun.hasFullAuto = false;
		gun.currentFireMode = 3;
		gun.rig.isKinematic = false;
		Assert.Equal(1, gun.ChangeFireMode());
		Assert.Equal(new Vector3(0f, 2f, 0f), gun.rig.velocity);
		Assert.Equal(1, gun.ChangeFireMode());
		Assert.Equal(new Vector3(0f, 4f, 0f), gun.rig.velocity);
		gun.hasBurst = false;
		Assert.Equal(-1, gun.ChangeFireMode());
	}

	[Fact]
	public void ReloadTakesTheMissingRoundsAfterHalfTheReloadTime()
	{
		// 80 ammo gives 30 loaded and 50 loose. With 12 loaded, ReloadGun returns 32, the loose
		// ammo left after the 18 missing rounds are taken. At reload speed 2 nothing has moved
		// after 0.1 seconds and everything has after 0.15, and a shot during the reload spends
		// nothing.
		Gun gun = Arm(80);
		int reloads = 0, done = 0;
		gun.reloadEvent.AddListener(() => reloads++);
		gun.AddDoneReloadingAction(() => done++);
		m_player.stats.reloadSpeedMultiplier = 2f;
		gun.bullets = 12;

		Assert.Equal(32, gun.ReloadGun());
		Fire(gun);
		EngineHost.RunFor(0.1f);
		Assert.Equal((12, 50, 0), (gun.bullets, Ammo, done));
		EngineHost.RunFor(0.05f);
		Assert.Equal((30, 32, 30), (gun.bullets, Ammo, Slot));
		Assert.Equal((1, 1), (reloads, done));
		Assert.Empty(m_shots);
		gun.bullets = 12;
		World.Press(KeyCode.R);
		Assert.True(gun.reloading);
	}

	[Fact]
	public void ReloadRulesAndMagHelpers()
	{
		Gun gun = Arm(80);
		// A full mag ignores R.
		World.Press(KeyCode.R);
		Assert.False(gun.reloading);
		gun.bullets = 12;
		// While 45 rounds are being dragged in the inventory UI, only the other 5 can be used: 12
		// becomes 17 and 45 remain. ReloadGun(3) returns 0 and loads exactly 3.
		InventoryUI.StartDragging(Prefabs.AmmoItem, 45);
		gun.ReloadGun();
		InventoryUI.StopDragging();
		EngineHost.RunFor(0.3f);
		Assert.Equal((17, 45), (gun.bullets, Ammo));
		Assert.Equal(0, gun.ReloadGun(3));
		EngineHost.RunFor(0.3f);
		Assert.Equal((20, 42), (gun.bullets, Ammo));

		gun.bullets = 25;
		// The 25 loaded rounds go back as loose ammo, 37 + 25 = 62, and the slot empties.
		gun.ReturnBulletsInMag(Pickup.EquipSlots.WeaponSlot01, m_player.m_inventory);
		Assert.Equal((0, 62, 0), (gun.bullets, Ammo, Slot));
		gun.bullets = 29;
		// With magSizeMultiplier 1.25, the private single-round add stops at 30 from 29, while a
		// full reload fills to 37.
		m_player.stats.magSizeMultiplier = 1.25f;
		MethodInfo add = typeof(Gun).GetMethod("AddBulletToCurrentMag", BindingFlags.NonPublic | BindingFlags.Instance);
		add.Invoke(gun, null);
		add.Invoke(gun, null);
		Assert.Equal(30, gun.bullets);
		gun.ReloadGun();
		EngineHost.RunFor(0.3f);
		Assert.Equal(37, gun.bullets);

		// A gun with GenericInputHandler and no player still fires while flagged as reloading.
		Prefabs.Gun.AddComponent<GenericInputHandler>();
		Gun standalone = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
		standalone.bullets = 5;
		standalone.reloading = true;
		Fire(standalone);
		Assert.Equal(4, standalone.bullets);
	}

	[Fact]
	public void GunsHeldOnSpawnReloadPrimeAndScaleRemoteMuzzles()
	{
		Player player = World.Offline();
		player.m_inventory.AddItem(Prefabs.AmmoItem, 50);
		Prefabs.Gun.GetComponent<HoldableObject>().m_player = player;
		// A gun spawned for a player with 0 rounds reloads to 30 from the inventory within 0.3
		// seconds. The loaded gun equipped to slot 2 ignores a press after 9 frames but fires 0.1
		// seconds later. A gun spawned without control gets its muzzle particle scaled to 2
		// instead of 1.
		Gun empty = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
		EngineHost.RunFor(0.3f);
		Assert.Equal(30, empty.bullets);

		Prefabs.Gun.GetComponent<Gun>().bullets = 30;
		Gun loaded = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
		player.m_weaponHandler.Equip(loaded, Pickup.EquipSlots.WeaponSlot02);
		EngineHost.RunFrames(9);
		World.Press(KeyCode.Mouse0);
		Assert.Equal(30, loaded.bullets);
		EngineHost.RunFor(0.1f);
		World.Press(KeyCode.Mouse0);
		Assert.Equal(29, loaded.bullets);

		player.m_hasControl.hasControl = false;
		Gun remote = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
		Step();
		Assert.Equal(1f, loaded.GetComponentInChildren<ParticleSystem>().transform.localScale.x);
		Assert.Equal(2f, remote.GetComponentInChildren<ParticleSystem>().transform.localScale.x);
	}

	[Fact]
	public void AttachmentsSetStatsMuzzlesAndRail()
	{
		// The barrel makes the inactive rail show and gives each AttachmentShootPosition a muzzle
		// particle at its position. It also fires one projectile per position at 50 × 3 = 150
		// damage; once attachments are removed, a single shot of 50 remains.
		Gun gun = Arm(60, g =>
		{
			GameObject rail = SceneData.Child(g, "Rail");
			rail.AddComponent<Railing>();
			rail.SetActive(false);
			GameObject barrel = SceneData.Child(g, "Barrel");
			barrel.AddComponent<WeaponAttatchment>();
			barrel.AddComponent<AttachmentStats>().damageMultiplier = 3f;
			SceneData.Child(barrel, "Left", new Vector3(-0.2f, 0f, 1.5f)).AddComponent<AttachmentShootPosition>();
			SceneData.Child(barrel, "Right", new Vector3(0.2f, 0f, 1.5f)).AddComponent<AttachmentShootPosition>();
			SceneData.Child(barrel, "Scope").AddComponent<ScopeADS>();
		});
		m_player.m_weaponHandler.Equip(gun, Pickup.EquipSlots.WeaponSlot01);
		Step();

		Vector3[] muzzles = gun.GetComponentsInChildren<AttachmentShootPosition>().Select(m => m.transform.position).ToArray();
		Assert.Equal(muzzles, gun.GetComponentsInChildren<ParticleSystem>().Select(p => p.transform.position));
		Assert.True(gun.GetComponentInChildren<Railing>().gameObject.activeSelf);
		Fire(gun);
		Assert.Equal(2, m_shots.Count);
		Assert.All(m_shots, s => Assert.Equal(150f, s.damage));
		m_player.m_inventory.RemoveAllAttatchmentsFromSlot(Pickup.EquipSlots.WeaponSlot01);
		Fire(gun);
		Assert.Equal((3, 50f), (m_shots.Count, m_shots[2].damage));
	}

	[Fact]
	public void ProjectilesFlyHitAndTellTheShooter()
	{
		Gun gun = Arm(60);
		Transform muzzle = gun.GetComponentInChildren<ShootPosition>().transform;
		GameObject shield = SceneData.Box(null, "Shield", muzzle.position + muzzle.forward * 10f, new Vector3(4f, 4f, 1f), false);
		Damagable target = SceneData.Box(null, "Target", muzzle.position + muzzle.forward * 20f, new Vector3(4f, 4f, 1f), false).AddComponent<Damagable>();
		m_player.SpawnProjectileAction += h => h.AddIgnoredRoot(shield.transform);
		List<float> hits = new List<float>();
		m_player.m_player2dSFX.hitmarkAction += (p, d, m, t, h) => hits.Add(d);

		// With ADS a round covers 3 units in 0.01 seconds. It passes the ignored shield at 10,
		// deals 50 to the target at 20 and is destroyed. A remote player placed there next ends
		// between 1 and 99 health, and both hitmarks report 50.
		Fire(gun, ads: true);
		EngineHost.RunFrame(0.01f);
		Assert.Equal(3f, Vector3.Distance(m_spawns[0], m_shots[0].transform.position), 3);
		EngineHost.RunFor(0.2f);

		Assert.Equal(50f, target.CurrentHealth);
		Assert.True(m_shots[0] == null);
		Object.Destroy(target.gameObject);
		Prefabs.Player.GetComponent<HasControl>().hasControl = false;
		PlayerDeath other = Object.Instantiate(Prefabs.Player, target.transform.position + Vector3.down * 1.3f, Quaternion.identity).GetComponent<PlayerDeath>();
		Step();
		Fire(gun, ads: true);
		EngineHost.RunFor(0.2f);
		Assert.Equal(new[] { 50f, 50f }, hits);
		Assert.InRange(other.health, 1f, 99f);
	}

	[Fact]
	public void WindUpRisesAndNetworkShotsCarryTheMuzzle()
	{
		Gun gun = Arm(60);
		// Wind-up adds 0.15 per shot up to a cap of 1.6. At that level a 0.1-second frame advances
		// counter by 0.155 to 0.16, and a second of idling lets it drop below 1.6 but not below
		// 1.5.
		gun.hasWindUp = true;
		List<float> winds = new List<float>();
		for (int i = 0; i < 5; i++)
		{
			Fire(gun);
			winds.Add(SceneData.Get<float>(gun, "windUpMultiplier"));
		}
		Assert.Equal(new[] { 1.15f, 1.3f, 1.45f, 1.6f, 1.6f }, winds.Select(w => (float)Math.Round(w, 3)));
		gun.counter = 0f;
		EngineHost.RunFrame(0.1f);
		Assert.InRange(gun.counter, 0.155f, 0.16f);
		EngineHost.RunFor(1f);
		Assert.InRange(SceneData.Get<float>(gun, "windUpMultiplier"), 1.5f, 1.599f);

		// Without a synced projectile the wrapper has no direction. With networkSyncProjectile it
		// carries the round's position 0.05 ahead along its forward axis, its rotation, and a
		// watcher with a negative index.
		ShootWrapper wrapper = null;
		Fire(gun, net: w => wrapper = w);
		Assert.False(wrapper.HasDirection);
		GameObject synced = EngineHost.CreatePrefab("Synced");
		synced.AddComponent<ProjectileHit>();
		synced.AddComponent<ProjectileSyncWatcher>();
		gun.projectile = synced;
		gun.networkSyncProjectile = true;
		Fire(gun, net: w => wrapper = w);
		Transform round = m_shots.Last().transform;
		Assert.True(wrapper.HasDirection && wrapper.Position == round.position + round.forward * 0.05f && wrapper.Rotation == round.rotation);
		Assert.Same(m_shots.Last().GetComponent<ProjectileSyncWatcher>(), wrapper.SyncWatcher);
		Assert.True(wrapper.SyncWatcher.WatcherIndex < 0);
		EngineHost.RunFor(1f);
		// Recoil shows the frame after a shot, tilting the gun's forward y above 0.05, and is gone
		// a second later.
		Input.HoldKey(KeyCode.Mouse0);
		Step();
		Input.ReleaseKey(KeyCode.Mouse0);
		Assert.Equal(Quaternion.identity, gun.transform.localRotation);
		Step();
		Assert.True((gun.transform.localRotation * Vector3.forward).y > 0.05f);
		EngineHost.RunFor(1f);
		Assert.Equal(Quaternion.identity, gun.transform.localRotation);
		// Guns named Rocket Launcher or MGL send a direction even without sync.
		foreach (string name in new[] { "Rocket Launcher", "MGL" })
		{
			Prefabs.Gun.name = name;
			Gun named = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
			named.bullets = 1;
			Fire(named, net: w => wrapper = w);
			Assert.True(wrapper.HasDirection, name);
		}
	}

	[Fact]
	public void CooldownReloadSpinAndShootEvent()
	{
		Gun gun = Arm(60, g =>
		{
			GameObject cooldown = SceneData.Child(g, "Cooldown");
			cooldown.AddComponent<TextMeshPro>();
			cooldown.AddComponent<GunCooldown>();
			SceneData.Child(g, "Mag").AddComponent<GunReloadRotation>();
			SceneData.Child(g, "Event").AddComponent<GunShootEvent>();
			g.GetComponent<Gun>().rateOfFire = 3f;
		});
		// With rateOfFire 3 the cooldown text reads Ready before a shot and 3 after it, and the
		// child GunShootEvent relays the shot. The loose GunShootEvent with no gun must not raise
		// exceptions.
		TextMeshPro text = gun.GetComponentInChildren<TextMeshPro>();
		int events = 0;
		gun.GetComponentInChildren<GunShootEvent>().shootEvent.AddListener(() => events++);
		new GameObject("Loose").AddComponent<GunShootEvent>();
		Assert.Equal("Ready", text.text);
		World.Press(KeyCode.Mouse0);
		Assert.Equal(("3", 1), (text.text, events));
		EngineHost.RunFor(1f);

		Object.Destroy(gun.gameObject);
		// A freshly given gun shows its mag turned 50 degrees and the text 2; both reset within
		// 2.1 seconds.
		gun = World.GiveGun(m_player, 0);
		Step();
		Transform mag = gun.transform.Find("Mag");
		text = gun.GetComponentInChildren<TextMeshPro>();
		Assert.Equal(50f, Quaternion.Angle(Quaternion.identity, mag.localRotation), 1);
		Assert.Equal("2", text.text);
		EngineHost.RunFor(2.1f);
		Assert.Equal("Ready", text.text);
		Assert.Equal(Quaternion.identity, mag.localRotation);
		Assert.Empty(EngineHost.Exceptions);
	}
}
