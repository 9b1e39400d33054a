using TABGPhoton.Common;
using UnityEngine;

/// <summary>
/// A car whose pose comes from the server.
/// </summary>
public class Car : MonoBehaviour
{
	public Rigidbody mainRig;

	/// <summary>
	/// Holds the car still while nobody drives it.
	/// </summary>
	public void Freeze()
	{
		mainRig.isKinematic = true;
		mainRig.velocity = Vector3.zero;
		mainRig.angularVelocity = Vector3.zero;
	}

	public void NetworkUpdate(Vector3 position, Quaternion rotation, Vector3 angularVelocity, CarDrivingState state)
	{
		mainRig.transform.position = position;
		mainRig.transform.rotation = rotation;
		mainRig.angularVelocity = angularVelocity;
	}
}
