using UnityEngine;

/// <summary>
/// Screen feedback of the local player's damage. Strength is the size of the latest hit, kept
/// while it is the largest, and fades by 50 a second; downed or death hits count double.
/// </summary>
public class DamageEffects : MonoBehaviour
{
	private const float FadePerSecond = 50f;

	public float Strength { get; private set; }

	public void TakeDamage(Vector3 damage, bool downedOrDeath)
	{
		float strength = damage.magnitude;
		if (downedOrDeath)
		{
			strength *= 2f;
		}
		if (strength > Strength)
		{
			Strength = strength;
		}
	}

	private void Update()
	{
		if (Strength > 0f)
		{
			Strength = Mathf.Max(0f, Strength - FadePerSecond * Time.deltaTime);
		}
	}
}
