using UnityEngine;

/// <summary>
/// Holder of the player's effects; only looked up by Player.Initialize.
/// </summary>
public class PlayerEffects : MonoBehaviour
{
}
