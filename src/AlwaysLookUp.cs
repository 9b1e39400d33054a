/*
 * Keeps the object facing its starting heading, flattened to horizontal, every frame.
 */
using UnityEngine;
public class AlwaysLookUp : MonoBehaviour
{
	private Vector3 startRot;

	private void Start()
	{
		startRot = base.transform.forward;
		startRot.y = 0f;
	}

	private void Update()
	{
		base.transform.rotation = Quaternion.LookRotation(startRot);
	}
}
