using UnityEngine;

/// <summary>
/// Input of a standalone gun: it fires while Space is held.
/// </summary>
public class GenericInputHandler : MonoBehaviour
{
	public bool space;

	private void Update()
	{
		space = Input.GetKey(KeyCode.Space);
	}
}
