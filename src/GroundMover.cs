using UnityEngine;

/// <summary>
/// Component whose Start and Update do nothing.
/// </summary>
public class GroundMover : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
