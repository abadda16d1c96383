/*
 * Plays ambient sound on this object's AudioSource in one of two modes: it either loops the first
 * clip while sound is on, or plays a random clip as a one-shot through the AudioDirector after
 * each random delay.
 */
using UnityEngine;

public class AmbientAudioPlayer : MonoBehaviour {
	public AudioClip[] clips;
	public float minDelayBetweenClips;
	public float maxDelayBetweenClips;
	public bool treatAs3D;
	public bool loop;

	private AudioDirector audioDirector;
	/// <summary>
	/// This starts at zero, so the first one-shot plays as soon as Time.time passes zero.
	/// </summary>
	private float nextClipTime;
	
	private void Awake()
	{
		if (loop)
		{
			this.audio.loop = true;
			this.audio.clip = clips[0];
		}
	}
	
	private void Start()
	{
		audioDirector = AudioDirector.GetDirector();
	}
	
	private void Update()
	{
		if (!loop && Time.time > nextClipTime)
		{
            AudioClip clip = clips[Random.Range(0, clips.Length)];
			if (audioDirector && this.audio && clip)
			{
				if (treatAs3D)
					audioDirector.PlayOneShot3D(clip, this.audio, true);
				else
					audioDirector.PlayOneShot(clip, this.audio, true);
			}
			
			nextClipTime = Time.time + Random.Range(minDelayBetweenClips, maxDelayBetweenClips);
		}
		else if (loop)
		{
			// This is checked every frame, so turning sound on or off starts or stops the loop.
			if (InventoryManager.Instance.GetSoundOn() && !this.audio.isPlaying)
				this.audio.Play();
			else if (!InventoryManager.Instance.GetSoundOn() && this.audio.isPlaying)
				this.audio.Stop();
		}
	}
}
