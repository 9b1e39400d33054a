namespace Landfall.Network
{
	/// <summary>
	/// A struct: the connector keeps an uninitialized static copy and writes its fields directly.
	/// </summary>
	public struct MatchmakingSettings
	{
		public bool FillUpSquad;
		public MatchMode MatchMode;
		public GameMode GameMode;
	}
}
