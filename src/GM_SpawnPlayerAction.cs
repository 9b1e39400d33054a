/*
 * Relays spawned player objects to whatever delegates are subscribed, through a static instance
 * set in Awake and cleared in OnDestroy; while the GameObject is inactive in the hierarchy, both
 * relays do nothing.
 */
using System;
using UnityEngine;

public class GM_SpawnPlayerAction : MonoBehaviour
{
	public System.Action<GameObject> spawnPlayerAction;
	public System.Action<GameObject> spawnLocalPlayerAction;
	public static GM_SpawnPlayerAction instance;

	public void SpawnPlayer(GameObject spawnedPlayer) {
		if (!gameObject.activeInHierarchy) {
			return;
		}

		spawnPlayerAction?.Invoke(spawnedPlayer);
	}

	public void SpawnLocalPlayer(GameObject spawnedLocalPlayer) {
		if (!gameObject.activeInHierarchy) {
			return;
		}

		spawnLocalPlayerAction?.Invoke(spawnedLocalPlayer);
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
