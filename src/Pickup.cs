using UnityEngine;

/// <summary>
/// An item in the world or in a player's hands: its loot-table index, how many it stands for and
/// its name.
/// </summary>
public class Pickup : MonoBehaviour
{
	/// <summary>
	/// The inventory's equipment slots: three weapon slots, the holster (no weapon out), armor and
	/// helmet.
	/// </summary>
	public enum EquipSlots
	{
		WeaponSlot01,
		WeaponSlot02,
		WeaponSlot03,
		HolsterSlot,
		ArmorSlot,
		HeadSlot
	}

	/// <summary>
	/// Index of this item in the LootDatabase.
	/// </summary>
	public int m_itemIndex;

	/// <summary>
	/// How many items this pickup stands for (ammo boxes hold many); the network sets it on loot it
	/// hands out.
	/// </summary>
	public int m_quanitity = 1;

	/// <summary>
	/// Display name; also the key a GunCooldown saves its cooldown under.
	/// </summary>
	public string itemName;

	/// <summary>
	/// Set on pickups fired as projectiles so that they stay visible at any distance.
	/// </summary>
	public bool shouldNotBeCulled;
}
