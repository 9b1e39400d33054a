using UnityEngine;

/// <summary>
/// Ragdoll state of the body. notRagdollMultiplier scales the muscle strength (0 dead and limp, 1
/// normal); timeToFall is the time left of a fall, -1 when not falling.
/// </summary>
public class RagdollHandler : MonoBehaviour
{
	public float notRagdollMultiplier = 1f;

	public float timeToFall = -1f;

	/// <summary>
	/// Falls for the given seconds; a shorter fall does not cut a longer one short.
	/// </summary>
	public void Fall(float seconds)
	{
		if (seconds > timeToFall)
		{
			timeToFall = seconds;
		}
	}

	private void Update()
	{
		if (timeToFall > 0f)
		{
			timeToFall -= Time.deltaTime;
			if (timeToFall <= 0f)
			{
				timeToFall = -1f;
			}
		}
	}
}
