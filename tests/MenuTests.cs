/*
 * Tests the menu connector: the connection, the lobby, matchmaking and the texts shown when
 * something fails. Every test calls Menu, which clears the connector's static fields by reflection
 * and starts StandInServer. Menu can then run a setup action, loads the menu scene and waits for
 * the lobby unless told not to. The connector keeps its client, lobby and tickets in static
 * members, so state lives on across Reload; some tests depend on this and Reset clears it.
 * Messages queued in the message box are collected with Drain, and Dispose runs Reset again after
 * each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using GameServerStandIn;
using Landfall.Network;
using Steamworks;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Landfall.Network.ErrorMessages;
using static Landfall.Network.PhotonServerConnector;
using IList = System.Collections.IList;
using Object = UnityEngine.Object;

public class MenuTests : IDisposable
{
	private StandInServer m_Server;
	private PhotonServerConnector m_Menu;

	private static UIMessageBox Box => GlobalCanvasSingleton.Instance.UIMessageBox;
	private static string Scene => SceneManager.GetActiveScene().name;
	private static int Index => SceneManager.GetActiveScene().buildIndex;
	private static bool InLobby() => Client.State == ClientState.JoinedLobby;
	/// <summary>
	/// Reads a private field by name, from the connector unless another target is given.
	/// </summary>
	private T Get<T>(string field, object target = null) => SceneData.Get<T>(target ?? m_Menu, field);
	private ClientSteamLobby Lobby => Get<ClientSteamLobby>("m_SteamLobby");
	private string LobbyText => Get<TMP_Text>("m_PlayersInLobbyText").text;

	public void Dispose() => Reset();

	// Clean engine and connector statics, the stand-in server started, then the example's menu.
	private void Menu(Action before = null, bool join = true)
	{
		Reset();
		m_Server = StandInServer.Start();
		// The setup runs before the scene loads, so names, rooms and flags are already in place
		// when the connector starts.
		before?.Invoke();
		Reload();
		// With join false this returns at once, so a test can see the state before the connection
		// is made.
		Until(() => !join || InLobby());
	}

	private void Reload()
	{
		SceneManager.LoadScene(Scenes.Menu);
		// Each load brings a new connector, so m_Menu is looked up again every time.
		m_Menu = Object.FindObjectOfType<PhotonServerConnector>();
	}

	private static void Reset()
	{
		World.Clean();
		Type t = typeof(PhotonServerConnector);
		BindingFlags statics = BindingFlags.Static | BindingFlags.NonPublic;
		// These static fields are set to null, which for the lobby means the next menu creates a
		// new one.
		foreach (string n in "m_SteamLobby m_HasTicket m_SteamTicket m_MatchmakingSettings".Split())
		{
			t.GetField(n, statics).SetValue(null, null);
		}
		// The collections are emptied in place rather than replaced, so the same instances stay in
		// use.
		foreach (string n in "m_RequestedSteamTickets m_MapBlackList m_ExcludedMatchModes".Split())
		{
			object v = t.GetField(n, statics).GetValue(null);
			v.GetType().GetMethod("Clear").Invoke(v, null);
		}
		foreach (string n in "SHOWED_TEST PlayerIndex GroupIndex Client MenuError IsNetworkMatch".Split())
		{
			t.GetProperty(n).SetValue(null, null);
		}
	}

	private static void Until(Func<bool> condition) => Assert.True(Program.RunUntil(condition, 15f));

	private void Click(string path) => m_Menu.transform.Find(path).GetComponent<Button>().onClick.Invoke();

	private void Mode(string button)
	{
		Click("StartButton");
		Click("GameModeSelector/Grid/" + button);
	}

	private static List<string> Drain()
	{
		List<string> shown = new List<string>();
		// Close moves to the next queued message, so the list gets every queued message in the
		// order shown.
		for (; Box.CurrentMessage != null; Box.Close())
		{
			shown.Add(Box.CurrentMessage);
		}
		return shown;
	}

	// A friend joins the party (the Steam stand-in has none online).
	private void AddMember()
	{
		// Member is a non-public nested type, so it is created and filled through reflection;
		// Refresh then updates the lobby text and the visible members.
		object member = Activator.CreateInstance(typeof(ClientSteamLobby).GetNestedType("Member", BindingFlags.NonPublic));
		member.GetType().GetField("Name").SetValue(member, "Friend");
		member.GetType().GetField("Gear").SetValue(member, "3,4");
		Get<IList>("m_Members", Lobby).Add(member);
		Lobby.Refresh();
	}

	private static Hashtable Props(GameMode mode, MatchMode match = MatchMode.SQUAD) => new Hashtable { { TABGKeys.GAMEMODE_KEY, (byte)mode }, { TABGKeys.MATCHMODE_KEY, (byte)match } };

	[Fact]
	public void MenuStartConnectsAndReattachesTheLobby()
	{
		Menu(() =>
		{
			SteamStandIn.PersonaName = "Tester";
			m_Server.PlayersOnline = 7;
			BossFightHandler.IN_BOSS_FIGHT = Player.usingInterface = true;
		}, false);
		TMP_Text region = Get<TMP_Text>("m_NumberOfPlayersOnRegionText");
		Assert.Equal("CONNECTING TO REGION", region.text);
		// Starting the menu clears the boss-fight and interface flags that the setup set.
		Assert.True(IsNetworkMatch && !BossFightHandler.IN_BOSS_FIGHT && !Player.usingInterface);
		Assert.Equal(new[] { "Test" }, Get<TMP_Dropdown>("m_RegionDropdown").options.Select(o => o.text));
		Assert.False(Get<TMP_Dropdown>("m_RegionDropdown").gameObject.activeSelf);
		Assert.Equal(new[] { "SQUAD" }, Get<TMP_Dropdown>("m_MatchModeDropdown").options.Select(o => o.text));
		Assert.Equal(MatchMode.SQUAD, m_Menu.CurrentMatchMode);
		Assert.Equal("SQUAD", PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY));

		Until(InLobby);
		Assert.True(Get<bool>("m_Connected"));
		Assert.Equal("CONNECTED TO REGION", region.text);
		// One more frame is needed before the region text shows the server's player count of 7.
		EngineHost.RunFrame(0.02f);
		Assert.Equal("7 PLAYERS LOOKING FOR GAMES", region.text);
		Assert.Equal("Tester", PlayerName);
		ClientSteamLobby lobby = Lobby;

		Reload();
		Until(InLobby);
		// Reload keeps the same static lobby object and reattaches it.
		Assert.Same(lobby, Lobby);
		Assert.Equal("PLAYERS IN LOBBY: 1\nTester", LobbyText);
		Assert.Equal(new[] { TEST_VERSION }, Drain());
		Assert.Empty(EngineHost.Exceptions);
	}

	[Fact]
	public void SteamOffShowsItsMessageAndQuitsOnOk()
	{
		Menu(() => { SteamStandIn.Initialized = false; LastRoom = "x"; }, false);
		NotificationHandler.Instance.Answer(true);
		// Only one message is queued after 9.9 seconds; after 0.2 more, all three are there and
		// the name falls back to a default.
		EngineHost.RunFor(9.9f);
		Assert.Equal(1, Box.QueuedCount);
		EngineHost.RunFor(0.2f);
		Assert.Equal("Robin", PlayerName);
		Assert.Equal(new[] { STEAM_UNINITIALIZED, TEST_VERSION, REJOIN_FAILED }, Drain());
		Assert.True(Application.QuitRequested);
	}

	[Fact]
	public void SettingsPingFirstRestoreLaterAndARegionSwitchReconnects()
	{
		Menu();
		// The first start pings the one region and sets auto-region; after Reload the pings are
		// null and the saved match mode is used again.
		Assert.Equal(new[] { 0 }, Get<int[]>("m_regionPings"));
		Assert.Equal(1, PlayerPrefs.GetInt(TABGKeys.AUTO_REGION_KEY));
		TMP_Dropdown regions = Get<TMP_Dropdown>("m_RegionDropdown");
		Assert.Equal(0, regions.value);

		Reload();
		regions = Get<TMP_Dropdown>("m_RegionDropdown");
		Until(InLobby);
		Assert.Null(Get<int[]>("m_regionPings"));
		Assert.Contains("Has saved matchmode: SQUAD", Debug.Messages);
		PhotonLoadBalancingClient client = Client;
		PlayerPrefs.DeleteKey(TABGKeys.REGION_KEY);
		m_Menu.SetRegion("Test");
		regions.value = 1;
		// Changing the region drops the client and makes a new one, and the region is saved again.
		Assert.NotSame(client, Client);
		Assert.Equal("Test", PlayerPrefs.GetString(TABGKeys.REGION_KEY));
		Until(InLobby);

		TMP_Dropdown modes = Get<TMP_Dropdown>("m_MatchModeDropdown");
		modes.options.Add(new TMP_Dropdown.OptionData("SOLO"));
		m_Menu.SetMatchMode("SOLO");
		Assert.Equal(1, modes.value);
		Assert.Equal(MatchMode.SOLO, m_Menu.CurrentMatchMode);
		m_Menu.ValidateMatchMode();
		Assert.Equal(MatchMode.SOLO, m_Menu.CurrentMatchMode);
		AddMember();
		// A second party member forces squad play: the mode goes back to SQUAD and the SOLO option
		// is removed.
		Assert.Equal(MatchMode.SQUAD, m_Menu.CurrentMatchMode);
		Assert.Equal(new[] { "SQUAD" }, modes.options.Select(o => o.text));
		Assert.Equal("SQUAD", PlayerPrefs.GetString(TABGKeys.MATCHMODE_KEY));
	}

	[Fact]
	public void StartOpensTheSelectorAndAModeButtonReadiesAndStarts()
	{
		Menu(join: false);
		Click("StartButton");
		// Start before the lobby is reached only queues a message and does not open the selector.
		Assert.Equal(new[] { STILL_CONNECTING_TO_MASTER }, Drain());
		Until(InLobby);
		GameObject selector = Get<GameObject>("m_GameModeSelectorObject");
		Click("StartButton");
		Assert.True(selector.activeSelf);

		Click("GameModeSelector/Grid/BattleRoyale");
		// The mode is recorded as it stands here: the BattleRoyale button leaves GameMode.Bomb in
		// the settings.
		Assert.Equal(GameMode.Bomb, Get<MatchmakingSettings>("m_MatchmakingSettings").GameMode);
		Assert.False(selector.activeSelf);
		Assert.True(m_Menu.transform.Find("StartButton/ReadyImage").GetComponent<Image>().enabled);
		Assert.Contains("Searching for match", Debug.Messages);
		Until(() => Scene == "DevTest");
	}

	[Fact]
	public void StartGameWaitsForTheLobbyThenSearchesOnceForAMatchingRoom()
	{
		Menu(() =>
		{
			m_Server.Rooms.Add(new StandInRoom("brawl", Props(GameMode.Brawl)));
			m_Server.Rooms.Add(new StandInRoom("solo", Props(GameMode.BattleRoyale, MatchMode.SOLO)));
			m_Server.Rooms.Add(new StandInRoom("royale", Props(GameMode.BattleRoyale)));
		});
		// "none" is not a room on the server, so this join does not end the search.
		m_Menu.ForceJoinRoom("none");
		m_Menu.StartGame();
		m_Menu.StartGame();
		Until(() => Client.CurrentRoom != null);
		// Repeated StartGame calls start only one search and play one animation; the battle-royale
		// squad room matches and no room is added.
		m_Menu.StartGame();
		Assert.Single(Debug.Messages, "Searching for match");
		Assert.Equal(1, m_Menu.GetComponentInChildren<CodeAnimationTABG>().PlayCount);
		Assert.Equal("royale", Client.CurrentRoom.Name);
		Until(() => Index == 1);
		Assert.Equal(3, m_Server.Rooms.Count);
	}

	[Fact]
	public void InitSendsThePlayerAndTheAcceptedReplyLoadsTheMatch()
	{
		Menu(() => GraveStoneText = "RIP");
		Mode("Bomb");
		Until(() => Index == 1);
		StandInInitRequest init = m_Server.InitRequests.Single();
		// Init request with default values: master, one member, no gear, not rejoining.
		Assert.Equal(("Player", SteamStandIn.DefaultSteamId.ToString(), "RIP", SteamStandIn.DefaultSteamId, true, (byte)1, 0, false), (init.PlayerName, init.UserId, init.GraveStoneText, init.LoginKey, init.IsMaster, init.MemberCount, init.Gear.Length, init.Rejoining));
		Assert.Equal(m_Server.Rooms[0].Properties, Props(GameMode.BattleRoyale));
		EngineHost.RunFrames(2);
		Assert.Equal(m_Server.Rooms[0].Name, LastRoom);
		Reload();
		Until(InLobby);
		m_Server.Rooms.Add(new StandInRoom("odd", Props((GameMode)9)));
		m_Menu.ForceJoinRoom("odd");
		EngineHost.RunFor(11f);
		// The room with game mode 9 still gets an init request, and 11 seconds pass without a
		// time-out error.
		Assert.Equal(2, m_Server.InitRequests.Count);
		Assert.DoesNotContain("Error: Time Out", Debug.Messages);
	}

	[Fact]
	public void InitEventsForOthersAreIgnoredAndAContainerIsOpened()
	{
		Menu(() =>
		{
			Hashtable map = Props(GameMode.Brawl);
			map[TABGKeys.MAP_KEY] = (byte)1;
			m_Server.Rooms.Add(new StandInRoom("map", map));
		});
		BrawlSceneDatabase.Instance.Scenes.Add("Arena");
		Mode("Brawl");
		Until(() => Client.CurrentRoom != null);
		string me = Client.UserId;
		// The first event is addressed to someone else. The third one carries 4 and 3, which
		// become the player and group index and lead to the Arena scene.
		Dictionary<byte, object> other = Program.Payload(w => { w.Write(new byte[] { 0, 5, 5 }); w.Write(""); w.Write(me); });
		other[14] = "someone";
		m_Server.SendEvent(1, other);
		other[14] = me;
		other[15] = me;
		m_Server.SendEvent(1, other);
		m_Server.SendEvent(1, Program.Payload(w => { w.Write(new byte[] { 1, 0, 4, 3 }); w.Write(""); w.Write(me); }));
		Until(() => Scene == "Arena");
		Assert.Equal((4, 3), (PlayerIndex, GroupIndex));
	}

	[Fact]
	public void RefusedOrUnansweredInitRetriesInANewRoomUntilTheTenthFailure()
	{
		Menu();
		Mode("Bomb");
		Until(() => Client.State == ClientState.Joined);
		string first = Client.CurrentRoom.Name;
		// With a different user id the init answer is never taken, so after 10 seconds it times
		// out and the room is put on the blacklist.
		Client.UserId = "nobody";
		EngineHost.RunFor(10.5f);
		Assert.Contains("Error: Time Out", Debug.Messages);
		Assert.Contains(first, Get<List<string>>("m_MapBlackList"));
		for (int i = 2; i <= 10; i++)
		{
			Until(() => Client.State == ClientState.Joined);
			// Each refusal leads to a new room, so attempt i sees i rooms.
			Assert.Equal(i, m_Server.Rooms.Count);
			m_Server.SendEvent(1, Program.Payload(w => w.Write(new byte[] { 2, 3, 2, 1 })));
			EngineHost.RunFrame(1f / 60f);
		}
		Assert.Contains("Squad did not fit, server data: PLayers in room: 3 Squad size: 2 Reserved: 1", Debug.Messages);
		Assert.Equal(new[] { TEST_VERSION, MATCHMAKING_FAILED }, Drain());
		// After the tenth failure the menu is loaded again, which gives a new connector.
		Assert.NotSame(m_Menu, Object.FindObjectOfType<PhotonServerConnector>());
		Assert.Equal(Scenes.Menu, Scene);
	}

	[Fact]
	public void SteamTicketIsAskedBeforeConnectingSentAsHexAndReused()
	{
		Menu(join: false);
		Assert.Equal(ClientState.PeerCreated, Client.State);
		// A ticket with handle 1 is requested before the peer connects.
		Assert.True(Get<Dictionary<uint, byte[]>>("m_RequestedSteamTickets").ContainsKey(1));
		Until(InLobby);
		Mode("Bomb");
		Until(() => Index == 1);
		byte[] ticket = new byte[1024];
		BitConverter.GetBytes(SteamStandIn.DefaultSteamId).CopyTo(ticket, 0);
		BitConverter.GetBytes(1u).CopyTo(ticket, 8);
		// The 1024-byte ticket holds the id at offset 0 and the handle at offset 8 and is sent as
		// lowercase hex.
		Assert.Equal(Convert.ToHexString(ticket).ToLowerInvariant(), m_Server.InitRequests.Single().Ticket);

		Reload();
		// After Reload the stored ticket is used again: the connection starts right away and no
		// request is pending.
		Assert.Equal(ClientState.ConnectingToMasterserver, Client.State);
		Assert.Empty(Get<Dictionary<uint, byte[]>>("m_RequestedSteamTickets"));
	}

	[Fact]
	public void FailuresShowTheirTextsAndClearReadyWaitingAndConnected()
	{
		Menu(() => LastRoom = "gone");
		NotificationHandler.Instance.Answer(true);
		EngineHost.RunFrames(2);
		AddMember();
		Mode("Bomb");
		Assert.Contains("Player (READY)", LobbyText);
		m_Menu.ForceJoinRoom("gone");
		EngineHost.RunFrames(2);
		// A failed join to the missing room clears the ready mark.
		Assert.DoesNotContain("(READY)", LobbyText);
		Click("LeaveGroupButton");
		Mode("Bomb");
		Assert.True(Get<bool>("m_WaitingForGame"));
		Lobby.ReadyUp(true);
		StandInServer.Stop();
		EngineHost.RunFrames(2);
		// Stopping the server ends waiting for a game and clears ready again.
		Assert.False(Get<bool>("m_WaitingForGame"));
		Assert.DoesNotContain("(READY)", LobbyText);
		Mode("Bomb");
		EngineHost.RunFrames(2);
		Assert.NotNull(Get<Coroutine>("m_WaitingCoroutine"));
		Assert.Empty(EngineHost.Exceptions);
		m_Menu.CreateRoom();
		List<string> shown = Drain();
		// The texts follow the order of the failures: rejoin, joining, connecting, then the busy
		// messages from the last attempts.
		Assert.Equal(new[] { TEST_VERSION, REJOIN_FAILED, "Error Joining Server..." }, shown.Take(3));
		Assert.StartsWith("Cannot Connect To", shown[3]);
		Assert.Equal(new[] { STILL_CONNECTING_TO_MASTER, SERVERS_BUSY }, shown.Skip(4));
	}

	[Fact]
	public void RejoinJoinsTheSavedRoomWithTheSavedKeyAndADropComesBackToTheMenu()
	{
		Menu(() =>
		{
			LastRoom = "old";
			LastLoginKey = 42;
			m_Server.Rooms.Add(new StandInRoom("old", null));
		}, false);
		Assert.Equal("Do you want to re-join?", NotificationHandler.Instance.PendingText);
		NotificationHandler.Instance.Answer(true);
		Until(() => Index == 1);
		StandInInitRequest init = m_Server.InitRequests.Single();
		// The rejoin uses the saved room name and login key.
		Assert.Equal(("old", 42UL, true), (init.RoomName, init.LoginKey, init.Rejoining));

		EngineHost.RunFrames(2);
		m_Server.DisconnectAll();
		Until(() => Scene == Scenes.Menu);
		// After the drop the menu shows the message with the room id; answering no clears
		// LastRoom.
		Assert.Contains(DISCONNECTED_BY_SERVER + "\n ID: old", Drain());
		NotificationHandler.Instance.Answer(false);
		Assert.Equal(string.Empty, LastRoom);
	}

	[Fact]
	public void GoToSceneGoesOfflineWhenAskedAndQuitDropsTheClient()
	{
		Menu();
		ClientSteamLobby lobby = Lobby;
		Application.Quit();
		// Quit disconnects the client from the server.
		Assert.Empty(m_Server.Clients);
		foreach (string scene in new[] { "Credits", Scenes.Playground })
		{
			GoToScene go = new GameObject().AddComponent<GoToScene>();
			go.sceneName = scene;
			go.goOffline = scene == Scenes.Playground;
			go.GoToSceneByName();
			Assert.Equal(scene, Scene);
			// A plain scene change keeps the network match and lobby active; going offline ends
			// both and clears the lobby.
			Assert.Equal(!go.goOffline, IsNetworkMatch && lobby.IsActive);
		}
		Assert.False(IsNetworkMatch || lobby.IsActive || lobby.IsInsideLobby);
		Assert.Null(Lobby);
	}

	[Fact]
	public void LobbyCallsReachTheMenuAndForceJoinTakesTheNamedRoom()
	{
		Menu();
		AddMember();
		Assert.Equal("PLAYERS IN LOBBY: 2\nPlayer\nFriend", LobbyText);
		GameObject leave = Get<Button>("m_LeaveGroupButton").gameObject;
		Assert.True(leave.activeSelf);
		PlayerVisibility visible = Object.FindObjectOfType<PlayerVisibility>();
		Assert.Equal(("Friend", "3,4"), (visible.Members.Single().PlayerName, visible.Members.Single().GearData));
		Click("LeaveGroupButton");
		Assert.Equal("PLAYERS IN LOBBY: 1\nPlayer", LobbyText);
		Assert.False(leave.activeSelf);
		Assert.Empty(visible.Members);

		List<CSteamID> friends = null;
		m_Menu.SearchForFriends(found => friends = found);
		Assert.Empty(friends);
		m_Menu.InviteFriendToGame(new CSteamID(5));
		Assert.Contains("Inviting 5 to lobby " + SteamStandIn.DefaultSteamId + ": False", Debug.Messages);
		m_Server.Rooms.Add(new StandInRoom("named", Props(GameMode.Test)));
		m_Menu.ForceJoinRoom("named");
		Until(() => Scene == "TABG_CS");
		// ForceJoinRoom takes the named room and loads the scene for its Test game mode.
		Assert.Equal("named", m_Server.InitRequests.Single().RoomName);
	}
}
