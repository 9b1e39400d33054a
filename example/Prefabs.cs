/*
 * Builds every prefab object in code and keeps each in a static property that only Build sets, so
 * all of them read null until Build has run. The builders depend on one another through those
 * properties, and that fixes the order in Build: BuildGun reads Projectile and Ammo, and
 * BuildPlayer reads InventoryUI, so those three are built first. Ammo and Soul enter the loot
 * database inside BuildItem, while the gun is added at the end of Build because BuildGun sets up
 * its own Pickup.
 */
using Landfall.Network;
using FMODUnity;
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// The prefabs the scenes use, built in code as the engine would load them: the player, a gun with
/// its ammo and projectile, a soul, a car, and the inventory UI. The items are registered in the
/// loot table.
/// </summary>
public static class Prefabs
{
	/// <summary>
	/// Each index is used three ways: as the prefab's Pickup.m_itemIndex, as its loot-database key,
	/// and as the value Program writes into server packets. Changing a value here changes all
	/// three.
	/// </summary>
	public const int GunItem = 1;
	public const int AmmoItem = 2;
	public const int SoulItem = 3;

	public static GameObject Player { get; private set; }
	public static GameObject Gun { get; private set; }
	public static GameObject Ammo { get; private set; }
	public static GameObject Soul { get; private set; }
	public static GameObject Projectile { get; private set; }
	public static GameObject InventoryUI { get; private set; }
	public static GameObject Car { get; private set; }
	public static Material EnemyMaterial { get; private set; }

	public static void Build()
	{
		InventoryUI = BuildInventoryUI();
		Projectile = BuildProjectile();
		Ammo = BuildItem("Ammo", AmmoItem);
		Soul = BuildItem("Soul", SoulItem);
		Gun = BuildGun();
		Player = BuildPlayer();
		Car = BuildCar();
		// The cast picks the constructor overload that takes a Shader; a bare null would be
		// ambiguous between the constructor overloads.
		EnemyMaterial = new Material((Shader)null);
		EnemyMaterial.name = "Enemy";
		LootDatabase.Instance.AddEntry(GunItem, Gun);
	}

	/// <summary>
	/// A stackable item, listed in the loot table.
	/// </summary>
	private static GameObject BuildItem(string name, int itemIndex)
	{
		GameObject item = EngineHost.CreatePrefab(name);
		Pickup pickup = item.AddComponent<Pickup>();
		pickup.m_itemIndex = itemIndex;
		pickup.itemName = name;
		LootDatabase.Instance.AddEntry(itemIndex, item);
		return item;
	}

	private static GameObject BuildInventoryUI()
	{
		GameObject ui = EngineHost.CreatePrefab("InventoryUI");
		ui.AddComponent<InventoryUI>();
		GameObject downed = SceneData.Child(ui, "DownedText");
		downed.AddComponent<Downedtexttag>();
		downed.AddComponent<SendImpulse>();
		SceneData.Child(ui, "LockedOut").AddComponent<UILockedOutScreen>();
		return ui;
	}

	private static GameObject BuildProjectile()
	{
		GameObject bullet = EngineHost.CreatePrefab("Bullet");
		bullet.AddComponent<ProjectileHit>().damage = 50f;
		bullet.AddComponent<MoveTransform>().startForce = 300f;
		bullet.AddComponent<RandomizeRotation>();
		return bullet;
	}

	/// <summary>
	/// A car with its body and two seats, the driver's first.
	/// </summary>
	private static GameObject BuildCar()
	{
		GameObject car = EngineHost.CreatePrefab("Car");
		// The Rigidbody is added in the same statement and stored as mainRig, the body that
		// Car.Freeze stops and Car.NetworkUpdate moves.
		car.AddComponent<Car>().mainRig = car.AddComponent<Rigidbody>();
		SceneData.Child(car, "DriverSeat").AddComponent<Seat>();
		SceneData.Child(car, "PassengerSeat").AddComponent<Seat>();
		return car;
	}

	private static GameObject BuildGun()
	{
		GameObject gun = EngineHost.CreatePrefab("AK");
		Pickup pickup = gun.AddComponent<Pickup>();
		pickup.m_itemIndex = GunItem;
		pickup.itemName = "AK";
		gun.AddComponent<HoldableObject>();
		Rigidbody body = gun.AddComponent<Rigidbody>();
		body.useGravity = false;
		gun.AddComponent<Recoil>();
		gun.AddComponent<GunSFX>();
		gun.AddComponent<AddScreenShake>();
		Gun component = gun.AddComponent<Gun>();
		component.bulletsInMag = 30;
		component.rateOfFire = 0.1f;
		component.reloadTime = 0.5f;
		component.burst = 3;
		// These references are why Projectile and Ammo must exist before BuildGun runs; built
		// later, both fields would be stored as null.
		component.projectile = Projectile;
		component.m_ammoType = Ammo;
		// Both children sit one unit ahead of the gun's origin along its local forward axis.
		SceneData.Child(gun, "ShootPosition", new Vector3(0f, 0f, 1f)).AddComponent<ShootPosition>();
		SceneData.Child(gun, "Muzzle", new Vector3(0f, 0f, 1f)).AddComponent<ParticleSystem>();
		return gun;
	}

	private static GameObject BuildPlayer()
	{
		GameObject player = EngineHost.CreatePrefab("Player");
		player.AddComponent<HasControl>().hasControl = true;
		player.AddComponent<Rigidbody>().isKinematic = true;
		player.AddComponent<RigidbodyHolder>();
		player.AddComponent<Sitting>();
		player.AddComponent<InteractionHandler>();
		player.AddComponent<WeaponHandler>();
		player.AddComponent<Holding>().soundEvent = "event:/Music/Holding";
		player.AddComponent<CharacterGearHandler>();
		player.AddComponent<DamageEffects>();
		player.AddComponent<RagdollHandler>();
		player.AddComponent<Gravity>();
		player.AddComponent<InputHandler>();
		player.AddComponent<Standing>();
		player.AddComponent<StandingDataHandler>();
		// Skydiving starts disabled; the other components added here are left in their default
		// enabled state.
		player.AddComponent<Skydiving>().enabled = false;
		player.AddComponent<Healing>();
		player.AddComponent<Resurection>();
		player.AddComponent<AltarReviveHandler>();
		player.AddComponent<MovementHandler>();
		player.AddComponent<WobbleShake>();
		player.AddComponent<PlayerKnockback>();
		player.AddComponent<NetworkPlayer>();
		player.AddComponent<Landfall.TABG.PlayerMaterialSwapper>();

		// Rotation sits 1.6 above the root, with Look nested under it and the camera under Look,
		// so turning either parent also carries the camera.
		GameObject yaw = SceneData.Child(player, "Rotation", new Vector3(0f, 1.6f, 0f));
		yaw.AddComponent<RotateByMouseInput>();
		GameObject pitch = SceneData.Child(yaw, "Look");
		pitch.AddComponent<MouseYLook>();
		GameObject camera = SceneData.Child(pitch, "PlayerCamera");
		camera.AddComponent<Camera>();
		camera.AddComponent<StudioListener>();
		camera.AddComponent<PostProcessingBehaviour>();
		PlayerCamera playerCamera = camera.AddComponent<PlayerCamera>();
		// These profile fields are set by name through reflection. SceneData.Set throws
		// MissingFieldException if PlayerCamera and its base types have no field with that name.
		SceneData.Set(playerCamera, "defaultPost", new PostProcessingProfile());
		SceneData.Set(playerCamera, "uiPost", new PostProcessingProfile());

		// Hip, Torso and Head are placed by their centres relative to TabsUnit; for example, the
		// head is at height 1.75 and scaled to a 0.3 cube. CharacterGearHandler later looks up the
		// Head and Torso components to hang gear on.
		GameObject model = SceneData.Child(player, "TabsUnit");
		BodyPart(model, "Hip", new Vector3(0f, 1f, 0f), new Vector3(0.4f, 0.3f, 0.3f)).AddComponent<Hip>();
		BodyPart(model, "Torso", new Vector3(0f, 1.3f, 0f), new Vector3(0.5f, 0.5f, 0.3f)).AddComponent<Torso>();
		BodyPart(model, "Head", new Vector3(0f, 1.75f, 0f), new Vector3(0.3f, 0.3f, 0.3f)).AddComponent<Head>();
		SceneData.Child(model, "HandRight", new Vector3(0.4f, 1.2f, 0.2f)).AddComponent<HandRight>();
		SceneData.Child(model, "FootLeft", new Vector3(-0.15f, 0f, 0f)).AddComponent<FootLeft>();
		SceneData.Child(model, "FootRight", new Vector3(0.15f, 0f, 0f)).AddComponent<FootRight>();

		SceneData.Child(player, "RigidbodyToggler").AddComponent<RigidbodyToggler>();
		SceneData.Child(player, "Eyes").AddComponent<Eyes>();
		GameObject sfx = SceneData.Child(player, "Player2dSFX");
		Player2dSFX player2dSFX = sfx.AddComponent<Player2dSFX>();
		SceneData.Child(player, "UICharacterCamera").AddComponent<UICharacterCamera>();
		SceneData.Child(player, "BlessingsMenu").AddComponent<BlessingsMenu>();
		SceneData.Child(player, "CameraMovement").AddComponent<CameraMovement>();
		SceneData.Child(player, "VehicleFollower").AddComponent<VehicleFollower>();
		SceneData.Child(player, "PlayerEffects").AddComponent<PlayerEffects>();

		// PlayerDeath and Player are added after every child exists. Player's m_inventoryPrefab
		// takes InventoryUI, which is why BuildInventoryUI runs first in Build.
		player.AddComponent<PlayerDeath>();
		Player component = player.AddComponent<Player>();
		component.stats = new CharacterStatMods();
		component.m_player2dSFX = player2dSFX;
		SceneData.Set(component, "m_inventoryPrefab", InventoryUI);
		return player;
	}

	/// <summary>
	/// SceneData.Box is called without a body, so it adds only the scaled collider. This method
	/// then adds a renderer and its own Rigidbody, which is not kinematic but has gravity turned
	/// off, unlike the kinematic body Box would add.
	/// </summary>
	private static GameObject BodyPart(GameObject model, string name, Vector3 position, Vector3 size)
	{
		GameObject part = SceneData.Box(model, name, position, size, false);
		part.AddComponent<MeshRenderer>();
		Rigidbody body = part.AddComponent<Rigidbody>();
		body.useGravity = false;
		return part;
	}
}
