namespace Landfall.Network
{
	/// <summary>
	/// Byte-backed with values 0..n-1 in this order: rooms store it as a byte that is unboxed straight to this enum,
	/// and saved names are turned back into values by their index.
	/// </summary>
	public enum MatchMode : byte
	{
		SOLO,
		SQUAD,
	}
}
