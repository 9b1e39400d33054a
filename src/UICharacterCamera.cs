using UnityEngine;

/// <summary>
/// The camera that shows the local player's character in the UI. Player.Initialize sets it up for
/// the local player only: its Camera, if it has one, is switched on.
/// </summary>
public class UICharacterCamera : MonoBehaviour
{
	public bool IsInitialized { get; private set; }

	public void Initialize()
	{
		Camera characterCamera = GetComponent<Camera>();
		if (characterCamera != null)
		{
			characterCamera.enabled = true;
		}
		IsInitialized = true;
	}
}
