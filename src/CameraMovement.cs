using UnityEngine;

/// <summary>
/// Camera movement part of the player; only looked up by the other components.
/// </summary>
public class CameraMovement : MonoBehaviour
{
}
