/*
 * Lifts the object by upAmount, casts down from each NeedGroundPoint child, and lowers the object
 * by the largest gap found.
 */
using UnityEngine;

public class GoToGround : MonoBehaviour
{
	public LayerMask mask;
	public float upAmount = 500;

	public void DoGoToGround()
	{
		transform.position += Vector3.up * upAmount;
		float dist = 0;

		var points = GetComponentsInChildren<NeedGroundPoint>();
		for(int i = 0; i < points.Length; ++i)
		{
			Ray groundCheck = new Ray(points[i].transform.position, Vector3.down);
			RaycastHit hit = new RaycastHit();
			
			if (Physics.Raycast(groundCheck, out hit, 5000f, mask))
			{
				float pointDist = Vector3.Distance(hit.point, points[i].transform.position);
				// Keeping the largest gap puts that point on the ground; e.g. gaps of 498 and 502
				// move the object down 502, leaving the first point 4 below its hit.
				if (pointDist > dist && hit.point.y < points[i].transform.position.y)
				{
					dist = pointDist;
				}
			}
		}

		// No hit: lands 10 below the original spot, taking back the rise first.
		if (dist == 0) {
			transform.position -= Vector3.up * (upAmount + 10f);
			return;
		}

		transform.position += Vector3.down * dist;
	}
}
