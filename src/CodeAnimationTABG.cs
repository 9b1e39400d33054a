using UnityEngine;

/// <summary>
/// An animation played from code (the start button's "searching" animation); counts how often it played.
/// </summary>
public class CodeAnimationTABG : MonoBehaviour
{
	public int PlayCount { get; private set; }

	public void Play()
	{
		PlayCount++;
	}
}
