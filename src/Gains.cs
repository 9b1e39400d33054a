/*
 * Counts lifts for a player under local control and, on the 51st, swaps to a stronger body:
 * heavier melee hits, hidden torso gear and a network notice in networked matches.
 */
using UnityEngine;
using Landfall.Network;

public class Gains : MonoBehaviour
{
	public int numberOfLifts;
	public bool hasGains;

	public GameObject defaultBody;
	public GameObject newBody;

	Player m_player;
	HasControl hasControl;

	void Start()
	{
		m_player = GetComponent<Player>();
		hasControl = GetComponent<HasControl>();
	}

	public void AddLift()
	{
		if (!hasControl || !hasControl.hasControl) return;

		// Once past 50 the count freezes, so GetRipt runs only once from here: at 50 the next lift
		// makes 51 and triggers it, and later calls return early.
		if (numberOfLifts > 50) return;

		numberOfLifts++;

		if(numberOfLifts > 50)
		{
			GetRipt();
		}
	}

	public void GetRipt()
	{
		hasGains = true;

		defaultBody.SetActive(false);
		newBody.SetActive(true);

		if(m_player == Player.localPlayer)
		{
			newBody.SetLayerRecursively(13);
		}

		var meleeWeapons = GetComponentsInChildren<MeleeWeapon>();
		for (int i = 0; i < meleeWeapons.Length; i++)
		{
			meleeWeapons[i].damageOnHit = 150;
			meleeWeapons[i].forceOnHit = 2000;
		}

		Gear gains = GetComponent<CharacterGearHandler>().GetGearInstance(Gear.GearType.TORSO);

		if (gains != null)
			gains.SetObjectsActive(false);


		if (PhotonServerConnector.IsNetworkMatch)
		{
			GetComponent<NetworkPlayer>().GetRiptDawg();
		}
	}

}
