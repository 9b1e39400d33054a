using GameServerStandIn;
using Landfall.Network;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts every test from a clean engine with the example's scenes registered.
/// </summary>
public static class World
{
	/// <summary>
	/// Offline: the playground scene with the local player, as the gameplay jobs run.
	/// </summary>
	public static Player Offline()
	{
		Clean();
		PhotonServerConnector.SetNetworkMatch(false);
		SceneManager.LoadScene(Scenes.Playground);
		EngineHost.RunFrames(2);
		return Player.localPlayer;
	}

	/// <summary>
	/// Gives the player a gun in its first weapon slot, with the ammo in its inventory.
	/// </summary>
	public static Gun GiveGun(Player player, int ammo)
	{
		player.m_inventory.AddItem(Prefabs.AmmoItem, ammo);
		Gun gun = Object.Instantiate(Prefabs.Gun).GetComponent<Gun>();
		player.m_weaponHandler.Equip(gun, Pickup.EquipSlots.WeaponSlot01);
		return gun;
	}

	public static void Clean()
	{
		StandInServer.Stop();
		EngineHost.Reset();
		Scenes.Register();
	}

	/// <summary>
	/// Holds a key for the given number of frames, then releases it.
	/// </summary>
	public static void Press(KeyCode key, int frames = 1)
	{
		Input.HoldKey(key);
		EngineHost.RunFrames(frames);
		Input.ReleaseKey(key);
		EngineHost.RunFrame(1f / 60f);
	}
}
