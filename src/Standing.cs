using UnityEngine;

/// <summary>
/// Standing part of the player's body control; only looked up by the other components.
/// </summary>
public class Standing : MonoBehaviour
{
}
