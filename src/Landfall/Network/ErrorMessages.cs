/*
 * Holds fixed message-box texts for test builds, account bans, Steam not running, server
 * disconnects, failed matchmaking or rejoining, slow connections to the servers and busy servers.
 */
namespace Landfall.Network
{
	/// <summary>
	/// Texts for the message box.
	/// </summary>
	public static class ErrorMessages
	{
		/// <summary>
		/// Being const, each text is compiled into callers in other assemblies, so changing one
		/// needs those callers rebuilt to show the new text.
		/// </summary>
		public const string TEST_VERSION = "This is a test version. Expect bugs, missing features and server restarts.";
		public const string VAC_BANNED = "This account is banned from online play.";
		public const string STEAM_UNINITIALIZED = "Steam is not running. Start Steam and try again.";
		public const string DISCONNECTED_BY_SERVER = "You were disconnected by the server.";
		public const string MATCHMAKING_FAILED = "Could not find a match. Please try again later.";
		public const string STILL_CONNECTING_TO_MASTER = "Still connecting to the servers. Please wait a moment.";
		public const string REJOIN_FAILED = "Could not re-join the match. It may have ended.";
		public const string SERVERS_BUSY = "The servers are too busy. Please try again later.";
	}
}
