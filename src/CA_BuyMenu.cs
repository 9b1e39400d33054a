using UnityEngine;

/// <summary>
/// The buy menu; while it is open IsOpen holds the input (Player.IsInterface). Cleared when the
/// engine host resets.
/// </summary>
public class CA_BuyMenu : MonoBehaviour
{
	public static bool IsOpen;

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		IsOpen = false;
	}
}
