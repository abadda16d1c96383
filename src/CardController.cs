/*
 * This is the card gallery. Start flips collected cards face up and records the camera's resting
 * position. ZoomIn eases the camera toward a card, picks the suit controller from the card's name,
 * selects that card's pane and hides the active controller. Update runs the Hermite move over
 * zoomSpeed seconds, then shows nextController and makes it current. A nonzero
 * cameraMotionStartTime marks a move in progress, and input is read only when no move is running.
 */
using UnityEngine;

public class CardController : MonoBehaviour {
	public Transform cardRoot;
	public GameObject heartsController;
	public GameObject diamondsController;
	public GameObject clubsController;
	public GameObject spadesController;
	public GameObject pickerController;
	public Vector3 zoomOffset;
	public float zoomSpeed;
	public float doubleClickDelay;
	
	GameObject currentController;
	GameObject nextController;
	GameObject mainCamera;
	Vector3 initialCameraPosition;
	Vector3 targetCameraPosition;
	Vector3 startCameraPosition;
	float cameraMotionStartTime;
	bool zoomedIn;
	float lastTouchTime;
	
	// Use this for initialization
	void Start() {
		heartsController.SetActive(false);
		diamondsController.SetActive(false);
		clubsController.SetActive(false);
		spadesController.SetActive(false);
		
		currentController = pickerController;

		// Worlds 0 to 3 are each scanned for collected secrets.
		UnlockCards(0, cardRoot);
		UnlockCards(1, cardRoot);
		UnlockCards(2, cardRoot);
		UnlockCards(3, cardRoot);

		mainCamera = GameObject.FindWithTag("MainCamera");
		initialCameraPosition = mainCamera.transform.position;
		targetCameraPosition = initialCameraPosition;
		zoomedIn = false;
	}
	
	public void ZoomIn(GameObject target) {
		UISoundPlayer uiPlayer = UISoundPlayer.GetPlayer();
		if (uiPlayer) {
			uiPlayer.PlayConfirm();
		}
		
		targetCameraPosition = target.transform.position + zoomOffset;
		cameraMotionStartTime = Time.time;
		// The zoom-in's start becomes ZoomOut's target, so zooming out returns to where this zoom
		// began.
		startCameraPosition = mainCamera.transform.position;
		zoomedIn = true;
		
		// Names are tested in this order and the first match wins. If none matches, nextController
		// keeps its previous value.
		if (target.name.Contains("heart")) {
			nextController = heartsController;
		}
		else if (target.name.Contains("club")) {
			nextController = clubsController;
		}
		else if (target.name.Contains("diamond")) {
			nextController = diamondsController;
		}
		else if (target.name.Contains("spade")) {
			nextController = spadesController;
		}
		
		ElasticDragControl dragControl = nextController.GetComponent<ElasticDragControl>();
		// The pane is found by comparing transforms. If no pane matches, the current pane is left
		// as it is.
		for (var i = 0; i < dragControl.panes.Length; i++) {
			if (target.transform == dragControl.panes[i]) {
				dragControl.SetCurrentPane(i);
				break;
			}
		}
		
		// The active controller stays hidden until the move finishes and Update shows the next
		// one.
		currentController.SetActive(false);
	}
	
	public void ZoomOut() {
		// The camera heads back to the position the last ZoomIn started from.
		targetCameraPosition = startCameraPosition;
		cameraMotionStartTime = Time.time;
		startCameraPosition = mainCamera.transform.position;
		zoomedIn = false;
		nextController = pickerController;
		
		currentController.SetActive(false);
	}
	
	void Update() {
		if (cameraMotionStartTime > 0f) {
			Vector3 mainCameraPosition = Vector3.zero;
			
			// zoomSpeed is the duration in seconds. Example: zoomSpeed 0.5 and 0.25 s elapsed
			// gives 0.5, halfway along the Hermite curve.
			float time = (Time.time - cameraMotionStartTime) / zoomSpeed;
			if (time <= 1) {
				mainCameraPosition.x = Mathfx.Hermite(startCameraPosition.x, targetCameraPosition.x, time);
				mainCameraPosition.y = Mathfx.Hermite(startCameraPosition.y, targetCameraPosition.y, time);
				mainCameraPosition.z = Mathfx.Hermite(startCameraPosition.z, targetCameraPosition.z, time);
				mainCamera.transform.position = mainCameraPosition;
			}
			else {
				// Snapping to the exact target removes any gap left by the last frame before time
				// passed 1.
				mainCamera.transform.position = targetCameraPosition;
				cameraMotionStartTime = 0;
				if (zoomedIn) {
					nextController.SetActive(true);
					// Only a zoomed-in suit controller has its drag state reset when it is shown.
					nextController.GetComponent<ElasticDragControl>().Reset();
				}
				else {
					nextController.SetActive(true);
				}
				currentController = nextController;
			}
		}
		else {
			// Check for input
			InputManager inputMan = InputManager.Instance;
			if (inputMan.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back))) {
				UISoundPlayer uiPlayer = UISoundPlayer.GetPlayer();
				if (uiPlayer) {
					uiPlayer.PlayCancel();
				}
				
				// Back leaves the zoomed card if one is open; otherwise it leaves the gallery for
				// the previous level.
				if (zoomedIn) {
					ZoomOut();
				}
				else {
					GameProgression.Instance.GoToPreviousLevel();
				}
			}
			
			if (zoomedIn && inputMan.GetTouchTriggered(0)) {
				// A second touch within doubleClickDelay seconds of the last recorded one counts
				// as a double tap and zooms out.
				if (lastTouchTime > 0f && Time.time - lastTouchTime < doubleClickDelay) {
					UISoundPlayer uiPlayer = UISoundPlayer.GetPlayer();
					if (uiPlayer) {
						uiPlayer.PlayCancel();
					}
					
					ZoomOut();
				}
				else {
					lastTouchTime = Time.time;
				}
			}
		}
	}
	
	/// <summary>
	/// Each level whose secret is collected has its card turned 180° about local y. Levels with no
	/// card name or no matching child under parent are skipped.
	/// </summary>
	void UnlockCards(int world, Transform parent) {
		MasterOfUnlocking master = MasterOfUnlocking.Instance;
		GameProgression progress = GameProgression.Instance;
		for (int i = 0; i < GameProgression.LevelsPerWorld; ++i) {
			if (progress.IsLevelSecretCollected(world, i)) {
				string cardName = master.GetCardName(world, i);
				if (cardName != null) {
					// Rotate card
					Transform cardTransform = GameObjectUtil.FindChildByNameRecursive(parent, cardName);
					if (cardTransform) {
						Vector3 eulerAngles = cardTransform.localRotation.eulerAngles;
						eulerAngles.y += 180;
						cardTransform.localRotation = Quaternion.Euler(eulerAngles);
					}
				}
			}
		}
	}
}
