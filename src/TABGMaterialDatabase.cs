using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The material shown for each rarity. Created on first use; the scene data fills it with
/// SetRarityMaterial. The materials are dropped when the engine host resets, the database itself
/// stays (GloriaHandler keeps it in a static field).
/// </summary>
public class TABGMaterialDatabase
{
	private static TABGMaterialDatabase m_instance;

	private readonly Dictionary<Curse.Rarity, Material> m_rarityMaterials = new Dictionary<Curse.Rarity, Material>();

	public static TABGMaterialDatabase Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new TABGMaterialDatabase();
			}
			return m_instance;
		}
	}

	public void SetRarityMaterial(Curse.Rarity rarity, Material material)
	{
		m_rarityMaterials[rarity] = material;
	}

	/// <summary>
	/// Returns null for a rarity no material was set for.
	/// </summary>
	public Material GetRarityMaterial(Curse.Rarity rarity)
	{
		Material material;
		if (m_rarityMaterials.TryGetValue(rarity, out material))
		{
			return material;
		}
		Debug.LogError("TABGMaterialDatabase has no material for rarity " + rarity);
		return null;
	}

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void Clear()
	{
		m_instance?.m_rarityMaterials.Clear();
	}
}
