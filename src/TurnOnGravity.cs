/*
 * Turns on gravity for every Rigidbody found under this object at Start, once more than
 * mTurnOnAfterSec seconds have passed. After that it stops checking.
 */
using UnityEngine;
public class TurnOnGravity : MonoBehaviour
{
	private Rigidbody[] mBodies;

	public float mTurnOnAfterSec;

	private float mLifeTime;

	private bool mOnce;

	private void Start()
	{
		mBodies = GetComponentsInChildren<Rigidbody>();
	}

	private void Update()
	{
		if (!mOnce)
		{
			mLifeTime += Time.deltaTime;
			if (mLifeTime > mTurnOnAfterSec)
			{
				mOnce = true;
				foreach (Rigidbody rigidbody in mBodies)
				{
					rigidbody.useGravity = true;
				}
			}
		}
	}
}
