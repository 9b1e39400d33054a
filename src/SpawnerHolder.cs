using UnityEngine;

/// <summary>
/// Remembers who fired the projectile.
/// </summary>
public class SpawnerHolder : MonoBehaviour
{
	public Transform spawner;
}
