namespace TABGPhoton.Common
{
	/// <summary>
	/// What a player does with a car seat.
	/// </summary>
	public enum SeatAction : byte
	{
		GetIn = 0
	}
}
