/*
 * While the parent gun reloads, spins this part 3000 degrees per second about its local forward
 * axis, then snaps it straight.
 */
using UnityEngine;

public class GunReloadRotation : MonoBehaviour
{
	Gun gun;

	void Start()
	{
		gun = GetComponentInParent<Gun>();
	}

	void Update()
	{
		if (gun.reloading)
		{
			transform.Rotate(Vector3.forward * 3000f * Time.deltaTime, Space.Self);
		}
		else
		{
			transform.localRotation = Quaternion.identity;
		}
	}
}
