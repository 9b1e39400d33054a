using UnityEngine;

/// <summary>
/// A raycast-based trail of a projectile; the gun sets the layers it hits.
/// </summary>
public class RaycastAllTrail : MonoBehaviour
{
	public LayerMask mask;
}
