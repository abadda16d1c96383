/*
 * Advances this object's default animation by real time since startup, so it keeps playing when
 * `Time.timeScale` is zero.
 */
using UnityEngine;

public class RealTimeAnimator : MonoBehaviour {
	private float startTime = -1.0f;
	
	// Update is called once per frame
	void Update () {
		float timeNow = Time.realtimeSinceStartup;
		if (startTime < 0)
		{
			// The first frame only records the start time. From then on, the clip's time is the
			// real time elapsed since that frame.
			startTime = timeNow;
		}
		else
		{
			float animationTime = timeNow - startTime;
			animation[animation.clip.name].time = animationTime;
		}
	}
}
