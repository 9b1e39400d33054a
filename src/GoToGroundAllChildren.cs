/*
 * Runs DoGoToGround on each active GoToGround in this object and its children.
 */
using UnityEngine;

public class GoToGroundAllChildren : MonoBehaviour
{
	void Go()
	{
		var all = GetComponentsInChildren<GoToGround>();
		foreach(var child in all)
		{
			child.DoGoToGround();
		}
	}
}
