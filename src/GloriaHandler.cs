/*
 * Shows up to one gloria per child object, filled in order from the first child, each tinted with
 * the material for its rarity; removing one shifts later enabled ones down to close the gap.
 */
using UnityEngine;

public class GloriaHandler : MonoBehaviour
{
	int currentGlorias;
	GloriaWrapper[] m_Glorias;
	static TABGMaterialDatabase m_MaterialDataBase;

	void Awake ()
	{
		if (m_MaterialDataBase == null) {
			m_MaterialDataBase = TABGMaterialDatabase.Instance;
		}

		int total = transform.childCount;
		m_Glorias = new GloriaWrapper[total];

		for (int i = 0; i < total; ++i)
		{
			m_Glorias[i] = new GloriaWrapper(transform.GetChild(i).gameObject);
		}
	}

	public void AddGloria(Curse.Rarity rarity)
	{
		var material = m_MaterialDataBase.GetRarityMaterial(rarity);

		currentGlorias++;
		// The count rises even past the last child, where no slot changes.
		if (currentGlorias - 1 < transform.childCount)
		{
			m_Glorias[currentGlorias - 1].Enable(rarity, material);

			switch(rarity)
			{
				case Curse.Rarity.Common:
					break;
				case Curse.Rarity.Rare:
					break;
				case Curse.Rarity.Epic:
					break;
				case Curse.Rarity.Legendary:
					break;
			}
		}
	}

	public void RemoveGloria(int index)
	{
		currentGlorias--;
		m_Glorias[index].Disable();

		if (currentGlorias == 0) return;

		if (index >= m_Glorias.Length - 1) return;

		// E.g. with slots 0 to 2 enabled, removing 1 moves slot 2's rarity into slot 1 and leaves
		// slot 2 off.
		for (int i = index; i < m_Glorias.Length - 1; ++i)
		{
			if (m_Glorias[i + 1].IsEnabled) {
				Curse.Rarity rarity = m_Glorias[i + 1].GloriaRarity;
				m_Glorias[i + 1].Disable();

				Material material = m_MaterialDataBase.GetRarityMaterial(rarity);
				m_Glorias[i].Enable(rarity, material);
			}
		}
	}
}
