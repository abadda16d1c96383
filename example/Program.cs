// The start: does the host's part for the game's first scene and no more. It builds what that scene
// holds, steps frames until the title scene is loaded, and prints what happened. The saved game is
// kept in PlayerPrefs.txt beside the program (UNITY_PLAYERPREFS names another file), so a second run
// restores what the first one saved.
using System;
using UnityEngine;

public static class Program
{
	public static int Main()
	{
		Engine.Reset();
		bool hadSave = !string.IsNullOrEmpty(PlatformTools.Instance.GetInventory());
		Engine.LevelLoaded += level => Console.WriteLine("Scene " + level + " loaded.");

		new GameObject("Inventory Manager").AddComponent<InventoryManager>();

		// The music controller as the scene holds it: kept across scenes, with its mixer's two
		// channels and the menu track. The tracks are blank placeholders; the art is not written.
		GameObject music = new GameObject("Music Controller");
		music.SetActive(false);
		music.AddComponent<PersistentObject>();
		AudioMixer mixer = music.AddComponent<AudioMixer>();
		mixer.loopingChannel1 = music.AddComponent<AudioSource>();
		mixer.loopingChannel2 = music.AddComponent<AudioSource>();
		MusicController controller = music.AddComponent<MusicController>();
		controller.mixer = mixer;
		controller.menuMusic = "Music/Menu";
		controller.musicEnabled = true;
		Engine.RegisterResource(controller.menuMusic, new AudioClip(controller.menuMusic, 60f));
		music.SetActive(true);

		new GameObject("Startup").AddComponent<Startup>();

		for (int frame = 0; frame < 600 && Application.loadedLevel == 0; frame++)
			Engine.Step();

		Console.WriteLine(hadSave ? "Restored the saved game." : "Started a new game.");
		Console.WriteLine("Now in scene " + Application.loadedLevel + ".");
		return Application.loadedLevel == 0 ? 1 : 0;
	}
}
