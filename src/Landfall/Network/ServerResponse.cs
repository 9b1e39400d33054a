namespace Landfall.Network
{
	/// <summary>
	/// First byte of the server's init reply.
	/// </summary>
	public enum ServerResponse : byte
	{
		Accepted = 0,
		Container = 1,
		SquadDontFit = 2,
	}
}
