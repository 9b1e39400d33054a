using UnityEngine;

/// <summary>
/// Marks the left foot of a player's body.
/// </summary>
public class FootLeft : MonoBehaviour
{
}
