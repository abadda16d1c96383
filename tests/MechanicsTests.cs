/*
 * Tests for level mechanics: paths, sine motion, magnets, coin seeking, collision activators and
 * toggles, gates, particle helpers, real-time animation, effect spawning, billboards, dot shadows
 * and the random level generator. Each test builds bare objects and configures components through
 * Add, which keeps the object inactive while fields are set. Trigger callbacks are fired directly
 * with SendMessage instead of through physics contacts. The test then advances the engine and
 * checks positions, flags or counts. Receiver counts Activate messages, so a test can tell which
 * object was activated.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Group = RandomLevelSegment.SegmentGroup;

public class Receiver : MonoBehaviour
{
	public int count;
	void Activate() { count++; }
}

public class MechanicsTests : GameTest
{
	/// <summary>
	/// A null set skips configuration, but the object still goes through an inactive-then-active
	/// cycle.
	/// </summary>
	static T Add<T>(GameObject g, Action<T> set = null) where T : Component
	{
		g.SetActive(false);
		T c = g.AddComponent<T>();
		set?.Invoke(c);
		g.SetActive(true);
		return c;
	}

	static Transform At(float x, float y = 0, float z = 0, Transform parent = null)
	{
		Transform t = new GameObject("P").transform;
		t.parent = parent;
		t.position = new Vector3(x, y, z);
		return t;
	}

	static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		// Compares Euclidean distance against the tolerance. The failure message shows both
		// vectors.
		Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
	}

	[Theory]
	[InlineData(Path.LoopType.clamp, 10f)]
	[InlineData(Path.LoopType.loop, 3f)]
	[InlineData(Path.LoopType.pingpong, 7f)]
	public void PathMovesObjectsByLoopType(Path.LoopType type, float x)
	{
		Transform box = At(3, 2);
		// At speed 5 for 2 s the path covers the full 10 units from start to end. The final x for
		// each loop type is checked within 0.25.
		Add<Path>(new GameObject(), p => { p.start = At(0); p.end = At(10); p.speed = 5; p.loopType = type; p.attachedObjects = new[] { box }; });
		Engine.Step();
		// One step moves the box from (3, 2) onto the path's line at y 0.
		Assert.Equal(0f, box.position.y);
		Engine.Run(2);
		Near(new Vector3(x, 0), box.position, 0.25f);
	}

	[Fact]
	public void PathWaitsItsDelayWhenStartedOrSwitchedOn()
	{
		// The clock first runs 5 s, so passing checks show the delay counts from when the path
		// wakes, not from time zero.
		Engine.Run(5);
		Transform box = At(0);
		Path path = Add<Path>(new GameObject(), p => { p.start = At(0); p.end = At(10); p.activationDelay = 1; p.attachedObjects = new[] { box }; });
		Engine.Run(0.9f);
		Assert.Equal(0f, box.position.x);
		Engine.Run(1);
		path.SendMessage("SetOnOff", false);
		float x = box.position.x;
		Assert.True(x > 0.5f);
		// After switching off then toggling back on, the box holds still for 0.9 s, so the 1 s
		// delay applies again.
		path.SendMessage("ToggleOnOff");
		Engine.Run(0.9f);
		Assert.Equal(x, box.position.x);
	}

	[Fact]
	public void SineMotionOffsetsSmoothlyOverTime()
	{
		Transform t = new GameObject().transform;
		t.position = new Vector3(0, 5);
		Add<SineMotion>(t.gameObject, s => { s.minMagnitude = Vector3.up; s.maxMagnitude = 3 * Vector3.up; s.magnitudeOscillationSpeed = Vector3.up; s.minFrequency = s.maxFrequency = 1.25f * Vector3.up; });
		Engine.Run(7);
		float s = Time.time;
		// Expected y is 5 plus magnitude times sin(1.25 t), with magnitude swinging between 1 and
		// 3 through PingPong. If t were 7, PingPong(7, 2) is 1, giving a magnitude of 2.
		Assert.Equal(5 + (1 + Mathf.PingPong(s, 2)) * Mathf.Sin(1.25f * s), t.position.y, 3);
	}

	[Fact]
	public void MagnetSwitchedOnHoldsTheBodyUntilItLeaves()
	{
		GameObject body = new GameObject();
		Rigidbody rb = body.AddComponent<Rigidbody>();
		Collider col = body.AddComponent<BoxCollider>();
		body.AddComponent<MagnetManager>();
		GameObject other = new GameObject();
		Rigidbody rb2 = other.AddComponent<Rigidbody>();
		Collider col2 = other.AddComponent<BoxCollider>();
		other.AddComponent<MagnetManager>();
		GameObject m = new GameObject("Magnet");
		Add<Magnet>(m, g => { g.magnetPoint = At(0, 10, 0, m.transform); g.magnetParent = m; g.defaultOn = false; });
		GameObject toggle = new GameObject();
		Add<CollisionToggle>(toggle, c => c.targets = new[] { m });
		Engine.Step();
		// The magnet starts off (defaultOn false), so an entering body keeps its gravity.
		m.SendMessage("OnTriggerEnter", col);
		Assert.True(rb.useGravity);
		// The toggle switches the magnet on. From then on, any staying body loses gravity and is
		// pulled toward the point 10 above.
		toggle.SendMessage("OnTriggerEnter", col);
		m.SendMessage("OnTriggerStay", col);
		m.SendMessage("OnTriggerStay", col2);
		Assert.False(rb.useGravity || rb2.useGravity);
		Engine.Run(1);
		Assert.True(body.transform.position.y > 5);
		// Leaving the magnet restores the body's gravity.
		m.SendMessage("OnTriggerExit", col);
		Assert.True(rb.useGravity);
	}

	[Fact]
	public void TargetSeekerEasesTheCoinOntoTheKnight()
	{
		GameObject coin = new GameObject("Coin");
		Add<TargetSeeker>(coin, s => s.seekTime = 1);
		Transform knight = At(4, 2);
		// Sent upward from a child, the message reaches the coin's TargetSeeker.
		At(0, 0, 0, coin.transform).gameObject.SendMessageUpwards("SeekToTarget", knight);
		Engine.Run(0.5f);
		// Halfway through the 1 s seek, x is between 1 and 1.5 of the 4 units, behind the linear
		// 2. After 1.1 s the coin is within 0.2 of the knight.
		Assert.InRange(coin.transform.position.x, 1, 1.5f);
		Engine.Run(0.6f);
		Near(knight.position, coin.transform.position, 0.2f);
	}

	[Theory]
	[InlineData(false, 1, 0)]
	[InlineData(true, 0, 1)]
	public void CollisionActivatorActivatesTargetOrHit(bool toHit, int target, int hit)
	{
		Receiver r = new GameObject().AddComponent<Receiver>();
		Receiver other = new GameObject().AddComponent<Receiver>();
		Collider col = other.gameObject.AddComponent<BoxCollider>();
		GameObject g = new GameObject();
		Add<CollisionActivator>(g, a => { a.sendToTarget = r.gameObject; a.sendToHit = toHit; });
		g.SendMessage("OnTriggerEnter", col);
		// Enter and Stay are both sent, yet the counts are 0 or 1, so only one activation happens.
		// sendToHit picks the colliding object over the target.
		g.SendMessage("OnTriggerStay", col);
		Assert.Equal(target, r.count);
		Assert.Equal(hit, other.count);
	}

	[Fact]
	public void CollisionToggleTogglesParticlesAndAnimationAfterDelay()
	{
		GameObject target = new GameObject();
		GameObject child = new GameObject();
		child.transform.parent = target.transform;
		ParticleEmitter e = child.AddComponent<ParticleEmitter>();
		Add<ParticleToggle>(child, p => p.emitters = new[] { e });
		Animation anim = child.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("open", 5), "open");
		child.AddComponent<AnimationToggle>();
		GameObject g = new GameObject();
		Add<CollisionToggle>(g, c => { c.targets = new[] { target }; c.action = CollisionToggle.ToggleType.toggle; c.activateWhen = CollisionToggle.CollisionType.exit; c.delay = 0.5f; });
		g.SendMessage("OnTriggerEnter", g.AddComponent<BoxCollider>());
		g.SendMessage("OnTriggerExit", g.collider);
		// The toggle fires on exit, after a 0.5 s delay. At 0.4 s the emitter is still on; at 0.6
		// s it is off and the child's animation plays.
		Engine.Run(0.4f);
		Assert.True(e.emit);
		Engine.Run(0.2f);
		Assert.False(e.emit);
		Assert.True(anim.isPlaying);
		// The broadcast reaches the child's ParticleToggle and AnimationToggle and turns both off
		// at once.
		target.BroadcastMessage("SetOnOff", false);
		Assert.False(e.emit || anim.isPlaying);
	}

	[Theory]
	[InlineData(CompoundGate.GateType.Upper)]
	[InlineData(CompoundGate.GateType.Lower)]
	public void CompoundGateShowsOnePart(CompoundGate.GateType type)
	{
		GameObject up = new GameObject(), low = new GameObject();
		Add<CompoundGate>(new GameObject(), g => { g.upper = up; g.lower = low; g.type = type; });
		Engine.Step();
		// Only the part matching type stays active after one step.
		Assert.Equal(type == CompoundGate.GateType.Upper, up.activeSelf);
		Assert.Equal(type == CompoundGate.GateType.Lower, low.activeSelf);
	}

	[Theory]
	[InlineData(12, true)]
	[InlineData(16, false)]
	public void ParticleVisibilityManagerEmitsNearTheCamera(float x, bool emit)
	{
		// The camera is at z -10. An emitter at x 12 is expected to emit and one at x 16 not.
		new GameObject("Game Camera") { tag = "MainCamera" }.transform.position = new Vector3(0, 0, -10);
		GameObject g = new GameObject();
		g.transform.position = new Vector3(x, 0);
		ParticleEmitter e = g.AddComponent<ParticleEmitter>();
		Add<ParticleVisibilityManager>(g, p => p.emitter = e);
		Engine.Step();
		Assert.Equal(emit, e.emit);
	}

	[Fact]
	public void StopEmitAfterTimeStopsEmitter()
	{
		GameObject g = new GameObject();
		ParticleEmitter e = g.AddComponent<ParticleEmitter>();
		Add<StopEmitAfterTime>(g, s => s.lifeTime = 1);
		// With a lifeTime of 1, emission is still on at 0.9 s and off at 1.1 s.
		Engine.Run(0.9f);
		Assert.True(e.emit);
		Engine.Run(0.2f);
		Assert.False(e.emit);
	}

	[Fact]
	public void RealTimeAnimatorPlaysWhileTimeIsStopped()
	{
		GameObject g = new GameObject();
		Animation anim = g.AddComponent<Animation>();
		anim.AddClip(new AnimationClip("flap", 5), "flap");
		g.AddComponent<RealTimeAnimator>();
		// With timeScale 0, scaled time stands still, so the clip's progress must come from real
		// time.
		Time.timeScale = 0;
		Engine.Run(1.02f);
		Assert.Equal(1f, anim["flap"].time, 3);
	}

	[Fact]
	public void EffectSpawnPlacesEffectOnTriggerBounds()
	{
		GameObject spark = new GameObject("Spark");
		GameObject g = new GameObject();
		g.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
		Add<EffectSpawn>(g, s => s.effectToSpawn = spark);
		Collider hit = At(5, 0.5f).gameObject.AddComponent<BoxCollider>();
		g.SendMessage("OnTriggerEnter", hit);
		// The 2x2x2 trigger spans x -1 to 1. A hit at (5, 0.5) places the spark at (1, 0.5),
		// consistent with clamping the hit position to the box.
		Near(new Vector3(1, 0.5f), GameObject.Find("Spark(Clone)").transform.position);
	}

	[Fact]
	public void BillboardFacesTheCameraUpright()
	{
		At(3, 2, -10).name = "Game Camera";
		GameObject g = new GameObject();
		g.AddComponent<Billboard>();
		Engine.Step();
		// The camera is offset to (3, 2), yet the billboard is expected to face straight down -z
		// and stay upright.
		Near(Vector3.back, g.transform.forward);
		Near(Vector3.up, g.transform.up);
	}

	[Fact]
	public void DotShadowShrinksWithHeightAndHidesOffGround()
	{
		GameObject ground = new GameObject { layer = (int)Constants.Layers.SolidToPlayer };
		// The ground's unit box is centred at y -0.5, so its top is y 0.
		ground.AddComponent<BoxCollider>().center = new Vector3(0, -0.5f);
		Transform knight = At(0, 2);
		GameObject g = new GameObject();
		g.transform.localScale = new Vector3(2, 2, 2);
		Renderer r = g.AddComponent<Renderer>();
		Add<DotShadow>(g, d => { d.caster = knight; d.shadowRenderer = r; d.maxShadowHeight = 8; });
		Engine.Step();
		// The shadow sits just above the ground at y 0.005. At height 2 of a maximum of 8 the
		// factor is 1 - 2/8 = 0.75: scale 2 becomes 1.5 and opacity 0.75.
		Near(new Vector3(0, 0.005f), g.transform.position);
		Near(new Vector3(1.5f, 1.5f, 1.5f), g.transform.localScale);
		Assert.Equal(0.75f, r.material.GetFloat("_Opacity"));
		// At y 9 the knight is above maxShadowHeight 8, so the renderer is disabled.
		knight.position = new Vector3(0, 9);
		Engine.Step();
		Assert.False(r.enabled);
	}

	static RandomLevelSegment Segment(string name, Group group, float rise, bool prefab = true)
	{
		GameObject g = new GameObject(name);
		// Prefab segments stay inactive and act as templates. The start and trigger segments are
		// live.
		g.SetActive(!prefab);
		RandomLevelSegment s = g.AddComponent<RandomLevelSegment>();
		s.minusPoint = At(0, 0, 0, g.transform);
		// minusPoint is at the segment's origin, plusPoint 4 ahead and rise above it, so a ramp
		// climbs 1 per segment.
		s.plusPoint = At(4, rise, 0, g.transform);
		s.group = group;
		return s;
	}

	[Fact]
	public void RandomLevelJoinsLinksGroupsAndRecyclesWhenEntered()
	{
		RandomLevelSegment floor = Segment("Floor", Group.Floors, 0), ramp = Segment("Ramp", Group.RaisedFloors, 1);
		floor.linkSegments = new[] { ramp };
		RandomLevelSegment trigger = Segment("Trigger", Group.None, 0, false);
		GameObject level = new GameObject();
		RandomLevelGenerator gen = Add<RandomLevelGenerator>(level, r => { r.segments = new[] { floor, ramp }; r.startObject = Segment("Start", Group.Floors, 0, false); r.recycleTrigger = trigger; r.linkSegmentFrequency = 1; r.segmentBlockSize = 2; r.poolSize = 5; });
		Add<RandomLevelRecycler>(trigger.gameObject, r => r.levelGenerator = gen);
		Engine.Step();
		// After the first step the trigger sits at (12, 1). Entering it moves it to (20, 3).
		Near(new Vector3(12, 1), trigger.transform.position);
		trigger.SendMessage("OnTriggerEnter", new GameObject().AddComponent<BoxCollider>());
		Near(new Vector3(20, 3), trigger.transform.position);
		var live = UnityEngine.Object.FindObjectsOfType(typeof(RandomLevelSegment)).Cast<RandomLevelSegment>().Where(s => s.gameObject.activeSelf && s.name != "Start" && s != trigger);
		// Each string joins a segment's name with its y. For example, "Ramp3" is a segment named
		// Ramp at y 3. The start and trigger are filtered out.
		Assert.Equal(new[] { "Ramp0", "Ramp1", "Ramp2", "Ramp3", "Ramp4" }, live.OrderBy(s => s.transform.position.x).Select(s => s.name + s.transform.position.y));
		Assert.Equal(8f, live.Min(s => s.transform.position.x));
		RandomLevelSegment shortTrigger = Segment("Trigger", Group.None, 0, false);
		// The same layout with a pool of 1 still puts the trigger at (12, 1).
		Add<RandomLevelGenerator>(new GameObject(), r => { r.segments = new[] { floor, ramp }; r.startObject = Segment("Start", Group.Floors, 0, false); r.recycleTrigger = shortTrigger; r.linkSegmentFrequency = 1; r.segmentBlockSize = 2; r.poolSize = 1; });
		Engine.Step();
		Near(new Vector3(12, 1), shortTrigger.transform.position);
	}
}
