using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The loot table: item index to prefab. Created on first use; the scene data registers its items
/// with AddEntry. The entries are cleared when the engine host resets.
/// </summary>
public class LootDatabase
{
	private static LootDatabase m_instance;

	private readonly Dictionary<int, ItemDataEntry> m_entries = new Dictionary<int, ItemDataEntry>();

	public static LootDatabase Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new LootDatabase();
			}
			return m_instance;
		}
	}

	/// <summary>
	/// Registers (or replaces) the prefab for an item index.
	/// </summary>
	public void AddEntry(int itemIndex, GameObject prefab)
	{
		m_entries[itemIndex] = new ItemDataEntry(itemIndex, prefab);
	}

	public bool HasDataEntry(int itemIndex)
	{
		return m_entries.ContainsKey(itemIndex);
	}

	/// <summary>
	/// Returns null for an index that was never registered.
	/// </summary>
	public ItemDataEntry GetDataEntry(int itemIndex)
	{
		ItemDataEntry entry;
		if (m_entries.TryGetValue(itemIndex, out entry))
		{
			return entry;
		}
		Debug.LogError("LootDatabase has no entry for item index " + itemIndex);
		return null;
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void Clear()
	{
		m_instance?.m_entries.Clear();
	}
}
