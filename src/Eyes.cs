using UnityEngine;

/// <summary>
/// The player's eyes. Blink closes them for a short time; IsClosed tells whether they are closed
/// now (it follows the clock, so it also works while the eyes object is inactive).
/// </summary>
public class Eyes : MonoBehaviour
{
	private const float BlinkSeconds = 0.15f;

	private float m_openAgainTime = float.MinValue;

	public bool IsClosed
	{
		get
		{
			return Time.time < m_openAgainTime;
		}
	}

	public void Blink()
	{
		m_openAgainTime = Time.time + BlinkSeconds;
	}
}
