using UnityEngine;
 
public class PersistentObject : MonoBehaviour
{
	// Will be called when our script is first loaded.
	void Awake() 
	{ 
		// Do not destroy this object when we load a new scene.
    	GameObject.DontDestroyOnLoad(gameObject);
	}
}
