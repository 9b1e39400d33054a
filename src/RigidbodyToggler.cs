using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scales the masses of the player's rigidbodies (the root's RigidbodyHolder) with the health
/// scale.
/// </summary>
public class RigidbodyToggler : MonoBehaviour
{
	private float m_currentScale = 1f;

	/// <summary>
	/// Scale is absolute: going from 1 to 1.25 multiplies every mass by 1.25, and going back to 1
	/// divides by it again.
	/// </summary>
	public void ScaleRigs(float scale)
	{
		float factor = scale / m_currentScale;
		List<Rigidbody> rigs = base.transform.root.GetComponent<RigidbodyHolder>().AllRigs;
		for (int i = 0; i < rigs.Count; i++)
		{
			if (rigs[i])
			{
				rigs[i].mass *= factor;
			}
		}
		m_currentScale = scale;
	}
}
