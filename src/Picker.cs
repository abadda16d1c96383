using UnityEngine;

public class Picker : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		InputManager input = InputManager.Instance;
		int touchCount = input.GetTouchPointCount();
		
		// Only these three touch layers can be picked; other colliders neither receive Touch nor
		// block it.
		int layerMask = Constants.MakeLayerMask(Constants.Layers.TriggerTouch, Constants.Layers.SolidToPlayerTriggerTouch, Constants.Layers.TriggerTouchAndPlayer);
		
		for (int i = 0; i < touchCount; ++i)
		{
			bool triggered = input.GetTouchTriggered(i);
			RaycastHit hit;
			// hover over
			if (triggered || input.GetTouchPressed(i))
			{
				Ray ray = Camera.main.ScreenPointToRay(input.GetTouchPoint(i));
				
				// Picks reach at most 100 units from the camera, and only the nearest hit receives
				// the message.
				if (Physics.Raycast(ray, out hit, 100, layerMask))
				{
					// The argument is true only on the frame the touch began and false while it is
					// held, so receivers can tell a tap from a hover. Receivers need not have a
					// Touch method.
					hit.transform.SendMessage("Touch", triggered, SendMessageOptions.DontRequireReceiver);
					if (triggered)
						hit.transform.SendMessage("TouchDown", null, SendMessageOptions.DontRequireReceiver);
				}
			}
			// A touch that lifted sends TouchUp to what it was over.
			else if (Physics.Raycast(Camera.main.ScreenPointToRay(input.GetTouchPoint(i)), out hit, 100, layerMask))
				hit.transform.SendMessage("TouchUp", null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
