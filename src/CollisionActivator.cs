using UnityEngine;

/// <summary>
/// Sends Activate on the chosen trigger events, either to the hitting object or to sendToTarget.
/// </summary>
public class CollisionActivator : MonoBehaviour {

	public bool collisionEnter=true;
	public bool collisionStay=false;
	public bool collisionExit=false;
	public bool sendToHit=false;
	public GameObject sendToTarget=null;
	
	/// <summary>
	/// OnTriggerEnter is called when the Collider other enters the trigger.
	/// </summary>
	/// <param name="hit">The other Collider involved in this collision.</param>
	void OnTriggerEnter(Collider hit)
	{
		if (collisionEnter)
		{
			// If sendToHit is false and sendToTarget is unset, the target is null and the send
			// throws.
			GameObject target = sendToHit ? hit.gameObject : sendToTarget;
			SendActivate(target);
		}
	}
	
	/// <summary>
	/// OnTriggerStay is called once per frame for every Collider other
	/// that is touching the trigger.
	/// </summary>
	/// <param name="hit">The Collider other involved in this collision.</param>
	void OnTriggerStay(Collider hit)
	{
		if (collisionStay)
		{
			// Stay fires every physics step for each collider inside, so Activate repeats.
			GameObject target = sendToHit ? hit.gameObject : sendToTarget;
			SendActivate(target);
		}
	}
	
	/// <summary>
	/// OnTriggerExit is called when the Collider other has stopped touching the trigger.
	/// </summary>
	/// <param name="hit">The Collider other involved in this collision.</param>
	void OnTriggerExit(Collider hit)
	{
		if (collisionExit)
		{
			GameObject target = sendToHit ? hit.gameObject : sendToTarget;
			SendActivate(target);
		}
	}
	
	void SendActivate(GameObject target)
	{
		// DontRequireReceiver lets the target have no Activate method.
		target.SendMessage("Activate", null, SendMessageOptions.DontRequireReceiver);
	}
}
