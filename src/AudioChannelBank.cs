using UnityEngine;
using System.Collections.Generic;

public class AudioChannelBank: MonoBehaviour
{
	public int channelCount;
	private AudioDirector director;
	private bool soundEnabled = true;
	
	/// <summary>
	/// Kept in least-to-most recently used order, so the first match when scanning is the oldest
	/// channel.
	/// </summary>
	List<ChannelRecord> recentlyUsedChannels = new List<ChannelRecord>();
	List<ChannelRecord> channelsIn3D = new List<ChannelRecord>();
	
	ChannelRecord[] channels;
	
	private class ChannelRecord
	{
		public AudioSource channel;
		public Vector3 position;
		public float maxVolume;
		public bool fake3D;
		public bool wasPlayingBeforePause;
	}
	
	public AudioDirector Director
	{
		set
		{
			this.director = value;
		}
	}

	void Awake( )
	{
		// channelCount is read here, so changing it after Awake does not resize the pool.
		this.channels = new ChannelRecord[channelCount];

		for (int i=0; i<channelCount; i++)
		{
			this.channels[i] = new ChannelRecord();
			this.channels[i].channel = this.gameObject.AddComponent<AudioSource>();
			this.channels[i].channel.playOnAwake = false;
			this.channels[i].channel.loop = false;
			recentlyUsedChannels.Add(this.channels[i]);
		}
	}
	
	/// <summary>
	/// Returns null when every channel is busy and none has a priority value above maxPriority; the
	/// caller then drops the sound.
	/// </summary>
	private ChannelRecord findFreeChannel( int maxPriority )
	{
		ChannelRecord selectedChannel=null;
		
		// find a channel that's not currently being used, if one exists
		for (int i=0; i<recentlyUsedChannels.Count; i++)
		{
			ChannelRecord c = recentlyUsedChannels[i];
			if ( !c.channel.isPlaying )
			{
				selectedChannel=c;
				break;
			}
		}
		
		// if all channels are currently being used, select least recently used one with lower
		//  priority
		if (selectedChannel==null)
		{
			for (int i=0; i<recentlyUsedChannels.Count; i++)
			{
				ChannelRecord c = recentlyUsedChannels[i];
				// Only a strictly higher priority value, a less important sound, can be taken
				// over, so a sound never replaces one with an equal value.
				if ( c.channel.priority > maxPriority )
				{
					selectedChannel=c;
					break;
				}
			}
		}

		return selectedChannel;
	}
		
	void PlayOnChannel( AudioClip clip, ChannelRecord channel, float volume, int priority )
	{
		// Moving the channel to the end marks it most recently used, so it is the last one taken
		// over.
		recentlyUsedChannels.Remove(channel);
		recentlyUsedChannels.Add(channel);
		
		channel.fake3D = false;
		channel.maxVolume=volume;
		channel.position=Vector3.zero;
		// Set to true so that a toggle straight after playing resumes this sound.
		channel.wasPlayingBeforePause = true;
		
		AudioSource source = channel.channel;
		
		source.volume = volume;
		source.pan = 0;
		source.priority = priority;
		source.clip = clip;
		
		source.Play();
	}
	
	void SetAs3D( ChannelRecord channel, Vector3 position, float minDistance, float maxDistance )
	{
		channel.fake3D = true;
		channel.position = position;
		
		// Stop playing the sound for a second to put it back at start, in case it just finished
		//  a 2d sound.  That would stop the 3d sound early by mistake.
		AudioSource source = channel.channel;
		source.Stop();
		source.minDistance = minDistance;
		source.maxDistance = maxDistance;
		source.Play();
			
		// Finished channels are removed from this list by Update, not here.
		channelsIn3D.Add(channel);				
	}
			
	public void PlayOneShot(AudioClip clip, float volume, int priority )
	{
		ChannelRecord channel = findFreeChannel(priority);

		if ( channel != null )
			PlayOnChannel( clip, channel, volume, priority );
	}
	
	public void PlayOneShot3D(AudioClip clip, float volume, int priority, Vector3 position,
		float minDistance, float maxDistance )
	{
		ChannelRecord channel = findFreeChannel(priority);

		if ( channel != null )
		{
			PlayOnChannel(clip, channel, volume, priority );
			
			SetAs3D(channel, position, minDistance, maxDistance );
		}
	}
	
	void Update( )
	{
		if( !this.soundEnabled )
			return;

		// Counts down because a finished entry is overwritten by the last one before the last is
		// removed, which keeps the removal cheap without skipping any entry.
		for (int i=channelsIn3D.Count-1; i>=0; i-- )
		{
			if (channelsIn3D[i].channel.isPlaying && channelsIn3D[i].fake3D)
				this.director.Fake3DSound( channelsIn3D[i].channel, channelsIn3D[i].position, 
				                           channelsIn3D[i].maxVolume);
			else
			{
				channelsIn3D[i] = channelsIn3D[channelsIn3D.Count-1];
				channelsIn3D.RemoveAt(channelsIn3D.Count-1);
			}
		}
	}
	
	public void ToggleSound( bool enabled )
	{
		this.soundEnabled = enabled;
		
		if (!enabled)
		{
			// Records which channels were playing first, so turning sound back on restarts only
			// those and not channels that had already finished.
			for (int i=0; i<this.channelCount; i++)
			{
				channels[i].wasPlayingBeforePause = channels[i].channel.isPlaying;
				channels[i].channel.Pause();
			}
		}
		else
		{
			for (int i=0; i<this.channelCount; i++)
				if (channels[i].wasPlayingBeforePause)
					channels[i].channel.Play();
		}
	}
}
