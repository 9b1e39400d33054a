using UnityEngine;

/// <summary>
/// Anti-tunnelling for a fast body part: when one physics step carried it through a collider of
/// something else, it is put back where it was before the step and stopped. ResetMe forgets the
/// previous position, so a teleport is not taken for tunnelling.
/// </summary>
public class MakeSureIDontGoThroughThings : MonoBehaviour
{
	private Rigidbody m_rigidbody;

	private Vector3 m_lastPosition;

	private bool m_hasLastPosition;

	private void Start()
	{
		m_rigidbody = GetComponent<Rigidbody>();
	}

	public void ResetMe()
	{
		m_hasLastPosition = false;
	}

	private void FixedUpdate()
	{
		Vector3 position = base.transform.position;
		if (m_hasLastPosition)
		{
			Vector3 step = position - m_lastPosition;
			float distance = step.magnitude;
			if (distance > 0f && WentThroughSomething(step / distance, distance))
			{
				position = m_lastPosition;
				base.transform.position = position;
				if (m_rigidbody)
				{
					m_rigidbody.velocity = Vector3.zero;
				}
			}
		}
		m_lastPosition = position;
		m_hasLastPosition = true;
	}

	/// <summary>
	/// A solid collider of something else (not a trigger, not this character) lies on the step.
	/// </summary>
	private bool WentThroughSomething(Vector3 direction, float distance)
	{
		RaycastHit[] hits = Physics.RaycastAll(m_lastPosition, direction, distance);
		for (int i = 0; i < hits.Length; i++)
		{
			if (!hits[i].collider.isTrigger && hits[i].transform.root != base.transform.root)
			{
				return true;
			}
		}
		return false;
	}
}
