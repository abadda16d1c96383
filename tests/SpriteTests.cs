/*
 * Exercises sprite-driven MonoBehaviours by building them in code, advancing the engine with
 * Engine.Step and Engine.Run, and asserting frames, visibility, UVs, layout and persistence. Make
 * and Child assemble scenes, and Tap feeds one touch through the input layer. Each test builds its
 * objects inactive and activates them last, so startup code sees fields that were set beforehand.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class SpriteTests : GameTest
{
	/// <summary>A sprite script on a new object, given a 256x256 sheet and one 3-frame sprite (0.1, 0.2, 0.3 s) at each client.</summary>
	internal static T Make<T>(string name, SpriteDefinition.PlayMode mode, params GameObject[] clients) where T : MonoBehaviour
	{
		var g = new GameObject(name);
		g.SetActive(false);
		var man = g.AddComponent<SpriteManager>();
		man.material = new Material { mainTexture = new Texture2D(256, 256) };
		// A client that already has a parent keeps it; only parentless clients are moved under the
		// new object.
		foreach (GameObject c in clients) c.transform.parent = c.transform.parent ?? g.transform;
		T script = g.AddComponent<T>();
		// GetField without binding flags finds only public instance fields, so T must expose
		// public fields named spriteMan and sprites.
		typeof(T).GetField("spriteMan").SetValue(script, man);
		// Each client gets one sprite with three 32-pixel frames at left 0, 32 and 64, lasting
		// 0.1, 0.2 and 0.3 s.
		typeof(T).GetField("sprites").SetValue(script, clients.Select(c => new SpriteDefinition {
			position = c, width = 1, height = 1, animation = new SpriteDefinition.SpriteAnimation {
				playMode = mode,
				frames = new[] { 0.1f, 0.2f, 0.3f }.Select((d, i) => new SpriteDefinition.AnimationFrame { left = 32 * i, width = 32, height = 32, duration = d }).ToArray() } }).ToArray());
		g.SetActive(true);
		return script;
	}

	static GameObject Child(GameObject parent, string name, string tag, Vector3 local)
	{
		var g = new GameObject(name) { tag = tag };
		g.transform.parent = parent.transform;
		g.transform.localPosition = local;
		return g;
	}

	[Theory]
	[InlineData(SpriteDefinition.PlayMode.Loop, 0, true)]
	[InlineData(SpriteDefinition.PlayMode.Clamp, 2, true)]
	[InlineData(SpriteDefinition.PlayMode.Once, 2, false)]
	[InlineData(SpriteDefinition.PlayMode.Manual, -1, true)]
	public void AnimPlayerStepsFramesByPlayMode(SpriteDefinition.PlayMode mode, int frame, bool visible)
	{
		var player = Make<AnimPlayer>("Torch", mode, new GameObject("Flame"));
		player.randomizeStartFrame = false;
		SpriteDefinition sprite = player.sprites[0];
		Engine.Step();
		// After one step, Manual mode reports frame -1 and every other mode starts at frame 0.
		Assert.Equal(mode == SpriteDefinition.PlayMode.Manual ? -1 : 0, sprite.CurrentFrame);
		// 0.7 s is past the 0.6 s total. Loop wraps to frame 0, Clamp holds frame 2, Once stops on
		// frame 2 but hidden, and Manual stays at -1.
		Engine.Run(0.7f);
		Assert.Equal(frame, sprite.CurrentFrame);
		Assert.Equal(visible, sprite.Visible);
		// For frame 2 this gives 64/256 = 0.25. Max turns Manual's -1 into a UV of 0.
		Assert.Equal(32 * Mathf.Max(frame, 0) / 256f, sprite.InternalSprite.lowerLeftUV.x);
	}

	[Fact]
	public void MainMenuShowsSoundAndCloudSettings()
	{
		InventoryManager.Instance.SetSoundOn(false);
		// With sound off, items 4 and 6 must show frame 1 and item 6 must be hidden. With sound
		// and cloud on, both must return to frame 0.
		var menu = Make<MainMenuSprites>("Main Menu", SpriteDefinition.PlayMode.Loop, Enumerable.Range(0, 7).Select(i => new GameObject("Item" + i)).ToArray());
		Engine.Run(0.5f);
		Assert.Equal(1, menu.sprites[4].CurrentFrame);
		Assert.Equal(1, menu.sprites[6].CurrentFrame);
		Assert.False(menu.sprites[6].Visible);
		InventoryManager.Instance.SetSoundOn(true);
		InventoryManager.Instance.SetCloudEnabled(true);
		Engine.Run(0.5f);
		Assert.Equal(0, menu.sprites[4].CurrentFrame);
		Assert.Equal(0, menu.sprites[6].CurrentFrame);
	}

	[Fact]
	public void GuiLaidOutToScreenAndKeptAcrossLevels()
	{
		var root = new GameObject("Cards");
		root.SetActive(false);
		var card = Child(root, "Card", "GUIRelativePosition", new Vector3(0.5f, 0.25f, 2));
		var frame = Child(card, "Frame", "GUIRelativeSize", Vector3.zero);
		frame.transform.localScale = Vector3.one * 0.1f;
		root.AddComponent<GUIRelativePositioner>();
		root.AddComponent<PersistentObject>();
		root.SetActive(true);
		var icon = new GameObject("Icon") { tag = "GUIRelativePosition" };
		icon.transform.position = new Vector3(0.25f, 0.5f, 0);
		var sprites = Make<CardSprites>("Card Sprites", SpriteDefinition.PlayMode.Clamp, icon);
		// Relative (0.5, 0.25) lands at (400, 120) on an 800x480 screen, and z is unchanged.
		Assert.Equal(new Vector3(400, 120, 2), card.transform.localPosition);
		// The relative size of 0.1 is scaled by the screen diagonal, |(800, 480, 1)|.
		Assert.Equal(new Vector3(800, 480, 1).magnitude * 0.1f, frame.transform.localScale.x, 3);
		Assert.Same(frame.transform, GameObjectUtil.FindChildByNameRecursive(root.transform, "Frame"));
		Assert.Equal(new Vector3(200.5f, 240.5f, 0), sprites.sprites[0].InternalSprite.corners[3]);
		icon.transform.position += Vector3.right * 10;
		Engine.Step();
		// After one step, the 10-unit move appears unscaled in the corner.
		Assert.Equal(210.5f, sprites.sprites[0].InternalSprite.corners[3].x);
		Application.LoadLevel(6);
		Engine.Step();
		// After the level load, the root with PersistentObject survives and the sprite script is
		// destroyed.
		Assert.True(root && !sprites);
	}

	static void Tap(Vector2 at)
	{
		// A Began touch, an Ended touch and then no touches, with a step after each, make one full
		// tap.
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
		Engine.Step();
		Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
		Engine.Step();
		Input.SetTouches();
		Engine.Step();
	}

	[Fact]
	public void UpsellSlidesInAndOpensLinkOnPromoKey()
	{
		new GameObject("TouchController").AddComponent<TouchController>();
		var banner = new GameObject("Upsell");
		banner.SetActive(false);
		banner.transform.position = new Vector3(600, 60, 5);
		banner.AddComponent<MeshRenderer>();
		var upsell = banner.AddComponent<Upsell>();
		upsell.slideOutTime = 0.5f;
		var key = banner.AddComponent<KeyButton>();
		key.action = Constants.ActionKeyMap.Promo;
		key.width = 200;
		key.height = 100;
		banner.SetActive(true);
		Engine.Run(0.1f);
		// Before any image is loaded, the banner is held off screen at x 1000, and a tap opens
		// nothing.
		Assert.Equal(1000, banner.transform.position.x);
		Tap(new Vector2(600, 60));
		Assert.Null(Application.lastOpenedURL);
		var image = new Texture2D(256, 64);
		float start = Time.time;
		upsell.LoadImage(image, "https://promo.example/");
		Engine.Run(0.2f);
		Assert.Same(image, banner.renderer.material.mainTexture);
		// The slide runs from 1000 to 600 along Sinerp over slideOutTime, which is 0.5 s.
		Assert.Equal(Mathfx.Sinerp(1000, 600, (Time.time - start) / 0.5f), banner.transform.position.x, 2);
		Engine.Run(0.4f);
		// By 0.6 s it rests at its starting position, and now a tap opens the URL that was given.
		Assert.Equal(new Vector3(600, 60, 5), banner.transform.position);
		Tap(new Vector2(600, 60));
		Assert.Equal("https://promo.example/", Application.lastOpenedURL);
	}
}
