using UnityEngine;

/// <summary>
/// The project's helpers on engine types.
/// </summary>
public static class TransformExtension
{
	/// <summary>
	/// Depth-first search of all descendants (inactive ones too) for the exact name; null when
	/// there is none. The parent itself is not checked.
	/// </summary>
	public static Transform FindChildRecursively(this Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
			{
				return child;
			}
			Transform found = FindChildRecursively(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>
	/// Same search as FindChildRecursively.
	/// </summary>
	public static Transform FindChildRecursive(this Transform parent, string name)
	{
		return FindChildRecursively(parent, name);
	}

	/// <summary>
	/// Sets the layer on the object and every descendant, inactive ones included.
	/// </summary>
	public static void SetLayerRecursively(this GameObject gameObject, int layer)
	{
		gameObject.layer = layer;
		Transform transform = gameObject.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetLayerRecursively(layer);
		}
	}

	/// <summary>
	/// The component of that type on the object, added first if there is none; never null.
	/// </summary>
	public static T FetchComponent<T>(this GameObject gameObject) where T : Component
	{
		T component = gameObject.GetComponent<T>();
		if (component == null)
		{
			component = gameObject.AddComponent<T>();
		}
		return component;
	}
}
