using UnityEngine;

namespace Landfall.TABG.Inventory
{
	/// <summary>
	/// A weapon the server placed on the map, waiting to be spawned. Index is the item type in the
	/// loot database; UniqueIdentifier names this one weapon.
	/// </summary>
	public class WeaponStub
	{
		public int Index;
		public int UniqueIdentifier;
		public int Quantity;
		public Vector3 SpawnPosition;
	}
}
