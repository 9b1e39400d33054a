using UnityEngine;

/// <summary>
/// Revive part of the player; only looked up by Player.Initialize.
/// </summary>
public class Resurection : MonoBehaviour
{
}
