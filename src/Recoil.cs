using UnityEngine;

/// <summary>
/// Kicks the gun's muzzle up on every shot and lets it settle back at a steady speed.
/// </summary>
public class Recoil : MonoBehaviour
{
	/// <summary>
	/// Degrees of kick per hip-fire shot; aiming down sights halves it.
	/// </summary>
	public float kick = 4f;

	/// <summary>
	/// Degrees per second the kick settles back.
	/// </summary>
	public float recovery = 40f;

	/// <summary>
	/// Set from the attachment's recoil multiplier.
	/// </summary>
	public float hiddenMultiplier = 1f;

	/// <summary>
	/// Set per shot from the projectile fired.
	/// </summary>
	public float projectileMultiplier = 1f;

	private float m_currentKick;

	private int m_kickFrame;

	/// <summary>
	/// The kick lands from the next frame on, so within the shot's frame the muzzle stays where the
	/// round left from.
	/// </summary>
	public void AddRecoil(bool ads)
	{
		m_currentKick += kick * hiddenMultiplier * projectileMultiplier * (ads ? 0.5f : 1f);
		m_kickFrame = Time.frameCount;
	}

	private void Update()
	{
		if (m_currentKick <= 0f || Time.frameCount == m_kickFrame)
		{
			return;
		}
		m_currentKick = Mathf.Max(0f, m_currentKick - recovery * Time.deltaTime);
		transform.localRotation = Quaternion.Euler(-m_currentKick, 0f, 0f);
	}
}
