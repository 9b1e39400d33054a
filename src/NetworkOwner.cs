using UnityEngine;

/// <summary>
/// Remembers which player spawned this object (a projectile) in a network match.
/// </summary>
public class NetworkOwner : MonoBehaviour
{
	private Transform m_OwnerRoot;

	/// <summary>
	/// Index of the player who spawned the object.
	/// </summary>
	public byte OwnerIndex { get; private set; }

	public void Init(byte ownerIndex, Transform ownerRoot)
	{
		OwnerIndex = ownerIndex;
		m_OwnerRoot = ownerRoot;
	}

	/// <summary>
	/// The spawning player's root; null until Init has run.
	/// </summary>
	public Transform OwnerRoot()
	{
		return m_OwnerRoot;
	}
}
