/*
 * Lends magnetPoint to colliders inside this trigger while the magnet is on, sending
 * AddAttachmentPoint when they enter and RemoveAttachmentPoint when they leave. On and off come
 * from SetOnOff or ToggleOnOff messages. Start applies defaultOn and broadcasts it through
 * magnetParent and its children.
 */
using UnityEngine;

public class Magnet : MonoBehaviour {

	public bool defaultOn = true;

	public Transform magnetPoint;
	public GameObject magnetParent;
	
	private bool on = true;
	/// <summary>
	/// Set on each switch so that OnTriggerStay can update colliders already inside, which get no
	/// enter or exit event.
	/// </summary>
	private bool justChanged = false;
	/// <summary>
	/// Set once a staying collider has been told of the switch; Update, which follows every
	/// collider's OnTriggerStay, then clears justChanged.
	/// </summary>
	private bool changeSent = false;
	
	// Use this for initialization
	void Start () {
		on = defaultOn;
		justChanged = false;
		magnetParent.BroadcastMessage("SetOnOff", on, SendMessageOptions.DontRequireReceiver);
	}
	
	// Update is called once per frame
	void Update () {
		if(changeSent) {
			justChanged = false;
			changeSent = false;
		}
	}
	
	/// <summary>
	/// OnTriggerEnter is called when the Collider other enters the trigger.
	/// </summary>
	/// <param name="other">The other Collider involved in this collision.</param>
	void OnTriggerEnter(Collider other) {
		if(on) {
			other.SendMessage("AddAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// OnTriggerExit is called when the Collider other has stopped touching the trigger.
	/// </summary>
	/// <param name="other">The other Collider involved in this collision.</param>
	void OnTriggerExit(Collider other) {
		if(on) {
			other.SendMessage("RemoveAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// OnTriggerStay is called once per frame for every Collider other
	/// that is touching the trigger.
	/// </summary>
	/// <param name="other">The other Collider involved in this collision.</param>
	void OnTriggerStay(Collider other) {
		// Switching off while a collider is inside withdraws the point here, because OnTriggerExit
		// sends nothing while off. Every collider staying in that physics step is handled.
		if(justChanged) {
			if(on) {
				other.SendMessage("AddAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
			} else {
				other.SendMessage("RemoveAttachmentPoint", magnetPoint, SendMessageOptions.DontRequireReceiver);
			}
			changeSent = true;
		}
	}
	
	void ToggleOnOff() {
		SetOnOff(!on);
	}
	
	void SetOnOff(bool onOff) {
		on = onOff;
		justChanged = true;
	}
}
