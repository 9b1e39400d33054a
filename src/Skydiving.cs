using UnityEngine;

/// <summary>
/// Skydive state of a player: the player is skydiving while this component is enabled.
/// </summary>
public class Skydiving : MonoBehaviour
{
}
