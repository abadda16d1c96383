/*
 * Turns off the player's inventory wind-down each physics step, either always or only during the
 * configured attack, and otherwise restores the value read at Start. Shutdown clears motion so
 * FixedUpdate stops, and puts that value back.
 */
using UnityEngine;

// Disables the WindDown behavior of the KnightInventory

public class ItemStopWindDown : MonoBehaviour {
	public bool requireAttack;
	public KnightMotion.AttackType attack;
	
	private KnightMotion motion;
	private KnightInventory inventory;
	
	private bool windInitialValue = true;

	// Use this for initialization
	void Start () {
		GameObject player = GameObject.FindWithTag("Player");
		
		if (player) {
			motion = player.GetComponent<KnightMotion>();
			inventory = player.GetComponent<KnightInventory>();
			windInitialValue = inventory.WindDownEnabled;
		}
	}
	
	void FixedUpdate () {
		if (motion != null) {
			if (!requireAttack || motion.Attack == attack) {
				// With requireAttack false, the attack field is ignored.
				inventory.WindDownEnabled = false;
			} else {
				inventory.WindDownEnabled = windInitialValue;
			}
		}
	}
	
	void Shutdown() {
		motion = null;
		if (inventory) {
			inventory.WindDownEnabled = windInitialValue;
		}
	}
}
