using UnityEngine;

/// <summary>
/// The trail of a bullet model; an attachment can recolour it.
/// </summary>
public class BulletTrail : MonoBehaviour
{
	public Gradient colorGradient;

	public void SetColor(Gradient trailGradient)
	{
		colorGradient = trailGradient;
	}
}
