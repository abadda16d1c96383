/*
 * Picks a music clip name by scene index, loads it from Resources and loops it through the mixer.
 * EndMusic decides whether a scene change fades out the current loop. LoadMusic must run before
 * StartMusic, which plays the clip it stored. StartMusic and ResumeMusic do nothing while
 * musicEnabled is false. ToggleSound syncs that flag with the inventory sound setting.
 */
using UnityEngine;

public class MusicController : MonoBehaviour
{
	public AudioMixer mixer;

	public string menuMusic;

	public string storeMusic;

	public string cardMusic;

	public string world1Music;

	public string world2Music;

	public string world3Music;

	public string world4Music;

	public string bossMusic;

	public string underwaterMusic;

	public AudioClip victoryMusic;

	public bool musicEnabled;

	AudioClip music;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	/// <summary>
	/// Fades only when the music category changes: front-end versus level scenes, boss versus
	/// non-boss scenes, or a front-end move touching the Store or scene 4. Two non-boss levels in
	/// different worlds therefore keep the current loop playing.
	/// </summary>
	public void EndMusic(int fromLevel, int toLevel)
	{
		if (fromLevel != toLevel)
		{
			bool afterStartLevel = (fromLevel < (int)Constants.Scene.FirstLevel);
			bool toStartLevel = (toLevel < (int)Constants.Scene.FirstLevel);
			
			bool afterBossLevel = GameProgression.Instance.IsBossLevel(fromLevel);
			bool toBossLevel = GameProgression.Instance.IsBossLevel(toLevel);
			
			bool switchedMusic = (afterStartLevel != toStartLevel) || (afterBossLevel != toBossLevel);
			
			if (afterStartLevel && toStartLevel)
			{
				if (fromLevel == (int)Constants.Scene.Store || toLevel == (int)Constants.Scene.Store)	// store
				{
					switchedMusic = true;
				}
				else if (fromLevel == 4 || toLevel == 4)	// card
				{
					switchedMusic = true;
				}
			}
			
			if (switchedMusic)
			{
				mixer.EndLooping(AudioMixer.PlayMode.Fade);
			}
		}
	}
	
	public void LoadMusic(int level)
	{
		string musicClip = menuMusic;

			// Checked in order: front-end scenes, then scenes 17 and 48, then boss or knightmare
			// levels, then the world of the level.
			if (level < (int)Constants.Scene.FirstLevel)
			{
				if (level == (int)Constants.Scene.Store)
				{
					musicClip = storeMusic;
				}
				else if (level == 4)
				{
					musicClip = cardMusic;
				}
				else
				{
					musicClip = menuMusic;
				}
			}
			else if (level == 17 || level == 48)
			{
				musicClip = underwaterMusic;
			}	
			else if (GameProgression.Instance.IsBossLevel(level) || GameProgression.Instance.IsKnightmareLevel(level))
			{
				musicClip = bossMusic;
			}
			else 
			{
				// The world comes from the level's offset past FirstLevel. An unknown world is
				// logged and keeps menuMusic.
				int adjustedLevel = level - (int)Constants.Scene.FirstLevel;
				
				int world = GameProgression.Instance.GetLevelWorld(adjustedLevel);
				switch (world)
				{
				case 0:
					musicClip = world1Music;
					break;
				case 1:
					musicClip = world2Music;
					break;
				case 2:
					musicClip = world3Music;
					break;
				case 3:
					musicClip = world4Music;
					break;
				default:
					Logger.Log("Level index " + level + " is from unknown world " + world);
					break;
				}
			}
		
		// The loaded clip is kept for StartMusic. A failed load leaves it null.
		music = Resources.Load(musicClip, typeof(AudioClip)) as AudioClip;
	}
	
	public void StartMusic()
	{
		if (musicEnabled)
		{
			mixer.PlayLooping(music, AudioMixer.PlayMode.Immediate);
		}
	}
	
	public void StopMusic()
	{
		mixer.EndLooping(AudioMixer.PlayMode.Fade);
	}
	
	public void PauseMusic()
	{
		mixer.Pause();
	}
	
	public void ResumeMusic()
	{
		if (musicEnabled)
		{
			mixer.Resume();
		}
	}
	
	public void PlayVictory()
	{
		// The loop is cut immediately, not faded. The one-shot plays only if a director exists.
		mixer.EndLooping(AudioMixer.PlayMode.Immediate);
		AudioDirector director = AudioDirector.GetDirector();
		if (director)
		{
		    director.PlayOneShot(victoryMusic, false);
		}
	}
	
	public void ToggleSound()
	{
		InventoryManager im = InventoryManager.Instance;
		bool oldMusicEnabled = musicEnabled;
		musicEnabled = im.GetSoundOn();
		// Music starts or stops only when the setting actually changed.
		if (musicEnabled && !oldMusicEnabled)
		{
			StartMusic();
		}
		else if (!musicEnabled && oldMusicEnabled)
		{
			StopMusic();
		}
	}
}
