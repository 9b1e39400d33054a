using UnityEngine;

/// <summary>
/// Marks the "downed" text of the inventory UI; its object also carries the SendImpulse that pulses
/// it.
/// </summary>
public class Downedtexttag : MonoBehaviour
{
}
