using UnityEngine;

/// <summary>
/// Marks an object as a curse or blessing; Rarity grades them and picks the badge material.
/// </summary>
public class Curse : MonoBehaviour
{
	public enum Rarity
	{
		Common,
		Rare,
		Epic,
		Legendary
	}
}
