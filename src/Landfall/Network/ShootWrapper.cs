using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// What a local shot tells the network: the muzzle pose when the weapon needs it, and the
	/// projectile's sync watcher if it has one.
	/// </summary>
	public class ShootWrapper
	{
		public bool HasDirection { get; private set; }
		public Vector3 Position { get; private set; }
		public Quaternion Rotation { get; private set; }
		public ProjectileSyncWatcher SyncWatcher { get; private set; }

		public ShootWrapper(Vector3 position, Quaternion rotation, ProjectileSyncWatcher watcher)
		{
			HasDirection = true;
			Position = position;
			Rotation = rotation;
			SyncWatcher = watcher;
		}

		/// <summary>
		/// A shot that sends no pose, only that the weapon fired.
		/// </summary>
		public ShootWrapper(bool typeOnly, WeaponType type, ProjectileSyncWatcher watcher)
		{
			HasDirection = false;
			SyncWatcher = watcher;
		}
	}
}
