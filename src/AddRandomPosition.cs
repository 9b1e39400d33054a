/*
 * At Start, shifts the object to a random point on a sphere of radius around it.
 */
using System;
using UnityEngine;
public class AddRandomPosition : MonoBehaviour
{
	public float radius = 2f;

	public bool disableIfNoPlacer = true;

	private void Start()
	{
		if (PhysicsPlacer.instance == null || !PhysicsPlacer.instance.allowHousePhysicsSpawn)
		{
			if (disableIfNoPlacer)
			{
				// Destroy takes effect at the end of the frame, so the offset below still runs.
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
		base.transform.position += UnityEngine.Random.onUnitSphere * radius;
	}
}
