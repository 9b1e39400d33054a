/*
 * On the first collision, entering or staying, with something not part of a Weapon or Player,
 * joins this object to the other body with locked position. The joint's break force and torque
 * come from the parent's BulletNet scaled by mStickyMul.
 */
using UnityEngine;
public class StickOnCollision : MonoBehaviour
{
	public float mStickyMul = 1f;

	public GameObject mStuckTo;

	private bool mDidTheSticking;

	private float mBreakForce = 100f;

	private float mBreakTorque;

	private ConfigurableJoint mStickyJoint;

	private BulletNet mBulletNet;

	private void Start()
	{
		// Requires a parent with BulletNet, which is read when sticking.
		mBulletNet = base.transform.parent.GetComponent<BulletNet>();
	}

	private void OnCollisionEnter(Collision collision)
	{
		StickItToTheThing(collision);
	}

	private void OnCollisionStay(Collision collision)
	{
		StickItToTheThing(collision);
	}

	private void StickItToTheThing(Collision c)
	{
		// Sticks only once; later contacts are ignored.
		if (!mDidTheSticking)
		{
			if (!c.transform.GetComponentInParent<Weapon>())
			{
				if (!c.transform.GetComponentInParent<Player>())
				{
					mDidTheSticking = true;
					mStuckTo = c.gameObject;
					mStickyJoint = base.gameObject.AddComponent<ConfigurableJoint>();
					// If the other object has no Rigidbody, the joint anchors to the world.
					mStickyJoint.connectedBody = c.other.GetComponent<Rigidbody>();
					// Only linear motion is locked, so the stuck object can still rotate.
					mStickyJoint.xMotion = ConfigurableJointMotion.Locked;
					mStickyJoint.yMotion = ConfigurableJointMotion.Locked;
					mStickyJoint.zMotion = ConfigurableJointMotion.Locked;
					mStickyJoint.breakForce = mBulletNet.mBreakForce * mStickyMul;
					mStickyJoint.breakTorque = mBulletNet.mBreakTorque * mStickyMul;
				}
			}
		}
	}

	private void Update()
	{
	}
}
