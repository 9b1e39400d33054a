namespace Landfall.Network
{
	/// <summary>
	/// A region's value is its index in the connector's region list (and region dropdown).
	/// </summary>
	public enum Region
	{
		Test = 0,
	}
}
