/// <summary>
/// State of a network match, as the server numbers it. The default is not Started.
/// </summary>
public enum GameState : byte
{
	Waiting = 0,
	Started = 1
}
