using UnityEngine;

/// <summary>
/// On an equipment pickup: the gear prefab worn when it is equipped.
/// </summary>
public class GearPickup : MonoBehaviour
{
	public Gear gear;
}
