using UnityEngine;

/// <summary>
/// How a hit struck: its surface normal, and the slice and material ids (255 = none).
/// </summary>
public class ForceWrapper
{
	public Vector3 HitNormal { get; private set; }
	public byte SliceID { get; private set; }
	public byte MaterialID { get; private set; }

	public ForceWrapper(Vector3 hitNormal, byte sliceID, byte materialID)
	{
		HitNormal = hitNormal;
		SliceID = sliceID;
		MaterialID = materialID;
	}
}
