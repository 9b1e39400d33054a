using UnityEngine;

/// <summary>
/// Whether this client controls the body (hasControl) or only shows its view (hasVisualControl).
/// The offline player's prefab sets hasControl; in a network match the network player sets it.
/// </summary>
public class HasControl : MonoBehaviour
{
	public bool hasControl;

	public bool hasVisualControl;
}
