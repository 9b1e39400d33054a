using UnityEngine;

/// <summary>
/// The anti-cheat client's start-up hook; every menu start initializes it.
/// </summary>
public static class AntiCheatClient
{
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		Initialized = false;
	}

	public static bool Initialized { get; private set; }

	public static void Initialize()
	{
		Initialized = true;
	}
}
