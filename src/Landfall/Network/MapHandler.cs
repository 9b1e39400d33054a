using UnityEngine;

namespace Landfall.Network
{
	/// <summary>
	/// The map; while the minimap holds the input isMiniMap is true (Player.IsInterface). Cleared
	/// when the engine host resets.
	/// </summary>
	public class MapHandler : MonoBehaviour
	{
		public static bool isMiniMap;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void ClearStatics()
		{
			isMiniMap = false;
		}
	}
}
