namespace TABGPhoton.Common
{
	/// <summary>
	/// A player's state byte as the server sends it; the client only passes it on.
	/// </summary>
	public enum TABGPlayerState : byte
	{
	}
}
