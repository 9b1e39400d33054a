/*
 * Relays each spawned gun to spawnGunAction subscribers through a static instance, with no check
 * of whether the GameObject is active.
 */
using System;
using UnityEngine;

public class GM_SpawnWeaponAction : MonoBehaviour
{
	public static GM_SpawnWeaponAction instance;
	public System.Action<GameObject> spawnGunAction;


	public void SpawnGun(GameObject spawnedGun) {
		spawnGunAction?.Invoke(spawnedGun);
	}

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}

}
