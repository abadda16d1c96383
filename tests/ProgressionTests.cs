/*
 * Drives GameProgression, InventoryManager and the scene controllers through Engine steps, then
 * asserts the resulting scenes, music, UI sounds, platform dialogs and saved progress. The
 * constructor uses reflection to install the nested Platform as the PlatformTools singleton, and
 * Platform appends a tag for every dialog or store call to one log string that tests compare
 * exactly. Helpers create each object inactive, set its fields and then activate it, so Awake sees
 * the values; Engine.LevelLoaded handlers fill each scene as it loads. Go runs a navigation call
 * and then reports the scene and the music channel left playing, so tests that use it first call
 * Persistent, which creates the mixer it reads.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using KE = InputManager.KeyEventType;

public class ProgressionTests : GameTest
{
	/// <summary>
	/// Each override appends a short tag ending in ';' to log, so the exact order of calls can be
	/// asserted, for example "write;results 10 0;".
	/// </summary>
	class Platform : PlatformTools
	{
		public string log = "";
		public override void ShowItemRequiredDialog(string item) { log += "required " + item + ";"; }
		public override void ShowSpecialItemDialog(int world) { log += "special " + world + ";"; }
		public override void ShowAwardItemDialog(string item, bool store) { log += "award " + item + ";"; }
		public override void ShowEndingView() { log += "ending;"; }
		/// <summary>
		/// Only score and rank reach the log; the other results arguments are ignored.
		/// </summary>
		public override void ShowResults(int bonus, int coinPoints, int coins, int total, int secret, int score, int record, int wallet, int rank, int extra) { log += "results " + score + " " + rank + ";"; }
		public override void WriteInventory(string inventory) { log += "write;"; }
		public override void UpdateInventory(string inventory) { log += "update;"; }
		public override void ShowStore() { log += "store;"; }
		public override void HideStore() { log += "hide;"; }
		public override void ExitStore() { log += "exit;"; }
	}

	static GameProgression P { get { return GameProgression.Instance; } }
	static InventoryManager Inv { get { return InventoryManager.Instance; } }
	/// <summary>
	/// xUnit builds a new test class instance for each test, so each test gets a fresh log.
	/// </summary>
	Platform platform = new Platform();
	/// <summary>
	/// Set by Persistent; Go and MusicOn read it and fail if Persistent has not run.
	/// </summary>
	AudioMixer mixer;

	public ProgressionTests()
	{
		// Replaces the private static singleton, so every PlatformTools.Instance call in the game
		// reaches this log.
		typeof(PlatformTools).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, platform);
		// Resets the static animating flag to false, so each test starts with no camera transition
		// marked as running.
		typeof(CameraTransitionController).GetField("animating", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}

	/// <summary>
	/// The log is cleared after NewGame, so calls made while starting the game stay out of later
	/// assertions.
	/// </summary>
	void NewGame() { P.NewGame(); platform.log = ""; }

	/// <summary>An object holding T whose fields are set before its Awake, as a scene holds it.</summary>
	static T Add<T>(string name, Action<T> set = null) where T : Component
	{
		var g = new GameObject(name);
		// While the object is inactive, AddComponent does not run Awake; activating it after set
		// runs Awake on the filled fields.
		g.SetActive(false);
		T c = g.AddComponent<T>();
		set?.Invoke(c);
		g.SetActive(true);
		return c;
	}

	/// <summary>
	/// Registers the clip under its own name, so the game can load it by name, and returns it for
	/// fields that take a clip directly.
	/// </summary>
	static AudioClip Clip(string name)
	{
		var clip = new AudioClip(name, 0.5f);
		Engine.RegisterResource(name, clip);
		return clip;
	}

	/// <summary>The persistent objects of the first scene: music, the iris camera and UI sounds.</summary>
	void Persistent()
	{
		Add<MusicController>("Music Controller", m => {
			GameObject g = m.gameObject;
			g.AddComponent<PersistentObject>();
			// Two looping channels; Go reports the playing one as 1 or 2.
			mixer = m.mixer = g.AddComponent<AudioMixer>();
			mixer.loopingChannel1 = g.AddComponent<AudioSource>();
			mixer.loopingChannel2 = g.AddComponent<AudioSource>();
			// Every public string field of MusicController is treated as a clip name: a clip named
			// after the field is registered and the field set to it, which is why Go reports names
			// such as menuMusic or world1Music.
			foreach (FieldInfo f in typeof(MusicController).GetFields().Where(f => f.FieldType == typeof(string)))
				f.SetValue(m, Clip(f.Name).name);
			m.musicEnabled = true;
			m.victoryMusic = Clip("victory");
		});
		Add<CameraTransitionController>("TransitionCamera", t => {
			t.gameObject.AddComponent<Camera>();
			t.irisGeometry = new GameObject("iris");
			t.irisGeometry.transform.parent = t.transform;
			t.zoomTime = 0.2f;
		});
		Add<AudioDirector>("Audio Director", d => {
			d.gameObject.AddComponent<PersistentObject>();
			d.audioBank = d.gameObject.AddComponent<AudioChannelBank>();
			d.audioBank.channelCount = 2;
		});
		Add<UISoundPlayer>("UISoundPlayer", u => {
			u.gameObject.AddComponent<PersistentObject>();
			u.gameObject.AddComponent<AudioSource>();
			u.confirmSound = Clip("confirm");
			u.buzzerSound = Clip("buzzer");
			u.cancelSound = Clip("cancel");
		});
	}

	/// <summary>Scene, then the channel and clip of the music playing once a move and its fade end.</summary>
	string Go(Action move)
	{
		move();
		Engine.Run(1.5f);
		AudioSource[] channels = { mixer.loopingChannel1, mixer.loopingChannel2 };
		// If neither channel plays, i is -1 and channels[i] throws, which fails the test.
		int i = Array.FindIndex(channels, c => c.isPlaying);
		// Example: the title scene with menuMusic on the first channel gives "1:1menuMusic".
		return Application.loadedLevel + ":" + (i + 1) + channels[i].clip.name;
	}

	/// <summary>One frame in which a key or touch is reported, as TouchController reports it.</summary>
	static void Send(int key, KE type = KE.Triggered)
	{
		InputManager input = InputManager.Instance;
		// Clearing before and after the step confines the event to the single Engine.Step between
		// them.
		input.NextFrame();
		// A negative key stands for a touch at the origin; other values are cast to
		// InputManager.KeyType.
		if (key < 0)
			input.RecordTouch(Vector2.zero, type);
		else
			input.KeyEvent((InputManager.KeyType)key, type);
		Engine.Step();
		input.NextFrame();
	}

	/// <summary>
	/// Loads a level scene directly, with no transition. World 0 level 0 is scene 6 and each world
	/// spans 13 scenes, so world 1 level 11 is 6 + 13 + 11 = 30.
	/// </summary>
	static void Load(int world, int level)
	{
		Application.LoadLevel(6 + world * 13 + level);
		Engine.Step();
	}

	[Fact]
	public void NavigationLoadsScenesWithTheirMusic()
	{
		Persistent();
		// Every scene from index 6 up, that is every level, gets a StaticBackground wall; the test
		// later finds it moved under staticRoot.
		Engine.LevelLoaded += level => {
			if (level >= 6) new GameObject("wall").tag = "StaticBackground";
		};
		NewGame();
		Assert.Equal("1:1menuMusic", Go(P.GoToTitle));
		// One step into GoToLevelSelect, scene 1 is still loaded and a load is in progress; the
		// empty Go that follows waits out the load into scene 2.
		P.GoToLevelSelect();
		Engine.Step();
		Assert.True(P.LoadInProgress() && Application.loadedLevel == 1);
		Assert.Equal("2:1menuMusic", Go(() => { }));
		Assert.False(GameObject.Find("TransitionCamera"));
		Assert.Equal("6:2world1Music", Go(() => P.GoToLevel(0, 0)));
		Assert.NotNull(GameObject.Find("staticRoot/wall"));
		Assert.True(P.IsGameRunning());
		Assert.Equal("7:2world1Music", Go(P.GoToNextLevel));
		Assert.Equal("3:1storeMusic", Go(P.GoToStore));
		Assert.Equal("7:2world1Music", Go(P.GoToPreviousLevel));
		// Time is frozen to check that ResetLevel restores a time scale of 1.
		Time.timeScale = 0f;
		Assert.Equal("7:2world1Music", Go(P.ResetLevel));
		Assert.Equal(1f, Time.timeScale);
		// World 1 level 11 is scene 30 with bossMusic; the next level, 31, keeps bossMusic but
		// crossfades to channel 2.
		Assert.Equal("30:1bossMusic", Go(() => P.GoToLevel(1, 11)));
		Assert.Equal("31:2bossMusic", Go(P.GoToNextLevel));
		Assert.Equal("48:2underwaterMusic", Go(() => P.GoToLevel(3, 3)));
		Assert.Equal(3, P.CurrentWorld);
		Assert.Equal("57:2bossMusic", Go(() => P.GoToLevel(3, 12)));
		// Leaving the last level, world 3 level 12 (scene 57), returns to level select.
		Assert.Equal("2:1menuMusic", Go(P.GoToNextLevel));
	}

	[Fact]
	public void CompleteLevelKeepsTheBest()
	{
		NewGame();
		Load(0, 0);
		// The first run collects coins with rank A and score 70; the second collects only the
		// secret, with a lower score and rank. Flags accumulate, while score and rank keep the
		// better values.
		P.CompleteLevel(true, false, 70, GameProgression.Rank.A);
		P.CompleteLevel(false, true, 50, GameProgression.Rank.C);
		Assert.True(P.IsLevelCompleted(0, 0) && P.AreLevelCoinsCollected(0, 0) && P.IsLevelSecretCollected(0, 0));
		Assert.Equal(GameProgression.Rank.A, P.GetLevelRank(0, 0));
		// Inventory indices are scene indices, so world 0 level 0 is 6.
		Assert.Equal(70, Inv.GetLevelScore(6));
		Assert.Equal(70, Inv.GetWallet());
		// The wallet tracks the best score, so raising it from 70 to 100 adds 30.
		P.CompleteLevel(false, false, 100, GameProgression.Rank.S);
		Assert.Equal(GameProgression.Rank.S, P.GetLevelRank(0, 0));
		Assert.Equal(100, Inv.GetWallet());
		// A level never completed reports rank -1.
		Assert.Equal((GameProgression.Rank)(-1), P.GetLevelRank(0, 1));
		Assert.False(P.IsLevelLocked(0, 1));
	}

	[Fact]
	public void LevelQueriesFollowTheRules()
	{
		NewGame();
		Assert.False(P.IsLevelLocked(0, 0));
		Assert.True(P.IsLevelLocked(0, 2));
		Assert.True(P.IsLevelLocked(1, 0));
		// Scene 17 is world 0 level 11; completing it unlocks world 1.
		Load(0, 11);
		P.CompleteLevel(false, false, 10, GameProgression.Rank.C);
		Assert.False(P.IsLevelLocked(1, 0));
		int world, level;
		P.GetCurrentWorldAndLevelNumber(out world, out level);
		Assert.Equal((0, 11), (world, level));
		// Both checks take scene indices: 17 is world 0 level 11 and 18 is world 0 level 12.
		Assert.True(P.IsBossLevel(17) && P.IsKnightmareLevel(18) && !P.IsBossLevel(5) && !P.IsKnightmareLevel(5));
		Assert.True(P.IsLastLevel(3, 12) && !P.IsLastLevel(3, 11));
		Assert.False(P.GetAllCardsCollected(0));
		// Scenes 6 to 18 are the 13 levels of world 0, so all of world 0's cards become collected
		// and world 1's do not.
		for (int i = 0; i < 13; i++)
			Inv.SetLevelSecret(6 + i, true);
		Assert.True(P.GetAllCardsCollected(0) && !P.GetAllCardsCollected(1));
		Assert.False(P.OwnsSpecialItem(0));
		// Any SetOwned call, even one with false, is enough for OwnsSpecialItem(0) to report the
		// item as owned.
		Inv.SetOwned("heartsSpecial", false);
		Assert.True(P.OwnsSpecialItem(0));
		P.UnlockAllLevels();
		Assert.False(P.IsLevelLocked(3, 5));
		// Scene 2 is below the first level scene, so there is no level index and no running game.
		Application.LoadLevel(2);
		Engine.Step();
		Assert.True(P.GetCurrentLevelIndex() < 0 && !P.IsGameRunning());
	}

	/// <summary>
	/// Creates count children named name0, name1 and so on under parent, or at the root when parent
	/// is null.
	/// </summary>
	static Transform[] Nodes(string name, int count, Transform parent)
	{
		return Enumerable.Range(0, count).Select(i => {
			var g = new GameObject(name + i);
			g.transform.parent = parent;
			return g.transform;
		}).ToArray();
	}

	/// <summary>
	/// An 8x8 sprite whose four animation frames sit at x = 0, 8, 16 and 24, enough for the
	/// frame-index assertions.
	/// </summary>
	static SpriteDefinition Sprite(string name)
	{
		return new SpriteDefinition { name = name, position = new GameObject(name), width = 8, height = 8,
			animation = new SpriteDefinition.SpriteAnimation { frames = Enumerable.Range(0, 4)
				.Select(i => new SpriteDefinition.AnimationFrame { left = 8 * i, width = 8, height = 8 }).ToArray() } };
	}

	/// <summary>
	/// Prefab copies carry the "(Clone)" suffix, so callers pass names that include it.
	/// </summary>
	static int Count(string name)
	{
		return Object.FindObjectsOfType(typeof(LevelSelectButton)).Count(b => b.name == name);
	}

	static Component Piece(int level)
	{
		// Throws if no button has that index.
		return (Component)Object.FindObjectsOfType(typeof(LevelSelectButton)).First(b => ((LevelSelectButton)b).index == level);
	}

	/// <summary>
	/// Builds the level select scene: the book, its sprites and the controller that links them.
	/// </summary>
	void LevelSelect()
	{
		LevelBook book = Add<LevelBook>("Book", b => {
			b.slideDistance = 100;
			b.slideTime = 0.2f;
			// Every Transform[] field of LevelBook gets 78 nodes and every Transform field one
			// node, each named after the field, so every lookup the book makes has a target.
			foreach (FieldInfo f in typeof(LevelBook).GetFields())
				if (f.FieldType == typeof(Transform[]))
					f.SetValue(b, Nodes(f.Name, 78, b.transform));
				else if (f.FieldType == typeof(Transform))
					f.SetValue(b, Nodes(f.Name, 1, b.transform)[0]);
		});
		LevelSelectSprites sprites = Add<LevelSelectSprites>("Sprites", s => {
			s.spriteMan = s.gameObject.AddComponent<SpriteManager>();
			s.gameObject.AddComponent<MeshRenderer>();
			s.alternateAndroidMaterial = new Material { mainTexture = new Texture2D(64, 64) };
			s.sprites = new[] { Sprite("Rank1") };
		});
		Add<LevelSelectController>("Level Select Controller", c => {
			c.books = new[] { book };
			c.levelSelectSprites = sprites;
		});
	}

	[Fact]
	public void LevelSelectBuildsBooksAndStartsLevels()
	{
		Persistent();
		NewGame();
		Load(0, 0);
		// World 0 level 0 is completed with rank A before level select opens.
		P.CompleteLevel(false, false, 70, GameProgression.Rank.A);
		// Only the load of scene 2 builds the level select objects.
		Engine.LevelLoaded += level => { if (level == 2) LevelSelect(); };
		Go(P.GoToLevelSelect);
		var shelf = (LevelSelectSprites)Object.FindObjectOfType(typeof(LevelSelectSprites));
		SpriteDefinition rank = shelf.sprites[0];
		// The rank A level shows frame 2 of the Rank1 sprite.
		Assert.True(rank.Visible && rank.CurrentFrame == 2);
		// Turning the component off and on hides and shows its renderer.
		shelf.enabled = false;
		Assert.False(shelf.renderer.enabled);
		shelf.enabled = true;
		Assert.True(shelf.renderer.enabled);
		// The completed level gets one rank marker and one check marker, but no coin marker,
		// because its coins were not collected.
		Assert.Equal(new[] { 1, 1, 0 }, new[] { Count("ranks2(Clone)"), Count("check0(Clone)"), Count("coin0(Clone)") });
		Assert.False(GameObject.Find("Book/lockedNodesKnightmare0"));
		AudioSource ui = GameObject.Find("UISoundPlayer").audio;
		// Level 2 is still locked, so touching it plays the buzzer.
		Piece(2).SendMessage("Touch", true);
		Assert.Equal("buzzer", ui.clip.name);
		P.UnlockAllLevels();
		// Even with every level unlocked, level 11 needs divingHelmet and asks for it through the
		// platform dialog.
		Piece(11).SendMessage("Touch", true);
		Assert.Equal("required divingHelmet;", platform.log);
		// Merged progression for scene 7 (world 0 level 1) adds a second check marker after one
		// step.
		Inv.MergeCloudSave("{\"progression\":{\"7\":3},\"ranks\":{\"7\":1}}");
		Engine.Step();
		Assert.Equal(2, Count("check0(Clone)"));
		// Key 3 turns to world 1: the book slides by slideDistance to x = -100 and the world 0
		// rank sprite hides.
		Send(3);
		Engine.Run(0.3f);
		Assert.Equal(1, P.CurrentWorld);
		Assert.False(rank.Visible);
		Assert.Equal(-100f, GameObject.Find("Book").transform.position.x, 3);
		// Piece 0 of world 1 is scene 6 + 13 = 19.
		Piece(0).SendMessage("Touch", true);
		Assert.Equal("confirm", ui.clip.name);
		Engine.Run(1f);
		Assert.Equal(19, Application.loadedLevel);
	}

	[Fact]
	public void CardsTurnZoomAndLeave()
	{
		Persistent();
		NewGame();
		// Only the first card of world 0 is collected; of the three nodes, only heart1 has a
		// CardButton, and the test expects it turned 180 degrees while heart2 stays at 0.
		Inv.SetLevelSecret(6, true);
		Go(P.GoToLevelSelect);
		// Registered after level select has loaded, so it builds a card scene for scene 4 and
		// again for any later load.
		Engine.LevelLoaded += level => {
			var camera = new GameObject("Main Camera") { tag = "MainCamera" };
			camera.AddComponent<Camera>();
			var root = new GameObject("Cards");
			Transform[] hearts = Nodes("heart", 3, root.transform);
			hearts[1].gameObject.AddComponent<CardButton>();
			Add<CardController>("Card Controller", c => {
				c.cardRoot = root.transform;
				c.heartsController = Add<ElasticDragControl>("Hearts", e => e.panes = hearts).gameObject;
				c.diamondsController = c.clubsController = c.spadesController = new GameObject("Other");
				c.pickerController = new GameObject("Picker");
				c.zoomOffset = new Vector3(0, 0, -5);
				c.zoomSpeed = 0.2f;
				c.doubleClickDelay = 0.3f;
			});
		};
		Application.LoadLevel(4);
		Engine.Run(0.1f);
		Transform card = GameObject.Find("Cards/heart1").transform;
		Assert.Equal(180f, card.localRotation.eulerAngles.y, 2);
		Assert.Equal(0f, GameObject.Find("Cards/heart2").transform.localRotation.eulerAngles.y, 2);
		AudioSource ui = GameObject.Find("UISoundPlayer").audio;
		Transform camera = GameObject.FindWithTag("MainCamera").transform;
		// In two rounds the card is touched and must zoom the camera to z = -5 and back to 0; the
		// first round leaves with touches, the second with key 7.
		for (int i = 0; i < 2; i++) {
			card.gameObject.SendMessage("Touch", true);
			Assert.Equal("confirm", ui.clip.name);
			Engine.Run(0.3f);
			Assert.Equal(-5f, camera.position.z, 3);
			Assert.True(GameObject.Find("Hearts") && !GameObject.Find("Picker"));
			if (i == 0) {
				// Two touches in successive frames are expected to play the cancel sound and end
				// the zoom.
				Send(-1);
				Send(-1);
			} else
				Send(7);
			Assert.Equal("cancel", ui.clip.name);
			Engine.Run(0.3f);
			Assert.Equal(0f, camera.position.z, 3);
			Assert.NotNull(GameObject.Find("Picker"));
		}
		// Key 7 outside the zoom leaves the cards for level select, with menuMusic on channel 2.
		Assert.Equal("2:2menuMusic", Go(() => Send(7)));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DemoMenuStartsTheFirstLevel(bool touch)
	{
		Persistent();
		// With touch the delay is 100 seconds, so only the touch can move on; otherwise the 1
		// second delay runs out.
		Add<DemoMainMenuController>("Demo", d => d.showControlsDelay = touch ? 100f : 1f);
		Engine.Step();
		Assert.True(GameObject.Find("TransitionCamera/iris").activeSelf);
		if (touch)
			Send(-1);
		else
			Engine.Run(1f);
		Engine.Run(1f);
		Assert.Equal(6, Application.loadedLevel);
		// The demo starts with all four items equipped.
		Assert.True(new[] { "divingHelmet", "armor", "fireSword", "magnetShield" }.All(Inv.GetEquipped));
	}

	/// <summary>
	/// Names of the clips playing on the Audio Director's sources.
	/// </summary>
	static string[] Heard()
	{
		return GameObject.Find("Audio Director").GetComponents<AudioSource>().Where(c => c.isPlaying).Select(c => c.clip.name).ToArray();
	}

	bool MusicOn { get { return mixer.loopingChannel1.isPlaying || mixer.loopingChannel2.isPlaying; } }

	/// <summary>The knight and the HUD of a level, with the abilities the level grants.</summary>
	static GameObject Knight(bool sword = false)
	{
		GameObject knight = Add<KnightInventory>("RunningKnight", k => {
			k.gameObject.tag = "Player";
			k.attachPoints = Nodes("attach", 4, k.transform);
			k.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			KnightMotion m = k.gameObject.AddComponent<KnightMotion>();
			// Empty placeholder objects for the shield and sword volumes that KnightMotion holds.
			m.shieldUpVolume = new GameObject("Shield");
			m.swordVolume = new GameObject("Sword");
		}).gameObject;
		Add<HUD>("HUD", h => {
			h.spriteMan = h.gameObject.AddComponent<SpriteManager>();
			h.spriteMan.material = new Material { mainTexture = new Texture2D(64, 64) };
			h.sprites = Enumerable.Range(0, 4).Select(i => Sprite("Button" + i)).ToArray();
			h.resultsButtons = new GameObject[0];
		});
		// The sword flag decides whether the granted abilities include attacking.
		Add<AbilityProgressionController>("Abilities", a => a.sword = sword);
		return knight;
	}

	/// <summary>
	/// Each row gives a level, the key pressed on the results screen, the dialogs expected after
	/// the results and the scene loaded afterwards; key 10 also marks the secret case.
	/// </summary>
	[Theory]
	[InlineData(0, 10, 0, "award divingHelmet;required divingHelmet;", 2)]
	[InlineData(3, 12, 0, "ending;", 2)]
	[InlineData(0, 3, 10, "special 0;", 9)]
	[InlineData(0, 0, 8, "", 2)]
	[InlineData(0, 0, 0, "", 7)]
	public void LevelEndSavesShowsAndMoves(int world, int level, int key, string dialogs, int scene)
	{
		Persistent();
		NewGame();
		// In the secret case all 13 world 0 secrets are set and the knight takes a Secret hit, so
		// the results score is 20 instead of 10.
		bool secret = key == 10;
		if (secret)
			for (int i = 0; i < 13; i++)
				Inv.SetLevelSecret(6 + i, true);
		Engine.LevelLoaded += l => {
			GameObject knight = Knight();
			if (secret)
				knight.SendMessage("ReceivedHit", HitRecord.HitType.Secret);
			new GameObject("Coin").tag = "Coin";
			Add<LevelEnd>("Level End", e => e.gameObject.AddComponent<BoxCollider>());
		};
		Go(() => P.GoToLevel(world, level));
		GameObject end = GameObject.Find("Level End");
		// The knight's collider entering the level end finishes the level.
		end.SendMessage("OnTriggerEnter", GameObject.Find("RunningKnight").collider);
		Engine.Run(0.2f);
		Assert.Contains("victory", Heard());
		Assert.Equal(0f, Time.timeScale);
		// The save write and the results come first, then the row's dialogs, for example the award
		// and requirement of divingHelmet at world 0 level 10.
		Assert.Equal("write;results " + (secret ? 20 : 10) + " 0;" + dialogs, platform.log);
		Assert.True(P.IsLevelCompleted(world, level));
		Send(key);
		Engine.Run(1f);
		// Example: key 0 on world 0 level 0 loads scene 7, the next level, and key 8 returns to
		// scene 2.
		Assert.Equal(scene, Application.loadedLevel);
		// The level end object is destroyed by the scene load.
		Assert.False(end);
	}

	GameFlowController Flow()
	{
		// Adds the knight and the HUD, then a GameFlowController under CommonControllers with
		// pause sounds and a time scale of 0.8.
		Knight();
		var common = new GameObject("CommonControllers");
		return Add<GameFlowController>("Game Flow Controller", f => {
			f.transform.parent = common.transform;
			f.gameObject.AddComponent<AudioSource>();
			f.pauseSound = Clip("pause");
			f.unpauseSound = Clip("unpause");
			f.timeScale = 0.8f;
			f.tabletHUD = new GameObject("Tablet");
		});
	}

	[Fact]
	public void FlowPausesResumesAndSleeps()
	{
		Persistent();
		GameFlowController flow = null;
		Engine.LevelLoaded += l => {
			// At 1280x720 the level runs without the HUD component.
			Screen.width = 1280;
			Screen.height = 720;
			flow = Flow();
		};
		Go(() => P.GoToLevel(0, 0));
		Assert.Null(GameObject.Find("HUD").GetComponent<HUD>());
		Assert.Equal(0.8f, Time.timeScale);
		// Releasing key 6 toggles pause: time stops, music stops and the pause sound plays.
		Send(6, KE.ReleaseTriggered);
		Assert.True(flow.Paused && Time.timeScale == 0f && !MusicOn);
		Assert.Contains("pause", Heard());
		Engine.Run(1f);
		Send(6, KE.ReleaseTriggered);
		Assert.True(!flow.Paused && Time.timeScale == 0.8f && MusicOn);
		Assert.Contains("unpause", Heard());
		// The TimeScale setter applies at once while the game is not paused.
		flow.TimeScale = 0.5f;
		Assert.Equal(0.5f, Time.timeScale);
		// Resuming from sleep leaves the game paused.
		flow.SendMessage("ResumeFromSleep", "");
		Assert.True(flow.Paused && Time.timeScale == 0f);
		// Key 11 released while paused turns sound off; after one step no music plays.
		Send(11, KE.ReleaseTriggered);
		Engine.Step();
		Assert.False(Inv.GetSoundOn() || MusicOn);
	}

	/// <summary>
	/// Each row gives how play stops, the key pressed and the resulting scene: 2 is level select, 3
	/// the store and 6 a restart of world 0 level 0.
	/// </summary>
	[Theory]
	[InlineData("pause", 7, 2)]
	[InlineData("pause", 8, 2)]
	[InlineData("pause", 9, 3)]
	[InlineData("pause", 10, 6)]
	[InlineData("dead", 6, 6)]
	[InlineData("time over", 6, 6)]
	public void FlowKeysLeaveOrRestart(string state, int key, int scene)
	{
		Persistent();
		Engine.LevelLoaded += l => Flow();
		Go(() => P.GoToLevel(0, 0));
		GameObject knight = GameObject.Find("RunningKnight");
		if (state == "pause")
			Send(6, KE.ReleaseTriggered);
		if (state == "dead")
			knight.SendMessage("Hit", new HitRecord { Type = HitRecord.HitType.KillInstantly, Other = knight });
		if (state == "time over") {
			knight.SendMessage("ReceivedHit", HitRecord.HitType.TimeOver);
			Engine.Step();
			Assert.Equal(0f, Time.timeScale);
		}
		// Key 7 is sent as a trigger, the other keys on release.
		Send(key, key == 7 ? KE.Triggered : KE.ReleaseTriggered);
		Engine.Run(1f);
		Assert.Equal(scene, Application.loadedLevel);
		Assert.False(knight);
		// After leaving from the pause menu the music is back, and pausing in the next level stops
		// it again.
		if (state == "pause") {
			Assert.True(MusicOn);
			Go(() => P.GoToLevel(0, 1));
			Send(6, KE.ReleaseTriggered);
			Assert.False(MusicOn);
		}
	}

	/// <summary>
	/// Nests one new object per name in path, starting under parent, and returns the deepest one.
	/// </summary>
	static GameObject Chain(string path, Transform parent = null)
	{
		foreach (string name in path.Split('/')) {
			var g = new GameObject(name);
			g.transform.parent = parent;
			parent = g.transform;
		}
		return parent.gameObject;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TutorialShownOnceAndAbilitiesGiven(bool completed)
	{
		Persistent();
		NewGame();
		// Whether world 0 level 0 counts as completed decides whether jumping is already allowed
		// when the level starts.
		Inv.SetLevelCompleted(6, completed);
		Engine.LevelLoaded += l => {
			Knight(true);
			GameObject popup = Chain("TutorialPopup/Position/Size/tutorial");
			var animation = popup.AddComponent<Animation>();
			foreach (string clip in new[] { "enter", "exit" })
				animation.AddClip(new AnimationClip(clip, 0.1f), clip);
			Chain("tutorial_image", popup.transform).AddComponent<MeshRenderer>();
			Add<TutorialController>("Tutorial", t => {
				t.transform.parent = new GameObject("Jump Tutorial").transform;
				t.popupMaterial = new Material();
				t.snapToFloor = false;
			});
		};
		Go(() => P.GoToLevel(0, 0));
		KnightInventory knight = GameObject.Find("RunningKnight").GetComponent<KnightInventory>();
		// The sword grants attacking, and the Abilities object is gone once the level runs.
		Assert.True(knight.AttackAllowed && !GameObject.Find("Abilities"));
		Assert.Equal(completed, knight.JumpAllowed);
		if (!completed) {
			// Activating the tutorial grants jumping, freezes time and shows the popup; key 0
			// closes it and sets TutorialShown.
			GameObject.Find("Jump Tutorial/Tutorial").SendMessage("Activate");
			Engine.Run(0.3f);
			Assert.True(knight.JumpAllowed && Time.timeScale == 0f && GameObject.Find("TutorialPopup/Position/Size/tutorial"));
			Send(0);
			Engine.Run(0.3f);
			Assert.True(P.TutorialShown && Time.timeScale == 1f);
			// Once the tutorial has been shown, a reset level builds neither the tutorial nor its
			// popup.
			Go(P.ResetLevel);
		}
		Assert.False(GameObject.Find("Jump Tutorial"));
		Assert.True(GameObject.Find("RunningKnight").GetComponent<KnightInventory>().JumpAllowed);
		Assert.Null(GameObject.Find("TutorialPopup/Position/Size/tutorial"));
	}

	[Fact]
	public void StoreOpensEquipsAndCloses()
	{
		Persistent();
		NewGame();
		Engine.LevelLoaded += l => {
			// Only the store scene, 3, gets the knight and the store.
			if (l != 3)
				return;
			Knight();
			Add<StoreManager>("Store", m => {
				m.sprites = new SpriteDefinition[0];
				m.spriteParent = new GameObject("Sprites");
				m.equipArmorSound = Clip("armorSound");
				m.equipWeaponSound = Clip("weaponSound");
			});
		};
		Go(() => P.GoToLevel(0, 0));
		Go(P.GoToStore);
		// Opening the store updates the inventory, then shows the store.
		Assert.Equal("update;store;", platform.log);
		GameObject store = GameObject.Find("Store");
		// The shield slot plays the weapon sound and the head slot plays the armor sound.
		store.SendMessage("PlayEquipSound", "shield");
		Assert.Contains("weaponSound", Heard());
		store.SendMessage("PlayEquipSound", "head");
		Assert.Contains("armorSound", Heard());
		// The armor prefab is registered under Items/Armor, so committing armor attaches a copy to
		// attach1.
		Engine.RegisterResource("Items/Armor", Nodes("Armor", 1, null)[0].gameObject);
		store.SendMessage("CommitInventory", "{\"items\":{\"armor\":true}}");
		Assert.True(Inv.GetEquipped("armor") && GameObject.Find("RunningKnight/attach1/armor"));
		Send(7);
		Assert.Equal("cancel", GameObject.Find("UISoundPlayer").audio.clip.name);
		store.SendMessage("CloseStore");
		// Closing the store writes the inventory, exits and hides, then loads scene 6 again.
		Assert.Equal("update;store;write;exit;hide;", platform.log);
		Engine.Run(1f);
		Assert.Equal(6, Application.loadedLevel);
	}
}
