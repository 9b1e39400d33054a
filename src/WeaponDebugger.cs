using UnityEngine;

/// <summary>
/// Debug helper of the player's weapons; the player turns it off in network and boss-fight play.
/// </summary>
public class WeaponDebugger : MonoBehaviour
{
}
