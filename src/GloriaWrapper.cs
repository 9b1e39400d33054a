/*
 * Wraps one gloria object, tracking whether it is shown and its rarity, and applies the rarity
 * material to the first slot of its first MeshRenderer.
 */
using UnityEngine;

public class GloriaWrapper
{
	public bool IsEnabled { get; private set; }
	public GameObject GloriaObject { get; private set; }
	public Curse.Rarity GloriaRarity { get; private set; }

	public GloriaWrapper(GameObject obj)
	{
		GloriaObject = obj;
	}

	public void Enable(Curse.Rarity rarity, Material rarityMaterial)
	{
		IsEnabled = true;
		GloriaRarity = rarity;
		ObjectChanged();
		RarityWasChanged(rarityMaterial);
	}

	public void Disable()
	{
		IsEnabled = false;
		ObjectChanged();
	}

	private void ObjectChanged()
	{		
		GloriaObject.SetActive(IsEnabled);
	}

	private void RarityWasChanged(Material rarityMaterial)
	{
		var renderer = GloriaObject.GetComponentInChildren<MeshRenderer>();
		if (!renderer) {
			Debug.LogError($"No gloria renderer! Would null ref without this check");
			return;
		}

		// sharedMaterials hands back a copy of the array, so the edited array must be assigned
		// back to take effect.
		var mats = renderer.sharedMaterials;
		mats[0] = rarityMaterial;
		renderer.sharedMaterials = mats;
	}
}
