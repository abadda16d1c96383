/*
 * A triggered touch on this card asks the CardController on the object named "Card Controller" to
 * zoom onto this card. A touch with false does nothing.
 */
using UnityEngine;

public class CardButton : MonoBehaviour {

	CardController cardController;
	
	void Start() {
		GameObject controllerObj = GameObject.Find("Card Controller");
		if (controllerObj) {
			cardController = controllerObj.GetComponent<CardController>();
		}
	}
	
	public void Touch(bool triggered) {
		if (triggered) {
			cardController.ZoomIn(gameObject);
		}
	}
}
