using UnityEngine;

/// <summary>
/// Anything a player can hold. The weapon handler sets the holder and whether it is in hand.
/// </summary>
public class HoldableObject : MonoBehaviour
{
	public Player m_player;

	public bool isHeld;
}
