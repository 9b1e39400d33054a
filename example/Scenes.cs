/*
 * Registers three scene builders with EngineHost under fixed build indices, and first builds the
 * prefabs they draw from, so Register must run before any scene loads. The menu and match builders
 * create the object that will hold a network component inactive, fill its private serialized
 * fields through SceneData.Set, and only then activate it. In Unity, Awake and OnEnable of
 * components on an inactive object wait until it becomes active, so those callbacks find the
 * fields already filled.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene builders the engine stand-in runs when a scene loads: the menu, the match scene
/// (build index 1) and an offline playground with a ground and the local player.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// These names are the keys passed to EngineHost.RegisterScene and, for Menu, to
	/// SceneManager.LoadScene in Program.
	/// </summary>
	public const string Menu = "MainMenu";
	public const string Match = "Match";
	public const string Playground = "Playground";

	/// <summary>
	/// Builds the prefabs and registers every scene; call after each EngineHost.Reset.
	/// </summary>
	public static void Register()
	{
		// Prefabs go first because BuildMatch and BuildPlayground read Prefabs.Player, Car, Soul
		// and EnemyMaterial.
		Prefabs.Build();
		EngineHost.RegisterScene(Menu, 0, BuildMenu);
		EngineHost.RegisterScene(Match, 1, BuildMatch);
		EngineHost.RegisterScene(Playground, 2, BuildPlayground);
	}

	private static void BuildMenu()
	{
		new GameObject("Notifications").AddComponent<NotificationHandler>();
		GameObject canvas = new GameObject("Canvas");
		canvas.SetActive(false);
		GameObject selector = SceneData.Child(canvas, "GameModeSelector");
		GameObject grid = SceneData.Child(selector, "Grid");
		// Buttons are named by GameMode.ToString(), which gives the Grid/Bomb path that Program
		// looks up.
		foreach (GameMode mode in new[] { GameMode.BattleRoyale, GameMode.Brawl, GameMode.Bomb })
		{
			Button(grid, mode.ToString());
		}
		selector.SetActive(false);
		Button start = Button(canvas, "StartButton");
		SceneData.Child(start.gameObject, "ReadyImage").AddComponent<Image>().enabled = false;
		SceneData.Child(start.gameObject, "SearchAnimation").AddComponent<CodeAnimationTABG>();
		SceneData.Child(canvas, "PlayerVisibility").AddComponent<PlayerVisibility>();
		GameObject gear = SceneData.Child(canvas, "LocalPlayerGear");
		gear.AddComponent<CharacterGearHandler>();

		// The connector is added while the canvas is still inactive; canvas.SetActive(true) at the
		// end comes after every field is set.
		PhotonServerConnector connector = canvas.AddComponent<PhotonServerConnector>();
		SceneData.Set(connector, "m_ConnectButton", Button(canvas, "ConnectButton"));
		SceneData.Set(connector, "m_ConnectEuropeButton", Button(canvas, "ConnectEuropeButton"));
		SceneData.Set(connector, "m_ConnectLocalButton", Button(canvas, "ConnectLocalButton"));
		SceneData.Set(connector, "m_StartButton", start);
		SceneData.Set(connector, "m_LeaveGroupButton", Button(canvas, "LeaveGroupButton"));
		SceneData.Set(connector, "m_RegionDropdown", Dropdown(canvas, "RegionDropdown"));
		SceneData.Set(connector, "m_MatchModeDropdown", Dropdown(canvas, "MatchModeDropdown"));
		SceneData.Set(connector, "m_IPAddressField", SceneData.Child(canvas, "IPAddress").AddComponent<InputField>());
		SceneData.Set(connector, "m_PlayersInLobbyText", SceneData.Child(canvas, "PlayersInLobby").AddComponent<TextMeshProUGUI>());
		SceneData.Set(connector, "m_NumberOfPlayersOnRegionText", SceneData.Child(canvas, "PlayersOnRegion").AddComponent<TextMeshProUGUI>());
		SceneData.Set(connector, "m_LocalPlayerGear", gear.GetComponent<CharacterGearHandler>());
		SceneData.Set(connector, "m_GameModeSelectorObject", selector);
		canvas.SetActive(true);
	}

	private static void BuildMatch()
	{
		new GameObject("HaxInput").AddComponent<HaxInput>();
		// The box is centred at y = -0.5 with height 1, so with the default unit collider it spans
		// -1 to 0. Its top is level with y = 0, and it is 200 units across.
		SceneData.Box(null, "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), false);
		GameObject server = new GameObject("PhotonServerHandler");
		server.SetActive(false);
		PhotonServerHandler handler = server.AddComponent<PhotonServerHandler>();
		SceneData.Set(handler, "m_PlayerObject", Prefabs.Player);
		SceneData.Set(handler, "m_enemyMaterial", Prefabs.EnemyMaterial);
		SceneData.Set(handler, "m_CarObject", Prefabs.Car);
		server.SetActive(true);
		// The Pickup read here is the one Prefabs.BuildItem added to the Soul prefab.
		SceneData.Set(new GameObject("ServerClient").AddComponent<ServerClient>(), "m_SoulPreset", Prefabs.Soul.GetComponent<Pickup>());
	}

	private static void BuildPlayground()
	{
		new GameObject("HaxInput").AddComponent<HaxInput>();
		SceneData.Box(null, "Ground", new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f), false);
		// The playground puts the player in directly, with no PhotonServerHandler.
		Object.Instantiate(Prefabs.Player);
	}

	private static Button Button(GameObject parent, string name)
	{
		return SceneData.Child(parent, name).AddComponent<Button>();
	}

	private static TMP_Dropdown Dropdown(GameObject parent, string name)
	{
		GameObject dropdown = SceneData.Child(parent, name);
		// Template and Content get a RectTransform through the GameObject constructor's component
		// list. Content's sizeDelta is 0 by 30, and the template is assigned right after
		// TMP_Dropdown is added.
		GameObject template = new GameObject("Template", typeof(RectTransform));
		template.transform.SetParent(dropdown.transform, false);
		GameObject content = new GameObject("Content", typeof(RectTransform));
		content.transform.SetParent(template.transform, false);
		((RectTransform)content.transform).sizeDelta = new Vector2(0f, 30f);
		TMP_Dropdown component = dropdown.AddComponent<TMP_Dropdown>();
		component.template = (RectTransform)template.transform;
		return component;
	}
}
