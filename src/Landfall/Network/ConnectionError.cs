namespace Landfall.Network
{
	/// <summary>
	/// Why the client gave up: Master = could not reach or lost the master before a match, RoomJoin = a room could not
	/// be joined, ServerBusy = a room could not be created.
	/// </summary>
	public enum ConnectionError
	{
		None,
		Master,
		RoomJoin,
		ServerBusy,
	}
}
