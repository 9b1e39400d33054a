using UnityEngine;
/// <summary>
/// Has no fields, and its Start and Update are empty.
/// </summary>
public class PhysicsTransmitter : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
