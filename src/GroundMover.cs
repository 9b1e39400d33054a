/*
 * Both Unity callbacks are empty, so this component has no behavior.
 */
using UnityEngine;

public class GroundMover : MonoBehaviour
{
	void Start()
	{
		
	}

	void Update()
	{
		
	}
}
