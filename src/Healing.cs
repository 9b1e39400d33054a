using UnityEngine;

/// <summary>
/// Healing part of the player; only looked up by Player.Initialize.
/// </summary>
public class Healing : MonoBehaviour
{
}
