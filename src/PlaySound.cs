/*
 * Plays a clip once through the shared `AudioDirector`, either in 2D or in 3D through the assigned
 * source. It plays at `Start` by default and also on the `ToggleOnOff` and `SetOnOff` calls.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour {
	public AudioClip clip;
	public bool playAs3D;
	public AudioSource source;
	public bool playOnAwake = true;
	
	// Use this for initialization
	void Awake () {
		if (source) {
			// Turns off the source's own autoplay so the clip is started only by this component,
			// through the director.
			source.playOnAwake = false;
		}
	}
	
	void Start () {
		if (playOnAwake) {
			PlayClip ();
		}
	}
	
	public void PlayClip() {
		AudioDirector director = AudioDirector.GetDirector();
		if (director) {
			if (playAs3D) {
				director.PlayOneShot3D(clip, source, true);
			} else {
				director.PlayOneShot(clip, source, true);
			}
		}
	}
	
	void ToggleOnOff () {
		PlayClip ();
	}
	
	void SetOnOff ( bool onOff ) {
		// Only a true value plays the clip. False does nothing.
		if (onOff) {
			PlayClip ();
		}
	}
}
