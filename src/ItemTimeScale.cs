/*
 * In a level, swaps the flow controller's TimeScale for this item's value and keeps the old one so
 * Shutdown can restore it. Where the level index is negative, nothing changes.
 */
using UnityEngine;

public class ItemTimeScale : MonoBehaviour {
	private GameFlowController flowController;
	public float timeScale = 1.0f;
	
	private float originalTimeScale = 1.0f;
	
	// Use this for initialization
	void Start () {
		// Active in the level, not the Urban
		if (GameProgression.Instance.GetCurrentLevelIndex() >= 0) {
			GameObject controller = GameObject.Find("Game Flow Controller");
			
			if (controller) {
				flowController = controller.GetComponent<GameFlowController>();
				
				if (flowController) {
					originalTimeScale = flowController.TimeScale;
					flowController.TimeScale = timeScale;
				}
			}
		}
	}
	
	void Shutdown () {
		if (flowController) {
			flowController.TimeScale = originalTimeScale;
		}
	}
}
