using UnityEngine;

/// <summary>
/// The scene's physics placer. AddRandomPosition keeps its house-physics objects only while one
/// exists and allows them.
/// </summary>
public class PhysicsPlacer : MonoBehaviour
{
	public static PhysicsPlacer instance;

	public bool allowHousePhysicsSpawn = true;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
