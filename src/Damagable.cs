using UnityEngine;

/// <summary>
/// Generic damage receiver. On a player's body part (a PlayerDeath on the root) the damage goes to
/// the player; anywhere else it keeps its own health. The length of the damage vector is the
/// amount.
/// </summary>
public class Damagable : MonoBehaviour
{
	[SerializeField]
	private float m_health = 100f;

	/// <summary>
	/// The player's health on a body part (0 once dead), otherwise the own health.
	/// </summary>
	public float CurrentHealth
	{
		get
		{
			PlayerDeath playerDeath = base.transform.root.GetComponent<PlayerDeath>();
			if (playerDeath != null)
			{
				return playerDeath.dead ? 0f : playerDeath.health;
			}
			return m_health;
		}
	}

	public void TakeDamage(Vector3 damage, Vector3 hitPoint)
	{
		PlayerDeath playerDeath = base.transform.root.GetComponent<PlayerDeath>();
		if (playerDeath != null)
		{
			playerDeath.TakeDamage(damage, hitPoint, false, GetComponent<Rigidbody>());
			return;
		}
		m_health -= damage.magnitude;
	}
}
