using UnityEngine;
/// <summary>
/// Component with empty Start and Update that adds no behaviour.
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
