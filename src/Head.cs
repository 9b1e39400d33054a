using UnityEngine;

/// <summary>
/// Marks the head of a player's body.
/// </summary>
public class Head : MonoBehaviour
{
}
