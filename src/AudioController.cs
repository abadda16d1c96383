using UnityEngine;
using System.Collections; 

public class AudioController : MonoBehaviour
{
	public AudioSource source;                                 // reference to the audiosource
	public float fadeSpeed = 1;                                 // the speed to fade in or out
	public bool fake3Dsound = true;			
	
	private float currentVolume;
	private bool fading;
	private AudioDirector audioDirector;
	private bool soundOff;
	private float maxVolume;
	
	public void Awake( )
	{
		// Volume at Awake decides whether the first fade starts or stops the sound.
		this.currentVolume = this.source.volume;
	}
	
	private void Start()
	{
		this.audioDirector = AudioDirector.GetDirector();
		
		if (this.audioDirector && this.source.loop)
		{
			// A looping source plays only while the director finds it closest, so it is stopped
			// until then.
			this.audioDirector.RegisterLooping( this.source.clip, this.source );			
		
			this.source.Stop();	
		}

		this.maxVolume = this.source.volume;
		
		// Loops driven by the faked 3D sound get no engine panning and start silent; LateUpdate
		// sets the real volume each frame.
		if (this.fake3Dsound && this.source.loop)
		{
			this.source.panLevel = 0f;
			this.source.volume = 0f;
		}
		
		this.fading = false;
		this.soundOff = false;
	}
	
	private void SynchronizePlayback()
	{
		if (InventoryManager.Instance.GetSoundOn())
		{						
			if (this.source.loop)
			{
				// Only the nearest source for a clip plays; the others stop but keep its playback
				// time, so one that becomes closest resumes in step.
				AudioSource closest = this.audioDirector.GetClosestSource( this.source.clip );
			
				if ( closest != this.source )
				{
					this.source.Stop();
					if (closest)
					{
						this.source.time = closest.time;
					}
				} 
				else if ( !this.source.isPlaying )					
				{
					this.source.Play();
				}
			}
		}	
		else if ( this.source.isPlaying ) 
				this.source.Stop( );
	}
				
	
	private void LateUpdate()
	{
		if (!this.soundOff)
		{
			if (!this.fading)
				SynchronizePlayback();
			
			// Skipped while fading so the fade, not the distance, sets the volume.
			if (!this.fading && this.fake3Dsound && this.source.isPlaying)
					this.audioDirector.Fake3DSound( this.source, this.transform.position, maxVolume );
		}
	}
	
	public void FadeOut()
	{
		if (currentVolume != 0.0)
			StartCoroutine( AdjustVolume( -1 ) );
	}
	
	public void FadeIn( )
	{
		if (currentVolume != 1)
			StartCoroutine( AdjustVolume( 1 ) );
	}
	
	/// <summary>
	/// Used to smoothly adjust the fade rate of the audio
	/// </summary>
	private IEnumerator AdjustVolume(int direction)
	{
		// Runs for fadeSpeed seconds, moving 1/fadeSpeed of full volume per second in direction
		// (1 in, -1 out), and ends at full volume or 0; fading out with fadeSpeed 2 from volume 1,
		// volume is 0.5 after one second.
		float startTime = Time.time;
		
		this.fading = true;
		
		if (this.currentVolume == 0)
		{
			if (this.source.loop)
			{
				this.audioDirector.RegisterLooping( this.source.clip, this.source );
			}
			else
			{
				this.source.Play();
			}
		}
		
		this.soundOff = false;
		
		while( Time.time < startTime + fadeSpeed)
		{
			currentVolume = Mathf.Clamp01(currentVolume + direction * Time.deltaTime/fadeSpeed);
			
			this.source.volume = currentVolume;
			
			yield return null;
		
			SynchronizePlayback();
		}
		
		this.currentVolume = direction > 0 ? 1 : 0;
		this.source.volume = this.currentVolume;
		
		// Once a fade out ends, LateUpdate stops touching this source.
		this.soundOff= this.currentVolume == 0;
		this.fading = false;
		
		if (this.currentVolume == 0)
		{
			this.source.Stop();
			if (this.source.loop)
				this.audioDirector.UnregisterLooping( this.source.clip, this.source );
		}
	}
}
