namespace TABGPhoton.Common
{
	/// <summary>
	/// First byte of a revive packet.
	/// </summary>
	public enum ReviveState : byte
	{
		Start = 0,
		Stop = 1,
		Finished = 2
	}
}
