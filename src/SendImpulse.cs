using UnityEngine;

/// <summary>
/// A UI pulse: Pulse sets the strength to pulseStrength and counts the pulse; the strength then
/// falls back to zero at decayPerSecond.
/// </summary>
public class SendImpulse : MonoBehaviour
{
	public float pulseStrength = 1f;

	public float decayPerSecond = 2f;

	public float Strength { get; private set; }

	public int PulseCount { get; private set; }

	public void Pulse()
	{
		Strength = pulseStrength;
		PulseCount++;
	}

	private void Update()
	{
		Strength = Mathf.MoveTowards(Strength, 0f, decayPerSecond * Time.deltaTime);
	}
}
