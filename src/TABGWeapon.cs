using UnityEngine;

/// <summary>
/// Base of the player's weapons. The weapon handler sets the owner, the inventory slot it sits in, and dual wielding.
/// </summary>
public class TABGWeapon : MonoBehaviour
{
	public Player player;

	public Pickup.EquipSlots weaponSlot;

	public bool isDualWeilding;
}
