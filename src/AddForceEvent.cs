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

	/// <summary>
	/// VelocityChange ignores mass. With currentVelocity on a body at rest the direction is zero,
	/// so nothing is applied.
	/// </summary>
	public void Go()
	{
		Vector3 zero = Vector3.zero;
		if (forceDirection == ForceDirection.up)
		{
			zero = Vector3.up;
		}
		if (forceDirection == ForceDirection.forward)
		{
			zero = rig.transform.forward;
		}
		if (forceDirection == ForceDirection.currentVelocity)
		{
			zero = rig.velocity.normalized;
		}
		rig.AddForce(zero * force, ForceMode.VelocityChange);
	}
}
