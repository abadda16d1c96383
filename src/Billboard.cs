using UnityEngine;

/// <summary>
/// Turns this object to face the camera along the axes picked by back, so a sprite stays upright
/// while following the camera.
/// </summary>
public class Billboard : MonoBehaviour {
	
	private GameObject targetCamera;
	public Vector3 up = Vector3.up;
	public Vector3 back = Vector3.back;
	
	// Use this for initialization
	void Start() {
		targetCamera = GameObject.Find("Game Camera");
	}
	
	// Update is called once per frame
	void Update() {
		Vector3 delta = targetCamera.transform.position - transform.position;
		// Keeps only the components selected by back; with the default (0,0,-1) only z survives,
		// so the look target sits level with this object in x and y.
		delta = Vector3.Scale(delta, back);
		
		transform.LookAt(transform.position - delta, up);
	}
}
