/*
 * Extension helpers that shorten common Unity steps: getting or adding a component, gathering
 * renderers, setting static flags through a hierarchy, resetting or reparenting transforms, adding
 * to lists without duplicates, and small vector and rotation edits.
 */
using UnityEngine;
using System.Collections.Generic;

public static class WbUnityExtensions {

	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	public static List<Renderer> GetRenderers(this GameObject go)
	{
		return new List<Renderer>(go.GetComponentsInChildren<Renderer>());
	}

	/// <summary>
	/// Recurses through every child, active or not, so the whole subtree gets the same flag.
	/// </summary>
	public static void SetStaticRecursively(this GameObject go, bool isStatic)
	{
		go.isStatic = isStatic;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			go.transform.GetChild(i).gameObject.SetStaticRecursively(isStatic);
		}
	}

	public static void ResetLocal(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}

	public static void SetParentAndReset(this Transform t, Transform parent)
	{
		t.parent = parent;
		t.ResetLocal();
	}

	/// <summary>
	/// Uses the list's equality check; returns false and leaves the list unchanged when the item is
	/// already present.
	/// </summary>
	public static bool AddIfNotContained<T>(this List<T> list, T item)
	{
		if (list.Contains(item))
		{
			return false;
		}
		list.Add(item);
		return true;
	}

	public static Vector3 addToY(this Vector3 v, float y)
	{
		return new Vector3(v.x, v.y + y, v.z);
	}

	public static Vector3 yCleared(this Vector3 v)
	{
		return new Vector3(v.x, 0f, v.z);
	}

	// the world rotation of a rotation that is local to a parent with the given rotation
	public static Quaternion getLocalRotation(this Quaternion localRotation, Quaternion parentRotation)
	{
		// Order matters: quaternion multiplication isn't commutative, so the parent rotation must
		// stay on the left.
		return parentRotation * localRotation;
	}
}
