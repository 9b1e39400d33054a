namespace TABGPhoton.Common
{
	/// <summary>
	/// Driving state of a car in a car update.
	/// </summary>
	public enum CarDrivingState : byte
	{
		None = 0
	}
}
