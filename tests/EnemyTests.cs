/*
 * Tests enemies and hazards against a knight. The constructor builds a touch controller, a follow
 * camera, the audio director from AudioTests and a kinematic knight carrying inventory and motion
 * with sword and shield volumes, enables attacking, then steps once. Private fields such as the
 * inventory's timeLeft and the camera's shakeMagnitude are read by reflection through Field, and
 * Heard lists what the director is playing. Prefab registers templates and Count counts their
 * spawned copies. Foe builds a left-facing Goblin that sleeps until the knight is within 4 units,
 * then moves at −3 on x.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static AudioTests;

public class EnemyTests : GameTest
{
	readonly GameObject player, dirObj;
	readonly FollowCameraScript cam;
	KnightMotion motion;
	KnightInventory inv;

	public EnemyTests()
	{
		new GameObject("TouchController").AddComponent<TouchController>();
		cam = Make("Game Camera", 0, g => g.tag = "MainCamera").AddComponent<FollowCameraScript>();
		dirObj = Director();
		player = Make("RunningKnight", 0, g =>
		{
			g.tag = "Player";
			g.AddComponent<BoxCollider>();
			g.AddComponent<Rigidbody>().isKinematic = true;
			inv = g.AddComponent<KnightInventory>();
			inv.attachPoints = new Transform[0];
			motion = g.AddComponent<KnightMotion>();
			motion.swordVolume = Make("Sword", 0, s => s.AddComponent<BoxCollider>());
			motion.shieldUpVolume = Make("Shield", 0, s => s.AddComponent<BoxCollider>());
			// Parenting both volumes to the knight makes them move with it.
			motion.swordVolume.transform.parent = motion.shieldUpVolume.transform.parent = g.transform;
		});
		inv.AttackAllowed = inv.WindDownEnabled = true;
		Engine.Step();
	}

	/// <summary>
	/// Reads a private instance field by name; a missing name makes GetField return null, and the
	/// GetValue call then throws.
	/// </summary>
	static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	float TimeLeft => (float)Field(inv, "timeLeft");
	string Heard => string.Join(",", dirObj.GetComponents<AudioSource>().Where(c => c.isPlaying).Select(c => c.clip.name));
	void At(float x, float y = 0) => player.transform.position = new Vector3(x, y, 0);
	/// <summary>
	/// Without a build action, the template gets only a Rigidbody.
	/// </summary>
	static GameObject Prefab(string name, Action<GameObject> build = null) => Engine.Prefab(Make(name, 0, build ?? (g => g.AddComponent<Rigidbody>())));
	/// <summary>
	/// Spawned copies are found by the "(Clone)" suffix on instantiated names, so the template
	/// itself is not counted.
	/// </summary>
	static int Count(string name) => UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Count(t => t.name == name + "(Clone)");

	Enemy Foe(float x)
	{
		Enemy e = null;
		Make("Goblin", x, g =>
		{
			g.transform.right = -Vector3.right;
			g.AddComponent<BoxCollider>();
			g.AddComponent<Rigidbody>().useGravity = false;
			g.AddComponent<MeshRenderer>();
			Src(g);
			g.AddComponent<HitObject>().hitType = HitRecord.HitType.Enemy;
			e = g.AddComponent<Enemy>();
			e.animator = g.AddComponent<Animation>();
			e.idleAnimation = new AnimationClip("i", 1) { wrapMode = WrapMode.Loop };
			e.attackAnimation = new AnimationClip("a", 0.5f);
			e.deathAnimation = new AnimationClip("d", 0.4f);
			e.idleSound = new AudioClip("grr", 1);
			e.attackSound = new AudioClip("hiss", 1);
			e.deathSound = new AudioClip("argh", 1);
			// Only this collider is switched off on death, which EnemyTouchingKnight checks.
			e.deactivateComponentsOnDeath = new Collider[] { g.collider };
			e.sleepUntilCloseDistance = 4;
			e.verticalAlignmentTolerance = 2;
			e.initialVelocity = new Vector3(-3, 0, 0);
			e.shakeOnHitMagnitude = 0.5f;
		});
		return e;
	}

	[Fact]
	public void EnemySleepsTurnsWakesAndAttacks()
	{
		Enemy e = Foe(20);
		Engine.Step();
		Assert.Equal("grr", Heard);
		Assert.Equal(Vector3.zero, e.rigidbody.velocity);
		// Marked invisible, the sleeping enemy turns to face +x when the knight moves to 10.
		e.renderer.isVisible = false;
		At(10);
		Engine.Step();
		Assert.Equal(1f, e.transform.right.x, 3);
		// At 17 the knight is 3 units away, inside sleepUntilCloseDistance 4, so the enemy wakes,
		// moves and attacks. After 0.6 s its 0.5 s attack clip has ended and idle resumes.
		At(17);
		Engine.Step();
		Assert.Equal(e.initialVelocity, e.rigidbody.velocity);
		Assert.Equal("grr,hiss", Heard);
		Assert.True(e.animator.IsPlaying("attack"));
		Engine.Run(0.6f);
		Assert.True(e.animator.IsPlaying("idle"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EnemyTouchingKnight(bool sword)
	{
		Enemy e = Foe(1);
		e.deathEffect = Prefab("Smoke", g => g.AddComponent<DieAfterTime>().lifeTime = 0.2f);
		e.enemyDealtHitEffect = Prefab("Spark");
		// Holding Attack decides who dies on contact. With the sword the enemy dies; otherwise the
		// knight dies, a Spark spawns and the camera shakes by shakeOnHitMagnitude 0.5.
		Input.SetButton("Attack", sword);
		Engine.Step();
		e.SendMessage("OnTriggerEnter", player.collider);
		Assert.Equal(sword, e.animator.IsPlaying("death") && Heard == "argh");
		Assert.Equal(!sword, motion.Style == KnightMotion.MovementStyle.Death);
		Assert.Equal(sword ? 0 : 1, Count("Spark"));
		Assert.Equal(sword ? 0f : 0.5f, (float)Field(cam, "shakeMagnitude"));
		Engine.Step();
		Assert.Equal(sword, !e.collider);
		// The 0.4 s death clip ends before the enemy is destroyed and a Smoke copy appears;
		// Smoke's lifeTime of 0.2 removes it within the next 0.3 s.
		Engine.Run(0.4f);
		Assert.Equal(sword, !e);
		Assert.Equal(sword ? 1 : 0, Count("Smoke"));
		Engine.Run(0.3f);
		Assert.Equal(0, Count("Smoke"));
	}

	[Fact]
	public void FrozenEnemyTurnsToRockThatShatters()
	{
		Enemy e = Foe(5);
		e.frozenRockSpawner = Prefab("Rock", g =>
		{
			var f = g.AddComponent<FrozenEnemyControl>();
			f.triggerDistance = 2;
			f.scatterObjects = new[] { Prefab("Shard") };
			f.minScatterScale = f.maxScatterScale = 1;
		});
		// The knight stays at 0, 5 units away, so the enemy sleeps through this run.
		Engine.Run(1);
		e.SendMessage("Freeze");
		Engine.Step();
		Assert.Equal("SelriRix/Stone", e.renderer.material.shader.name);
		Assert.False(e.animator.isPlaying);
		Assert.True(TimeLeft > 29.9f);
		Assert.Null(e.GetComponent<Enemy>());
		// At 3.5 the knight is 1.5 from the rock, inside triggerDistance 2, so the rock shatters
		// into one Shard and the enemy object is removed.
		At(3.5f);
		Engine.Step();
		Assert.Equal(1, Count("Shard"));
		Assert.Equal(0, Count("Rock"));
		Assert.False(e.gameObject);
	}

	[Fact]
	public void DiveBomberDropsOnKnightBelow()
	{
		var d = Make("Bat", 3, g => g.AddComponent<Rigidbody>().isKinematic = true).AddComponent<DiveBomber>();
		d.attackDistance = 2;
		d.diveSpeed = new Vector3(9, -6, 9);
		d.transform.position = new Vector3(3, 5, 0);
		Engine.Step();
		Assert.True(d.rigidbody.isKinematic);
		At(2);
		// At x 2 the knight is 1 unit from the bat, inside attackDistance 2, so the bat turns
		// dynamic and drops straight down at diveSpeed.y.
		Engine.Step();
		Assert.False(d.rigidbody.isKinematic);
		Assert.Equal(new Vector3(0, -6, 0), d.rigidbody.velocity);
	}

	[Fact]
	public void FallingRockDropsAndBreaks()
	{
		AudioController rumble = null;
		var r = Make("Boulder", 1, g =>
		{
			g.AddComponent<Rigidbody>();
			g.AddComponent<MeshRenderer>();
			Src(g);
			var s = Src(g, new AudioClip("hum", 3));
			s.loop = true;
			(rumble = g.AddComponent<AudioController>()).source = s;
		}).AddComponent<FallingRockControl>();
		r.rockRenderer = r.renderer;
		r.fallingParticles = new[] { r.gameObject.AddComponent<ParticleEmitter>() };
		r.particleAudio = rumble;
		r.fallSound = new AudioClip("crash", 1);
		r.scatterObjects = new[] { Prefab("Pebble") };
		r.minScatterScale = r.maxScatterScale = 1;
		r.horizontalTriggerDistance = 2;
		r.shakeMagnitude = 0.3f;
		r.transform.position = new Vector3(1, 3, 0);
		At(10);
		Engine.Step();
		// With the knight far away, hitting something holds the rock kinematic and hidden.
		r.SendMessage("OnCollisionEnter");
		Assert.True(r && r.rigidbody.isKinematic && !r.renderer.enabled);
		// The knight at 0 is 1 unit across from the rock at x 1, inside horizontalTriggerDistance
		// 2, so the rock falls: shown, dynamic, with particles off and the crash heard.
		At(0);
		Engine.Step();
		Assert.True(r.renderer.enabled && !r.rigidbody.isKinematic && !r.fallingParticles[0].emit);
		Assert.Equal("crash", Heard);
		Engine.Run(1.1f);
		Assert.False(rumble.source.isPlaying);
		// Breaking destroys the rock, spawns pebbles at scale 1 and shakes the camera by
		// shakeMagnitude.
		r.SendMessage("OnTriggerEnter");
		Engine.Step();
		Assert.False(r);
		Assert.Equal(Vector3.one, GameObject.Find("Pebble(Clone)").transform.localScale);
		Assert.Equal(0.3f, (float)Field(cam, "shakeMagnitude"));
	}

	[Fact]
	public void FireBatOrbitsThenDives()
	{
		Make("Floor", 0, g => { g.layer = (int)Constants.Layers.SolidToPlayer; g.AddComponent<BoxCollider>().size = new Vector3(20, 1, 9); });
		var b = Make("FireBat", 2, g => g.AddComponent<Rigidbody>().isKinematic = true).AddComponent<FireBatControl>();
		b.transform.position = new Vector3(2, 9, 0);
		b.anim = b.gameObject.AddComponent<Animation>();
		b.anim.AddClip(new AnimationClip("idle", 1), "idle");
		b.anim.AddClip(new AnimationClip("dive", 1), "dive");
		b.orbitRadius = 1;
		b.orbitSpeed = 1;
		b.attackDistance = 1;
		b.viewPlayerDistance = 4;
		b.diveSpeed = new Vector3(0, -8, 0);
		At(20);
		Engine.Step();
		Assert.Equal(6.75f, b.transform.position.y, 3);
		// Near the knight, the bat starts its dive animation; once level with it at x 2, it moves
		// at diveSpeed.y.
		At(0, 3);
		Engine.Step();
		Assert.True(b && b.anim.IsPlaying("dive"));
		At(2, 3);
		Engine.Step();
		Assert.Equal(-8f, b.rigidbody.velocity.y);
		// A collision destroys the bat.
		b.SendMessage("OnCollisionEnter");
		Engine.Step();
		Assert.False(b);
	}

	[Theory]
	[InlineData(false, 0, true, true, 30f)]
	[InlineData(true, 16, false, true, 29f)]
	[InlineData(true, 15, true, false, 30f)]
	public void ProjectileHits(bool respectLayer, int layer, bool giveTime, bool dies, float timeLeft)
	{
		// The rows are: a hit with layers ignored; a hit on respected layer 16 without giving
		// time, where the expected 29 is one below the other rows' 30, matching the one-second run
		// before the hit; and a layer 15 hit that the projectile survives.
		var p = new GameObject("Arrow").AddComponent<ProjectileControl>();
		p.respectHitDeathLayer = respectLayer;
		p.dontDieOnHitLayer = Constants.Layers.Projectile;
		p.givePlayerTimeOnHit = giveTime;
		Engine.Run(1);
		p.SendMessage("OnTriggerEnter", Make("Wall", 0, g => g.layer = layer).AddComponent<BoxCollider>());
		Engine.Step();
		Assert.Equal(dies, !p);
		Assert.Equal(timeLeft, TimeLeft, 1);
	}

	[Fact]
	public void ProjectileDiesAfterDelayOrOffscreen()
	{
		var p = new GameObject("Arrow").AddComponent<ProjectileControl>();
		p.dieAfterDelay = 0.5f;
		var q = new GameObject("Bolt").AddComponent<ProjectileControl>();
		Engine.Run(0.4f);
		Assert.True(p && q);
		// q has no delay and is removed only after becoming invisible, while p goes once its 0.5 s
		// delay has passed.
		q.SendMessage("OnBecameInvisible");
		Engine.Run(0.2f);
		Assert.False(p || q);
	}
}
