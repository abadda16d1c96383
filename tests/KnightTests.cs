using System;
using UnityEngine;
using Xunit;
using Style = KnightMotion.MovementStyle;
using Attack = KnightMotion.AttackType;
using HitType = HitRecord.HitType;

public class KnightTests : GameTest
{
	GameObject player;
	KnightMotion motion;
	KnightInventory inv;

	static GameObject Obj(string name, float x, float y, Constants.Layers layer = 0, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, 0);
		go.layer = (int)layer;
		return go;
	}

	static Collider Box(GameObject go, float w, float h)
	{
		var box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 1);
		return box;
	}

	// A component set up as a scene holds it, before its Awake
	static T Add<T>(GameObject go, Action<T> set) where T : Component
	{
		go.SetActive(false);
		T c = go.AddComponent<T>();
		set(c);
		go.SetActive(true);
		return c;
	}

	// Ground under the knight, the touch controller and the knight, with the abilities a level grants
	void Level(bool jump = false, bool sword = false, bool slide = false, bool shield = false,
		bool doubleJump = false, bool wallJump = false, bool windDown = false)
	{
		Box(Obj("Ground", 0, -0.5f, Constants.Layers.SolidToPlayer), 1000, 1);
		Obj("TouchController", 0, 0).AddComponent<TouchController>();
		player = Obj("RunningKnight", 0, 0.5f, Constants.Layers.Player);
		player.tag = "Player";
		player.SetActive(false);
		Box(player, 1, 1);
		player.AddComponent<Rigidbody>();
		inv = player.AddComponent<KnightInventory>();
		inv.attachPoints = new Transform[4];
		for (int i = 0; i < 4; i++)
			inv.attachPoints[i] = Obj("Attach" + i, 0, 1, 0, player.transform).transform;
		motion = player.AddComponent<KnightMotion>();
		motion.shieldUpVolume = Obj("Shield", 0, 1.2f, Constants.Layers.Shield, player.transform);
		motion.swordVolume = Obj("Sword", 0.8f, 0.5f, Constants.Layers.Weapon, player.transform);
		Box(motion.shieldUpVolume, 1, 0.4f).isTrigger = true;
		Box(motion.swordVolume, 0.6f, 0.4f).isTrigger = true;
		player.SetActive(true);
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
		Level(jump: allowed && move == 0, sword: allowed && move == 1, slide: allowed && move == 2, shield: allowed && move == 3);
		Press(move);
		Engine.Run(0.1f);
		Assert.Equal(!allowed ? Style.Run : move == 0 ? Style.Jump : move == 2 ? Style.Slide : Style.Run, motion.Style);
		Attack attack = !allowed ? Attack.None : move == 1 ? Attack.Sword : move == 3 ? Attack.ShieldUp : Attack.None;
		Assert.Equal(attack, motion.Attack);
		Assert.Equal(attack == Attack.Sword, motion.swordVolume.activeSelf);
		Assert.Equal(attack == Attack.ShieldUp, motion.shieldUpVolume.activeSelf);
		Assert.Equal(move == 0 && allowed, player.transform.position.y > 0.7f);
		Assert.True(player.transform.position.x > 0.4f);
	}

	[Theory]
	[InlineData(false, false, Style.Jump, 1)]
	[InlineData(true, false, Style.DoubleJump, 1)]
	[InlineData(true, true, Style.Jump, -1)]
	public void JumpsInTheAir(bool doubleJump, bool wallJump, Style style, float facing)
	{
		Box(Obj("Wall", 1.5f, 6, Constants.Layers.SolidToPlayer), 1, 10);
		Level(jump: true, doubleJump: doubleJump, wallJump: wallJump);
		Press(0);
		Engine.Run(0.1f);
		Press(0, false);
		Engine.Run(0.2f);
		Press(0);
		Engine.Run(0.06f);
		Assert.Equal(style, motion.Style);
		Assert.Equal(facing, player.transform.right.x, 3);
	}
}
