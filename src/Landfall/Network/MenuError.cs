namespace Landfall.Network
{
	/// <summary>
	/// An error to show when the menu opens again.
	/// </summary>
	public enum MenuError
	{
		None,
		Disconnect,
	}
}
