using UnityEngine;

/// <summary>
/// A piece of gear worn on the body: its slot type, the set it belongs to, and its item index in
/// the loot database (-1 when it did not come from there).
/// </summary>
public class Gear : MonoBehaviour
{
	public GearType gearType;

	public SetBonus setBonus;

	public int itemIndex = -1;

	/// <summary>
	/// Shows or hides the gear's visual objects (its children).
	/// </summary>
	public void SetObjectsActive(bool active)
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(active);
		}
	}

	public enum GearType
	{
		TORSO,
		ARMOR,
		HELMET
	}

	/// <summary>
	/// NONE for gear outside any set.
	/// </summary>
	public enum SetBonus
	{
		NONE,
		TRI_POLOSKI
	}
}
