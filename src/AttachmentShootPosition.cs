using UnityEngine;

/// <summary>
/// A muzzle of an attachment; replaces the gun's shoot positions.
/// </summary>
public class AttachmentShootPosition : MonoBehaviour
{
	/// <summary>
	/// Hides the gun's own muzzle particles.
	/// </summary>
	public bool removeMuzzle;
}
