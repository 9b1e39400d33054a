using UnityEngine;

/// <summary>
/// Marks a weapon hierarchy, so that sticky projectiles do not glue to weapons.
/// </summary>
public class Weapon : MonoBehaviour
{
}
