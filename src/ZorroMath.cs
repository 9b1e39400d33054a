/*
 * Multiplies two vectors component-wise: (1,2,3) and (4,5,6) give (4,10,18).
 */
using UnityEngine;
public static class ZorroMath
{
	public static Vector3 MultiplyVectors(Vector3 a, Vector3 b)
	{
		return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
	}
}
