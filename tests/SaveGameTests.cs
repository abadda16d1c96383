/*
 * Tests InventoryManager's JSON save: round trips, upgrades of older saves, resets of bad ones,
 * cloud merges and the calls passed to the Android platform, along with the item, unlock,
 * lighting, screen and debug helpers. Device records platform calls in a list and is installed
 * through the private PlatformTools singleton field. NextStart resets the engine and clears every
 * _instance field, and Boot then runs Startup, so a test can save, relaunch and read the game back
 * from PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JsonFx.Json;
using UnityEngine;
using Xunit;

public class SaveGameTests : GameTest
{
	// The Android side, which is not rebuilt: records what the game hands it, keeps the real save.
	class Device : AndroidPlatformTools
	{
		/// <summary>
		/// Each override appends one string, so tests compare the whole ordered list.
		/// </summary>
		public List<string> Calls = new List<string>();
		public override void SetCloudEnabled(bool enabled) { Calls.Add("cloud " + enabled); }
		public override void SetAchievementProgress(string name, float progress, bool silent) { Calls.Add(name + " " + progress); }
		public override void ConfirmPurchase(string sku) { Calls.Add("purchase " + sku); }
		public override void ConfirmAchievements(string json) { Calls.Add("confirm " + json); }
	}

	static Device Install()
	{
		Device device = new Device();
		typeof(PlatformTools).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, device);
		return device;
	}

	/// <summary>
	/// Lets JSON be written with single quotes: every ' becomes ".
	/// </summary>
	static string J(string text) { return text.Replace('\'', '"'); }

	/// <summary>
	/// Parses the serialized save into a dictionary, so a test can read single keys.
	/// </summary>
	static Dictionary<string, object> Saved(InventoryManager manager)
	{
		return new JsonReader(manager.SerializeInventory()).Deserialize<Dictionary<string, object>>();
	}

	static InventoryManager Manager()
	{
		return new GameObject("Inventory Manager").AddComponent<InventoryManager>();
	}

	[Fact]
	public void RoundTrip()
	{
		InventoryManager manager = Manager();
		// Starts from an empty save.
		manager.DeserializeInventory("{}");
		manager.SetOwned("armor", true);
		manager.SetLevelCompleted(7, true);
		manager.SetLevelScore(7, 120);
		manager.SetLevelRank(7, 3);
		manager.SetAchievementStatus("a", 50f);
		manager.SetGraphicsQuality(PlatformTools.GraphicsQuality.Low);
		manager.SetSoundOn(false);
		manager.SetCloudEnabled(true);
		manager.SetWallet(40);
		manager.SetWorldLock(1, true);
		string json = manager.SerializeInventory();

		InventoryManager loaded = Manager();
		loaded.DeserializeInventory(json);
		// Serializing the reloaded save must reproduce the same text.
		Assert.Equal(json, loaded.SerializeInventory());
		Assert.True(loaded.GetEquipped("armor") && loaded.GetLevelCompleted(7) && loaded.GetCloudEnabled());
		Assert.True(!loaded.GetWorldLock(1) && loaded.GetWorldLock(2));
		Assert.Equal(PlatformTools.GraphicsQuality.Low, loaded.GetGraphicsQuality());
		Assert.Equal(50f, loaded.GetAchievementStatus("a"));
	}

	[Fact]
	public void Version1Upgraded()
	{
		InventoryManager manager = Manager();
		// An older save with the wallet as a string; the asserts show key 5 read as scene 6 and
		// key 9 as scene 10, while key 2 stays 2.
		manager.DeserializeInventory(J("{'wallet':'1000','items':{'armor':false},'progression':{'5':3,'9':1,'2':1},'scores':{'5':500},'events':{'-1':true,'-2':true}}"));

		Assert.True(manager.GetLevelCompleted(6) && !manager.GetLevelLocked(10));
		Assert.True(!manager.GetLevelLocked(2) && manager.GetLevelLocked(9) && !manager.GetLevelCompleted(5));
		Assert.Equal(500, manager.GetLevelScore(6));
		Assert.Equal(1000, manager.GetWallet());
		// earned 500 - 800 for the armor; the 1300 above it is logged
		Assert.Equal(new object[] { 1300 }, ((Dictionary<string, object>)Saved(manager)["adjustments"]).Values);
		Assert.True(manager.GetSpecialOfferUsed());
		Assert.False(manager.GetSpecialOffer2Used());
	}

	[Theory]
	[InlineData("{'wallet':'5'}", false)]
	[InlineData("{'wallet':5}", true)]
	[InlineData("not json", true)]
	public void BadSaveReset(string json, bool reset)
	{
		InventoryManager manager = Manager();
		manager.SetLevelLocked(6, false);
		manager.DeserializeInventory(J(json));
		Assert.Equal(reset, manager.GetLevelLocked(6));
		// Every outcome leaves a nonzero cloudKey in the save.
		Assert.NotEqual(0, Saved(manager)["cloudKey"]);
	}

	[Fact]
	public void CloudMerge()
	{
		InventoryManager manager = Manager();
		manager.DeserializeInventory(J("{'wallet':'0','cloudKey':7,'progression':{'6':1,'7':8},'scores':{'6':200},'ranks':{'6':2},"
			+ "'events':{'-1':true},'achievements':{'a':'100'},'adjustments':{'1':300}}"));
		// A listener on a Level Select Controller object records each InventoryChanged message.
		GameObject levelSelect = new GameObject("Level Select Controller");
		List<string> told = new List<string>();
		levelSelect.AddComponent<Listener>().Told = told;

		// The cloud save has the same cloudKey, 7, as the local one, so the merge is ignored and
		// armor stays unowned.
		manager.MergeCloudSave(J("{'cloudKey':7,'items':{'armor':true}}"));
		Assert.False(manager.GetOwned("armor"));

		// A different key merges. Progression from both sides stays set, the higher score and rank
		// per level win, achievements keep the higher value and adjustment 1 counts 1000 rather
		// than 300.
		manager.MergeCloudSave(J("{'cloudKey':8,'items':{'armor':true},'progression':{'6':2,'7':1,'8':5},'scores':{'6':100,'7':50},"
			+ "'ranks':{'6':1,'7':0},'events':{'-1':false,'rated':true},'achievements':{'a':'50','b':'20'},'adjustments':{'1':1000,'2':-10}}"));
		Assert.True(manager.GetOwned("armor") && !manager.GetEquipped("armor"));
		Assert.True(manager.GetLevelCompleted(6) && !manager.GetLevelLocked(6));
		Assert.True(manager.GetLevelSecret(7) && !manager.GetLevelLocked(7) && manager.GetLevelCoinsCollected(8));
		Assert.Equal(new[] { 200, 50 }, new[] { manager.GetLevelScore(6), manager.GetLevelScore(7) });
		Assert.Equal(new[] { 2, 0 }, new[] { manager.GetLevelRank(6), manager.GetLevelRank(7) });
		Assert.True(manager.GetSpecialOfferUsed() && manager.GetRateMeUsed());
		Assert.Equal(new[] { 100f, 20f }, new[] { manager.GetAchievementStatus("a"), manager.GetAchievementStatus("b") });
		// scores 250 - armor 800 + adjustments 1000 - 10
		Assert.Equal(440, manager.GetWallet());
		Assert.Equal(new[] { "InventoryChanged", "InventoryChanged" }, told);
	}

	/// <summary>
	/// Records the InventoryChanged messages sent to its object.
	/// </summary>
	class Listener : MonoBehaviour
	{
		public List<string> Told;
		void InventoryChanged() { Told.Add("InventoryChanged"); }
	}

	// The next launch of the app: every object and singleton gone, the preferences read from their file.
	static void NextStart()
	{
		Engine.Reset();
		// Clears every static _instance field in the game assembly, skipping open generic types,
		// whose static fields cannot be set.
		foreach (System.Type t in typeof(Startup).Assembly.GetTypes())
		{
			FieldInfo f = t.GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
			if (f != null && !t.ContainsGenericParameters) f.SetValue(null, null);
		}
		// Assigning the same path is what triggers the reload.
		PlayerPrefs.FilePath = PlayerPrefs.FilePath;
	}

	// The start-up scene: the inventory manager and the start-up script, run until the title is up.
	static InventoryManager Boot()
	{
		InventoryManager manager = Manager();
		new GameObject("Startup").AddComponent<Startup>();
		Engine.Run(2f);
		return manager;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void NewGameThenTitle(bool debugBuild)
	{
		// Debug builds unlock every level and equip armor; release builds leave only scene 6 open.
		Debug.isDebugBuild = debugBuild;
		InventoryManager manager = Boot();
		Assert.IsType<AndroidPlatformTools>(PlatformTools.Instance);
		Assert.Equal((int)Constants.Scene.Title, Application.loadedLevel);
		Assert.False(manager.GetLevelLocked(6));
		Assert.Equal(!debugBuild, GameProgression.Instance.IsLevelLocked(3, 12));
		Assert.Equal(debugBuild, manager.GetEquipped("armor"));
		// The new game's save is handed to the platform as JSON that contains a version key.
		Assert.Contains("\"version\"", PlatformTools.Instance.GetInventory());
	}

	[Fact]
	public void SavedGameRestored()
	{
		InventoryManager first = Boot();
		first.SetLevelCompleted(6, true);
		first.SetCloudEnabled(true);
		AchievementUnlocker.Instance.UnlockDavyJonesLocker();
		first.Save();

		NextStart();
		// Installed before Boot, so every call made during startup is recorded.
		Device device = Install();
		InventoryManager manager = Boot();
		Assert.True(manager.GetLevelCompleted(6) && !GameProgression.Instance.IsLevelLocked(0, 1));
		// On restart the saved achievement is reported at 100, and cloud is enabled after it.
		Assert.Equal(new[] { "davy_jones_locker 100", "cloud True" }, device.Calls);
		Assert.Equal((int)Constants.Scene.Title, Application.loadedLevel);
	}

	[Fact]
	public void ExternalCallsKept()
	{
		Device device = Install();
		GameObject inventory = Manager().gameObject;
		// Messages as the Android side sends them, with amounts as strings.
		inventory.SendMessage("AwardExternal", "500");
		inventory.SendMessage("EarnedPointsExternal", "100");
		inventory.SendMessage("SpendExternal", "50");
		inventory.SendMessage("SpendExternalAsTransaction", "30");
		inventory.SendMessage("PurchaseSucceededExternal", "sku");
		inventory.SendMessage("SpecialOfferUsedExternal");
		inventory.SendMessage("SpecialOffer2DeclinedExternal");
		inventory.SendMessage("RatedMeExternal");
		inventory.SendMessage("SocialMediaPlugExternal", "facebook");
		inventory.SendMessage("CommitAchievementsExternal", J("{'a':'100'}"));
		// Only the purchase and the achievement commit are confirmed back to the platform.
		Assert.Equal(new[] { "purchase sku", J("confirm {'a':'100'}") }, device.Calls);

		NextStart();
		InventoryManager manager = Boot();
		// 500 + 100 - 50 - 30 = 520; only the transactional spend is logged, as -30 beside the
		// awards of 500 and 100.
		Assert.Equal(520, manager.GetWallet());
		Assert.Equal(new object[] { 500, 100, -30 }, ((Dictionary<string, object>)Saved(manager)["adjustments"]).Values);
		Assert.True(manager.GetSpecialOfferUsed() && manager.GetSpecialOffer2Shown() && !manager.GetSpecialOffer2Used());
		Assert.True(manager.GetRateMeUsed() && manager.GetFacebookPlugUsed());
		Assert.Equal(100f, manager.GetAchievementStatus("a"));
	}

	[Fact]
	public void Catalogue()
	{
		ItemDatabase items = ItemDatabase.Instance;
		string[] names = { "divingHelmet", "armor", "fireSword", "magnetShield" };
		// An unknown name prices at 0.
		Assert.Equal(new[] { 300, 800, 600, 500, 0 }, names.Append("none").Select(items.GetPrice));
		Assert.Equal(new[] { ItemDatabase.AttachPoint.Head, ItemDatabase.AttachPoint.Body, ItemDatabase.AttachPoint.Weapon,
			ItemDatabase.AttachPoint.Shield }, names.Select(n => items.Get(n).attachPoint));
		// Until a resource Items/FireSword exists the prefab is null; a later call finds the
		// registered one.
		Assert.Null(items.LoadAndGet("fireSword").prefab);
		GameObject prefab = new GameObject("FireSword");
		Engine.RegisterResource("Items/FireSword", prefab);
		Assert.Same(prefab, items.LoadAndGet("fireSword").prefab);
		Assert.Null(items.LoadAndGet("none"));
	}

	[Fact]
	public void UnlockRules()
	{
		MasterOfUnlocking rules = MasterOfUnlocking.Instance;
		// The world gives the suit and the card number is level + 1.
		Assert.Equal(new[] { "heart1", "diamond5", "spade13" }, new[] { rules.GetCardName(0, 0), rules.GetCardName(1, 4), rules.GetCardName(3, 12) });
		Assert.Equal("divingHelmet", rules.GetAwardItem(0, 10));
		Assert.Null(rules.GetAwardItem(0, 9));
		// World 1 level 0 is under the special lock until scene 17, world 0 level 11, is
		// completed.
		Assert.False(rules.SpecialLockApplies(0, 0));
		Assert.True(rules.SpecialLockApplies(1, 0));
		InventoryManager.Instance.SetLevelCompleted(17, true);
		Assert.False(rules.SpecialLockApplies(1, 0));
	}

	[Theory]
	[InlineData(0, 11, "divingHelmet")]
	[InlineData(1, 6, "rateMePlease")]
	[InlineData(2, 6, "specialOffer")]
	[InlineData(3, 6, "specialOffer2")]
	[InlineData(2, 3, "shield")]
	public void ItemRequirements(int world, int level, string required)
	{
		InventoryManager manager = Manager();
		manager.SetOwned("divingHelmet", false);
		manager.SetOwned("fireSword", true);
		string named;
		Assert.False(MasterOfUnlocking.Instance.ItemRequirementsMet(world, level, out named));
		Assert.Equal(required, named);
		switch (required)
		{
			case "divingHelmet": manager.SetOwned(required, true); break;
			case "rateMePlease": manager.SetRateMeUsed(true); break;
			case "specialOffer": manager.SetSpecialOfferUsed(false); break;
			case "specialOffer2": manager.SetSpecialOffer2Used(false); break;
			// The shield requirement is met by magnetShield; owning fireSword alone does not meet
			// it.
			default: manager.SetOwned("magnetShield", true); break;
		}
		Assert.True(MasterOfUnlocking.Instance.ItemRequirementsMet(world, level, out named));
	}

	[Fact]
	public void LightingAndBatching()
	{
		PlatformTools tools = PlatformTools.Instance;
		Light light = new GameObject("Sun").AddComponent<Light>();
		light.renderMode = LightRenderMode.ForcePixel;
		// Setting the quality leaves the light as it is; PostLoadOptimize applies it, turning a
		// forced-pixel light to Auto.
		tools.SetLightingQuality(PlatformTools.LightingQuality.Simple);
		Assert.Equal(LightRenderMode.ForcePixel, light.renderMode);
		tools.PostLoadOptimize();
		Assert.Equal(LightRenderMode.Auto, light.renderMode);
		// Without StaticBackground objects no staticRoot is created.
		Assert.Null(GameObject.Find("staticRoot"));

		GameObject hill = new GameObject("Hill");
		hill.tag = "StaticBackground";
		hill.transform.parent = new GameObject("Level").transform;
		// StaticBackground objects move under a new staticRoot, and both are marked static.
		tools.PostLoadOptimize();
		GameObject root = GameObject.Find("staticRoot");
		Assert.Same(root.transform, hill.transform.parent);
		Assert.True(root.isStatic && hill.isStatic);
	}

	[Theory]
	[InlineData(1280, 720, true)]
	[InlineData(720, 1280, true)]
	[InlineData(800, 480, false)]
	public void LargeScreen(int width, int height, bool large)
	{
		Screen.width = width;
		Screen.height = height;
		Assert.Equal(large, PlatformTools.Instance.IsLargeScreen());
	}

	[Fact]
	public void DebugShortcuts()
	{
		InventoryManager manager = Manager();
		DebugController debug = new GameObject("Debug Controller").AddComponent<DebugController>();
		List<object> saved = new List<object>();
		for (int i = 0; i < 4; ++i)
		{
			// Each toggle saves at once, and the quality cycles 0, 1, 2, then back to 0.
			debug.ToggleGraphicsQuality();
			saved.Add(new JsonReader(PlatformTools.Instance.GetInventory()).Deserialize<Dictionary<string, object>>()["graphicsQuality"]);
		}
		Assert.Equal(new object[] { 0, 1, 2, 0 }, saved);
		debug.AddNotes();
		// AddNotes brings the new manager's wallet to 1000.
		Assert.Equal(1000, manager.GetWallet());
		debug.UnlockAllLevels();
		Assert.False(GameProgression.Instance.IsLevelLocked(3, 12));
		// After UnlockAllLevels the debug controller is gone within one step.
		Engine.Step();
		Assert.False(debug);

		GameProgression.Instance.GoToLevel(0, 4);
		Engine.Run(1f);
		// World 0 level 4 is scene 10; BeatLevel gives it full completion, score 100 and rank 3,
		// then loads scene 11.
		new GameObject("Debug Controller").AddComponent<DebugController>().BeatLevel();
		Engine.Run(1f);
		Assert.True(manager.GetLevelCompleted(10) && manager.GetLevelSecret(10) && manager.GetLevelCoinsCollected(10));
		Assert.Equal(new[] { 100, 3 }, new[] { manager.GetLevelScore(10), manager.GetLevelRank(10) });
		Assert.Equal(11, Application.loadedLevel);
	}
}
