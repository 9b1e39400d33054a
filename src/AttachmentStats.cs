using UnityEngine;

/// <summary>
/// What an attachment changes on its gun. The gun copies every multiplier, so they default to 1;
/// healing defaults to 0 like the gun's own.
/// </summary>
public class AttachmentStats : MonoBehaviour
{
	public float damageMultiplier = 1f;

	public float bulletSizeMultiplier = 1f;

	public float spreadMultiplier = 1f;

	public float fireRateMultiplier = 1f;

	public float bulletSpeedMultiplier = 1f;

	public float recoilMultiplier = 1f;

	public float healingMultiplier;

	public bool suppressor;

	/// <summary>
	/// Put on the bullet model when set.
	/// </summary>
	public Material bulletMaterial;

	public bool setColor;

	public Gradient trailGradient;

	/// <summary>
	/// Spawned on every projectile when set.
	/// </summary>
	public GameObject addedEffect;
}
