using UnityEngine;

/// <summary>
/// Melee hit values of a body part.
/// </summary>
public class MeleeWeapon : MonoBehaviour
{
	public float damageOnHit;

	public float forceOnHit;
}
