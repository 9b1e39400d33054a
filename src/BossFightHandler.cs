using UnityEngine;

/// <summary>
/// Whether a boss fight is on: players then wait to be set up by the fight, and terrain streaming
/// turns every cell off. Cleared when the engine host resets.
/// </summary>
public static class BossFightHandler
{
	public static bool IN_BOSS_FIGHT;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		IN_BOSS_FIGHT = false;
	}
}
