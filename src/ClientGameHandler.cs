/// <summary>
/// The match state the server last sent. In a network match damage only counts while it is
/// Started.
/// </summary>
public static class ClientGameHandler
{
	public static GameState CurrentGameState;
}
