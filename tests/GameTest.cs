/*
 * Resets the engine, clears every static _instance field in the game assembly so singletons are
 * rebuilt, points PlayerPrefs at a fresh temporary file and sets fixed environment flags. Dispose
 * resets again and deletes that file. Because this state lives in statics, test parallelization is
 * turned off for the assembly.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world: no objects, no singletons, no saved preferences.</summary>
public abstract class GameTest : IDisposable
{
	readonly string prefs = System.IO.Path.GetTempFileName();

	protected GameTest()
	{
		Engine.Reset();
		foreach (Type t in typeof(Startup).Assembly.GetTypes())
		{
			FieldInfo f = t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			// Open generic types are skipped because their static fields cannot be set without
			// type arguments.
			if (f != null && !t.ContainsGenericParameters) f.SetValue(null, null);
		}
		PlayerPrefs.FilePath = prefs;
		// These are defaults; individual tests override them, for example by setting isEditor or
		// deviceModel.
		Debug.isDebugBuild = false;
		Application.isEditor = false;
		SystemInfo.deviceModel = "";
	}

	public void Dispose()
	{
		Engine.Reset();
		File.Delete(prefs);
	}
}
