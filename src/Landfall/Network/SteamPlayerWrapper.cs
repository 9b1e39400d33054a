namespace Landfall.Network
{
	/// <summary>
	/// Another member of the Steam party: name and gear ("1,2,3").
	/// </summary>
	public class SteamPlayerWrapper
	{
		public string PlayerName;
		public string GearData;
	}
}
