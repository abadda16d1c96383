using UnityEngine;
using System;

/// <summary>
/// Plays the animation, sound and spawn of the entry that matches the knight's movement style and
/// attack, whenever that entry changes. Looping sounds go through the player's AudioMixer, others
/// through the AudioDirector, and the Recorder, when set, is told of each sound, spawn and loop end.
/// </summary>
public class KnightAnimation : MonoBehaviour
{
	[Serializable]
	public class AnimationData
	{
		// Name of the animation state in animator
		public string name;
		public KnightMotion.MovementStyle style;
		// An entry with None also stands for any attack that has no entry of its own
		public KnightMotion.AttackType attack;
		// When both sounds are set, each play picks one of them at random
		public AudioClip sound;
		public AudioClip soundAlternate;
		public bool soundLoops;
		// Spawned at the knight when the animation starts
		public GameObject spawn;
	}

	public Animation animator;
	public AnimationData[] animations;

	private KeyRecorder recorder;
	private KnightMotion motion;
	private AudioMixer mixer;
	private AnimationData current;

	public KeyRecorder Recorder
	{
		get { return recorder; }
		set { recorder = value; }
	}

	void Start()
	{
		motion = GetComponent<KnightMotion>();
		mixer = GetComponent<AudioMixer>();
	}

	void Update()
	{
		AnimationData next = Find(motion.Attack);
		if (next == null)
		{
			next = Find(KnightMotion.AttackType.None);
		}
		if (next != null && next != current)
		{
			Play(next);
		}
	}

	AnimationData Find(KnightMotion.AttackType attack)
	{
		foreach (AnimationData data in animations)
		{
			if (data.style == motion.Style && data.attack == attack)
			{
				return data;
			}
		}
		return null;
	}

	void Play(AnimationData data)
	{
		if (current != null && current.soundLoops && !data.soundLoops)
		{
			mixer.EndLooping(AudioMixer.PlayMode.Fade);
			if (recorder)
			{
				recorder.RecordLoopEnd();
			}
		}
		current = data;
		animator.Play(data.name);

		AudioClip clip = data.sound;
		if (data.soundAlternate && (!clip || UnityEngine.Random.value < 0.5f))
		{
			clip = data.soundAlternate;
		}
		if (clip)
		{
			if (data.soundLoops)
			{
				mixer.PlayLooping(clip, AudioMixer.PlayMode.Fade);
			}
			else
			{
				AudioDirector.GetDirector().PlayOneShot(clip, true);
			}
			if (recorder)
			{
				recorder.RecordAudio(clip, data.soundLoops);
			}
		}

		if (data.spawn)
		{
			Instantiate(data.spawn, transform.position, Quaternion.identity);
			// The prefab is recorded, as the recorder matches spawns by name
			if (recorder)
			{
				recorder.RecordSpawn(data.spawn, transform.position);
			}
		}
	}
}
