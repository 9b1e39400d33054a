using System;

/// <summary>
/// The player's stat block, and also the form of a stat modifier. Adds start at 0 and multipliers
/// at 1, so a fresh block changes nothing. Combining adds the adds and multiplies the multipliers;
/// removing subtracts and divides, so adding a modifier and removing it again restores the stats.
/// </summary>
[Serializable]
public class CharacterStatMods
{
	public float healthAdd;

	public float healthMultiplier = 1f;

	public float lifeStealAdd;

	public float regenerationAdd;

	public float selfKnockbackMultiplier = 1f;

	public float bulletSpeedMultiplier = 1f;

	public float spreadAdd;

	public float spreadMultiplier = 1f;

	public float reloadSpeedMultiplier = 1f;

	public float magSizeMultiplier = 1f;

	public float rateOfFireMultiplier = 1f;

	/// <summary>
	/// Extra fire rate per point of missing health: 0.01 fires twice as fast at 100 missing.
	/// </summary>
	public float rateOfFirePerMissingHealth;

	/// <summary>
	/// Health scale: 1 with no modifiers. PlayerDeath.MissingHP scales by the same product, while
	/// PlayerDeath.TakeDamage divides by healthMultiplier + healthAdd instead.
	/// </summary>
	public float Health()
	{
		return (1f + healthAdd) * healthMultiplier;
	}

	/// <summary>
	/// Fire-rate multiplier for the given health missing from 100; 1 with no modifiers.
	/// </summary>
	public float GetRateOfFire(float missingHealth)
	{
		return rateOfFireMultiplier * (1f + rateOfFirePerMissingHealth * missingHealth);
	}

	public static CharacterStatMods operator +(CharacterStatMods a, CharacterStatMods b)
	{
		CharacterStatMods result = new CharacterStatMods();
		result.healthAdd = a.healthAdd + b.healthAdd;
		result.healthMultiplier = a.healthMultiplier * b.healthMultiplier;
		result.lifeStealAdd = a.lifeStealAdd + b.lifeStealAdd;
		result.regenerationAdd = a.regenerationAdd + b.regenerationAdd;
		result.selfKnockbackMultiplier = a.selfKnockbackMultiplier * b.selfKnockbackMultiplier;
		result.bulletSpeedMultiplier = a.bulletSpeedMultiplier * b.bulletSpeedMultiplier;
		result.spreadAdd = a.spreadAdd + b.spreadAdd;
		result.spreadMultiplier = a.spreadMultiplier * b.spreadMultiplier;
		result.reloadSpeedMultiplier = a.reloadSpeedMultiplier * b.reloadSpeedMultiplier;
		result.magSizeMultiplier = a.magSizeMultiplier * b.magSizeMultiplier;
		result.rateOfFireMultiplier = a.rateOfFireMultiplier * b.rateOfFireMultiplier;
		result.rateOfFirePerMissingHealth = a.rateOfFirePerMissingHealth + b.rateOfFirePerMissingHealth;
		return result;
	}

	public static CharacterStatMods operator -(CharacterStatMods a, CharacterStatMods b)
	{
		CharacterStatMods result = new CharacterStatMods();
		result.healthAdd = a.healthAdd - b.healthAdd;
		result.healthMultiplier = a.healthMultiplier / b.healthMultiplier;
		result.lifeStealAdd = a.lifeStealAdd - b.lifeStealAdd;
		result.regenerationAdd = a.regenerationAdd - b.regenerationAdd;
		result.selfKnockbackMultiplier = a.selfKnockbackMultiplier / b.selfKnockbackMultiplier;
		result.bulletSpeedMultiplier = a.bulletSpeedMultiplier / b.bulletSpeedMultiplier;
		result.spreadAdd = a.spreadAdd - b.spreadAdd;
		result.spreadMultiplier = a.spreadMultiplier / b.spreadMultiplier;
		result.reloadSpeedMultiplier = a.reloadSpeedMultiplier / b.reloadSpeedMultiplier;
		result.magSizeMultiplier = a.magSizeMultiplier / b.magSizeMultiplier;
		result.rateOfFireMultiplier = a.rateOfFireMultiplier / b.rateOfFireMultiplier;
		result.rateOfFirePerMissingHealth = a.rateOfFirePerMissingHealth - b.rateOfFirePerMissingHealth;
		return result;
	}
}
