/*
 * On TouchUp, sends ToggleOnOff to target and all its children; no receiver is required.
 */
using UnityEngine;

public class TouchToggle : MonoBehaviour
{

	public GameObject target;

	void Start()
	{
	}

	void Update()
	{
	}

	void TouchUp()
	{
		target.BroadcastMessage("ToggleOnOff", null, SendMessageOptions.DontRequireReceiver);
	}
}
