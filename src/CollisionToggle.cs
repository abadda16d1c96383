/*
 * On the chosen trigger event, each target and all of its children receive ToggleOnOff, or
 * SetOnOff with true for turnOn and false for turnOff. With a positive delay, the signal goes out
 * after that many seconds instead of at once. In stay mode the check runs on every physics step
 * while a collider is inside, so each step sends, or schedules, its own signal.
 */
using UnityEngine;
using System.Collections;

public class CollisionToggle : MonoBehaviour {
	public enum ToggleType {
		turnOn, turnOff, toggle
	}
	
	public enum CollisionType {
		enter, stay, exit
	}

	public GameObject[] targets;
	public ToggleType action;
	public CollisionType activateWhen;
	public float delay;
	
	void OnTriggerEnter(Collider hit) {
		if (activateWhen == CollisionType.enter) {
			SendSignal();
		}
	}
	
	void OnTriggerStay(Collider hit) {
		if (activateWhen == CollisionType.stay) {
			SendSignal();
		}
	}
	
	void OnTriggerExit(Collider hit) {
		if (activateWhen == CollisionType.exit) {
			SendSignal();
		}
	}
	
	void SendSignal() {
		if (delay > 0f) {
			// Each call starts a separate coroutine, so repeated triggers within the delay each
			// fire later.
			StartCoroutine(SendSignalDelayed());
		}
		else {
			DoSendSignal();
		}
	}
	
	void DoSendSignal() {
		for (var i = 0; i < targets.Length; i++) {
			GameObject target = targets[i];
			if (action == ToggleType.toggle) {
				// BroadcastMessage also reaches the target's children, and objects without the
				// method are ignored.
				target.BroadcastMessage("ToggleOnOff", null, SendMessageOptions.DontRequireReceiver);
			}
			else {
				bool value = (action == ToggleType.turnOn);
				target.BroadcastMessage("SetOnOff", value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	System.Collections.IEnumerator SendSignalDelayed() {
		yield return new WaitForSeconds(delay);
		
		DoSendSignal();
	}
}
