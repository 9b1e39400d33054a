using UnityEngine;

/// <summary>
/// Sits on the parent of sticky pieces (StickOnCollision) and gives the break limits of the joints
/// they make. The defaults never break, like an engine joint's.
/// </summary>
public class BulletNet : MonoBehaviour
{
	public float mBreakForce = float.PositiveInfinity;

	public float mBreakTorque = float.PositiveInfinity;
}
