using UnityEngine;

/// <summary>
/// Marks the torso of a player's body; the torso Rigidbody sits on the same object.
/// </summary>
public class Torso : MonoBehaviour
{
}
