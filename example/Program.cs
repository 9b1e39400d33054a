/*
 * Drives one scripted session from start to finish and returns a process exit code: 0 when
 * EngineHost collected no script exceptions, 1 otherwise. Between steps it advances the game with
 * EngineHost frame calls and hand-built server events. The payload helpers here build those events
 * by writing values with a BinaryWriter in call order. Each step reads state the previous one
 * produced, so the order of calls in Main is part of what it exercises.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameServerStandIn;
using Landfall.Network;
using TABGPhoton.Common;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. It starts the stand-in server, loads the menu, presses start
/// and a game mode, lets the match scene load, has the server spawn the local player and a remote
/// player whose shot is replayed, then fires, reloads and takes a hit, printing what the game logs.
/// </summary>
public static class Program
{
	public static int Main()
	{
		StandInServer.Start();
		Scenes.Register();
		SceneManager.LoadScene(Scenes.Menu);

		PhotonServerConnector connector = UnityEngine.Object.FindObjectOfType<PhotonServerConnector>();
		TextMeshProUGUI regionText = SceneData.Get<TextMeshProUGUI>(connector, "m_NumberOfPlayersOnRegionText");
		Console.WriteLine("Menu: " + regionText.text);
		// The region text is printed three times: before the lobby is joined, after joining
		// (waiting at most 5 s), and after one more 1/60 s frame. Any change between those points
		// shows in the output.
		RunUntil(() => PhotonServerConnector.Client.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby, 5f);
		Console.WriteLine("Menu: " + regionText.text);
		EngineHost.RunFrame(1f / 60f);
		Console.WriteLine("Menu: " + regionText.text);

		Console.WriteLine("Pressing START, then the game mode that starts the battle royale");
		SceneData.Get<Button>(connector, "m_StartButton").onClick.Invoke();
		GameObject selector = SceneData.Get<GameObject>(connector, "m_GameModeSelectorObject");
		// The path matches the menu built by Scenes.BuildMenu, where each grid button is named by
		// GameMode.ToString(); the one pressed here is Bomb.
		selector.transform.Find("Grid/Bomb").GetComponent<Button>().onClick.Invoke();
		// Build index 1 is the number Scenes.Register gives the Match scene, so this waits up to
		// 15 s for that load.
		RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 15f);
		Console.WriteLine("Scene loaded: " + SceneManager.GetActiveScene().name + " (build index " + SceneManager.GetActiveScene().buildIndex + ")");
		EngineHost.RunFrames(2);

		PhotonServerHandler handler = PhotonServerHandler.instance;
		byte local = handler.LocalPlayer.PlayerIndex;
		Console.WriteLine("Local player: index " + local + ", group " + handler.LocalPlayer.GroupIndex + ", name " + handler.LocalPlayer.PlayerName);
		StandInServer server = StandInServer.Instance;
		server.SendEvent((byte)PhotonEventCode.GameState, Payload(w => w.Write((byte)GameState.Started)));
		// This payload holds three bytes, one float, three floats, one float and one byte. The
		// remote respawn below sends the same layout through Packet, where Vector3(5, 0, 0) is
		// flattened into the three middle floats.
		server.SendEvent((byte)PhotonEventCode.PlayerRespawn, Payload(w =>
		{
			w.Write((byte)1);
			w.Write(local);
			w.Write(local);
			w.Write(100f);
			w.Write(0f);
			w.Write(1f);
			w.Write(0f);
			w.Write(90f);
			w.Write((byte)0);
		}));
		EngineHost.RunFrames(3);
		Player player = Player.localPlayer;
		Console.WriteLine("Spawned: " + player.name + " at " + player.transform.position);

		server.SendEvent((byte)PhotonEventCode.PlayerJoined, Packet((byte)1, (byte)1, "Remote", 0));
		server.SendEvent((byte)PhotonEventCode.PlayerDied, Packet((byte)1));
		server.SendEvent((byte)PhotonEventCode.PlayerRespawn, Packet((byte)1, (byte)1, (byte)1, 100f, new Vector3(5f, 0f, 0f), 0f, (byte)0));
		server.SendEvent((byte)PhotonEventCode.PlayerEnteredChunk, Packet((byte)1, (byte)0, Prefabs.GunItem, 100f, false, false, 0, Prefabs.GunItem, -1, -1, 0, (byte)0, -1, 0, 0, (byte)0));
		EngineHost.RunFor(0.5f);
		// Array.Find returns the first Player that is not the local one, or null if there is none.
		Player remote = Array.Find(UnityEngine.Object.FindObjectsOfType<Player>(), other => other != player);
		Console.WriteLine("Remote player joined and spawned: " + remote.name + " at " + remote.transform.position + ", holding " + remote.GetComponentInChildren<Gun>().name);
		// The two FiringMode flags are combined before the cast, so the packet carries both in a
		// single byte.
		server.SendEvent((byte)PhotonEventCode.PlayerFire, Packet((byte)1, (byte)(FiringMode.Fire | FiringMode.ContainsDirection), 0, new Vector3(5f, 1.5f, 1f), 0f, 0f, 0f, 1f));
		EngineHost.RunFrame(1f / 60f);
		Console.WriteLine("Remote shot replayed: projectile at " + UnityEngine.Object.FindObjectOfType<ProjectileHit>().transform.position);

		// Written by hand: a ushort 2, then the gun index with 1 and the ammo index with 50, each
		// as ints, and a closing int 0.
		server.SendEvent((byte)PhotonEventCode.PlayerLootRecieved, Payload(w =>
		{
			w.Write((ushort)2);
			w.Write(Prefabs.GunItem);
			w.Write(1);
			w.Write(Prefabs.AmmoItem);
			w.Write(50);
			w.Write(0);
		}));
		EngineHost.RunFrames(5);
		Gun gun = player.GetComponentInChildren<Gun>();
		Console.WriteLine("Holding " + gun.name + ": " + gun.bullets + " loaded, " + player.m_inventory.HowManyExistsInInventoryOfType(Prefabs.AmmoItem) + " in the inventory");
		EngineHost.RunFor(1f);
		Console.WriteLine("Loaded after the reload: " + gun.bullets + ", fire mode " + gun.currentFireMode);

		// Requests are counted only from this index on, so requests logged earlier in the session
		// do not add to the printed shot count.
		int requestsBefore = server.Requests.Count;
		Input.HoldKey(KeyCode.Mouse0);
		EngineHost.RunFor(0.55f);
		Input.ReleaseKey(KeyCode.Mouse0);
		EngineHost.RunFrames(2);
		// CountRequests keeps only the requests whose SubOperation equals 206.
		Console.WriteLine("Full auto for 0.55 s: " + gun.bullets + " left in the mag, " + CountRequests(server, requestsBefore, 206) + " shots sent to the server");

		Console.WriteLine("Reload: " + gun.bullets + " loaded, " + player.m_inventory.HowManyExistsInInventoryOfType(Prefabs.AmmoItem) + " in the inventory");
		Input.HoldKey(KeyCode.R);
		EngineHost.RunFrames(2);
		Input.ReleaseKey(KeyCode.R);
		EngineHost.RunFor(1f);
		Console.WriteLine("After the reload: " + gun.bullets + " loaded, " + player.m_inventory.HowManyExistsInInventoryOfType(Prefabs.AmmoItem) + " in the inventory");

		PlayerDeath death = player.GetComponent<PlayerDeath>();
		Console.WriteLine("Health before the hit: " + death.health);
		// The hit is applied straight to PlayerDeath rather than through a server event.
		death.TakeDamage(new Vector3(0f, 0f, 40f), player.transform.position, false, null, false, true);
		EngineHost.RunFrames(2);
		Console.WriteLine("Health after the hit: " + death.health);

		foreach (Exception exception in EngineHost.Exceptions)
		{
			Console.WriteLine("Script exception: " + exception.Message);
		}
		StandInServer.Stop();
		Console.WriteLine("Done.");
		return EngineHost.Exceptions.Count == 0 ? 0 : 1;
	}

	/// <summary>
	/// Runs frames until the condition holds or the time is up.
	/// </summary>
	public static bool RunUntil(Func<bool> condition, float seconds)
	{
		// The deadline uses Time.unscaledTime, so a changed time scale does not stretch it.
		float end = Time.unscaledTime + seconds;
		while (!condition() && Time.unscaledTime < end)
		{
			EngineHost.RunFrame(1f / 60f);
		}
		// The condition is checked once more, so a condition met on the last frame still returns
		// true.
		return condition();
	}

	/// <summary>
	/// An event's parameters with its payload in parameter 17, as the server sends it.
	/// </summary>
	public static Dictionary<byte, object> Payload(Action<BinaryWriter> write)
	{
		MemoryStream stream = new MemoryStream();
		using (BinaryWriter writer = new BinaryWriter(stream))
		{
			write(writer);
		}
		return new Dictionary<byte, object> { { 17, stream.ToArray() } };
	}

	/// <summary>
	/// An event's parameters with the values written in order as the server writes them: each
	/// number, flag and string in its own binary form, a vector as three floats, an array flattened.
	/// </summary>
	public static Dictionary<byte, object> Packet(params object[] values)
	{
		return Payload(writer => Write(writer, values));
	}

	private static void Write(BinaryWriter writer, object[] values)
	{
		// Each value is dynamic, so writer.Write binds at run time to the overload for its actual
		// type: ints and floats take 4 bytes, bools 1, and strings a length prefix plus UTF-8
		// text. A Vector3 recurses as its x, y and z floats, a nested object[] is written in
		// place, and a null writes nothing. For example, Packet((byte)1, 100f) yields 5 bytes.
		foreach (dynamic value in values)
		{
			if (value is Vector3 vector)
			{
				Write(writer, new object[] { vector.x, vector.y, vector.z });
			}
			else if (value is object[] array)
			{
				Write(writer, array);
			}
			else if (value != null)
			{
				writer.Write(value);
			}
		}
	}

	private static int CountRequests(StandInServer server, int from, byte subOperation)
	{
		int count = 0;
		for (int i = from; i < server.Requests.Count; i++)
		{
			if (server.Requests[i].SubOperation == subOperation)
			{
				count++;
			}
		}
		return count;
	}
}
