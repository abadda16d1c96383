// Compile-only skeleton; the knight issue fills it.
using UnityEngine;

public class KnightAnimation : MonoBehaviour
{
	public class AnimationData { public AudioClip sound, soundAlternate; public bool soundLoops; }
	public AnimationData[] animations;
	public KeyRecorder Recorder;
}
