using UnityEngine;

/// <summary>
/// Vehicle follower of the player; only looked up by Player.Initialize.
/// </summary>
public class VehicleFollower : MonoBehaviour
{
}
