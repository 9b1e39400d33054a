using UnityEngine;

/// <summary>
/// Marks the shell ParticleSystem of a gun.
/// </summary>
public class ShellParticle : MonoBehaviour
{
}
