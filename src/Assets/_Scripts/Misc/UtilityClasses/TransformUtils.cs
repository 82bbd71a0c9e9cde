/*
 * Destroys each child; Destroy waits until the end of the frame, so the child indices stay valid
 * during the loop.
 */
using UnityEngine;

public static class TransformUtils
{
	public static void DestroyAllChildren(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Object.Destroy(parent.GetChild(i).gameObject);
		}
	}
}
