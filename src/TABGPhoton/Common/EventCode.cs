namespace TABGPhoton.Common
{
	/// <summary>
	/// Photon's own event codes the client tells apart.
	/// </summary>
	public enum EventCode : byte
	{
		// Carries the players-online count in parameter 227.
		AppStats = 226,
		GameListUpdate = 229,
		GameList = 230,
		ErrorInfo = 251
	}
}
