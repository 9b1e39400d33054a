namespace TABGPhoton.Common
{
	/// <summary>
	/// Codes of the game server's events. Each event carries its payload as a byte array in
	/// parameter 17.
	/// </summary>
	public enum PhotonEventCode : byte
	{
		RoomInit = 1,
		PlayerRespawn = 2,
		LootRemovedFromMap = 3,
		PlayerRegeneration = 4,
		PlayerFire = 5,
		PlayerUpdate = 6,
		ChunkEntry = 7,
		PlayerLootRecieved = 8,
		ChatMessage = 9,
		ReviveState = 10,
		PlayerEnteredChunk = 11,
		PlayerLeftChunk = 12,
		GameInfo = 13,
		PlayerJoined = 14,
		PlayerDied = 15,
		GameState = 16,
		ProjectileSync = 17,
		Join = 255
	}
}
