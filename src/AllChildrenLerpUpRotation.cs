/*
 * DoIt turns each direct child a fraction amount toward a level pose that keeps the heading given
 * by its right axis and points its up axis straight up.
 */
using UnityEngine;
public class AllChildrenLerpUpRotation : MonoBehaviour
{
	public float amount;

	private void DoIt()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Quaternion upright = Quaternion.LookRotation(Vector3.Cross(base.transform.GetChild(i).right, Vector3.up), Vector3.up);
			base.transform.GetChild(i).rotation = Quaternion.Lerp(base.transform.GetChild(i).rotation, upright, amount);
		}
	}
}
