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
		GameObject music = new GameObject("Music Controller");
		music.AddComponent<AudioSource>();
		music.AddComponent<MusicController>();
		new GameObject("Startup").AddComponent<Startup>();

		for (int frame = 0; frame < 600 && Application.loadedLevel == 0; frame++)
			Engine.Step();

		Console.WriteLine(hadSave ? "Restored the saved game." : "Started a new game.");
		Console.WriteLine("Now in scene " + Application.loadedLevel + ".");
		InventoryManager.Instance.Save();
		return Application.loadedLevel == 0 ? 1 : 0;
	}
}
