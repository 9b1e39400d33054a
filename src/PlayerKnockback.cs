/*
 * Applies the same impulse to every rigidbody that the RigidbodyHolder lists, so the whole body is
 * knocked back together. The list is cached in Start, which must run before AddForce. The rig
 * argument does not change the result.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerKnockback : MonoBehaviour
{
    private void Start()
    {
        this.allRigs = base.GetComponent<RigidbodyHolder>();
        this.standing = base.GetComponent<StandingDataHandler>();
        this.weapons = base.GetComponent<WeaponHandler>();
        this.m_rigidbodies = allRigs.AllRigs;
    }

    private void Update()
    {
    }

    public void AddForce(Vector3 force, Rigidbody rig)
    {
        // The cut-off is discontinuous: a force of 200 stays 200 and becomes an impulse of 4000,
        // while 201 drops to 20.1 and becomes an impulse of 402.
        if (force.magnitude > 200f)
        {
            force *= 0.1f;
        }
        for (int i = 0; i < m_rigidbodies.Count; i++)
        {
            Rigidbody rigidbody = m_rigidbodies[i];
            float multiplier = 1f;
            if (rig == rigidbody)
            {
                multiplier *= 1f;
            }
            rigidbody.AddForce(force * multiplier * 20f, ForceMode.Impulse);
        }
    }

    private RigidbodyHolder allRigs;

    private StandingDataHandler standing;

    private WeaponHandler weapons;

    private List<Rigidbody> m_rigidbodies;
}
