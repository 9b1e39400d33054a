using UnityEngine;

/// <summary>
/// Whether the player sits in a vehicle seat, and which.
/// </summary>
public class Sitting : MonoBehaviour
{
	public bool isSeated;

	public Seat currentSeat;

	public void GetOut()
	{
		isSeated = false;
		currentSeat = null;
	}
}
