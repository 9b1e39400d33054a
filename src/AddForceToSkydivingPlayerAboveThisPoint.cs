/*
 * While the local player's Skydiving component is enabled, each physics step lifts every player
 * rigidbody by an acceleration read from curve at that body's height above this object. Start
 * caches the player's parts, so Player.localPlayer must exist by then.
 */
using UnityEngine;
using System.Collections.Generic;
public class AddForceToSkydivingPlayerAboveThisPoint : MonoBehaviour
{
	public AnimationCurve curve;

	public float forceMultiplier = 25f;

	public float torsoMultiplier = 2f;

	private Rigidbody torso;

	private Rigidbody hip;

	private RigidbodyHolder rigs;

	private Skydiving sky;

	private List<Rigidbody> m_rigidbodies;

	private void Start()
	{
		sky = Player.localPlayer.GetComponent<Skydiving>();
		rigs = Player.localPlayer.GetComponent<RigidbodyHolder>();
		torso = Player.localPlayer.GetComponentInChildren<Torso>().GetComponent<Rigidbody>();
		hip = Player.localPlayer.GetComponentInChildren<Hip>().GetComponent<Rigidbody>();
		m_rigidbodies = rigs.AllRigs;
	}

	private void FixedUpdate()
	{
		if (!sky.enabled)
		{
			return;
		}
		for (int i = 0; i < m_rigidbodies.Count; i++)
		{
			Rigidbody rigidbody = m_rigidbodies[i];
			// Skips entries whose objects have been destroyed.
			if (rigidbody)
			{
				// Example: a body 10 units above this object with curve(10) = 0.4 gets 0.4 * 25 =
				// 10 upward; the torso gets 20.
				float lift = curve.Evaluate(rigidbody.transform.position.y - base.transform.position.y) * forceMultiplier;
				if (rigidbody == torso)
				{
					lift *= torsoMultiplier;
				}
				rigidbody.AddForce(Vector3.up * lift, ForceMode.Acceleration);
			}
		}
	}
}
