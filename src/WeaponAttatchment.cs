using UnityEngine;

/// <summary>
/// Marks the root of an attachment on a gun.
/// </summary>
public class WeaponAttatchment : MonoBehaviour
{
}
