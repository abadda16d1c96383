/*
 * Helpers that walk a GameObject's transform hierarchy. IterateChildren and its private DoIterate
 * visit objects depth-first with a callback. FindChildByNameRecursive does a depth-first search by
 * name. ResizeGUIObjects uses IterateChildren to turn tagged GUI transforms from screen-relative
 * values into screen-sized ones.
 */
using UnityEngine;

public class GameObjectUtil
{
	public delegate void ChildHandler(GameObject child);

	/// <summary>
	/// The handler runs on the root itself first. With recursive false it then runs only on direct
	/// children; with true, on every descendant in pre-order.
	/// </summary>
	public static void IterateChildren(GameObject gameObject, ChildHandler childHandler, bool recursive)
	{
		childHandler(gameObject);
		DoIterate(gameObject, childHandler, recursive);
	}

	private static void DoIterate(GameObject gameObject, ChildHandler childHandler, bool recursive)
	{
		foreach (Transform childTransform in gameObject.transform) {
			childHandler(childTransform.gameObject);
			if (recursive) {
				DoIterate(childTransform.gameObject, childHandler, true);
			}
		}
	}

	/// <summary>
	/// Pre-order depth-first search that tests the root itself before its children. It returns the
	/// first match and stops at once, or null if no transform in the subtree has the name.
	/// </summary>
	public static Transform FindChildByNameRecursive(Transform root, string name)
	{
		Transform resultTransform = null;
		if (root.name == name)
			resultTransform = root;
		else {
			foreach (Transform childTransform in root.transform) {
				resultTransform = FindChildByNameRecursive(childTransform, name);
				if (resultTransform != null)
					break;
			}
		}
		return resultTransform;
	}

	public static void ResizeGUIObjects(GameObject root)
	{
		// The z component of 1 leaves z positions unchanged. It also adds 1 under the square root:
		// an 800x480 screen gives sqrt(870401), about 932.95.
		Vector3 screenSize = new Vector3(Screen.width, Screen.height, 1f);
		float diagonalLength = screenSize.magnitude;
		IterateChildren(root, (go) =>
	                {
			if (go.CompareTag("GUIRelativePosition")) {
				// Component-wise scale. For example, a local position of (0.5, 0.25, z) on an
				// 800x480 screen becomes (400, 120, z).
				go.transform.localPosition = Vector3.Scale(go.transform.localPosition, screenSize);
			}
			else if (go.CompareTag("GUIRelativeSize")) {
				go.transform.localScale = go.transform.localScale * diagonalLength;
			}
		}, true);
	}

	public static GameObject[] CollectStaticMeshes()
	{
		return GameObject.FindGameObjectsWithTag("StaticBackground");
	}
}
