using UnityEngine;

/*
	This script should be added to the Weapon item and basically has the effect of having the sword and shield
	switch their sounds after Start() is called. We do this to avoid repeats of the same sound.
 */

public class ItemJumbleSounds : MonoBehaviour {
	/// <summary>
	/// Replacement clips are picked at random from this bank, and the same clip may be picked more
	/// than once.
	/// </summary>
	public AudioClip[] soundBank;

	void Start() {

		GameObject player = GameObject.FindWithTag("Player");

		if (player) {
			KnightAnimation knightAnimation = player.GetComponent<KnightAnimation>();
			
			if (knightAnimation) {
				JumbleSounds(knightAnimation.animations);
			}
		}
	}

	public void JumbleSounds(KnightAnimation.AnimationData[]  animations) {
		for (int i = 0; i < animations.Length; i++)
		{
			KnightAnimation.AnimationData data = animations[i];

			// Only one-shot sounds are swapped; looping sounds keep their clip.
			if (data.soundLoops == false) {
				if (data.sound) {
					// An empty soundBank fails here.
					int index = Random.Range(0, soundBank.Length);
					data.sound = soundBank[index];
				}

				if (data.soundAlternate) {
					int index = Random.Range(0, soundBank.Length);
					data.soundAlternate = soundBank[index];
				}
			}
		}
	}
}
