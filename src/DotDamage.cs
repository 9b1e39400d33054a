/*
 * Each physics step advances a timer. Once the timer reaches mInteval, the component collects the
 * living Damagables joined to it by its ConfigurableJoints and damages each by mDmg in a random
 * direction. For each target it also kicks its own Rigidbody with a random impulse, then resets
 * the timer to a random negative value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class DotDamage : MonoBehaviour
{
	public float mForce = 100f;

	public float mRngTime = 1f;

	public float mDmg = 1f;

	public float mInteval = 1f;

	public ParticleSystem mSparks;

	private ConfigurableJoint[] mJoints;

	private List<Damagable> mDamagables;

	private Material m_mat;

	private float mTimeSinceTick;

	private void Start()
	{
		mJoints = GetComponents<ConfigurableJoint>();
	}

	public void FetchConnectedDamagable()
	{
		// The list is rebuilt every tick, so targets that joined or died since the last tick are
		// picked up.
		mDamagables = new List<Damagable>();
		mJoints = GetComponents<ConfigurableJoint>();
		Damagable damagable;
		foreach (Joint joint in mJoints)
		{
			if (joint.connectedBody != null)
			{
				damagable = joint.connectedBody.gameObject.GetComponent<Damagable>();
				if (damagable != null && damagable.GetComponent<Rigidbody>() != null && damagable.CurrentHealth > 0f)
				{
					mDamagables.Add(damagable);
				}
			}
		}
	}

	private void DoDmg()
	{
		// Resets to a value between -mRngTime and 0, so with mInteval 1, mRngTime 1 and a draw of
		// -0.4, the next tick comes 1.4 seconds later.
		mTimeSinceTick = UnityEngine.Random.Range(0f, mRngTime * -1f);
		foreach (Damagable damagable in mDamagables)
		{
			if (damagable != null)
			{
				damagable.TakeDamage(UnityEngine.Random.insideUnitSphere.normalized * mDmg, base.transform.position);
				Vector3 impulse = UnityEngine.Random.onUnitSphere * mForce;
				// Scales the impulse to between half and all of mForce.
				GetComponent<Rigidbody>().AddForce(impulse - impulse * UnityEngine.Random.value * 0.5f, ForceMode.Impulse);
				Debug.Log("Dealing DMG");
			}
		}
	}

	private void FixedUpdate()
	{
		// Inside FixedUpdate, Time.deltaTime returns the fixed timestep.
		mTimeSinceTick += Time.deltaTime;
		if (!(mTimeSinceTick < mInteval))
		{
			FetchConnectedDamagable();
			DoDmg();
		}
	}
}
