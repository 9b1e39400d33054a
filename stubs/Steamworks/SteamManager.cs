// Stand-in for the Steam manager script that ships with the Steam client library (global namespace): a kept-alive
// component that creates itself on first use and pumps Steam callbacks in its Update.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	private static SteamManager s_instance;

	private static SteamManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new GameObject("SteamManager").AddComponent<SteamManager>();
			}
			return s_instance;
		}
	}

	// Whether the Steam client is up (SteamStandIn.Initialized).
	public static bool Initialized
	{
		get { return Instance != null && SteamStandIn.Initialized; }
	}

	private void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Update()
	{
		if (!SteamStandIn.Initialized)
		{
			return;
		}
		SteamAPI.RunCallbacks();
	}
}
