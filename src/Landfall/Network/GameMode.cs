namespace Landfall.Network
{
	/// <summary>
	/// Stored in the room properties as a byte. The names equal the game-mode selector's child objects
	/// (Grid/BattleRoyale, Grid/Brawl, Grid/Bomb).
	/// </summary>
	public enum GameMode : byte
	{
		BattleRoyale,
		Brawl,
		Bomb,
		Test,
	}
}
