/*
 * Runs the generator's recycle-and-extend step whenever anything enters this trigger.
 */
using UnityEngine;

public class RandomLevelRecycler : MonoBehaviour
{
	public RandomLevelGenerator levelGenerator;
	
	public void OnTriggerEnter() {
		levelGenerator.BuildAndRecycle();
	}
}
