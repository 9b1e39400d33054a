using System;
using FMODUnity;
using UnityEngine;

/// <summary>
/// The player's own sounds. hitmarkAction is raised with (hit position, damage, multiplier, target,
/// healing) when this player's projectile hits something.
/// </summary>
public class Player2dSFX : MonoBehaviour
{
	public Action<Vector3, float, float, Damagable, float> hitmarkAction;

	public string takeDamageSound = "event:/Player/TakeDamage";

	public string dieSound = "event:/Player/Die";

	public string heartBeatSound = "event:/Player/HeartBeat";

	public string reloadDoneSound = "event:/Player/ReloadDone";

	public void TakeDamage()
	{
		RuntimeManager.PlayOneShot(takeDamageSound, base.transform.position);
	}

	public void Die()
	{
		RuntimeManager.PlayOneShot(dieSound, base.transform.position);
	}

	public void PlayHeartBeat()
	{
		RuntimeManager.PlayOneShot(heartBeatSound, base.transform.position);
	}

	public void PlayReloadDone(Vector3 position)
	{
		RuntimeManager.PlayOneShot(reloadDoneSound, position);
	}
}
