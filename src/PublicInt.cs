using UnityEngine;

/// <summary>
/// An int set on an object for other components to read.
/// </summary>
public class PublicInt : MonoBehaviour
{
	public int publicInt;
}
