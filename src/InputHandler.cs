using UnityEngine;

/// <summary>
/// The player's input part. It makes sure the scene has exactly one HaxInput, the script that turns
/// the raw actions into per-frame edges: one per player would let a second one clear the edges the
/// first had just set.
/// </summary>
public class InputHandler : MonoBehaviour
{
	private void Awake()
	{
		if (Object.FindObjectOfType<HaxInput>() == null)
		{
			new GameObject("HaxInput").AddComponent<HaxInput>();
		}
	}
}
