using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the engine's scene files would hold: serialized fields, set the way the editor sets them.
/// </summary>
public static class SceneData
{
	/// <summary>
	/// Sets a serialized field by name, private ones included, as the editor does.
	/// </summary>
	public static void Set(object target, string field, object value)
	{
		Type type = target.GetType();
		while (type != null)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				info.SetValue(target, value);
				return;
			}
			type = type.BaseType;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// Reads a field by name, private ones included.
	/// </summary>
	public static T Get<T>(object target, string field)
	{
		Type type = target.GetType();
		while (type != null)
		{
			FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (info != null)
			{
				return (T)info.GetValue(target);
			}
			type = type.BaseType;
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	/// <summary>
	/// A child object, parented before any component is added, so a prefab's parts stay prefab parts.
	/// </summary>
	public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		child.transform.localPosition = localPosition;
		return child;
	}

	/// <summary>
	/// A box with a collider and optionally a body, scaled to size.
	/// </summary>
	public static GameObject Box(GameObject parent, string name, Vector3 localPosition, Vector3 size, bool withBody)
	{
		GameObject box = parent == null ? new GameObject(name) : Child(parent, name, localPosition);
		if (parent == null)
		{
			box.transform.position = localPosition;
		}
		box.transform.localScale = size;
		box.AddComponent<BoxCollider>();
		if (withBody)
		{
			Rigidbody body = box.AddComponent<Rigidbody>();
			body.isKinematic = true;
		}
		return box;
	}
}
