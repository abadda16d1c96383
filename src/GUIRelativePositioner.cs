/*
 * Resizes this object's GUI elements through GameObjectUtil.ResizeGUIObjects in Awake, before any
 * Start runs.
 */
using UnityEngine;

public class GUIRelativePositioner : MonoBehaviour
{	
	void Awake() {
		GameObjectUtil.ResizeGUIObjects(gameObject);
	}
}
