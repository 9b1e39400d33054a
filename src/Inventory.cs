using System.Collections.Generic;
using Landfall.Network;
using UnityEngine;

/// <summary>
/// A player's items: stacks counted by item index, the equipment worn or held in each slot, and
/// the ammo count the inventory keeps for each weapon slot.
/// </summary>
public class Inventory
{
	private Player m_owner;

	private readonly Dictionary<int, int> m_items = new Dictionary<int, int>();

	private readonly Dictionary<Pickup.EquipSlots, Pickup> m_equipment = new Dictionary<Pickup.EquipSlots, Pickup>();

	private readonly Dictionary<Pickup.EquipSlots, int> m_weaponAmmo = new Dictionary<Pickup.EquipSlots, int>();

	/// <summary>
	/// Only remembers the owner: depending on the play mode this runs before or after
	/// Player.Initialize, so the owner's cached references may not be set yet.
	/// </summary>
	public void Initialize(Player owner)
	{
		m_owner = owner;
	}

	public int HowManyExistsInInventoryOfType(int itemIndex)
	{
		int count;
		m_items.TryGetValue(itemIndex, out count);
		return count;
	}

	public void AddItem(int itemIndex, int count)
	{
		if (count <= 0)
		{
			return;
		}
		m_items[itemIndex] = HowManyExistsInInventoryOfType(itemIndex) + count;
	}

	/// <summary>
	/// Removes up to count items and returns how many were really removed.
	/// </summary>
	public int RemoveItem(int itemIndex, int count)
	{
		int held = HowManyExistsInInventoryOfType(itemIndex);
		int removed = Mathf.Clamp(count, 0, held);
		if (held - removed > 0)
		{
			m_items[itemIndex] = held - removed;
		}
		else
		{
			m_items.Remove(itemIndex);
		}
		return removed;
	}

	/// <summary>
	/// Souls, the currency altars take, are the scene's soul item (ServerClient.SoulPickup); a
	/// scene without a ServerClient has none.
	/// </summary>
	public int GetCountOfSoulsInInventory()
	{
		ServerClient serverClient = Object.FindObjectOfType<ServerClient>();
		if (serverClient == null)
		{
			return 0;
		}
		return HowManyExistsInInventoryOfType(serverClient.SoulPickup.m_itemIndex);
	}

	public int GetWeaponAmmo(Pickup.EquipSlots slot)
	{
		int ammo;
		m_weaponAmmo.TryGetValue(slot, out ammo);
		return ammo;
	}

	public void SetWeaponAmmo(Pickup.EquipSlots slot, int ammo)
	{
		m_weaponAmmo[slot] = ammo;
	}

	/// <summary>
	/// Puts a pickup into an equipment slot; null empties the slot.
	/// </summary>
	public void SetEquipmentInSlot(Pickup.EquipSlots slot, Pickup pickup)
	{
		if (pickup == null)
		{
			m_equipment.Remove(slot);
			return;
		}
		m_equipment[slot] = pickup;
	}

	/// <summary>
	/// The pickup in the slot, or null when the slot is empty or its object was destroyed.
	/// </summary>
	public Pickup GetEquipmentInSlot(Pickup.EquipSlots slot)
	{
		Pickup pickup;
		if (m_equipment.TryGetValue(slot, out pickup) && pickup != null)
		{
			return pickup;
		}
		return null;
	}

	/// <summary>
	/// The GameObject of the pickup in the slot, or null.
	/// </summary>
	public GameObject GetEquipmentPickup(Pickup.EquipSlots slot)
	{
		Pickup pickup = GetEquipmentInSlot(slot);
		if (pickup == null)
		{
			return null;
		}
		return pickup.gameObject;
	}

	/// <summary>
	/// Detaches every attachment from the weapon in the slot: they stay in the world where they are,
	/// dropped with the weapon. The weapon itself stays in the slot; a gun fires bare again.
	/// </summary>
	public void RemoveAllAttatchmentsFromSlot(Pickup.EquipSlots slot)
	{
		GameObject weapon = GetEquipmentPickup(slot);
		if (weapon == null)
		{
			return;
		}
		foreach (WeaponAttatchment attachment in weapon.GetComponentsInChildren<WeaponAttatchment>(true))
		{
			if (attachment.gameObject == weapon)
			{
				continue;
			}
			attachment.transform.SetParent(null);
		}
		Gun gun = weapon.GetComponent<Gun>();
		if (gun != null)
		{
			gun.LookForAttachments();
		}
	}
}
