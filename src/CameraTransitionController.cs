/*
 * This object survives scene loads and plays an iris wipe. Its orthographic camera is sized to the
 * screen in pixels, and the iris geometry is scaled and spun between zero and its authored scale
 * over zoomTime real seconds. IrisOut shrinks it from full scale to zero. IrisIn grows it from
 * zero to full scale and then switches the camera object off. Requests line up on the static
 * animating flag: each coroutine waits until the one before it has finished.
 */
using UnityEngine;
using System.Collections;

public class CameraTransitionController : MonoBehaviour {
	public GameObject irisGeometry;
	public float zoomTime;
	public float rotationSpeed;
	public TransitionCameraSprites sprites;
	
	float maxSize;
	/// <summary>
	/// The last wipe asked for; an iris-in that ends while an iris-out waits leaves the camera on.
	/// </summary>
	int requestedDirection;
	
	/// <summary>
	/// The flag is static, so every instance shares one queue.
	/// </summary>
	static bool animating = false;
	
	public bool Animating {
		get {return animating;}
	}
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
		GameObjectUtil.ResizeGUIObjects(gameObject);
		
		Camera cam = GetComponent<Camera>();
		// Half the screen height as orthographic size makes one world unit equal one pixel.
		// Centring the camera puts world (0,0) at the screen's bottom-left corner.
		cam.orthographicSize = Screen.height / 2f;
		cam.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, cam.transform.position.z);
	}

	// Use this for initialization
	void Start() {
		irisGeometry.SetActive(false);
		irisGeometry.transform.localRotation = Quaternion.identity;
		// The full size is read from the authored x scale before the geometry is zeroed.
		maxSize = irisGeometry.transform.localScale.x;
		irisGeometry.transform.localScale = Vector3.zero;
	}
	
	public void IrisIn() {
		StartAnimating(1);
	}

	public void IrisOut() {
		StartAnimating(-1);
	}

	void StartAnimating(int direction) {
		requestedDirection = direction;
		// An iris-out reactivates the object so that the coroutine can run and the camera can
		// draw.
		if (direction == -1) {
			gameObject.SetActive(true);
		}
		StartCoroutine(AnimationLoop(direction));
	}

	IEnumerator AnimationLoop(int direction) {
		// Wait for a chance to start animating
		while (animating) {
			yield return null;
		}

		animating = true;
		irisGeometry.SetActive(true);

		var scale = Vector3.zero;
		if (direction == -1) {
			scale = new Vector3(maxSize, maxSize, maxSize);
		}
		irisGeometry.transform.localScale = scale;

		float angle = 0f;
		// Real time is used, so the wipe still advances when Time.timeScale is zero.
		float endTime = Time.realtimeSinceStartup + zoomTime;
		float min = direction == 1 ? 0f : maxSize;
		float max = direction == 1 ? maxSize : 0f;
		float lastTime = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup < endTime) {
			// Iris in
			float step = 1f - (endTime - Time.realtimeSinceStartup) / zoomTime;
			float amount;
			if (direction == 1) {
				amount = Mathfx.Coserp(min, max, step);
			}
			else {
				amount = Mathfx.Sinerp(min, max, step);
			}
			scale.x = amount;
			scale.y = amount;
			scale.z = amount;
			irisGeometry.transform.localScale = scale;

			// Rotate
			var time = Time.realtimeSinceStartup;
			// The spin is rotationSpeed degrees per real second.
			angle += rotationSpeed * (time - lastTime);
			lastTime = time;
			irisGeometry.transform.localRotation = Quaternion.AngleAxis(angle, -Vector3.forward);

			yield return null;
		}

		// The loop ends without applying the final scale, and the geometry is hidden instead.
		irisGeometry.SetActive(false);
		if (direction == 1 && requestedDirection == 1) {
			gameObject.SetActive(false);
		}
		// Clearing the flag lets the next waiting coroutine start on its next frame.
		animating = false;
	}
	
	public void ShowPlayButton() {
		sprites.ShowPlayButton(true);
	}
	
	public void HidePlayButton() {
		sprites.ShowPlayButton(false);
	}
}
