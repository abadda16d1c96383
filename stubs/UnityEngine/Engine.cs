// Stand-in for the Unity engine (not the engine itself): the host's side of it. The host (example/,
// tests/) builds what a scene holds and steps frames; each step runs the scripts' messages in the
// order the engine runs them. Nothing is drawn, played or collided.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
		internal static int pendingLevel = -1;

		/// <summary>Raised when a level has loaded: the host builds that scene's objects here.</summary>
		public static event Action<int> LevelLoaded;

		/// <summary>The folder whose files `Resources.Load` reads as text.</summary>
		public static string ResourcesFolder = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");

		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			objects.Clear();
			routines.Clear();
			pendingDestroys.Clear();
			resources.Clear();
			pendingLevel = -1;
			LevelLoaded = null;
			Time.Reset();
			Input.Reset();
			Screen.width = 800;
			Screen.height = 480;
			Application.loadedLevel = 0;
			Application.lastOpenedURL = null;
		}

		public static void RegisterResource(string path, Object asset) { resources[path] = asset; }
		internal static Object FindResource(string path) { return resources.TryGetValue(path, out Object o) ? o : null; }

		/// <summary>Takes an object built inactive out of the scene as an asset (a prefab): it is never
		/// found or updated, and Instantiate makes active live copies of it.</summary>
		public static GameObject Prefab(GameObject g)
		{
			foreach (GameObject part in g.GetComponentsInChildren<Transform>(true).Select(t => t.gameObject)) objects.Remove(part);
			g.activeSelf_ = true;
			return g;
		}

		public static void Run(float seconds, float deltaTime = 0.02f)
		{
			for (float t = 0f; t < seconds - 1e-5f; t += deltaTime) Step(deltaTime);
		}

		public static void Step(float deltaTime = 0.02f)
		{
			Time.Advance(deltaTime);
			Input.NextFrame();
			foreach (Behaviour b in Running()) if (!b.started && b) { b.started = true; Call(b, "Start"); }
			Time.inFixedStep = true;
			// FixedUpdate runs exactly once per step here, with no fixed timestep of its own,
			// where Unity runs it zero or more times per frame at its fixed interval; the bodies
			// are then moved once by the step's deltaTime.
			foreach (Behaviour b in Running()) if (b.started && b) Call(b, "FixedUpdate");
			Time.inFixedStep = false;
			foreach (Rigidbody body in Live().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r && !r.isKinematic).ToList())
				body.Integrate(Time.deltaTime);
			foreach (Behaviour b in Running()) if (b.started && b) Call(b, "Update");
			ResumeRoutines();
			foreach (Behaviour b in Running()) if (b.started && b) Call(b, "LateUpdate");
			foreach (var pair in pendingDestroys.Where(p => p.Value <= Time.time).ToList())
			{
				pendingDestroys.Remove(pair);
				DestroyNow(pair.Key);
			}
			if (pendingLevel >= 0) LoadPendingLevel();
		}

		static List<Behaviour> Running()
		{
			return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
				.Where(b => b.enabled && b.awoken).Cast<Behaviour>().ToList();
		}

		internal static IEnumerable<GameObject> Live() { return objects.Where(g => !g.destroyed).ToList(); }
		internal static void Register(GameObject g) { objects.Add(g); }

		static void LoadPendingLevel()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject g in Live().Where(g => g.transform.parent == null && !g.keptOnLoad)) DestroyNow(g);
			Application.loadedLevel = level;
			LevelLoaded?.Invoke(level);
			foreach (GameObject g in Live().Where(g => g.activeInHierarchy)) g.Deliver("OnLevelWasLoaded", level);
		}

		// ---- lifetime ----

		internal static void Awaken(Component c)
		{
			if (c is Behaviour b)
			{
				if (b.awoken) return;
				b.awoken = true;
				Call(b, "Awake");
				if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnEnable");
			}
		}

		internal static void Activated(GameObject g)
		{
			foreach (Component c in g.components.ToList())
			{
				if (c is Behaviour b && b.awoken) { if (b.enabled) Call(b, "OnEnable"); }
				else Awaken(c);
			}
			foreach (Transform child in g.transform) if (child.gameObject.activeSelf) Activated(child.gameObject);
		}

		internal static void Deactivated(GameObject g)
		{
			foreach (Component c in g.components.ToList())
			{
				if (c is Behaviour b && b.awoken && b.enabled) Call(b, "OnDisable");
				if (c is MonoBehaviour m) StopRoutines(m);
			}
			foreach (Transform child in g.transform) if (child.gameObject.activeSelf) Deactivated(child.gameObject);
		}

		internal static void ScheduleDestroy(Object o, float at) { pendingDestroys.Add(new KeyValuePair<Object, float>(o, at)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				foreach (Transform child in g.transform) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToList()) DestroyComponent(c);
				g.destroyed = true;
				g.transform.parent?.children.Remove(g.transform);
				objects.Remove(g);
			}
			else if (o is Transform t) DestroyNow(t.gameObject);
			else if (o is Component c)
			{
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c is Behaviour b && b.awoken)
			{
				if (b.enabled && c.gameObject.activeInHierarchy) Call(b, "OnDisable");
				Call(b, "OnDestroy");
			}
			if (c is MonoBehaviour m) StopRoutines(m);
			c.destroyed = true;
		}

		// ---- instantiation ----

		/// <summary>A deep copy of an object with its children and its components' field values; references
		/// into the copied hierarchy point at the copies, as the engine's instantiation does.</summary>
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return original.ShallowCopy();
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (Component c in map.Values.OfType<Component>()) Remap(c, map);
			if (copy.activeInHierarchy) Activated(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = (GameObject)source.ShallowCopy();
			typeof(GameObject).GetField("components", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, new List<Component>());
			copy.keptOnLoad = false;
			objects.Add(copy);
			map[source] = copy;
			foreach (Component c in source.components)
			{
				Component cc = (Component)c.ShallowCopy();
				cc.gameObject_ = copy;
				if (cc is Behaviour b) { b.awoken = false; b.started = false; }
				if (cc is Transform t)
				{
					typeof(Transform).GetField("children", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, new List<Transform>());
					typeof(Transform).GetField("parent_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(t, null);
				}
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				typeof(Transform).GetField("parent_", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(childCopy.transform, copy.transform);
				copy.transform.children.Add(childCopy.transform);
			}
			return copy;
		}

		static void Remap(Component c, Dictionary<Object, Object> map)
		{
			if (c is Transform) return;
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				// Every instance field is rewritten, private ones included, where Unity's
				// Instantiate copies and remaps serialized fields only; references kept in a List
				// are left pointing at the originals here, while Unity remaps those in serialized
				// lists.
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(c);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(c, mapped);
					else if (v is Array a && !(v is string) && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
					{
						Array copy = (Array)a.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (copy.GetValue(i) is Object e && map.TryGetValue(e, out Object me)) copy.SetValue(me, i);
						f.SetValue(c, copy);
					}
				}
			}
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) return m;
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) return m;
				}
			}
			return null;
		}

		internal static object Invoke(MethodInfo m, object target, object[] args)
		{
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
		}

		internal static void Call(Behaviour b, string message)
		{
			if (!(b is MonoBehaviour)) return;
			MethodInfo m = FindMethod(b.GetType(), message, null);
			if (m == null || m.GetParameters().Length != 0) return;
			object result = Invoke(m, b, null);
			if (result is IEnumerator routine) ((MonoBehaviour)b).StartCoroutine(routine);
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			routines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopRoutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in routines.Where(r => r.owner == (object)owner)) co.done = true;
		}

		static void ResumeRoutines()
		{
			// Routines started earlier in this same step, in Start, FixedUpdate or Update, are
			// already in the list, so one that yielded null is resumed again before the step ends,
			// where Unity resumes it on the next frame.
			foreach (Coroutine co in routines.ToList())
			{
				if (co.done || !co.owner || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.waitFor != null && !co.waitFor.done) continue;
				if (Time.time < co.waitUntil) continue;
				Advance(co);
			}
			routines.RemoveAll(r => r.done);
		}

		/// <summary>Runs a coroutine until its next yield.</summary>
		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			co.waitUntil = 0f;
			while (co.stack.Count > 0 && !co.done)
			{
				IEnumerator top = co.stack.Peek();
				if (!top.MoveNext()) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
				else if (y is Coroutine other) co.waitFor = other;
				// Any other yielded value, null included, only waits for the next resume after
				// Update; Unity instead resumes a WaitForFixedUpdate after the physics step and a
				// WaitForEndOfFrame at the end of the frame.
				return;
			}
			co.done = true;
		}
	}
}
