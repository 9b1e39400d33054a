using UnityEngine;

/// <summary>
/// Standing data of the player; only looked up by the other components.
/// </summary>
public class StandingDataHandler : MonoBehaviour
{
}
