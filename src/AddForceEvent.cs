/*
 * Go gives rig a one-off velocity change of size force, pointed world up, along the body's
 * forward, or along its current travel direction.
 */
using UnityEngine;
public class AddForceEvent : MonoBehaviour
{
	public enum ForceDirection
	{
		up,
		forward,
		currentVelocity
	}

	public Rigidbody rig;

	public float force;

	public ForceDirection forceDirection;

	public void Go()
	{
		Vector3 direction = Vector3.zero;
		if (forceDirection == ForceDirection.up)
		{
			direction = Vector3.up;
		}
		if (forceDirection == ForceDirection.forward)
		{
			direction = rig.transform.forward;
		}
		if (forceDirection == ForceDirection.currentVelocity)
		{
			// A body at rest normalizes to the zero vector, so it gets no push.
			direction = rig.velocity.normalized;
		}
		rig.AddForce(direction * force, ForceMode.VelocityChange);
	}
}
