namespace Landfall.Network
{
	/// <summary>
	/// Kind of weapon a shot without a pose came from.
	/// </summary>
	public enum WeaponType : byte
	{
		A = 0
	}
}
