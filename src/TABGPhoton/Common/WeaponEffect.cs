namespace TABGPhoton.Common
{
	/// <summary>
	/// Effects the server puts on a player's body.
	/// </summary>
	public enum WeaponEffect : byte
	{
		Skydiving = 0
	}
}
