/*
 * At Start, spins the Rigidbody with a random impulse torque of at most amount.
 */
using System;
using UnityEngine;
public class AddRandomTorque : MonoBehaviour
{
	public float amount;

	private void Start()
	{
		GetComponent<Rigidbody>().AddTorque(UnityEngine.Random.insideUnitSphere * amount, ForceMode.Impulse);
	}
}
