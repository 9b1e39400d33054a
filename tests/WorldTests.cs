/*
 * Drives the game's components through the engine test host and checks what they leave behind.
 * Each test starts from World.Clean, or World.Offline when it needs the playground scene and local
 * player. It then builds objects with the Make and Body helpers. It advances time with RunFrame,
 * RunFrames and RunFor before asserting on positions, texts, audio state and health. Some tests
 * change static state such as the Player prefab's control flag, GM_WinGame.instance and
 * BossFightHandler.IN_BOSS_FIGHT, which later tests also see.
 */
using FMOD.Studio;
using FMODUnity;
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using static UnityEngine.EngineHost;
using static World;
using static Xunit.Assert;

public class WorldTests
{
	/// <summary>
	/// Creates an object named after T, either at the root or as a child of parent. Position is set
	/// after parenting, so at is a world position.
	/// </summary>
	private static T Make<T>(Vector3 at = default, GameObject parent = null) where T : Component
	{
		GameObject go = parent == null ? new GameObject(typeof(T).Name) : SceneData.Child(parent, typeof(T).Name);
		go.transform.position = at;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Gravity is off so the body stays where it is placed until a joint, force or script moves it.
	/// </summary>
	private static Rigidbody Body(Vector3 at)
	{
		Rigidbody body = Make<BoxCollider>(at).gameObject.AddComponent<Rigidbody>();
		body.useGravity = false;
		return body;
	}

	/// <summary>
	/// Returns whether the event is playing, its TRI_POLOSKI parameter and its timeline position in
	/// milliseconds. FMOD's PLAYING state is 0, and the STOPPED start value makes a failed query
	/// read as not playing.
	/// </summary>
	private static (bool, float, int) Music(EventInstance sound)
	{
		PLAYBACK_STATE state = PLAYBACK_STATE.STOPPED;
		sound.getPlaybackState(ref state);
		sound.getParameterValue("TRI_POLOSKI", out float tri);
		sound.getTimelinePosition(out int time);
		return (state == 0, tri, time);
	}

	/// <summary>
	/// Clears control on the prefab itself rather than the copy, so any later
	/// Instantiate(Prefabs.Player) in the same test also spawns without control.
	/// </summary>
	private static Player Remote()
	{
		Prefabs.Player.GetComponent<HasControl>().hasControl = false;
		return Object.Instantiate(Prefabs.Player).GetComponent<Player>();
	}

	[Fact]
	public void SpawnActionsReachEverySubscriber()
	{
		Player local = Offline();
		var log = new System.Collections.Generic.List<object>();
		GM_SpawnPlayerAction players = Make<GM_SpawnPlayerAction>();
		players.spawnLocalPlayerAction += p => log.Add(("local", p));
		players.spawnPlayerAction += p => log.Add(("a", p));
		players.spawnPlayerAction += p => log.Add("b");
		players.gameObject.AddComponent<GM_SpawnWeaponAction>().spawnGunAction += g => log.Add(g.GetComponent<Gun>());
		GameObject mine = Object.Instantiate(Prefabs.Player);
		GameObject other = Remote().gameObject;
		RunFrames(1);
		// mine is instantiated before Remote clears the prefab flag, so only mine fires the local
		// action. Each spawn reaches both general subscribers in the order they were added.
		Equal(new object[] { ("local", mine), ("a", mine), "b", ("a", other), "b" }, log);
		players.gameObject.SetActive(false);
		Object.Instantiate(mine);
		Gun gun = GiveGun(local, 0);
		RunFrames(1);
		// Skips the five entries checked above. The player copied while the holder is inactive
		// adds nothing, but the gun given afterwards is still reported.
		Equal(new object[] { gun }, log.GetRange(5, log.Count - 5));
	}

	[Fact]
	public void TimerShowsMinutesAndSecondsInEveryText()
	{
		Clean();
		GM_Timer timer = Make<GM_Timer>();
		TextMeshProUGUI a = timer.gameObject.AddComponent<TextMeshProUGUI>();
		TextMeshProUGUI b = Make<TextMeshProUGUI>();
		timer.testsToUpdate.AddRange(new[] { a, b });
		timer.SetTimer(90f, "a");
		RunFrame(0.01f);
		// The second text sits on a different object, yet both show the time; 90 s reads as 01:30.
		Equal(("01:30", "01:30"), (a.text, b.text));
		timer.SetTimer(59.21f, "b");
		RunFrame(0.01f);
		// 59.21 s less the 0.01 s frame is 59.20 s, shown as 01:00, so seconds are rounded up.
		Equal("01:00", a.text);
		RunFor(61f);
		// The countdown stops at zero instead of going negative.
		Equal(("00:00", 0f), (b.text, timer.currentTimer));
		timer.SetTimer(5f, null);
		RunFrame(0.01f);
		Equal("00:05", a.text);
	}

	[Fact]
	public void TogglerHidesSharedKeysAndWinEventsRunAll()
	{
		Clean();
		// Keys match case-sensitively: "hud" does not match "Hud", and only one of an object's
		// keys needs to match.
		string[][] keys = { new[] { "Hud" }, new[] { "x", "Hud" }, new[] { "hud" }, new[] { "Other" } };
		GM_UI_TogglerObject[] objects = new GM_UI_TogglerObject[4];
		for (int i = 0; i < 4; i++)
		{
			objects[i] = Make<GM_UI_TogglerObject>();
			objects[i].keys = keys[i];
			if (i == 0)
			{
				// The first object gets a frame before the toggler exists and stays active. The
				// second object, made after the toggler, is hidden.
				RunFrames(1);
				Make<GM_UI_Toggler>().KeysToDisable = new[] { "Map", "Hud" };
			}
		}
		RunFrames(1);
		Equal(new[] { true, false, true, true }, System.Array.ConvertAll(objects, o => o.gameObject.activeSelf));

		int calls = 0;
		UnityEvent win = new UnityEvent();
		win.AddListener(() => calls++);
		win.AddListener(() => calls += 10);
		Make<GM_WinGame>().unityEvent = win;
		Make<GM_WinRound>().unityEvent = win;
		GM_WinGame.instance.DoWinGame("a");
		GM_WinGame.instance.DoWinGame(null);
		GM_WinRound.instance.DoWinRound("b");
		// Each invocation adds 1 + 10 = 11; two DoWinGame calls (one with null) and one DoWinRound
		// give 33.
		Equal(33, calls);
	}

	[Fact]
	public void GangstaKeyPlaysEachPlayersMusicInStep()
	{
		Player one = Offline();
		Player two = Remote();
		RunFrames(1);
		EventInstance first = RuntimeManager.Instances[0];
		EventInstance second = RuntimeManager.Instances[1];
		for (int i = 0; i < 3; i++)
		{
			Gear gear = EngineHost.CreatePrefab("Gear").AddComponent<Gear>();
			// Alternates gear types; the local player gets one piece and the remote player two.
			gear.gearType = (Gear.GearType)(i % 2);
			gear.setBonus = Gear.SetBonus.TRI_POLOSKI;
			(i == 0 ? one : two).m_characterGearHandler.AttachGear(gear);
		}
		Press(KeyCode.G);
		Equal((true, 0f), (Music(first).Item1, Music(first).Item2));
		RunFor(1f);
		False(Music(second).Item1);
		two.m_holding.isGMode = true;
		// Checked without running a frame: turning on G mode starts the remote player's music at
		// the local player's timeline position, with the parameter at 1 instead of 0.
		Equal((true, 1f, Music(first).Item3), Music(second));
		InRange(Music(first).Item3, 1000, 1100);
		two.transform.position = Vector3.right * 5f;
		RunFor(1f);
		second.get3DAttributes(out FMOD.ATTRIBUTES_3D at);
		Equal(two.m_hip.transform.position, new Vector3(at.position.x, at.position.y, at.position.z));

		Press(KeyCode.G);
		False(Music(first).Item1);
		two.m_playerDeath.Kill();
		RunFrames(1);
		False(two.m_holding.isGMode || Music(second).Item1);
		// Reads the handler's private stored timeline position, in milliseconds.
		System.Func<int> time = () => SceneData.Get<int>(GangstaModeHandler.Instance, "m_soundTime");
		int saved = time();
		InRange(saved, 2000, 2200);
		Press(KeyCode.G);
		// Pressing G again resumes from the stored position rather than from zero.
		InRange(Music(first).Item3, saved, saved + 50);
		Object.Destroy(two.gameObject);
		RunFor(0.5f);
		Equal(saved, time());
		Object.Destroy(one.gameObject);
		RunFrames(1);
		False(Music(first).Item1);
		// Destroying the remote player leaves the stored position unchanged. Destroying the local
		// player stops its music and stores the position reached, about 0.5 s past the saved one.
		InRange(time(), saved + 500, saved + 600);
	}

	[Fact]
	public void GloriaFillsSlotsInOrderAndShiftsOnRemove()
	{
		Clean();
		Material[] m = new Material[5];
		for (int i = 0; i < 5; i++)
		{
			// Each material is named after its rarity index, so the slot strings read as rarity
			// digits.
			m[i] = new Material((Shader)null) { name = i + "" };
			TABGMaterialDatabase.Instance.SetRarityMaterial((Curse.Rarity)i, m[i]);
		}
		GameObject holder = new GameObject("Glorias");
		MeshRenderer[] slots = new MeshRenderer[3];
		for (int i = 0; i < 3; i++)
		{
			slots[i] = Make<MeshRenderer>(default, holder);
			slots[i].sharedMaterials = new[] { m[4], m[4] };
			slots[i].gameObject.SetActive(false);
		}
		GloriaHandler handler = holder.AddComponent<GloriaHandler>();
		System.Func<string> shown = () => string.Join(",", System.Array.ConvertAll(slots, r => r.gameObject.activeSelf ? r.sharedMaterials[0].name + r.sharedMaterials[1].name : "-"));
		foreach (int r in new[] { 1, 2, 3, 0 })
		{
			handler.AddGloria((Curse.Rarity)r);
		}
		// Slots fill in order and only the first material is replaced; the second keeps "4".
		// Rarity 0 is not shown once all three slots are full.
		Equal("14,24,34", shown());
		handler.RemoveGloria(0);
		handler.AddGloria(0);
		// Removing moves the later entries up and hides the last slot. Adding rarity 0 into the
		// freed slot still shows nothing.
		Equal("24,34,-", shown());
	}

	[Fact]
	public void GoToGroundSetsTheHighestPointOnTheGround()
	{
		Clean();
		// Ground top is at y = 0; the point at x = 500 lies outside the 100-wide box and finds no
		// ground.
		SceneData.Box(null, "Ground", Vector3.up * -0.5f, new Vector3(100f, 1f, 100f), false);
		GoToGround thing = Make<GoToGround>(Vector3.up * 5f);
		thing.mask = ~0;
		Make<NeedGroundPoint>(new Vector3(-1f, 4f, 0f), thing.gameObject);
		Make<NeedGroundPoint>(new Vector3(1f, 2f, 0f), thing.gameObject);
		Make<NeedGroundPoint>(new Vector3(500f, 1f, 0f), thing.gameObject);
		thing.DoGoToGround();
		// The point at y = 4, 1 below the object, is set on the ground at 0, giving y = 1. The
		// lower point would have given 3.
		Equal(1f, thing.transform.position.y, 3);
		thing.mask = 0;
		thing.DoGoToGround();
		// With a mask that hits nothing, the object ends at y = -9.
		Equal(-9f, thing.transform.position.y, 3);
	}

	[Fact]
	public void StreamingKeepsTheCellsAroundTheCamera()
	{
		Offline();
		GameObject map = new GameObject("Map");
		GameObject[] cells = new GameObject[25];
		for (int i = 0; i < 25; i++)
		{
			// Cell i sits at column i / 5 and row i % 5 of a 5 by 5 grid of 256-unit squares; cell
			// 7 is at (256, 0, 512).
			cells[i] = SceneData.Child(map, "Cell", new Vector3(i / 5 * 256f, 0f, i % 5 * 256f));
		}
		cells[0].AddComponent<Terrain>();
		System.Func<string> on = () => string.Concat(System.Array.ConvertAll(cells, c => c.activeSelf ? 1 : 0));
		SoltanixStreaming streaming = Make<SoltanixStreaming>();
		RunFrames(1);
		Transform box = streaming.transform.GetChild(7);
		Equal((25, 27, cells[7]), (streaming.transform.childCount, box.gameObject.layer, box.GetComponent<PublicGameObject>().publicGameObject));
		// The trigger box is centred half a cell in from its cell's corner, at height 14500.
		Equal(new Bounds(new Vector3(384f, 14500f, 640f), Vector3.one * 256f), box.GetComponent<BoxCollider>().bounds);
		Equal("1100011000000000000000000", on());
		streaming.SetNewCamera(Make<Camera>(new Vector3(900f, 0f, 300f)).transform);
		RunFrames(1);
		// The camera at (900, 300) lies in column 3, row 1, so the 3 by 3 block around it is on.
		// Near the origin, that block was clipped to the 2 by 2 corner.
		Equal("0000000000111001110011100", on());
		BossFightHandler.IN_BOSS_FIGHT = true;
		RunFrames(1);
		// During a boss fight every cell is turned off.
		Equal(new string('0', 25), on());
	}

	[Fact]
	public void StickyPieceJoinsTheFirstPlainBodyItTouches()
	{
		Player player = Offline();
		BulletNet net = Make<BulletNet>();
		net.mBreakForce = 10f;
		net.mBreakTorque = 20f;
		StickOnCollision sticky = Make<StickOnCollision>(player.m_torso.transform.position, net.gameObject);
		sticky.mStickyMul = 2f;
		sticky.transform.localScale = Vector3.one * 0.2f;
		sticky.gameObject.AddComponent<BoxCollider>();
		sticky.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		Body(Vector3.up * 50f).gameObject.AddComponent<Weapon>();
		Rigidbody plain = Body(Vector3.up * 60f);
		// Touching the player's torso and then the body carrying a Weapon never creates a joint.
		for (int y = 50; y <= 60; y += 10)
		{
			RunFrame(0.02f);
			Null(sticky.GetComponent<ConfigurableJoint>());
			sticky.transform.position = new Vector3(0f, y, 0f);
		}
		RunFrames(3, 0.02f);
		ConfigurableJoint joint = Single(sticky.GetComponents<ConfigurableJoint>());
		// Break limits are the net's values times mStickyMul 2: 10 becomes 20 and 20 becomes 40.
		Equal((plain, plain.gameObject, 20f, 40f), (joint.connectedBody, sticky.mStuckTo, joint.breakForce, joint.breakTorque));
		Equal("LockedLockedLocked", $"{joint.xMotion}{joint.yMotion}{joint.zMotion}");
	}

	[Fact]
	public void DotDamageHurtsLiveJoinedDamagablesEachTick()
	{
		Clean();
		Rigidbody self = Body(default);
		DotDamage dot = self.gameObject.AddComponent<DotDamage>();
		self.gameObject.AddComponent<DotJoints>();
		dot.mDmg = 5f;
		dot.mForce = 10f;
		dot.mRngTime = 0.5f;
		Damagable[] targets = new Damagable[3];
		for (int i = 0; i < 3; i++)
		{
			targets[i] = Body(Vector3.right * 5f * (i + 1)).gameObject.AddComponent<Damagable>();
			// The third joint starts with no connected body to check that an empty joint is
			// skipped.
			self.gameObject.AddComponent<ConfigurableJoint>().connectedBody = i < 2 ? targets[i].GetComponent<Rigidbody>() : null;
		}
		SceneData.Set(targets[1], "m_health", 0f);
		RunFor(0.9f);
		Equal(100f, targets[0].CurrentHealth);
		RunFor(0.2f);
		// The first tick lands between 0.9 s and 1.1 s; the dead target stays at 0 and the
		// unconnected one is untouched.
		Equal((95f, 0f, 100f), (targets[0].CurrentHealth, targets[1].CurrentHealth, targets[2].CurrentHealth));
		InRange(self.velocity.magnitude, 5f, 10f);
		self.GetComponents<ConfigurableJoint>()[2].connectedBody = targets[2].GetComponent<Rigidbody>();
		RunFor(0.85f);
		Equal(95f, targets[0].CurrentHealth);
		RunFor(0.7f);
		// The next tick lands between 1.95 s and 2.65 s and also reaches the body connected after
		// the first tick.
		Equal((90f, 95f), (targets[0].CurrentHealth, targets[2].CurrentHealth));
		Empty(Exceptions);
	}

	[Fact]
	public void ForceAndPositionHelpersMoveTheirBodies()
	{
		Clean();
		TurnOnGravity gravity = Make<TurnOnGravity>();
		gravity.mTurnOnAfterSec = 0.5f;
		Rigidbody child = Make<Rigidbody>(default, gravity.gameObject);
		child.useGravity = false;
		for (int i = 0; i < 3; i++)
		{
			RunFor(i == 0 ? 0.4f : 0.2f);
			// At 0.4 s gravity is still off, at 0.6 s it is on, and after being cleared it stays
			// off, so it turns on only once.
			Equal(i == 1, child.useGravity);
			child.useGravity = false;
		}

		AddForceEvent push = Body(default).gameObject.AddComponent<AddForceEvent>();
		push.rig = push.GetComponent<Rigidbody>();
		push.rig.mass = 4f;
		push.force = 3f;
		push.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		// The velocity change is 3 whatever the 4 kg mass. Direction 2 follows the current
		// velocity, adding nothing at rest and 3 more along up once moving. Direction 1 pushes
		// along the yawed forward, +x.
		Vector3[] expected = { Vector3.zero, Vector3.up * 3f, Vector3.up * 6f, new Vector3(3f, 6f, 0f) };
		int[] directions = { 2, 0, 2, 1 };
		for (int i = 0; i < 4; i++)
		{
			push.forceDirection = (AddForceEvent.ForceDirection)directions[i];
			push.Go();
			// Checked without running a frame, so Go changes the velocity at once.
			True(Vector3.Distance(expected[i], push.rig.velocity) < 1e-4f);
		}

		Rigidbody spun = Body(default);
		spun.gameObject.AddComponent<AddRandomTorque>().amount = 2f;
		RunFor(0.5f);
		InRange(spun.angularVelocity.magnitude, 0.0001f, 2f);

		AddRandomPosition orphan = Make<AddRandomPosition>();
		AddRandomPosition kept = Make<AddRandomPosition>();
		kept.disableIfNoPlacer = false;
		RunFrames(1);
		// With no PhysicsPlacer in the scene the component's object is destroyed, unless
		// disableIfNoPlacer is false.
		True(orphan == null);
		Equal(2f, kept.transform.position.magnitude, 4);
		PhysicsPlacer placer = Make<PhysicsPlacer>();
		AddRandomPosition placed = Make<AddRandomPosition>(Vector3.one);
		placed.radius = 5f;
		RunFrames(1);
		Equal(5f, (placed.transform.position - Vector3.one).magnitude, 4);
		placer.allowHousePhysicsSpawn = false;
		AddRandomPosition banned = Make<AddRandomPosition>();
		RunFrames(1);
		True(banned == null && placed != null);
	}

	[Fact]
	public void SkydivingPlayerIsLiftedAboveThePoint()
	{
		Player player = Offline();
		// The force curve gives 0.1 per unit of height above the point at y = -10; for example, 20
		// units up gives 2.
		Make<AddForceToSkydivingPlayerAboveThisPoint>(Vector3.up * -10f).curve = AnimationCurve.Linear(0f, 0f, 20f, 2f);
		Rigidbody[] rigs = { player.m_hip.GetComponent<Rigidbody>(), player.m_torso.GetComponent<Rigidbody>() };
		rigs[0].mass = rigs[1].mass = 4f;
		float[] dv = new float[2];
		float[] h = new float[2];
		for (int pass = 0; pass < 2; pass++)
		{
			player.skyDiving.enabled = pass == 1;
			float[] v = { rigs[0].velocity.y, rigs[1].velocity.y };
			h = new[] { rigs[0].position.y + 10f, rigs[1].position.y + 10f };
			RunFrame(0.02f);
			for (int i = 0; i < 2; i++)
			{
				// On the first pass dv holds the frame's velocity change without skydiving. The
				// second pass subtracts it, leaving only the lift.
				dv[i] = rigs[i].velocity.y - v[i] - dv[i];
			}
		}
		// In one 0.02 s frame the hip gains half the curve value at its height, and the torso
		// gains the full value.
		Equal(h[0] * 0.05f, dv[0], 3);
		Equal(h[1] * 0.1f, dv[1], 3);
	}

	[Fact]
	public void LookHelpersTurnTheirObjects()
	{
		Clean();
		AlwaysLookUp up = Make<AlwaysLookUp>();
		up.transform.rotation = Quaternion.Euler(30f, 90f, 0f);
		GrenadeLook grenade = Make<GrenadeLook>();
		Quaternion left = Quaternion.LookRotation(Vector3.left);
		RunFrame(0.5f);
		InRange(Quaternion.Angle(grenade.transform.rotation, left), 40f, 50f);
		for (int i = 0; i < 2; i++)
		{
			True(Vector3.Distance(Vector3.right, up.transform.forward) < 1e-4f);
			up.transform.rotation = Quaternion.Euler(80f, 10f, 40f);
			// From either start rotation the object's forward ends at world right.
			RunFor(10f);
		}
		InRange(Quaternion.Angle(grenade.transform.rotation, left), 0f, 1f);
	}

	[Fact]
	public void TextChangesJiggleTheScale()
	{
		Clean();
		TextMeshProUGUI text = Make<TextMeshProUGUI>();
		text.text = "5";
		text.gameObject.AddComponent<ScaleJiggle>();
		text.gameObject.AddComponent<AddScaleJiggleOnTextChange>();
		RunFrames(1);
		float[] kicks = new float[5];
		string[] texts = { "6", "12", "3", "03", "abc" };
		for (int i = 0; i < 5; i++)
		{
			text.text = texts[i];
			RunFrames(3);
			kicks[i] = text.transform.localScale.x - 1f;
			RunFrames(15);
			True(kicks[i] * (text.transform.localScale.x - 1f) <= 0f);
			RunFor(3f);
			Equal(1f, text.transform.localScale.x, 3);
		}
		True(kicks[1] > 0f);
		// Kicks are compared with the second one, scaled to read 3; "5" to "6" gives no kick.
		Equal(new[] { 0f, 3f, -3f, -3f, 10f }, System.Array.ConvertAll(kicks, k => System.MathF.Round(k * 3f / kicks[1], 3)));
	}

	[Fact]
	public void OneSyncWatcherPerParentAndVectorProduct()
	{
		Clean();
		GameObject parent = new GameObject("Projectile");
		for (int i = 0; i < 3; i++)
		{
			Make<AddProjectileSyncerToParent>(default, parent);
		}
		Single(parent.GetComponents<ProjectileSyncWatcher>());
		// MultiplyVectors multiplies component by component: (1·4, 2·5, 3·6).
		Equal(new Vector3(4f, 10f, 18f), ZorroMath.MultiplyVectors(new Vector3(1f, 2f, 3f), new Vector3(4f, 5f, 6f)));
	}
}
