using UnityEngine;

/// <summary>
/// Movement of the player. Damage slows it down for a short time: MovementMultiplier is 0.5 while
/// slowed and 1 otherwise.
/// </summary>
public class MovementHandler : MonoBehaviour
{
	private const float SlowedMultiplier = 0.5f;

	private const float MaxSlowSeconds = 1f;

	private float m_slowTimeLeft;

	public float MovementMultiplier
	{
		get
		{
			return m_slowTimeLeft > 0f ? SlowedMultiplier : 1f;
		}
	}

	/// <summary>
	/// Slows for a hundredth of a second per damage point, at most a second: 40 damage slows for
	/// 0.4 seconds. A smaller hit does not shorten a running slow-down.
	/// </summary>
	public void TakeMovementDamage(float amount)
	{
		float seconds = Mathf.Min(amount * 0.01f, MaxSlowSeconds);
		if (seconds > m_slowTimeLeft)
		{
			m_slowTimeLeft = seconds;
		}
	}

	private void Update()
	{
		if (m_slowTimeLeft > 0f)
		{
			m_slowTimeLeft -= Time.deltaTime;
		}
	}
}
