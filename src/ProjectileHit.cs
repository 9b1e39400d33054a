using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Checks the path the projectile moved each frame. The first collider outside the shooter and the
/// ignored roots is hit: an owned projectile damages what it hit, naming its network owner, and
/// tells the shooter, then the projectile is removed. The gun sets the fields after spawning, so
/// they are read at hit time.
/// </summary>
public class ProjectileHit : MonoBehaviour
{
	public float damage = 25f;

	public float healingMultiplier;

	public Transform gunThatShotMe;

	private bool m_ownedByMe;

	private List<Transform> m_ignoredRoots = new List<Transform>();

	private Vector3 m_lastPosition;

	/// <summary>
	/// Only the shooter's own projectiles deal damage; replayed shots are visual.
	/// </summary>
	public void SetOwnership(bool ownedByMe)
	{
		m_ownedByMe = ownedByMe;
	}

	public void AddIgnoredRoot(Transform root)
	{
		m_ignoredRoots.Add(root);
	}

	private void Start()
	{
		m_lastPosition = transform.position;
		m_ignoredRoots.Add(gunThatShotMe.root);
	}

	private void Update()
	{
		Vector3 from = m_lastPosition;
		Vector3 to = transform.position;
		m_lastPosition = to;
		Vector3 direction = (to - from).normalized;
		RaycastHit hit;
		// A ray stops at the nearest collider, so an ignored one is stepped past and the rest of
		// the path is cast again.
		while (Physics.Raycast(new Ray(from, direction), out hit, Vector3.Distance(from, to)))
		{
			if (!m_ignoredRoots.Contains(hit.collider.transform.root))
			{
				Hit(hit, direction);
				return;
			}
			from = hit.point + direction * 0.01f;
		}
	}

	private void Hit(RaycastHit hit, Vector3 direction)
	{
		if (m_ownedByMe)
		{
			Damagable damagable = hit.collider.GetComponentInParent<Damagable>();
			PlayerDeath playerDeath = hit.collider.GetComponentInParent<PlayerDeath>();
			NetworkOwner owner = GetComponentInParent<NetworkOwner>();
			if (damagable)
			{
				damagable.TakeDamage(direction * damage, hit.point);
			}
			else if (playerDeath)
			{
				playerDeath.TakeDamage(direction * damage, hit.point, netOwner: owner ? new InternalNetworkOwner(owner.OwnerIndex) : null);
			}
			Player shooter = Player.GetNetWorkOwner(transform.root.gameObject);
			if ((damagable || playerDeath) && shooter && shooter.m_player2dSFX)
			{
				shooter.m_player2dSFX.hitmarkAction?.Invoke(hit.point, damage, 1f, damagable, healingMultiplier);
			}
		}
		Destroy(transform.root.gameObject);
	}
}
