using UnityEngine;

/// <summary>
/// Altar revive part of the player; Altar.Interact hands it to the blessings menu.
/// </summary>
public class AltarReviveHandler : MonoBehaviour
{
}
