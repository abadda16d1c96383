/*
 * Makes a level-select piece touchable: Start finds the controller by object name, and a triggered
 * Touch sends it GoToLevel with the stored level index.
 */
using UnityEngine;

public class LevelSelectButton : MonoBehaviour {
	
	public int index;
	
	private LevelSelectController levelSelectController;
	
	
	public int Index {
		set {
			index = value;
		}
	}
	
	// Use this for initialization
	private void Start () {
		GameObject controller = GameObject.Find("Level Select Controller");
		if(controller) {
			this.levelSelectController = controller.GetComponent(typeof(LevelSelectController)) as LevelSelectController;
		}
	}
	
	public void Touch(bool triggered) {
		if(triggered) {
			// Needs Start to have found the controller first.
			levelSelectController.SendMessage("GoToLevel", index);
		}
	}
}
