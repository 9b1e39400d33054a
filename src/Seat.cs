using UnityEngine;

/// <summary>
/// A seat of a car; the car's first seat is the driver's.
/// </summary>
public class Seat : MonoBehaviour
{
}
