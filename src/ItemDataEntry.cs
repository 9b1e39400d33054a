using UnityEngine;

/// <summary>
/// One row of the loot table: the prefab spawned for an item index.
/// </summary>
public class ItemDataEntry
{
	public int itemIndex;

	public GameObject prefab;

	public ItemDataEntry(int itemIndex, GameObject prefab)
	{
		this.itemIndex = itemIndex;
		this.prefab = prefab;
	}
}
