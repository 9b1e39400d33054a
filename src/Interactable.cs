using UnityEngine;

/// <summary>
/// Something the player can use by looking at it and pressing Interact. InteractionHandler shows
/// its prompt and calls Interact.
/// </summary>
public abstract class Interactable : MonoBehaviour
{
	public abstract string GetPrompt();

	public abstract void Interact();
}
