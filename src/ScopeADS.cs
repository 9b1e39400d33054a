using UnityEngine;

/// <summary>
/// Marks a scope attachment; the gun then shows its rail.
/// </summary>
public class ScopeADS : MonoBehaviour
{
}
