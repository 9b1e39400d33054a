/*
 * Component with empty Start and Update that adds no behaviour.
 */
using UnityEngine;
public class IsSticky : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
