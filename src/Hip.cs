using UnityEngine;

/// <summary>
/// Marks the hip of a player's body; the hip Rigidbody sits on the same object.
/// </summary>
public class Hip : MonoBehaviour
{
}
