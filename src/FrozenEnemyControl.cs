/*
 * Turns a frozen enemy into a burst of debris once the object tagged Player comes within
 * triggerDistance. Launch spawns the optional effect and every scatter prefab, each with a random
 * sideways and upward velocity, a random uniform scale and a random spin. The object is then
 * destroyed, along with any parent set through SetParent.
 */
using UnityEngine;

public class FrozenEnemyControl : MonoBehaviour
{
	public float triggerDistance;
	public GameObject[] scatterObjects;
	public Vector2 minScatterSpeed;
	public Vector2 maxScatterSpeed;
	public float minScatterScale;
	public float maxScatterScale;
	public float minScatterRotation;
	public float maxScatterRotation;
	public GameObject effect;
	GameObject player;
	GameObject parent;
	
	// Use this for initialization
	public void Start() {
		player = GameObject.FindWithTag("Player");
	}
	
	public void SetParent(GameObject go) {
		parent = go;
	}
	
	public void Update () {
		// Comparing squared lengths avoids a square root; a triggerDistance of 3 fires once the
		// squared distance drops below 9.
		if ((player.transform.position - transform.position).sqrMagnitude < triggerDistance * triggerDistance)
		{
			Launch ();
			
			Destroy(gameObject);
			if (parent) {
				Destroy(parent);
			}
		}
	}
	
	public void Launch()
	{
		if (effect) {
			Instantiate(effect, transform.position, Quaternion.identity);
		}
		
		for (int i = 0; i < scatterObjects.Length; i++)
		{
			// Each scatter prefab needs a Rigidbody, because its velocity and spin are set on it
			// directly.
			GameObject go = (GameObject)Instantiate(scatterObjects[i], transform.position, Random.rotation);
			
			Vector3 unitSphere = Random.onUnitSphere;
			unitSphere.x *= Random.Range(minScatterSpeed.x, maxScatterSpeed.x);
			// Taking the absolute value keeps every piece moving upward or level, and zeroing z
			// keeps the debris in the play plane.
			unitSphere.y = Mathf.Abs(unitSphere.y)*Random.Range(minScatterSpeed.y, maxScatterSpeed.y);
			unitSphere.z = 0.0f;
			go.rigidbody.velocity = unitSphere;
			
			float scale = Random.Range(minScatterScale, maxScatterScale);
			go.transform.localScale = Vector3.one*scale;
			
			go.rigidbody.angularVelocity = Random.onUnitSphere*Random.Range(minScatterRotation, maxScatterRotation);
		}
	}
}
