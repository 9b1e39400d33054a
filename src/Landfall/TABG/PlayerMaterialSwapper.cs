using UnityEngine;

namespace Landfall.TABG
{
	/// <summary>
	/// Recolours a player's body, e.g. with the enemy material.
	/// </summary>
	public class PlayerMaterialSwapper : MonoBehaviour
	{
		public void SetMaterial(Material material)
		{
			foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
			{
				rend.sharedMaterial = material;
			}
		}
	}
}
