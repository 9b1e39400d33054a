using UnityEngine;

/// <summary>
/// Flies the projectile along its forward. The gun scales startForce after spawning, so it is read
/// each frame.
/// </summary>
public class MoveTransform : MonoBehaviour
{
	/// <summary>
	/// Speed in units per second.
	/// </summary>
	public float startForce = 100f;

	private void Update()
	{
		transform.position += transform.forward * startForce * Time.deltaTime;
	}
}
