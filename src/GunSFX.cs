/*
 * Plays the gun's sounds as fire-and-forget FMOD events through RuntimeManager.PlayOneShot. The
 * two shot sounds play at a position the caller passes in, while the empty and reload sounds play
 * wherever the gun is at the moment of the call.
 */
using UnityEngine;
using FMODUnity;

/// <summary>
/// The gun's sounds, each an FMOD event played once at a position.
/// </summary>
public class GunSFX : MonoBehaviour
{
	/// <summary>
	/// Public FMOD event paths, so each gun can set its own sounds.
	/// </summary>
	public string shootSound = "event:/Gun/Shoot";

	public string supressedSound = "event:/Gun/Supressed";

	public string emptySound = "event:/Gun/Empty";

	public string reloadSound = "event:/Gun/Reload";

	public void PlayShootSound(Vector3 position)
	{
		RuntimeManager.PlayOneShot(shootSound, position);
	}

	public void PlaySupressedSound(Vector3 position)
	{
		RuntimeManager.PlayOneShot(supressedSound, position);
	}

	public void PlayEmptySound()
	{
		RuntimeManager.PlayOneShot(emptySound, transform.position);
	}

	public void PlayReloadSound()
	{
		RuntimeManager.PlayOneShot(reloadSound, transform.position);
	}
}
