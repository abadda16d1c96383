/*
 * Unlocks an achievement whenever any collider enters this object's trigger.
 */
using UnityEngine;

public class FireAchievement : MonoBehaviour {
    // Trigger achievement
	void OnTriggerEnter () 
    {
        AchievementUnlocker.Instance.UnlockDavyJonesLocker();
	}
}
