/*
 * Small helpers: pick a random array element (default on an empty array), set a whole transform
 * subtree active or inactive, and find a transform's root by walking up its parents.
 */
using UnityEngine;

public static class Extensions
{
	public static T TakeByRandom<T>(this T[] items)
	{
		return items.Length == 0 ? default(T) : items[Random.Range(0, items.Length)];
	}

	public static void RecurseActivate(this Transform transform, bool active)
	{
		transform.gameObject.SetActive(active);
		foreach(Transform child in transform)
			child.RecurseActivate(active);
	}

	//topmost parent, the transform itself when it has none
	public static Transform GetParent(this Transform transform)
	{
		return transform.parent == null ? transform : transform.parent.GetParent();
	}
}
