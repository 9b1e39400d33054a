using UnityEngine;

/// <summary>
/// The local player's inventory screen, a single instance spawned from the player's inventory
/// prefab. The static members are safe to call when no instance exists. The static state is
/// cleared when the engine host resets.
/// </summary>
public class InventoryUI : MonoBehaviour
{
	public static InventoryUI instance;

	private static int m_draggingItemIndex = -1;

	private UILockedOutScreen m_lockedOutScreen;

	/// <summary>
	/// True while an item stack is being dragged in the inventory.
	/// </summary>
	public static bool IsDragging { get; private set; }

	/// <summary>
	/// How many items the drag holds.
	/// </summary>
	public static int DraggingAmount { get; private set; }

	/// <summary>
	/// The item being used (e.g. ammo during a reload), or -1.
	/// </summary>
	public static int UsingItemIndex { get; private set; } = -1;

	public bool IsOpen { get; private set; }

	public int RepaintCount { get; private set; }

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		instance = null;
		IsDragging = false;
		DraggingAmount = 0;
		m_draggingItemIndex = -1;
		UsingItemIndex = -1;
	}

	private void Awake()
	{
		instance = this;
		m_lockedOutScreen = GetComponentInChildren<UILockedOutScreen>(true);
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// The item index being dragged, or -1.
	/// </summary>
	public static int IsDraggingObject()
	{
		return m_draggingItemIndex;
	}

	public static void StartDragging(int itemIndex, int amount)
	{
		IsDragging = true;
		m_draggingItemIndex = itemIndex;
		DraggingAmount = amount;
	}

	public static void StopDragging()
	{
		IsDragging = false;
		m_draggingItemIndex = -1;
		DraggingAmount = 0;
	}

	/// <summary>
	/// Starting a new use replaces one that was never stopped (a reload cut short).
	/// </summary>
	public static void StartUsingItem(int itemIndex)
	{
		UsingItemIndex = itemIndex;
	}

	public static void StopUsingItem()
	{
		UsingItemIndex = -1;
	}

	/// <summary>
	/// Opens or closes the inventory screen.
	/// </summary>
	public static void SetState(bool open)
	{
		if (instance != null)
		{
			instance.IsOpen = open;
		}
	}

	public static void RepaintInventory()
	{
		if (instance != null)
		{
			instance.RepaintCount++;
		}
	}

	/// <summary>
	/// Shows the locked-out screen in the given mode for that many seconds.
	/// </summary>
	public void PlayLockoutScreen(UILockedOutScreen.LockedDoorMode mode, float seconds)
	{
		m_lockedOutScreen.Show(mode, seconds);
	}
}
