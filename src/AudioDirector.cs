using System;
using UnityEngine;
using System.Collections; 
using System.Collections.Generic;

/// <summary>
/// The Audio Director, which is used to manage all audio in the scene and make
/// the synchronized looping sounds happen. It does this by synchronizing the playback
/// sources across all collections and finding the closest sound to the listener at any
/// given point in time. 
/// </summary>
public class AudioDirector : MonoBehaviour 
{
	private GameObject listener;
	public AudioChannelBank audioBank;
	/// <summary>
	/// Seconds within which a repeat play of the same clip is dropped; 0.1 means a second play 0.05
	/// s later is ignored.
	/// </summary>
	public float collapseTimeTolerance = 0.1f;
	
	private Dictionary<AudioClip,float> lastPlayedTime = new Dictionary<AudioClip,float>();
	private Dictionary<AudioClip,ArrayList> registeredSources = new Dictionary<AudioClip,ArrayList>();
	private Dictionary<AudioClip,AudioSource> currentClosest = new Dictionary<AudioClip,AudioSource>();
	private bool soundEnabled = true;
	
	void Start()
	{
		listener = GameObject.FindWithTag("Player");
		
		audioBank.Director=this;
		
		this.soundEnabled = InventoryManager.Instance.GetSoundOn();
	}
	
	void Update()
	{
		foreach( KeyValuePair<AudioClip,ArrayList> pair in registeredSources )
		{
			// keep track of which one of these sources should be playing in terms of whether it's
			// the closest global instance
			AudioSource closest = null;
			// Compared as squared distances to avoid a square root; maxDistance is squared to
			// match.
			float currentClosestDistance = 0;
			
			for (int i=pair.Value.Count, j=0; j<i; j++)
			{
				AudioSource source = (AudioSource)pair.Value[j];
				
				float distance = (source.transform.position - listener.transform.position).sqrMagnitude;
				
				if (distance < (source.maxDistance * source.maxDistance) )
				{
					if (closest == null || distance < currentClosestDistance)
					{
						closest = source;
						currentClosestDistance = distance; 
					}
				}
			}
			
			// Stored as null when no source is within range, so every controller for the clip
			// stays stopped.
			currentClosest[pair.Key] = closest;			
		}
	}
	
	// retrieve the director scripting object
	public static AudioDirector GetDirector()
	{
		AudioDirector ret = null;
		
		// Looks the director up by object name, so the object must be called exactly "Audio
		// Director"; returns null otherwise.
		GameObject director = GameObject.Find("Audio Director");
		
		if (director)
		{
			ret = director.GetComponent<AudioDirector>();
		}
		
		return ret;
	}
	
		
	private bool validToPlay(AudioClip clip, bool collapse)
	{
		bool valid = true;
		
		if (this.soundEnabled==false)
			valid = false;
		
		if (collapse)
		{
			float lastPlayedTime;
			
			// The time is recorded only when a sound actually plays, so dropped repeats do not
			// push the window forward.
			if (this.lastPlayedTime.TryGetValue(clip, out lastPlayedTime) && 
			    Time.time - lastPlayedTime < this.collapseTimeTolerance)
			{
				valid = false;
			}
		}
		
		return valid;
	}
	
	public void PlayOneShot(AudioClip clip, bool collapse )
	{
		bool valid = validToPlay( clip, collapse );
		
		if (valid)
		{
			// Plays at full volume with priority 128, taking over only channels whose priority
			// value is above 128.
			audioBank.PlayOneShot( clip, 1, 128 );		

			lastPlayedTime[clip] = Time.time;
		}
	}
	
	public void PlayOneShot(AudioClip clip, AudioSource source , bool collapse )
	{
		bool valid = validToPlay( clip, collapse );
		
		if (valid)
		{
			audioBank.PlayOneShot( clip, source.volume, source.priority );			

			lastPlayedTime[clip] = Time.time;
		}
	}
	
	public void PlayOneShot3D(AudioClip clip, AudioSource source, bool collapse )
	{
		bool valid = validToPlay( clip, collapse );
	
		if ( valid )
		{
			audioBank.PlayOneShot3D( clip, source.volume, source.priority, source.transform.position, 
				source.minDistance, source.maxDistance );
			
			lastPlayedTime[clip] = Time.time;	
		}
	}
	
	public AudioSource GetClosestSource( AudioClip clip )
	{
		AudioSource closest = null;
		
		currentClosest.TryGetValue(clip, out closest);

		return closest;
	}
	
	public void RegisterLooping( AudioClip clip, AudioSource obj )
	{
		if (!registeredSources.ContainsKey(clip))
		{
			registeredSources[clip]=new ArrayList();
		}
		
		ArrayList sources = registeredSources[clip];
		
		if (!sources.Contains(obj))
			sources.Add(obj);
	}
	
	public void UnregisterLooping( AudioClip clip, AudioSource obj )
	{
		ArrayList audioSources;
		
		if (registeredSources.TryGetValue(clip, out audioSources))
		{
			audioSources.Remove(obj);
		}
	}
	
	/// <summary>
	/// Fakes 3D sound by hand: full volume inside minDistance, falling linearly to 0 at
	/// maxDistance. With min 2, max 10 and distance 6, volume is 0.5 and pan 0.5.
	/// </summary>
	public void Fake3DSound( AudioSource source, Vector3 position, float maxVolume )
	{
		Vector3 distance = position - listener.transform.position;
		float distanceSq = (distance).sqrMagnitude;
		
		if ( distanceSq < source.maxDistance * source.maxDistance )
		{
			// the sound is close enough to matter
			
			float actualDistance = Mathf.Sqrt(distanceSq);
			
			float volume = 1;
			if (actualDistance > source.minDistance)
			{
				float maxFalloffDistance = source.maxDistance-source.minDistance;
				volume = 1-((actualDistance-source.minDistance)/maxFalloffDistance);
			}
			
			// Quieter sounds are panned harder; a sound at the listener's x is centred, and one to
			// the left gets negative pan.
			float pan = 1-volume;
			
			if (position.x < listener.transform.position.x)
				pan = -pan;
			
			source.volume=volume*maxVolume;
			source.pan = pan;
		}
		else
			source.volume=0;
	}
	
	public void ToggleSound(  )
	{
		this.soundEnabled = InventoryManager.Instance.GetSoundOn();
		
		this.audioBank.ToggleSound(soundEnabled);
	}
}
