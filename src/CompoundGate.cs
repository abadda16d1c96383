/*
 * At start only one of the two objects is left active: upper for GateType.Upper, and lower for any
 * other type.
 */
using UnityEngine;

public class CompoundGate : MonoBehaviour {
	public enum GateType {
		Upper,
		Lower
	};
	public GameObject upper;
	public GameObject lower;
	
	public CompoundGate.GateType type;
	
	void Start() {
		if (type == CompoundGate.GateType.Upper) {
			upper.SetActive(true);
			lower.SetActive(false);
		} else {
			upper.SetActive(false);
			lower.SetActive(true);
		}
	}
}
