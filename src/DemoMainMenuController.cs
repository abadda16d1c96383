using UnityEngine;

/// <summary>
/// Demo menu that irises in, then after showControlsDelay or a touch or Button1 starts level 0,0
/// with debug equipment.
/// </summary>
public class DemoMainMenuController : MonoBehaviour {
	public float showControlsDelay = 5.0f;
	float startTime;
	bool firstFrame;
	CameraTransitionController transitionCamera;

	// Use this for initialization
	void Start() {
		PlatformTools platform = PlatformTools.Instance;
		platform.HideSplash();
		
		startTime = Time.time;
		firstFrame = true;
	}
	
	// Update is called once per frame
	void Update() {
		// On first update, try to start things spinning
		if (firstFrame) {
			GameObject transitionCameraObject = GameObject.Find("TransitionCamera");
			// A delay of 0 or less skips the iris, yet still starts on the first Update because
			// the elapsed time exceeds it.
			if (transitionCameraObject && showControlsDelay > 0f) {
				transitionCamera = transitionCameraObject.GetComponent<CameraTransitionController>();
				transitionCamera.IrisIn();
			}
			firstFrame = false;
		}
		
		// Check for startup
		if (startTime >= 0f) {
			if (Time.time - startTime > showControlsDelay
					|| InputManager.Instance.GetTouchTriggered(0)
					|| InputManager.Instance.GetTriggered(InputManager.KeyType.Button1)) {
				// A negative start time makes the start happen only once.
				startTime = -1f;
				GameProgression.Instance.DebugEquipment();
				GameProgression.Instance.GoToLevel(0, 0);
			}
		}
	}
}
