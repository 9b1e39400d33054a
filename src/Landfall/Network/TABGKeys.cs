namespace Landfall.Network
{
	/// <summary>
	/// Keys of the room properties (values are bytes) and of the saved settings.
	/// </summary>
	public static class TABGKeys
	{
		public const string GAMEMODE_KEY = "GameMode";
		public const string MATCHMODE_KEY = "MatchMode";
		public const string MAP_KEY = "Map";
		public const string REGION_KEY = "Region";
		public const string AUTO_REGION_KEY = "AutoRegion";
	}
}
