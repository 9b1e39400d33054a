using UnityEngine;

/// <summary>
/// Marks the right foot of a player's body.
/// </summary>
public class FootRight : MonoBehaviour
{
}
