using System.Collections;
using UnityEngine;

/// <summary>
/// The player's hands for the world: while the player has control it looks for the Interactable in
/// front of the player camera (within reach) and uses it on the Interact input; it also picks items
/// up into the inventory and drops them again.
/// </summary>
public class InteractionHandler : MonoBehaviour
{
	private static readonly Pickup.EquipSlots[] m_weaponSlots = { Pickup.EquipSlots.WeaponSlot01, Pickup.EquipSlots.WeaponSlot02, Pickup.EquipSlots.WeaponSlot03 };

	/// <summary>
	/// How far from the camera an interactable can be used.
	/// </summary>
	public float reach = 3f;

	private Player m_player;

	private HasControl m_hasControl;

	/// <summary>
	/// The interactable the player looks at, updated every frame while the player has control.
	/// </summary>
	public Interactable LookedAt { get; private set; }

	/// <summary>
	/// The prompt of the looked-at interactable, or null when there is none.
	/// </summary>
	public string Prompt
	{
		get
		{
			if (LookedAt == null)
			{
				return null;
			}
			return LookedAt.GetPrompt();
		}
	}

	private void Awake()
	{
		m_player = GetComponent<Player>();
		m_hasControl = GetComponent<HasControl>();
	}

	private void Update()
	{
		if (m_hasControl == null || !m_hasControl.hasControl)
		{
			LookedAt = null;
			return;
		}
		LookedAt = FindLookedAt();
		if (LookedAt != null && !Player.IsInterface() && TABGInput.PlayerActions.Instance.Interact.WasPressed)
		{
			LookedAt.Interact();
		}
	}

	/// <summary>
	/// The nearest hit of a ray from the player camera along its forward, within reach, that is not
	/// on this player's own body; the Interactable on it or above it, if any.
	/// </summary>
	private Interactable FindLookedAt()
	{
		PlayerCamera playerCamera = m_player.m_playerCamera;
		if (playerCamera == null)
		{
			playerCamera = GetComponentInChildren<PlayerCamera>(true);
		}
		if (playerCamera == null)
		{
			return null;
		}
		RaycastHit[] hits = Physics.RaycastAll(playerCamera.transform.position, playerCamera.transform.forward, reach);
		Transform nearest = null;
		float nearestDistance = float.PositiveInfinity;
		foreach (RaycastHit hit in hits)
		{
			if (hit.distance < nearestDistance && hit.transform.GetComponentInParent<InteractionHandler>() != this)
			{
				nearest = hit.transform;
				nearestDistance = hit.distance;
			}
		}
		if (nearest == null)
		{
			return null;
		}
		return nearest.GetComponentInParent<Interactable>();
	}

	/// <summary>
	/// Picks the item up after that many frames, so a freshly spawned body can finish setting up.
	/// </summary>
	public void NetworkPickUpWIthDelay(int frames, Pickup pickup)
	{
		StartCoroutine(PickUpAfterFrames(frames, pickup));
	}

	private IEnumerator PickUpAfterFrames(int frames, Pickup pickup)
	{
		for (int i = 0; i < frames; i++)
		{
			yield return null;
		}
		if (pickup != null)
		{
			PickUp(pickup);
		}
	}

	/// <summary>
	/// A gun goes into the first free weapon slot and is held (with every slot taken, the gun in the
	/// current weapon slot, or else the first, is dropped for it). Any other item is added to the
	/// inventory's stacks and its object removed.
	/// </summary>
	public void PickUp(Pickup pickup)
	{
		Gun gun = pickup.GetComponent<Gun>();
		if (gun == null)
		{
			m_player.m_inventory.AddItem(pickup.m_itemIndex, pickup.m_quanitity);
			Object.Destroy(pickup.gameObject);
			InventoryUI.RepaintInventory();
			return;
		}
		GetComponent<WeaponHandler>().Equip(gun, TakeWeaponSlot());
		InventoryUI.RepaintInventory();
	}

	private Pickup.EquipSlots TakeWeaponSlot()
	{
		foreach (Pickup.EquipSlots slot in m_weaponSlots)
		{
			if (m_player.m_inventory.GetEquipmentInSlot(slot) == null)
			{
				return slot;
			}
		}
		Pickup.EquipSlots current = GetComponent<WeaponHandler>().CurrentWeapon;
		Pickup.EquipSlots taken = Pickup.EquipSlots.WeaponSlot01;
		if (current == Pickup.EquipSlots.WeaponSlot02 || current == Pickup.EquipSlots.WeaponSlot03)
		{
			taken = current;
		}
		Drop(m_player.m_inventory.GetEquipmentInSlot(taken).m_itemIndex, 1, true, taken, false, false);
		return taken;
	}

	/// <summary>
	/// Drops an item in front of the player. fromSlot drops the object in that equipment slot: the
	/// slot is emptied, a gun's stored ammo goes back to the inventory, and the object lets go of
	/// the player and falls. Otherwise up to quantity items of itemIndex leave the inventory's
	/// stacks and one loot object holding them is spawned. The last two flags are not used here.
	/// </summary>
	public void Drop(int itemIndex, int quantity, bool fromSlot, Pickup.EquipSlots slot, bool flagA, bool flagB)
	{
		Inventory inventory = m_player.m_inventory;
		if (fromSlot)
		{
			Pickup equipped = inventory.GetEquipmentInSlot(slot);
			if (equipped == null)
			{
				return;
			}
			inventory.SetEquipmentInSlot(slot, null);
			Gun gun = equipped.GetComponent<Gun>();
			if (gun != null)
			{
				gun.ReturnBulletsInMag(slot, inventory);
			}
			TABGWeapon weapon = equipped.GetComponent<TABGWeapon>();
			if (weapon != null)
			{
				weapon.player = null;
				weapon.isDualWeilding = false;
			}
			HoldableObject holdable = equipped.GetComponent<HoldableObject>();
			if (holdable != null)
			{
				holdable.m_player = null;
				holdable.isHeld = false;
			}
			PlaceDropped(equipped.gameObject);
		}
		else
		{
			int removed = inventory.RemoveItem(itemIndex, quantity);
			if (removed <= 0 || !LootDatabase.Instance.HasDataEntry(itemIndex))
			{
				return;
			}
			GameObject dropped = Object.Instantiate(LootDatabase.Instance.GetDataEntry(itemIndex).prefab);
			dropped.GetComponent<Pickup>().m_quanitity = removed;
			PlaceDropped(dropped);
		}
		InventoryUI.RepaintInventory();
	}

	/// <summary>
	/// Puts a dropped object loose in the world, one unit in front of the player's hip.
	/// </summary>
	private void PlaceDropped(GameObject dropped)
	{
		Transform from = m_player.m_hip != null ? m_player.m_hip.transform : transform;
		Vector3 forward = m_player.xRot != null ? m_player.xRot.forward : transform.forward;
		dropped.transform.SetParent(null);
		dropped.transform.position = from.position + forward;
		dropped.SetActive(true);
		Rigidbody rig = dropped.GetComponent<Rigidbody>();
		if (rig != null)
		{
			rig.isKinematic = false;
		}
	}
}
