/*
 * AchievementUnlocker is told when a cockatrice spawns and when the EnemyDeath message arrives.
 * Afterwards only this component is destroyed, so each kill is counted once.
 */
using UnityEngine;

public class CockatriceCounter : MonoBehaviour {
	
	// Use this for initialization
	void Start() {
		AchievementUnlocker unlocker = AchievementUnlocker.Instance;
		unlocker.SpawnedCockatrice();
	}
	
	void EnemyDeath() {
		AchievementUnlocker unlocker = AchievementUnlocker.Instance;
		unlocker.KilledCockatrice();
		Object.Destroy(this);
	}
}
