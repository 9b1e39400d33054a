using UnityEngine;

/// <summary>
/// A springy scale wobble: AddForce kicks the scale, a damped spring pulls it back to the scale the
/// object had when it awoke.
/// </summary>
public class ScaleJiggle : MonoBehaviour
{
	public float spring = 200f;

	public float damping = 15f;

	/// <summary>
	/// Scale speed (in parts of the rest scale per second) added per unit of force.
	/// </summary>
	public float forceMultiplier = 0.3f;

	private Vector3 m_restScale;

	private float m_offset;

	private float m_velocity;

	private void Awake()
	{
		m_restScale = transform.localScale;
	}

	public void AddForce(float force)
	{
		m_velocity += force * forceMultiplier;
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;
		m_velocity += (-spring * m_offset - damping * m_velocity) * deltaTime;
		m_offset += m_velocity * deltaTime;
		transform.localScale = m_restScale * (1f + m_offset);
	}
}
