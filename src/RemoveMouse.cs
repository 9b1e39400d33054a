using UnityEngine;

/// <summary>
/// Locks and hides the cursor while enabled; disabling it gives the cursor back.
/// </summary>
public class RemoveMouse : MonoBehaviour
{
	private void OnEnable()
	{
		Cursor.lockState = CursorLockMode.Locked;
		Cursor.visible = false;
	}

	private void OnDisable()
	{
		Cursor.lockState = CursorLockMode.None;
		Cursor.visible = true;
	}
}
