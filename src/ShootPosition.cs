using UnityEngine;

/// <summary>
/// Marks the muzzle of a gun: projectiles spawn here along its forward.
/// </summary>
public class ShootPosition : MonoBehaviour
{
}
