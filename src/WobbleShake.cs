using UnityEngine;

/// <summary>
/// A springy world-space offset for shaking the view: each shake kicks it, a spring pulls it back
/// to zero and the damping lets it die out.
/// </summary>
public class WobbleShake : MonoBehaviour
{
	private const float Stiffness = 150f;

	private Vector3 m_velocity;

	private float m_damping = 1f;

	public Vector3 Offset { get; private set; }

	/// <summary>
	/// Kicks the offset by force times multiplier. damping is the spring's damping ratio (below 1
	/// it swings past zero a few times before settling). point, where the shake comes from, does
	/// not change the offset.
	/// </summary>
	public void AddShakeWorld(Vector3 force, float damping, Vector3 point, float multiplier)
	{
		m_velocity += force * multiplier;
		m_damping = damping;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		float dampingPerSecond = 2f * Mathf.Sqrt(Stiffness) * m_damping;
		m_velocity += (Offset * -Stiffness - m_velocity * dampingPerSecond) * deltaTime;
		Offset += m_velocity * deltaTime;
	}
}
