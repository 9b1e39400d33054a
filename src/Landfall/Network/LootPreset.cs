using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// A loot table asset referenced by the server client's inspector fields.
	/// </summary>
	public class LootPreset : ScriptableObject
	{
	}
}
