using UnityEngine;

/// <summary>
/// The rail of a gun, kept inactive until a scope is attached.
/// </summary>
public class Railing : MonoBehaviour
{
}
