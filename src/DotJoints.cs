using UnityEngine;
using System;
/// <summary>
/// Update scans the joints every frame and stops at the first joint with no connected body or one that has no Damagable.
/// </summary>
public class DotJoints : MonoBehaviour
{
	public float mDamage;

	public float mInterval;

	private void Start()
	{
	}

	private void Update()
	{
		ConfigurableJoint[] joints = GetComponents<ConfigurableJoint>();
		foreach (ConfigurableJoint configurableJoint in joints)
		{
			if (!configurableJoint.connectedBody || configurableJoint.connectedBody.transform.GetComponent<Damagable>() == null)
			{
				break;
			}
		}
	}
}
