using UnityEngine;

public class EffectSpawn : MonoBehaviour
{
	public GameObject effectToSpawn;
	
	// Spawns a visual effect at the position of collision
	void OnTriggerEnter(Collider hit)
	{
		if(effectToSpawn)
		{
			GameObject effect = Instantiate (effectToSpawn) as GameObject;
			// Places the effect on this trigger's bounds at the point nearest the entering
			// object's center.
			effect.transform.position = this.collider.ClosestPointOnBounds(hit.transform.position);
		}
	}
}
