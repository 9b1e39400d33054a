using UnityEngine;

/// <summary>
/// Marks the right hand of a player's body.
/// </summary>
public class HandRight : MonoBehaviour
{
}
