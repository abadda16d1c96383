/*
 * Crossfades between two looping sources: channel1IsMain decides which is main and which
 * alternate, so a swap moves no audio. Each frame Update raises the main level toward 1 and lowers
 * the alternate toward 0, stopping and clearing it there. PlayLooping and EndLooping only load
 * clips, start or stop sources, swap roles and set starting levels, leaving fades to Update.
 */
using UnityEngine;

public class AudioMixer : MonoBehaviour 
{
	public AudioSource loopingChannel1;
	public AudioSource loopingChannel2;

	public float collapseTimeTolerance = 0.1f;
	public float fadeSpeed = 0.5f;

	/// <summary>
	/// Taken in Start from loopingChannel1's volume; every applied volume is a 0 to 1 level times
	/// this, so both sources share that ceiling.
	/// </summary>
	private float maxVolume = 1.0f;
	private bool channel1IsMain;
	/// <summary>
	/// Levels kept per physical source, not per role; the main and alternate helpers pick one
	/// through channel1IsMain.
	/// </summary>
	private float channel1Volume;
	private float channel2Volume;
	private bool paused;
	
	/// <summary>
	/// realtimeSinceStartup keeps fades moving even when Time.timeScale is zero.
	/// </summary>
	private float lastRealTime;
	private bool channel1Paused;
	private bool channel2Paused;
	
	public enum PlayMode
	{
		Fade = 0,
		Immediate = 1,
	};
	
	private void Start()
	{
		this.channel1IsMain = true;
		this.loopingChannel1.loop = true;
		this.loopingChannel2.loop = true;
		this.maxVolume = this.loopingChannel1.volume;		
		
		this.channel1Volume = 0;
		this.channel2Volume = 0;
	}
	
	private void Update()
	{
		if (!InventoryManager.Instance.GetSoundOn())
		{
			StopMainChannel();
			StopAlternateChannel();
			return;
		}
		
		float delta = Time.realtimeSinceStartup - lastRealTime;
		lastRealTime = Time.realtimeSinceStartup;
		
		AudioSource mainChannel = this.GetMainLoopChannel();
		float mainChannelVolume = GetMainChannelVolume();
		
		if (mainChannel.isPlaying && mainChannelVolume<1)
		{
			// A full fade lasts fadeSpeed seconds: with fadeSpeed 0.5 and a 0.1 second frame, the
			// level rises 0.2 per frame and is capped at 1.
			mainChannelVolume = Mathf.Min( mainChannelVolume + delta/fadeSpeed, 1);
			SetMainLoopChannelVolume( mainChannelVolume );
		}
		
		AudioSource alternateChannel = this.GetAlternateLoopChannel();
		float alternateChannelVolume = this.GetAlternateChannelVolume();
		
		if (alternateChannel.isPlaying && alternateChannelVolume>0)
		{
			alternateChannelVolume = Mathf.Max( alternateChannelVolume - delta/fadeSpeed, 0);
			
			if (alternateChannelVolume==0)
			{
				alternateChannel.Stop();	
				alternateChannel.clip=null;
			}
			
			SetAlternateLoopChannelVolume( alternateChannelVolume );
		}
	}
	
	public void PlayLooping( AudioClip clip, PlayMode mode )
	{
		if (!InventoryManager.Instance.GetSoundOn())
		{			
			return;
		}
			
		if (mode == PlayMode.Immediate)
		{
			AudioSource mainChannel = GetMainLoopChannel();
			
			if (mainChannel.clip!=clip)
			{
				mainChannel.clip=clip;
				SetMainLoopChannelVolume(1);
				mainChannel.Play();
			}
			else if (!mainChannel.isPlaying)
			{
				mainChannel.Play();
				SetMainLoopChannelVolume(1);
			}
		}
		else if (mode == PlayMode.Fade)
		{
			AudioSource mainChannel = GetMainLoopChannel();
			AudioSource alternateChannel = GetAlternateLoopChannel();
			
			if (mainChannel.clip!=clip)
			{
				// The clip is still fading out on the alternate source, so making it main lets
				// Update fade it back up from its current level without restarting.
				if ( alternateChannel.clip == clip && this.GetAlternateChannelVolume()<1)
				{
					// already fading this one in, use it all the way
					if (!alternateChannel.isPlaying)
						alternateChannel.Play();
					
					SwapChannels();
				}	
				else
				{
					// After the swap the new clip is main at level 0 and the old main becomes
					// alternate at its current level, so Update crossfades the two.
					alternateChannel.clip = clip;
					alternateChannel.Play();
					
					SwapChannels();	

					// note: this fade-in relies on Update fading the channels all the time
					SetMainLoopChannelVolume( 0 );
				}
			}
		}
	}
	
	public void EndLooping( PlayMode mode )
	{
		if (mode == PlayMode.Immediate)
		{
			StopMainChannel();
		}
		else if ( mode == PlayMode.Fade )
		{
			// Making the main source alternate lets Update fade it out from its current level and
			// stop it at 0.
			StopAlternateChannel();
			SetAlternateLoopChannelVolume(0);
			SwapChannels();
		}
	}
	
	private void SwapChannels()
	{
		this.channel1IsMain=!channel1IsMain;
	}
	
	private AudioSource GetMainLoopChannel( )
	{
		AudioSource ret = loopingChannel1;
		
		if (!channel1IsMain)
			ret = loopingChannel2;
		
		return ret;
	}
	
	private AudioSource GetAlternateLoopChannel( )
	{
		AudioSource ret = loopingChannel2;
		
		if (!channel1IsMain)
			ret = loopingChannel1;
		
		return ret;
	}
	
	private void StopMainChannel()
	{
		GetMainLoopChannel().Stop();
		GetMainLoopChannel().clip=null;
	}
	
	private void StopAlternateChannel()
	{
		GetAlternateLoopChannel().Stop();
		GetAlternateLoopChannel().clip=null;
	}

	
	private void SetMainLoopChannelVolume( float volume )
	{
		if (!channel1IsMain)
		{
			this.channel2Volume = volume;
			loopingChannel2.volume=volume*maxVolume;
		}
		else
		{
			this.channel1Volume = volume;
			loopingChannel1.volume=volume*maxVolume;
		}
	}
	
	private void SetAlternateLoopChannelVolume( float volume )
	{
		if (!channel1IsMain)
		{
			this.channel1Volume = volume;
			loopingChannel1.volume=volume*maxVolume;
		}
		else
		{
			this.channel2Volume = volume;
			loopingChannel2.volume=volume*maxVolume;
		}
	}	
	
	private float GetMainChannelVolume()
	{
		float ret = channel1Volume;
		
		if (!channel1IsMain)
			ret = channel2Volume;
		
		return ret;
	}

	private float GetAlternateChannelVolume()
	{
		float ret = channel2Volume;
		
		if (!channel1IsMain)
			ret = channel1Volume;
		
		return ret;
	}	
	
	public void Pause( )
	{
		// Guards the remembered state: a second Pause would record both paused sources as not
		// playing.
		if ( !paused )
		{
			paused = true;
			
			channel1Paused = loopingChannel1.isPlaying;
			if ( channel1Paused )
				loopingChannel1.Pause();
			
			channel2Paused = loopingChannel2.isPlaying;
			if (channel2Paused)
				loopingChannel2.Pause();
		}
	}
	
	public void Resume( )
	{
		if (paused)
		{
			paused = false;
			
			if (channel1Paused)
				loopingChannel1.Play();
			
			if (channel2Paused)
				loopingChannel2.Play();				
			
			channel2Paused=false;
			channel1Paused=false;
		}
	}
}
