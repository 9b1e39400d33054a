using UnityEngine;
using Landfall.Network;

/// <summary>
/// Holds the gun of the current weapon slot and drives it from the local player's input: fire by
/// fire mode, reload, next fire mode and dual wielding.
/// </summary>
public class WeaponHandler : MonoBehaviour
{
	private static readonly Pickup.EquipSlots[] s_weaponSlots = { Pickup.EquipSlots.WeaponSlot01, Pickup.EquipSlots.WeaponSlot02, Pickup.EquipSlots.WeaponSlot03 };

	private Player m_player;

	private Pickup.EquipSlots m_currentWeapon = Pickup.EquipSlots.HolsterSlot;

	/// <summary>
	/// Setting it always equips again, even to the same slot: the gun in that slot is held, the
	/// other weapon slots' guns are put away. HolsterSlot holds nothing.
	/// </summary>
	public Pickup.EquipSlots CurrentWeapon
	{
		get
		{
			return m_currentWeapon;
		}
		set
		{
			m_currentWeapon = value;
			foreach (Pickup.EquipSlots slot in s_weaponSlots)
			{
				GameObject weapon = m_player.m_inventory.GetEquipmentPickup(slot);
				if (weapon)
				{
					HoldWeapon(weapon.GetComponent<Gun>(), slot, slot == value);
				}
			}
		}
	}

	private void Awake()
	{
		m_player = GetComponent<Player>();
	}

	/// <summary>
	/// Puts the gun into a weapon slot of this player and holds it, on the look pivot (yRot) so it
	/// aims where the player looks, with its attachments' muzzles and stats. An empty gun is
	/// reloaded from the inventory.
	/// </summary>
	public void Equip(Gun gun, Pickup.EquipSlots slot)
	{
		gun.transform.SetParent(m_player.yRot);
		gun.transform.localPosition = Vector3.zero;
		gun.transform.localRotation = Quaternion.identity;
		gun.rig.isKinematic = true;
		m_player.m_inventory.SetEquipmentInSlot(slot, gun.GetComponent<Pickup>());
		m_player.m_inventory.SetWeaponAmmo(slot, gun.bullets);
		CurrentWeapon = slot;
		gun.LookForAttachments();
		if (gun.bullets == 0)
		{
			gun.ReloadGun();
		}
	}

	/// <summary>
	/// The gun in a slot belongs to this player; only the held one is shown and counts down to its
	/// next shot. A gun gets its first fire mode the first time it is handled (it starts at 3).
	/// </summary>
	private void HoldWeapon(Gun gun, Pickup.EquipSlots slot, bool held)
	{
		HoldableObject holdable = gun.GetComponent<HoldableObject>();
		holdable.m_player = m_player;
		holdable.isHeld = held;
		gun.player = m_player;
		gun.weaponSlot = slot;
		if (!held)
		{
			// Putting it away stops its reload coroutine, which would leave it reloading for good.
			gun.reloading = false;
		}
		gun.gameObject.SetActive(held);
		if (gun.currentFireMode > 2)
		{
			gun.ChangeFireMode();
		}
	}

	private void Update()
	{
		if (m_player != Player.localPlayer || Player.IsInterface() || m_player.ForceHolster)
		{
			return;
		}
		GameObject weapon = m_player.m_inventory.GetEquipmentPickup(m_currentWeapon);
		Gun gun = weapon ? weapon.GetComponent<Gun>() : null;
		if (!gun)
		{
			return;
		}
		TABGInput.PlayerActions input = TABGInput.PlayerActions.Instance;
		bool hold = gun.currentFireMode == 2 || gun.alwaysAllowHoldToFireGun;
		if (input.Fire.WasPressed || (hold && input.Fire.IsPressed))
		{
			gun.Shoot(transform, input.AimDownSight.IsPressed, NetworkShootAction());
		}
		if (input.Reload.WasPressed)
		{
			gun.ReloadGun();
		}
		if (input.NextFiringMode.WasPressed)
		{
			gun.ChangeFireMode();
		}
		if (input.ToggleDualWield.WasPressed)
		{
			gun.isDualWeilding = !gun.isDualWeilding;
		}
	}

	/// <summary>
	/// In a network match the shot is sent through this player's NetworkPlayer.
	/// </summary>
	private System.Action<ShootWrapper> NetworkShootAction()
	{
		NetworkPlayer networkPlayer = GetComponent<NetworkPlayer>();
		if (!PhotonServerConnector.IsNetworkMatch || !networkPlayer)
		{
			return null;
		}
		return networkPlayer.SendShoot;
	}
}
