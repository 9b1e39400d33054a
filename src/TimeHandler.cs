using System;
using UnityEngine;

/// <summary>
/// Time handling; only its nested TimeTransition is used, as the type of a serialized field.
/// </summary>
public class TimeHandler : MonoBehaviour
{
	[Serializable]
	public class TimeTransition
	{
	}
}
