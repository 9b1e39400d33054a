namespace Landfall.Network
{
	/// <summary>
	/// The type tag in byte 0 of a projectile sync payload. 0 is the plain action with no data.
	/// </summary>
	public enum SyncProjectileDataType : byte
	{
		None = 0,
		Bool = 1,
		Int = 2,
		Float = 3,
		Vector3 = 4,
		Vector3Vector3 = 5,
		RigidBody = 6,
		RigidBodyVector3 = 7
	}
}
