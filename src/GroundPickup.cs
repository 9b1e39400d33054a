using UnityEngine;

/// <summary>
/// The player's part for items lying on the ground (Player.m_groundPickup).
/// </summary>
public class GroundPickup : MonoBehaviour
{
}
