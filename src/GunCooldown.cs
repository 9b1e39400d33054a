/*
 * Shows a parent gun's remaining cooldown, or Ready, and stores each shot's time on the holding
 * player under the item name so a new instance can restore it on Start.
 */
using UnityEngine;
using TMPro;

public class GunCooldown : MonoBehaviour
{
	TextMeshPro text;
	Gun gun;
	HoldableObject holdable;
	Pickup pickup;

	void Start()
	{
		pickup = GetComponentInParent<Pickup>();
		holdable = GetComponentInParent<HoldableObject>();
		gun = GetComponentInParent<Gun>();
		gun.AddShootAction(Fire);
		text = GetComponent<TextMeshPro>();

		if (!holdable || !holdable.m_player) return;
		// E.g. a shot saved at 100 s and read at 103 s gives counter 3; with no save, the -10
		// default gives Time.time + 10.
		gun.counter = Time.time - holdable.m_player.LoadFloat(pickup.itemName, -10f);
	}

	void Update()
	{
		if (!holdable || !holdable.m_player) return;
		if(gun.counter < gun.rateOfFire)
		{
			text.text = (gun.rateOfFire - (gun.counter)).ToString("F0");
		}
		else
		{
			text.text = "Ready";
		}
	}

	void Fire()
	{
		if(holdable && holdable.m_player)
			holdable.m_player.SaveFloat(pickup.itemName, Time.time);
	}
}
