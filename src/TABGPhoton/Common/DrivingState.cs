namespace TABGPhoton.Common
{
	/// <summary>
	/// How a player update entry is laid out. None must be 0: the handlers apply positions only
	/// while (state &amp; None) == 0.
	/// </summary>
	public enum DrivingState : byte
	{
		None = 0,
		Driving = 1,
		Slow = 2
	}
}
