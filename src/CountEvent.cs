using UnityEngine;

/// <summary>
/// Switched on by the gun only on projectiles of real shots.
/// </summary>
public class CountEvent : MonoBehaviour
{
}
