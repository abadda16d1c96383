/*
 * Tests for the running knight's moves, hits, worn items, HUD, tutorial, wind-down timer and key
 * recording. Each test builds a small scene by hand. Small helpers place objects on layers, add
 * box colliders and park prefabs under an inactive holder. Level builds the ground, the touch
 * controller, the knight with its inventory and attach points, and the ability controller, then
 * steps once. Tests then drive input through Press, advance time with Engine.Run or Engine.Step,
 * and assert on KnightMotion's style and attack, inventory state, time scale and spawned clones.
 * The fields player, motion and inv are assigned only in Level, so a test that reads them must
 * call Level first.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using Style = KnightMotion.MovementStyle;
using Attack = KnightMotion.AttackType;
using HitType = HitRecord.HitType;

public class KnightTests : GameTest
{
	/// <summary>
	/// Assigned by Level; null in any test that has not called it.
	/// </summary>
	GameObject player;
	KnightMotion motion;
	KnightInventory inv;

	static GameObject Obj(string name, float x, float y, Constants.Layers layer = 0, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		// The parent is set before the position, and transform.position is world space, so x and y
		// are world coordinates even under a moved parent.
		go.transform.position = new Vector3(x, y, 0);
		go.layer = (int)layer;
		return go;
	}

	static Collider Box(GameObject go, float w, float h)
	{
		var box = go.AddComponent<BoxCollider>();
		// Depth is always 1, so only width and height vary in these side-on scenes.
		box.size = new Vector3(w, h, 1);
		return box;
	}

	// A prefab: an active object under an inactive holder, so it never runs itself
	static GameObject Prefab(string name, string path = null)
	{
		var holder = GameObject.Find("Prefabs") ?? new GameObject("Prefabs");
		holder.SetActive(false);
		var go = new GameObject(name);
		go.transform.parent = holder.transform;
		// With a path, the object is also handed to Engine.RegisterResource under that path; Item
		// uses this with "Items/" paths.
		if (path != null) Engine.RegisterResource(path, go);
		return go;
	}

	// A component set up as a scene holds it, before its Awake
	static T Add<T>(GameObject go, Action<T> set) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		// Reactivation is what runs Awake and OnEnable, now with set's values in place; go ends up
		// active even if it started inactive.
		go.SetActive(true);
		return c;
	}

	// Ground under the knight, the touch controller and the knight, with the abilities a level grants
	void Level(bool jump = false, bool sword = false, bool slide = false, bool shield = false,
		bool doubleJump = false, bool wallJump = false, bool windDown = false)
	{
		// The ground is centred at y -0.5 with height 1, so its top is y 0 and it spans x -500 to
		// 500. The knight's 1x1 box at y 0.5 rests exactly on it.
		Box(Obj("Ground", 0, -0.5f, Constants.Layers.SolidToPlayer), 1000, 1);
		Obj("TouchController", 0, 0).AddComponent<TouchController>();
		player = Obj("RunningKnight", 0, 0.5f, Constants.Layers.Player);
		player.tag = "Player";
		// The knight stays inactive until every field below is filled, so KnightInventory and
		// KnightMotion wake fully configured when it is activated.
		player.SetActive(false);
		Box(player, 1, 1);
		player.AddComponent<Rigidbody>();
		inv = player.AddComponent<KnightInventory>();
		// WindDownTime relies on these values: 1 s of wind-down time and 0.5 s of action bonus.
		inv.windDownTime = 1;
		inv.actionTimeBonus = 0.5f;
		inv.attachPoints = new Transform[4];
		for (int i = 0; i < 4; i++)
			inv.attachPoints[i] = Obj("Attach" + i, 0, 1, 0, player.transform).transform;
		motion = player.AddComponent<KnightMotion>();
		// The shield volume sits above the head (y 1.2) and the sword volume in front (x 0.8).
		// Both become triggers below.
		motion.shieldUpVolume = Obj("Shield", 0, 1.2f, Constants.Layers.Shield, player.transform);
		motion.swordVolume = Obj("Sword", 0.8f, 0.5f, Constants.Layers.Weapon, player.transform);
		Box(motion.shieldUpVolume, 1, 0.4f).isTrigger = true;
		Box(motion.swordVolume, 0.6f, 0.4f).isTrigger = true;
		player.SetActive(true);
		// The abilities object is built after the knight and takes its flags from Level's
		// arguments. Equipping sword and shield is always allowed.
		Add<AbilityProgressionController>(new GameObject("Abilities"), a =>
		{
			a.jump = jump; a.sword = sword; a.slide = slide; a.shield = shield;
			a.doubleJump = doubleJump; a.wallJump = wallJump; a.windDownEnabled = windDown;
			a.swordEquippable = a.shieldEquippable = true;
		});
		Engine.Step();
	}

	// Presses a move's key through the devices: 0 jump, 1 sword, 2 slide, 3 shield
	static void Press(int move, bool down = true)
	{
		if (move == 0) Input.SetButton("Jump", down);
		if (move == 1) Input.SetButton("Attack", down);
		// Vertical carries both slide and shield: -1 for slide (move 2), +1 for shield (move 3),
		// and 0 on release. For example, Press(3, false) sets it to 0. A negative move matches no
		// branch and presses nothing.
		if (move >= 2) Input.SetAxis("Vertical", !down ? 0 : move == 2 ? -1 : 1);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(0, false)]
	[InlineData(1, true)]
	[InlineData(1, false)]
	[InlineData(2, true)]
	[InlineData(2, false)]
	[InlineData(3, true)]
	[InlineData(3, false)]
	public void MovesFromKeys(int move, bool allowed)
	{
		// When allowed, only the pressed move's ability is granted. When not allowed, every
		// ability is off.
		Level(jump: allowed && move == 0, sword: allowed && move == 1, slide: allowed && move == 2, shield: allowed && move == 3);
		Press(move);
		Engine.Run(0.1f);
		// Only jump and slide change the style. Sword and shield keep Run and show up as an attack
		// instead, with only that attack's volume active.
		Assert.Equal(!allowed ? Style.Run : move == 0 ? Style.Jump : move == 2 ? Style.Slide : Style.Run, motion.Style);
		Attack attack = !allowed ? Attack.None : move == 1 ? Attack.Sword : move == 3 ? Attack.ShieldUp : Attack.None;
		Assert.Equal(attack, motion.Attack);
		Assert.Equal(attack == Attack.Sword, motion.swordVolume.activeSelf);
		Assert.Equal(attack == Attack.ShieldUp, motion.shieldUpVolume.activeSelf);
		// Only an allowed jump lifts the knight above y 0.7 from its start of 0.5 within 0.1 s. In
		// every case the knight is expected to have run past x 0.4.
		Assert.Equal(move == 0 && allowed, player.transform.position.y > 0.7f);
		Assert.True(player.transform.position.x > 0.4f);
	}

	[Theory]
	[InlineData(false, false, Style.Jump, 1)]
	[InlineData(true, false, Style.DoubleJump, 1)]
	[InlineData(true, true, Style.Jump, -1)]
	public void JumpsInTheAir(bool doubleJump, bool wallJump, Style style, float facing)
	{
		// The wall is centred at (1.5, 6) with height 10, so it spans x 1 to 2 and y 1 to 11. Its
		// bottom is level with the knight's top while running, so only an airborne knight meets
		// it.
		Box(Obj("Wall", 1.5f, 6, Constants.Layers.SolidToPlayer), 1, 10);
		Level(jump: true, doubleJump: doubleJump, wallJump: wallJump);
		Press(0);
		Engine.Run(0.1f);
		// The jump is held for 0.1 s, released for 0.2 s, then pressed again in the air. With wall
		// jump the knight is expected to face -x (right.x -1), even when double jump is also
		// granted.
		Press(0, false);
		Engine.Run(0.2f);
		Press(0);
		Engine.Run(0.06f);
		Assert.Equal(style, motion.Style);
		Assert.Equal(facing, player.transform.right.x, 3);
	}

	// Sword, shield and body contacts, and what the enemy is told (its dealt-hit effect, or its death)
	[Theory]
	[InlineData(HitType.Enemy, -1, 0, true)]
	[InlineData(HitType.Enemy, 1, 0, false)]
	[InlineData(HitType.Normal, 1, 0, true)]
	[InlineData(HitType.Normal, 1, 1, false)]
	[InlineData(HitType.Normal, 3, 2, false)]
	[InlineData(HitType.ShieldBlockable, 3, 0, false)]
	[InlineData(HitType.ShieldBlockable, 1, 1, true)]
	[InlineData(HitType.KillInstantly, 1, 1, true)]
	public void Hits(HitType type, int move, int touched, bool dies)
	{
		Level(sword: true, shield: true);
		// The enemy starts above and ahead of the knight at (1, 1.5) and falls at 3 units per
		// second.
		var enemy = Obj("Enemy", 1, 1.5f, Constants.Layers.Enemy);
		Box(enemy, 1, 1);
		enemy.AddComponent<Rigidbody>().velocity = new Vector3(0, -3, 0);
		var dealt = Prefab("Dealt");
		Add<Enemy>(enemy, e => e.enemyDealtHitEffect = dealt);
		Add<HitObject>(enemy, h => h.hitType = type);
		// A move of -1 presses nothing, so the knight just runs.
		Press(move);
		Engine.Run(0.06f);
		// touched picks which knight collider reports the contact: 0 body, 1 sword volume, 2
		// shield volume.
		Collider[] touch = { player.collider, motion.swordVolume.collider, motion.shieldUpVolume.collider };
		// SendMessage calls OnTriggerEnter on every component of the enemy, Enemy and HitObject
		// alike, without any physics contact.
		enemy.SendMessage("OnTriggerEnter", touch[touched]);
		Engine.Step();
		Assert.Equal(dies, motion.Style == Style.Death);
		// Unity's overloaded == makes a destroyed object equal null. So the enemy survives exactly
		// when the knight dies, and only then is the "(Clone)" of its dealt-hit effect found.
		Assert.Equal(dies, enemy != null);
		Assert.Equal(dies, GameObject.Find("Dealt(Clone)") != null);
	}

	HitObject Hazard(HitType type)
	{
		// The hazard sits at the origin, overlapping the knight. Tests call its OnTriggerEnter
		// directly.
		var hazard = Obj("Hazard", 0, 0);
		Box(hazard, 1, 1);
		return Add<HitObject>(hazard, h => h.hitType = type);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void WearableAbsorbsHits(bool singleUse)
	{
		var helmet = Prefab("Helmet", "Items/DivingHelmet").AddComponent<ItemTakeHitWearable>();
		helmet.hitType = new[] { HitType.Water, HitType.Pit };
		helmet.singleUse = singleUse;
		// The helmet's prefab is registered under Items/DivingHelmet, and divingHelmet is marked
		// owned before Level builds the knight.
		InventoryManager.Instance.SetOwned("divingHelmet", true);
		Level();
		Engine.Step();
		// Attach point 0 is expected to hold the worn helmet.
		Assert.Equal(1, inv.attachPoints[0].childCount);
		var water = Hazard(HitType.Water);
		water.OnTriggerEnter(player.collider);
		Engine.Step();
		Assert.Equal(Style.Run, motion.Style);
		// Water is in the helmet's list, so the first soak leaves the knight running. A single-use
		// helmet is removed by it.
		Assert.Equal(singleUse ? 0 : 1, inv.attachPoints[0].childCount);
		water.OnTriggerEnter(player.collider);
		// Checked without a step: a second water hit kills only once the helmet is gone.
		Assert.Equal(singleUse ? Style.Death : Style.Run, motion.Style);
		// Enemy is not in the helmet's list, so this kills the knight even with a reusable helmet
		// still worn.
		Hazard(HitType.Enemy).OnTriggerEnter(player.collider);
		Assert.Equal(Style.Death, motion.Style);
	}

	/// <summary>
	/// A PlatformTools subclass that answers ShowOnScreenButtons from onScreen and keeps the ten
	/// ShowResults arguments, in order, in results.
	/// </summary>
	class Tools : PlatformTools
	{
		public bool onScreen = true;
		public int[] results;
		public override bool ShowOnScreenButtons() { return onScreen; }
		public override void ShowResults(int a, int b, int c, int d, int e, int f, int g, int h, int i, int j)
		{
			results = new[] { a, b, c, d, e, f, g, h, i, j };
		}
	}

	static Tools Platform()
	{
		var tools = new Tools();
		// Writes the private static _instance field so PlatformTools uses this object. If that
		// field name changes, GetField returns null and this line throws NullReferenceException.
		typeof(PlatformTools).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, tools);
		return tools;
	}

	static HUD Hud()
	{
		var go = new GameObject("HUD");
		// The HUD is built inactive, so it wakes with its sprite manager, sprites and results
		// button already assigned.
		go.SetActive(false);
		var hud = go.AddComponent<HUD>();
		hud.spriteMan = go.AddComponent<SpriteManager>();
		hud.spriteMan.material = new Material { mainTexture = new Texture2D(64, 64) };
		hud.sprites = new SpriteDefinition[4];
		// Four 40x40 buttons at x 0, 100, 200 and 300, each with one 8x8 frame. Their order
		// matches Press: jump, attack, slide, shield.
		for (int i = 0; i < 4; i++)
			hud.sprites[i] = new SpriteDefinition { position = Obj("Button" + i, 100 * i, 40, 0, go.transform), width = 40, height = 40,
				animation = new SpriteDefinition.SpriteAnimation { frames = new[] { new SpriteDefinition.AnimationFrame { width = 8, height = 8 } } } };
		hud.resultsButtons = new[] { Obj("Next", 700, 40, 0, go.transform) };
		go.SetActive(true);
		return hud;
	}

	Collectible Pickup(HitType type, string tag = "Untagged")
	{
		// The object is named after its hit type, so a secret is named "Secret". It sits at (5,
		// 1), ahead of the knight, on a kinematic body so it does not fall.
		var go = Obj(type.ToString(), 5, 1, Constants.Layers.TriggerPlayer);
		go.tag = tag;
		Box(go, 0.5f, 0.5f);
		go.AddComponent<Rigidbody>().isKinematic = true;
		return Add<Collectible>(go, c => c.hitType = type);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void HudShowsAllowedButtons(bool onScreen)
	{
		Platform().onScreen = onScreen;
		Level(jump: true, shield: true);
		HUD hud = Hud();
		Engine.Step();
		bool[] shown = Array.ConvertAll(hud.sprites, s => s.Visible);
		// With jump and shield granted, only sprites 0 and 3 may show, and only when the platform
		// wants on-screen buttons.
		Assert.Equal(new[] { onScreen, false, false, onScreen }, shown);
		Assert.False(hud.resultsButtons[0].activeSelf);
	}

	[Fact]
	public void WindDownTime()
	{
		Application.loadedLevel = (int)Constants.Scene.FirstLevel;
		Level(sword: true, windDown: true);
		// The flow controller is placed under a CommonControllers object.
		Add<GameFlowController>(Obj("Game Flow Controller", 0, 0, 0, Obj("CommonControllers", 0, 0).transform), f => { });
		Engine.Run(0.8f);
		var enemy = Hazard(HitType.Enemy);
		Press(1);
		Engine.Run(0.06f);
		enemy.OnTriggerEnter(motion.swordVolume.collider);
		// By now about 1.26 s have run (0.8 + 0.06 + 0.4) against Level's windDownTime of 1, so
		// the assertion below depends on what the sword kill did to the timer.
		Engine.Run(0.4f);
		Assert.False(inv.TimeOver);
		Pickup(HitType.WindUpKey).OnTriggerEnter(player.collider);
		Engine.Run(0.8f);
		Assert.False(inv.TimeOver);
		Assert.Equal(1f, Time.timeScale);
		Engine.Run(0.4f);
		Assert.True(inv.TimeOver);
		// When time runs out, the game is expected to stop by setting timeScale to 0.
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void CoinsAndSecretScoredAtLevelEnd()
	{
		Tools tools = Platform();
		Application.loadedLevel = (int)Constants.Scene.FirstLevel;
		Level();
		HUD hud = Hud();
		// Three coins are placed but only two are collected, so CoinCount is 2.
		Collectible[] coins = { Pickup(HitType.Coin, "Coin"), Pickup(HitType.Coin, "Coin"), Pickup(HitType.Coin, "Coin") };
		Collectible secret = Pickup(HitType.Secret);
		var end = Obj("Level End", 50, 0);
		Box(end, 1, 1);
		end.AddComponent<LevelEnd>();
		Engine.Step();
		coins[0].OnTriggerEnter(player.collider);
		coins[1].OnTriggerEnter(player.collider);
		secret.OnTriggerEnter(player.collider);
		Engine.Step();
		Assert.Null(GameObject.Find("Secret"));
		Assert.Equal(2, inv.CoinCount);
		end.SendMessage("OnTriggerEnter", player.collider);
		Engine.Run(0.1f);
		// The ten ShowResults arguments captured by Tools. Its 2 and 3 match the coins collected
		// and placed.
		Assert.Equal(new[] { 10, 40, 2, 3, 10, 60, 0, 0, (int)GameProgression.Rank.B, 0 }, tools.results);
		Assert.True(hud.resultsButtons[0].activeSelf);
		// After the results, the Next button shows and the jump button is hidden.
		Assert.False(hud.sprites[0].Visible);
	}

	// Nested objects along a path, each with the given components; returns the last
	static GameObject Path(string path, params Type[] components)
	{
		Transform parent = null;
		foreach (string name in path.Split('/'))
		{
			// The first name is looked up with GameObject.Find, later ones among the current
			// object's children. Any missing object is created at the origin under its parent.
			Transform t = parent == null ? GameObject.Find(name)?.transform : parent.Find(name);
			parent = t ?? Obj(name, 0, 0, 0, parent).transform;
		}
		// Components go only on the last object. A later call with the same prefix reuses the
		// existing chain, as the tutorial_image call does.
		foreach (Type c in components) parent.gameObject.AddComponent(c);
		return parent.gameObject;
	}

	static Animation Clip(GameObject go, string name)
	{
		// go must already have an Animation component. Each call also makes the new clip the
		// default, so after "enter" then "exit" the default is "exit" and both stay registered.
		go.animation.clip = new AnimationClip(name, 0.1f);
		go.animation.AddClip(go.animation.clip, name);
		return go.animation;
	}

	[Fact]
	public void TutorialSnapsKnightAndPointsAtUnlockedButton()
	{
		Application.loadedLevel = (int)Constants.Scene.FirstLevel;
		Level();
		HUD hud = Hud();
		GameObject popup = Path("TutorialPopup/Position/Size/tutorial", typeof(Animation));
		Clip(popup, "enter");
		Clip(popup, "exit");
		Path("TutorialPopup/Position/Size/tutorial/tutorial_image", typeof(MeshRenderer));
		Clip(Path("TutorialPopup/Finger Position/FingerOffset/FingerSize/HUDfinger", typeof(Animation)), "point");
		// The tutorial controller sits under a "Sword Tutorial" object and snaps the knight to (3,
		// 0.5).
		var tutorial = Add<TutorialController>(Obj("Tutorial", 0, 0, 0, Obj("Sword Tutorial", 0, 0).transform), t =>
		{
			t.popupMaterial = new Material();
			t.popupTopic = TutorialController.Topic.Sword;
			t.snapPosition = Obj("Snap", 3, 0.5f).transform;
		});
		Engine.Run(0.1f);
		// Sword is not granted, so the attack button starts hidden. Activating the tutorial is
		// expected to freeze time, snap the knight, reveal the button and move the finger onto it.
		Assert.False(hud.sprites[1].Visible);
		tutorial.SendMessage("Activate");
		Engine.Run(0.3f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(new Vector3(3, 0.5f, 0), player.transform.position);
		Assert.True(hud.sprites[1].Visible);
		Assert.Equal(hud.GetSpritePosition(HUD.HudSpriteIndex.AttackButton), GameObject.Find("TutorialPopup/Finger Position").transform.position);
		// Pressing attack while frozen is expected to resume time and start the sword attack.
		Press(1);
		Engine.Run(0.3f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Attack.Sword, motion.Attack);
	}

	// Equips prefab items as the store leaves them, one per attach point: head, body, weapon, shield
	static T Item<T>(string name, string path) where T : Component
	{
		InventoryManager.Instance.SetOwned(name, true);
		// Marks the store name as owned, then creates a prefab registered at "Items/" plus path
		// and carrying T.
		return Prefab(path, "Items/" + path).AddComponent<T>();
	}

	[Fact]
	public void EquipmentWornAndTakenOff()
	{
		Application.loadedLevel = (int)Constants.Scene.FirstLevel;
		Item<ItemStopWindDown>("divingHelmet", "DivingHelmet");
		Item<ItemTimeScale>("armor", "Armor").timeScale = 0.5f;
		var gun = Item<ItemShootProjectile>("fireSword", "FireSword");
		gun.attack = Attack.Sword;
		gun.velocity = new Vector3(10, 0, 0);
		gun.projectile = Prefab("Bolt");
		gun.projectile.AddComponent<Rigidbody>().useGravity = false;
		Item<ItemCoinMagnetShield>("magnetShield", "MagnetShield").radius = 3;
		// All four items are owned and registered before Level builds the knight.
		Level(sword: true, shield: true, windDown: true);
		Add<GameFlowController>(Obj("Game Flow Controller", 0, 0), f => { });
		Engine.Run(0.1f);
		Assert.All(inv.attachPoints, t => Assert.Equal(1, t.childCount));
		Assert.Equal(0.5f, Time.timeScale);
		// The armor's timeScale of 0.5 is applied, and the helmet's ItemStopWindDown turns
		// wind-down off.
		Assert.False(inv.WindDownEnabled);
		Press(1);
		Engine.Run(0.06f);
		Assert.Equal(10, GameObject.Find("Bolt(Clone)").rigidbody.velocity.x);
		var coin = Pickup(HitType.Coin).gameObject;
		// The coin starts at offset (2, 1), a distance of about 2.24, inside the magnet shield's
		// radius of 3.
		coin.transform.position = player.transform.position + new Vector3(2, 1, 0);
		coin.AddComponent<TargetSeeker>().seekTime = 0.1f;
		Press(3);
		Engine.Run(0.3f);
		Assert.True(Vector3.Distance(coin.transform.position, player.transform.position) < 0.5f);
		foreach (string name in new[] { "divingHelmet", "armor", "fireSword", "magnetShield" })
			InventoryManager.Instance.SetOwned(name, false);
		// After ownership is cleared, InventoryChanged must be called for the knight to drop its
		// items and undo their effects.
		inv.InventoryChanged();
		Engine.Step();
		Assert.All(inv.attachPoints, t => Assert.Equal(0, t.childCount));
		Assert.Equal(1f, Time.timeScale);
		Assert.True(inv.WindDownEnabled);
	}

	/// <summary>
	/// Records the bool from the last Activate message.
	/// </summary>
	class Probe : MonoBehaviour
	{
		public bool activated;
		void Activate(bool on) { activated = on; }
	}

	[Fact]
	public void ItemsFreezeActivateAndJumble()
	{
		var radius = Item<ItemActivateRadius>("divingHelmet", "DivingHelmet");
		radius.radius = 3;
		radius.layer = Constants.Layers.Enemy;
		radius.requireMovementStyle = true;
		radius.style = Style.Slide;
		var freeze = Item<ItemFreezeEnemies>("fireSword", "FireSword");
		freeze.distance = 3;
		freeze.layer = Constants.Layers.Enemy;
		freeze.requireAttack = true;
		freeze.attack = Attack.Sword;
		var clip = new AudioClip("clang", 1);
		Item<ItemJumbleSounds>("armor", "Armor").soundBank = new[] { clip };
		// The enemy at x 2.5 is within both the radius of 3 and the freeze distance of 3 of the
		// knight at x 0.
		var enemy = Obj("Enemy", 2.5f, 0.5f, Constants.Layers.Enemy);
		Box(enemy, 1, 1);
		enemy.AddComponent<MeshRenderer>();
		var probe = enemy.AddComponent<Probe>();
		Level(sword: true, slide: true);
		// A single animation entry whose "step" sound the armor's sound bank is expected to
		// replace with "clang".
		var animations = Add<KnightAnimation>(player, a => a.animations = new[] {
			new KnightAnimation.AnimationData { style = Style.Death, sound = new AudioClip("step", 1) } }).animations;
		enemy.AddComponent<Enemy>();
		Engine.Run(0.06f);
		Assert.Same(clip, animations[0].sound);
		Assert.False(probe.activated);
		Press(2);
		Engine.Run(0.06f);
		// Sliding satisfies the radius item's style requirement and activates the nearby enemy.
		// The sword attack then satisfies the freeze item, which removes the Enemy component.
		Assert.True(probe.activated);
		Assert.NotNull(enemy.GetComponent<Enemy>());
		Press(1);
		Engine.Run(0.06f);
		Assert.Null(enemy.GetComponent<Enemy>());
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AcceleratorOrStoreFreeze(bool store)
	{
		Level();
		Add<KnightAccelerator>(new GameObject("Accelerator"), a => a.rate = 1);
		if (store)
			Add<StoreManager>(new GameObject("Store"), s => { s.sprites = new SpriteDefinition[0]; s.spriteParent = new GameObject("Sprites"); });
		Engine.Run(1);
		// Precision 0 rounds both values to whole numbers. The accelerator should reach 10 after 1
		// s at rate 1, unless a store holds the knight idle at 0.
		Assert.Equal(store ? 0 : 10, player.rigidbody.velocity.x, 0);
		Assert.Equal(store ? Style.Idle : Style.Run, motion.Style);
	}

	KeyRecorder Recorder(KeyRecorder.Mode mode, string file, GameObject dust, AudioClip steps)
	{
		return Add<KeyRecorder>(new GameObject("Recorder " + mode), r =>
		{
			r.mode = mode;
			r.filename = file;
			r.player = player;
			r.playerAnim = player.animation;
			r.objectsToWatch = new GameObject[0];
			r.spawnsToWatch = new[] { dust };
			r.audioToWatch = new[] { steps };
		});
	}

	[Theory]
	[InlineData(KeyRecorder.Mode.Playback, false, true)]
	[InlineData(KeyRecorder.Mode.ConditionalPlayback, true, true)]
	[InlineData(KeyRecorder.Mode.ConditionalPlayback, false, false)]
	public void RecordAndPlayBack(KeyRecorder.Mode mode, bool intro, bool plays)
	{
		// A unique temp file for the recording, deleted in the finally block even if playback
		// throws.
		string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString());
		Obj("Game Camera", 0, 2).AddComponent<Camera>().tag = "MainCamera";
		Level(jump: true);
		var steps = new AudioClip("steps", 0.5f);
		var dust = Prefab("Dust");
		dust.AddComponent<Light>();
		var mixer = Add<AudioMixer>(player, m =>
		{
			m.loopingChannel1 = Obj("Loop1", 0, 0, 0, player.transform).AddComponent<AudioSource>();
			m.loopingChannel2 = Obj("Loop2", 0, 0, 0, player.transform).AddComponent<AudioSource>();
		});
		player.AddComponent<Animation>();
		Clip(player, "run");
		Clip(player, "jump");
		Add<KnightAnimation>(player, a =>
		{
			a.animator = player.animation;
			a.animations = new[] {
				new KnightAnimation.AnimationData { name = "run", style = Style.Run, sound = steps, soundLoops = true },
				new KnightAnimation.AnimationData { name = "jump", style = Style.Jump, spawn = dust } };
		});
		Recorder(KeyRecorder.Mode.Record, file, dust, steps);
		Engine.Run(0.1f);
		// The looping run sound is expected on the second looping channel.
		Assert.Same(steps, mixer.loopingChannel2.clip);
		Press(0);
		Engine.Run(0.2f);
		Assert.True(player.animation["jump"].enabled);
		// Pause then one step. The second recorder reads the file, so the recording must be
		// written by this point.
		Input.SetButton("Pause", true);
		Engine.Step();
		Vector3 end = player.transform.position;
		try
		{
			// Position, velocity and channel clips are reset, so anything seen afterwards must
			// come from playback.
			player.transform.position = Vector3.zero;
			player.rigidbody.velocity = Vector3.zero;
			mixer.loopingChannel1.clip = mixer.loopingChannel2.clip = null;
			// In ConditionalPlayback, whether playback runs depends on this object's presence.
			if (intro) new GameObject("Intro Sequence Controller");
			Recorder(mode, file, dust, steps);
			Engine.Run(0.5f);
		}
		finally { System.IO.File.Delete(file); }
		Assert.Equal(plays, player.GetComponent<DummyKnightMotion>() != null);
		Assert.Equal(plays, player.transform.position.y > 1);
		// Playback is expected to add exactly one Light, from the dust tied to the replayed jump.
		Assert.Equal(plays ? 2 : 1, UnityEngine.Object.FindObjectsOfType(typeof(Light)).Length);
	}
}
