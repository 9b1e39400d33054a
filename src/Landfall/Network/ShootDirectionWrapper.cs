using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// The muzzle pose and projectile sync index of a shot replayed from the network.
	/// </summary>
	public class ShootDirectionWrapper
	{
		public Vector3 Position { get; private set; }
		/// <summary>
		/// The spawn rotation of the projectile.
		/// </summary>
		public Quaternion Direction { get; private set; }
		/// <summary>
		/// int.MaxValue means the shot carries no sync index.
		/// </summary>
		public int SyncIndex { get; private set; }

		public ShootDirectionWrapper(Vector3 position, Quaternion direction, int syncIndex)
		{
			Position = position;
			Direction = direction;
			SyncIndex = syncIndex;
		}
	}
}
