using UnityEngine;

/// <summary>
/// Turns the projectile once by a random angle of up to spread degrees. The gun adds the spread
/// after spawning, so it is applied in Start.
/// </summary>
public class RandomizeRotation : MonoBehaviour
{
	public float spread;

	private void Start()
	{
		transform.rotation *= Quaternion.Euler(Random.Range(-spread, spread), Random.Range(-spread, spread), 0f);
	}
}
