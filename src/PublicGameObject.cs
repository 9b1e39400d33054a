using UnityEngine;

/// <summary>
/// Points at another object: a projectile's bullet model, or the terrain cell a streaming proxy box
/// stands for.
/// </summary>
public class PublicGameObject : MonoBehaviour
{
	public GameObject publicGameObject;
}
