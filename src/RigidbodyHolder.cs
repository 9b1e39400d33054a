using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every ragdoll Rigidbody of the player, torso and hip included. Left empty in the prefab, it is
/// filled in Awake from the Rigidbodies in the children, so other components can read it in Start.
/// </summary>
public class RigidbodyHolder : MonoBehaviour
{
	public List<Rigidbody> AllRigs = new List<Rigidbody>();

	private void Awake()
	{
		if (AllRigs.Count == 0)
		{
			AllRigs.AddRange(GetComponentsInChildren<Rigidbody>());
		}
	}
}
