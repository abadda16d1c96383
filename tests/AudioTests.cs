/*
 * Exercises the game's audio components inside the simulated engine, asserting which clips play
 * and their volume, pan and playback time. The constructor builds a listener tagged Player at the
 * origin and an audio director whose bank holds two channels, then steps once. Most tests read the
 * director's channels back through Channels and Playing. The static helpers Make, Src and Director
 * are internal and are reused by other test classes. Objects are built inactive and activated
 * after setup, so each component's fields are filled before it wakes.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioTests : GameTest
{
	readonly GameObject player, dirObj;
	readonly AudioDirector director;

	public AudioTests()
	{
		player = new GameObject("Knight") { tag = "Player" };
		// dirObj is kept because the bank's channels are read back as the AudioSource components
		// on that object.
		director = (dirObj = Director()).GetComponent<AudioDirector>();
		// One step lets the new components start before any test calls them.
		Engine.Step();
	}

	internal static GameObject Director() => Make("Audio Director", 0, g =>
	{
		var bank = g.AddComponent<AudioChannelBank>();
		// With two channels, a third simultaneous one-shot has to compete by priority.
		bank.channelCount = 2;
		g.AddComponent<AudioDirector>().audioBank = bank;
	});

	internal static GameObject Make(string name, float x, Action<GameObject> build)
	{
		var g = new GameObject(name);
		g.transform.position = new Vector3(x, 0, 0);
		// Components added to an inactive object do not wake until SetActive(true), which comes
		// after build has set their fields.
		g.SetActive(false);
		build(g);
		g.SetActive(true);
		return g;
	}

	internal static AudioSource Src(GameObject g, AudioClip clip = null, int priority = 128)
	{
		var s = g.AddComponent<AudioSource>();
		s.clip = clip;
		s.priority = priority;
		// These defaults feed the expected numbers below: volume 0.8, full volume inside 2 units
		// and silence beyond 10.
		s.volume = 0.8f;
		s.minDistance = 2;
		s.maxDistance = 10;
		return s;
	}

	static AudioMixer Mixer(GameObject g)
	{
		var m = g.AddComponent<AudioMixer>();
		m.loopingChannel1 = Src(g);
		m.loopingChannel2 = Src(g);
		return m;
	}

	AudioSource[] Channels => dirObj.GetComponents<AudioSource>();
	/// <summary>
	/// Joins the names of playing channels in component order, so a name's place in the string is
	/// its channel index; the result is empty when nothing plays.
	/// </summary>
	string Playing => string.Join(",", Channels.Where(c => c.isPlaying).Select(c => c.clip.name));
	static void Sound(bool on) => InventoryManager.Instance.SetSoundOn(on);

	[Fact]
	public void BankTakesOverByPriorityAndPausesOnToggle()
	{
		AudioClip a = new AudioClip("a", 1), b = new AudioClip("b", 1);
		director.PlayOneShot(a, false);
		director.PlayOneShot(b, false);
		// Both channels are busy with sounds of equal priority, so c is dropped.
		director.PlayOneShot(new AudioClip("c", 1), false);
		Assert.Equal("a,b", Playing);
		// Priority 200 ranks below the sounds already playing, so e is dropped; 50 ranks above
		// them and takes channel 0 from a.
		director.PlayOneShot(new AudioClip("e", 1), Src(player, null, 200), false);
		Assert.Equal("a,b", Playing);
		director.PlayOneShot(new AudioClip("d", 1), Src(player, null, 50), false);
		Assert.Equal("d,b", Playing);
		Engine.Run(0.5f);
		// The toggle reads the sound setting and pauses both channels with 0.5 s of their 1 s
		// clips left; a one-shot requested while sound is off does not start.
		Sound(false);
		director.ToggleSound();
		director.PlayOneShot(a, false);
		Engine.Run(2);
		Assert.Equal("", Playing);
		Sound(true);
		director.ToggleSound();
		// Paused time did not count: after resuming, the remaining 0.5 s outlasts a 0.4 s run but
		// not a further 0.2 s.
		Engine.Run(0.4f);
		Assert.Equal("d,b", Playing);
		Engine.Run(0.2f);
		Assert.Equal("", Playing);
	}

	[Theory]
	[InlineData(-6, 0.4f, -0.5f)]
	[InlineData(6, 0.4f, 0.5f)]
	[InlineData(1, 0.8f, 0f)]
	[InlineData(12, 0f, 0f)]
	public void OneShot3DFallsOffAndPans(float x, float volume, float pan)
	{
		// With the listener at 0, volume falls linearly between minDistance and maxDistance: at 6
		// it is 0.8 × (10 − 6) / (10 − 2) = 0.4, at 1 it is the full 0.8 and at 12 it is 0. Pan
		// takes the sign of the side the source is on.
		var src = Src(Make("Bell", x, g => { }));
		director.PlayOneShot3D(new AudioClip("a", 1), src, false);
		Engine.Step();
		Assert.Equal(volume, Channels[0].volume, 4);
		Assert.Equal(pan, Channels[0].pan, 4);
	}

	[Fact]
	public void TwoDSoundTakingOver3DChannelIsNotFalledOff()
	{
		// The listener is moved 5 units from the bell so the 3D copies are attenuated, and
		// priority 200 makes them lose a channel to a default-priority 2D sound.
		player.transform.position = new Vector3(50, 0, 0);
		var bell = Src(Make("Bell", 45, g => { }), null, 200);
		director.PlayOneShot3D(new AudioClip("a", 1), bell, false);
		director.PlayOneShot3D(new AudioClip("a", 1), bell, false);
		Engine.Step();
		director.PlayOneShot(new AudioClip("b", 1), false);
		Engine.Step();
		Assert.Equal("b,a", Playing);
		// The 2D sound plays at full volume and centred, not with the 3D attenuation left on the
		// channel it took.
		Assert.Equal((1f, 0f), (Channels[0].volume, Channels[0].pan));
	}

	[Fact]
	public void ClosestLoopPlaysAndOthersKeepInStep()
	{
		var hum = new AudioClip("hum", 3);
		AudioSource near = null, far = null;
		// Each looping source is handed to an AudioController, and only the one nearest the
		// listener is audible.
		Make("A", -4, g => { near = Src(g, hum); near.loop = true; g.AddComponent<AudioController>().source = near; });
		Make("B", 20, g => { far = Src(g, hum); far.loop = true; g.AddComponent<AudioController>().source = far; });
		Engine.Run(1);
		Assert.True(near.isPlaying);
		Assert.False(far.isPlaying);
		// The near source is 4 units away: 0.8 × (10 − 4) / (10 − 2) = 0.6.
		Assert.Equal(0.8f * 0.75f, near.volume, 4);
		player.transform.position = new Vector3(19, 0, 0);
		Engine.Step();
		Assert.False(near.isPlaying);
		Assert.True(far.isPlaying);
		// The silent loop kept its playback time in step, so the switch resumes at about 1 s
		// instead of restarting.
		Assert.Equal(near.time, far.time, 3);
		Assert.Equal(1f, far.time, 1);
		Assert.Equal(0.8f, far.volume, 4);
		var fader = far.GetComponent<AudioController>();
		fader.FadeOut();
		Engine.Run(0.7f);
		// By the end of these runs the fade out has stopped the source.
		Engine.Step(0.5f);
		Assert.False(far.isPlaying);
		Engine.Step();
		fader.FadeIn();
		Engine.Run(0.5f);
		Assert.True(far.isPlaying);
		Assert.Equal(0.5f, far.volume, 1);
	}

	[Fact]
	public void MixerCrossfadesPausesAndSwapsBack()
	{
		AudioMixer mixer = Mixer(new GameObject("M"));
		AudioSource one = mixer.loopingChannel1, two = mixer.loopingChannel2;
		Engine.Step();
		AudioClip a = new AudioClip("a", 9), b = new AudioClip("b", 9);
		// The first faded clip goes to loopingChannel2 and reaches full volume 0.8 within 0.6 s.
		mixer.PlayLooping(a, AudioMixer.PlayMode.Fade);
		Engine.Run(0.6f);
		Assert.Equal(0.8f, two.volume, 4);
		mixer.PlayLooping(b, AudioMixer.PlayMode.Fade);
		Engine.Run(0.2f);
		mixer.Pause();
		Engine.Run(1);
		// Pause holds both channels silent through the second that follows.
		Assert.False(one.isPlaying || two.isPlaying);
		mixer.Resume();
		Engine.Step();
		Assert.Equal(0.448f, two.volume, 2);
		// Resuming keeps a's time at 0.8 s, the 0.6 + 0.2 s it had played, and continues its fade
		// from the volume it had.
		Assert.Equal(0.8f, two.time, 1);
		// Asking again for the clip that is fading out swaps back to it on its own channel and
		// clears the other channel.
		mixer.PlayLooping(a, AudioMixer.PlayMode.Fade);
		Engine.Run(0.6f);
		Assert.Equal(0.8f, two.volume, 4);
		Assert.Null(one.clip);
	}

	[Fact]
	public void MusicPausesResumesTogglesAndPlaysVictory()
	{
		// The menu track is registered so that loading it by path finds this clip.
		Engine.RegisterResource("Music/menu", new AudioClip("theme", 60));
		MusicController music = null;
		Make("Music Controller", 0, g =>
		{
			music = g.AddComponent<MusicController>();
			music.mixer = Mixer(g);
			music.menuMusic = "Music/menu";
			music.musicEnabled = true;
			music.victoryMusic = new AudioClip("win", 5);
		});
		AudioSource one = music.mixer.loopingChannel1, two = music.mixer.loopingChannel2;
		Engine.Step();
		music.LoadMusic(1);
		music.StartMusic();
		music.PauseMusic();
		Assert.False(one.isPlaying);
		music.ResumeMusic();
		Assert.Equal("theme", one.clip.name);
		Assert.True(one.isPlaying);
		Sound(false);
		music.ToggleSound();
		Engine.Step();
		Assert.False(one.isPlaying);
		Sound(true);
		music.ToggleSound();
		// After sound is turned back on, the music plays on the mixer's second channel.
		Assert.True(two.isPlaying);
		music.PlayVictory();
		Assert.False(two.isPlaying);
		// Victory stops the looping music and plays its clip through the audio director.
		Assert.Equal("win", Playing);
	}

	[Fact]
	public void PlaySoundPlaysAtStartAndOnToggle()
	{
		Make("Door", 4, g => { var p = g.AddComponent<PlaySound>(); p.clip = new AudioClip("creak", 1); p.source = Src(g); p.playAs3D = true; });
		Engine.Step();
		// With playAs3D set, the clip goes through the director at start-up.
		Assert.Equal("creak", Playing);
		GameObject door = GameObject.Find("Door");
		door.SendMessage("ToggleOnOff");
		Engine.Run(0.12f);
		door.SendMessage("SetOnOff", false);
		// Turning off does not cut the sound that is playing; turning on again plays a second copy
		// on the other channel.
		Assert.Equal("creak", Playing);
		door.SendMessage("SetOnOff", true);
		Assert.Equal("creak,creak", Playing);
	}

	[Fact]
	public void UISoundsFollowSoundSetting()
	{
		Make("UISoundPlayer", 0, g => { Src(g); g.AddComponent<UISoundPlayer>().confirmSound = new AudioClip("ok", 1); });
		UISoundPlayer ui = UISoundPlayer.GetPlayer();
		Sound(false);
		ui.PlayConfirm();
		// With sound off, PlayConfirm does not start the source.
		Assert.False(ui.audio.isPlaying);
		Sound(true);
		ui.PlayConfirm();
		Assert.Equal("ok", ui.audio.clip.name);
		Assert.True(ui.audio.isPlaying);
	}

	[Fact]
	public void AmbientPlaysRandomClipsOrLoop()
	{
		Make("Birds", 0, g => { Src(g); var p = g.AddComponent<AmbientAudioPlayer>(); p.clips = new[] { new AudioClip("tweet", 0.5f) }; p.minDelayBetweenClips = p.maxDelayBetweenClips = 1; });
		AudioSource wind = null;
		Make("Wind", 0, g => { wind = Src(g); var p = g.AddComponent<AmbientAudioPlayer>(); p.clips = new[] { new AudioClip("wind", 2) }; p.loop = true; });
		Engine.Step();
		// Bird clips play through the director, so Playing lists them, while the looping wind
		// plays on its own source and is checked directly. Equal minimum and maximum delays fix
		// the gap between clips.
		Assert.Equal("tweet", Playing);
		Engine.Run(0.6f);
		Assert.Equal("", Playing);
		Engine.Run(0.5f);
		Assert.Equal("tweet", Playing);
		Assert.True(wind.isPlaying);
		Sound(false);
		// The sound setting is picked up on the next step without any toggle call.
		Engine.Step();
		Assert.False(wind.isPlaying);
	}
}
