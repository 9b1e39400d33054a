using UnityEngine;

/// <summary>
/// A screen of the inventory UI that locks the player out for a while (e.g. on death). Show
/// switches its object on; it switches itself off when the time is up.
/// </summary>
public class UILockedOutScreen : MonoBehaviour
{
	public enum LockedDoorMode
	{
		Death
	}

	private float m_timeLeft;

	public LockedDoorMode Mode { get; private set; }

	public void Show(LockedDoorMode mode, float seconds)
	{
		Mode = mode;
		m_timeLeft = seconds;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft <= 0f)
		{
			gameObject.SetActive(false);
		}
	}
}
