using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extra gravity on every rigidbody of the player (the RigidbodyHolder on the same object) while
/// enabled. Acceleration mode, so every body part gets the same pull whatever its mass.
/// </summary>
public class Gravity : MonoBehaviour
{
	public float extraGravity = 5f;

	private List<Rigidbody> m_rigidbodies;

	private void Start()
	{
		m_rigidbodies = GetComponent<RigidbodyHolder>().AllRigs;
	}

	private void FixedUpdate()
	{
		for (int i = 0; i < m_rigidbodies.Count; i++)
		{
			Rigidbody rigidbody = m_rigidbodies[i];
			if (rigidbody)
			{
				rigidbody.AddForce(Vector3.up * -extraGravity, ForceMode.Acceleration);
			}
		}
	}
}
