using System;

namespace TABGPhoton.Common
{
	/// <summary>
	/// Flags of a fire packet. Each flag is one bit, so the receiver tests them with a mask.
	/// </summary>
	[Flags]
	public enum FiringMode : byte
	{
		None = 0,
		// The packet is a shot.
		Fire = 1,
		// A muzzle position and rotation follow the timestamp.
		ContainsDirection = 2,
		// A projectile sync index follows the direction block.
		WantsToBeSynced = 4
	}
}
