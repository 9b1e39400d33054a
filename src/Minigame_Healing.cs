using UnityEngine;

/// <summary>
/// The healing minigame; while it runs isHealing holds the input (Player.IsInterface). Cleared when
/// the engine host resets.
/// </summary>
public class Minigame_Healing : MonoBehaviour
{
	public static bool isHealing;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		isHealing = false;
	}
}
