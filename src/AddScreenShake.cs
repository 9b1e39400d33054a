using UnityEngine;

/// <summary>
/// Shakes the holder's view backwards along the gun on every shot.
/// </summary>
public class AddScreenShake : MonoBehaviour
{
	public void DoShake(float amount)
	{
		WobbleShake wobble = transform.root.GetComponentInChildren<WobbleShake>();
		if (wobble)
		{
			wobble.AddShakeWorld(-transform.forward * amount, 0.7f, Vector3.zero, 1f);
		}
	}
}
