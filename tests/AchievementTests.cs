/*
 * Tests achievement reporting by putting a recording PlatformTools into the private static
 * _instance field, so the platform calls the game makes become strings in Calls and the inventory
 * it writes stays in memory. Each test builds a small scene of GameObjects and runs it with
 * Engine.Step or Engine.Run. It drives the scene with SendMessage, Input buttons or touches. It
 * then checks the recorded calls or the status InventoryManager holds for an achievement.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	/// <summary>
	/// Each progress call is logged as "name progress", with " silent" added when silent is set.
	/// GetInventory returns the last string WriteInventory was given, so a reload reads back
	/// exactly what was saved.
	/// </summary>
	class Platform : PlatformTools
	{
		public List<string> Calls = new List<string>();
		public string Save;
		public override void SetAchievementProgress(string name, float progress, bool silent) { Calls.Add(name + " " + progress + (silent ? " silent" : "")); }
		public override void ShowAchievementDetails(string name, bool hidden) { Calls.Add("show " + name + (hidden ? " hidden" : "")); }
		public override void HideAchievementDetails() { Calls.Add("hide"); }
		public override void LoadAchievements() { Calls.Add("load"); }
		public override void WriteInventory(string inventory) { Save = inventory; }
		public override string GetInventory() { return Save; }
	}

	readonly Platform platform = new Platform();

	public AchievementTests()
	{
		// Reflection sets the private field in the constructor, before any test body runs, so
		// platform calls made through that instance land in this test's recorder.
		typeof(PlatformTools).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, platform);
	}

	static float Status(string name)
	{
		return InventoryManager.Instance.GetAchievementStatus(name);
	}

	static GameObject Child(string name, GameObject parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	[Fact]
	public void LevelResultsRaiseAndKeep()
	{
		Application.loadedLevel = (int)Constants.Scene.FirstLevel + 25;
		var knight = new GameObject("RunningKnight");
		knight.tag = "Player";
		knight.AddComponent<KnightInventory>().attachPoints = new Transform[0];
		var hud = new GameObject("HUD");
		// The HUD stays inactive while its sprite manager, sprites and buttons are assigned, and
		// becomes active only once they are filled in.
		hud.SetActive(false);
		var hudComponent = hud.AddComponent<HUD>();
		hudComponent.spriteMan = hud.AddComponent<SpriteManager>();
		hudComponent.spriteMan.material = new Material { mainTexture = new Texture2D(8, 8) };
		hudComponent.sprites = new SpriteDefinition[4];
		for (int i = 0; i < 4; i++)
			hudComponent.sprites[i] = new SpriteDefinition { position = Child("Button", hud), animation = new SpriteDefinition.SpriteAnimation { frames = new[] { new SpriteDefinition.AnimationFrame() } } };
		hudComponent.resultsButtons = new GameObject[0];
		hud.SetActive(true);
		new GameObject("Coin").tag = "Coin";
		var end = new GameObject("Level End").AddComponent<BoxCollider>();
		end.gameObject.AddComponent<LevelEnd>();
		// One step starts the new objects before any message is sent to them.
		Engine.Step();
		knight.SendMessage("ReceivedHit", HitRecord.HitType.Coin);
		knight.SendMessage("ReceivedHit", HitRecord.HitType.Secret);
		// The knight gets a collider just so it can enter the level end's trigger; the 0.1 seconds
		// of running then let the level's completion be reported.
		end.SendMessage("OnTriggerEnter", knight.AddComponent<BoxCollider>());
		Engine.Run(0.1f);
		// The three calls must arrive in exactly this order, each at 100.
		Assert.Equal(new[] { "world_1_progress 100", "rank_s 100", "secret_found 100" }, platform.Calls);
		platform.Calls.Clear();
		// Completing level 1 again with rank C must send nothing, because results already held are
		// neither lowered nor reported again.
		AchievementUnlocker.Instance.LevelCompleted(1, 3, 0, false, GameProgression.Rank.C);
		Assert.Empty(platform.Calls);
		// Clearing memory and loading the string last passed to WriteInventory shows that the
		// progress was saved, not only reported.
		InventoryManager.Instance.Reset();
		InventoryManager.Instance.DeserializeInventory(platform.Save);
		Assert.Equal(100f, Status("world_1_progress"));
	}

	[Fact]
	public void DavyJonesLockerOnEnteringItsTrigger()
	{
		var trigger = new GameObject("Locker").AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.gameObject.AddComponent<FireAchievement>();
		var knight = new GameObject("Knight").AddComponent<BoxCollider>();
		Engine.Step();
		trigger.SendMessage("OnTriggerEnter", knight);
		// The second entry must add no call, so the achievement is sent once.
		trigger.SendMessage("OnTriggerEnter", knight);
		Assert.Equal(new[] { "davy_jones_locker 100" }, platform.Calls);
	}

	static Enemy Cockatrice()
	{
		var go = new GameObject("Cockatrice");
		go.AddComponent<CockatriceCounter>();
		return go.AddComponent<Enemy>();
	}

	[Fact]
	public void CockatricesAllKilled()
	{
		var first = Cockatrice();
		Cockatrice();
		Engine.Step();
		// With two cockatrices present, killing one leaves the status at 0. After ResetLevel,
		// killing a single fresh one brings it to 100.
		first.SendMessage("HitComplete", false);
		Engine.Step();
		Assert.Equal(0f, Status("cockatrice_hunter"));
		GameProgression.Instance.ResetLevel();
		Engine.Run(0.5f);
		var again = Cockatrice();
		Engine.Step();
		again.SendMessage("HitComplete", false);
		Engine.Step();
		Assert.Equal(100f, Status("cockatrice_hunter"));
	}

	[Fact]
	public void ValidationAtStartAndOnSync()
	{
		// The status is saved and then dropped from memory, so Startup has to read it back. It
		// reports it again as a silent call.
		InventoryManager.Instance.SetAchievementStatus("rank_s", 100);
		InventoryManager.Instance.Save();
		InventoryManager.Instance.Reset();
		new GameObject("Startup").AddComponent<Startup>();
		Engine.Step();
		Assert.Equal(new[] { "rank_s 100 silent" }, platform.Calls);
		platform.Calls.Clear();
		// A platform sync sends the same silent call again.
		new GameObject("Game Flow Controller").AddComponent<GameFlowController>().SendMessage("SyncWithPlatformExternal");
		Assert.Equal(new[] { "rank_s 100 silent" }, platform.Calls);
	}

	/// <summary>
	/// The press lasts one step and the release another, so the button's down edge is seen in
	/// exactly one frame.
	/// </summary>
	static void Back()
	{
		Input.SetButton("Back", true);
		Engine.Step();
		Input.SetButton("Back", false);
		Engine.Step();
	}

	[Theory]
	[InlineData(false, "show davy_jones_locker hidden")]
	[InlineData(true, "show davy_jones_locker")]
	public void ScreenShowsDetailsAndGoesBack(bool earned, string shown)
	{
		if (earned)
			AchievementUnlocker.Instance.UnlockDavyJonesLocker();
		platform.Calls.Clear();
		var cam = new GameObject("Camera").AddComponent<Camera>();
		cam.tag = "MainCamera";
		new GameObject("TouchController").AddComponent<TouchController>();
		new GameObject("Picker").AddComponent<Picker>();
		new GameObject("Achievements Controller").AddComponent<AchievementsController>();
		var button = new GameObject("Locker").AddComponent<BoxCollider>();
		button.transform.position = new Vector3(0, 0, 10);
		button.gameObject.layer = (int)Constants.Layers.TriggerTouch;
		button.gameObject.AddComponent<AchievementButton>().achievementIdentifier = "davy_jones_locker";
		Engine.Step();
		// (400, 240) is the centre of the stub's 800 by 480 screen. The button sits ten units
		// along z, on the TriggerTouch layer.
		Input.SetTouches(new Touch { position = new Vector2(400, 240), phase = TouchPhase.Began });
		Engine.Step();
		// Clearing the touches keeps the same touch from being read again on later steps.
		Input.SetTouches();
		Back();
		// Opening the screen loads the achievements, and the touch shows the details, marked
		// hidden when the achievement was not earned. The first Back hides them.
		Assert.Equal(new[] { "load", shown, "hide" }, platform.Calls);
		// A second Back leaves the screen, and after a second of running the title scene has been
		// loaded.
		Back();
		Engine.Run(1);
		Assert.Equal((int)Constants.Scene.Title, Application.loadedLevel);
	}
}
