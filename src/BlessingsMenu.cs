using UnityEngine;

/// <summary>
/// The altar menu (revive a teammate or take a blessing). While it is open IsOpen holds the input
/// (Player.IsInterface). Cleared when the engine host resets.
/// </summary>
public class BlessingsMenu : MonoBehaviour
{
	public static bool IsOpen;

	/// <summary>
	/// The altar handler the menu was opened with; null while closed.
	/// </summary>
	public AltarReviveHandler Altar { get; private set; }

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void ClearStatics()
	{
		IsOpen = false;
	}

	public void Open(AltarReviveHandler altar)
	{
		Altar = altar;
		IsOpen = true;
	}

	public void Close()
	{
		Altar = null;
		IsOpen = false;
	}
}
