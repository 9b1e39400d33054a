using UnityEngine;

/// <summary>
/// Destroys its object seconds after it starts; setting seconds starts the count again.
/// </summary>
public class RemoveAfterSeconds : MonoBehaviour
{
	private float m_seconds = 5f;

	private float m_elapsed;

	public float seconds
	{
		get
		{
			return m_seconds;
		}
		set
		{
			m_seconds = value;
			m_elapsed = 0f;
		}
	}

	private void Start()
	{
		m_elapsed = 0f;
	}

	private void Update()
	{
		m_elapsed += Time.deltaTime;
		if (m_elapsed >= m_seconds)
		{
			Object.Destroy(gameObject);
		}
	}
}
