// Stand-in for the Unity engine (not the engine itself): audio, animation, particles, renderers,
// materials, lights and cameras as state holders. Nothing is played or drawn; a sound or an animation
// is playing until its clip's length has passed.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length;
		public AudioClip() { }
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public float pan;
		public float panLevel = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		public int priority = 128;
		public float minDistance = 1f;
		public float maxDistance = 500f;
		bool playing, paused;
		float offset, at;
		/// <summary>The clips started with PlayOneShot, for the host to see what was heard.</summary>
		public readonly List<AudioClip> oneShots = new List<AudioClip>();

		/// <summary>Sound plays on real time: the time scale does not slow it.</summary>
		float elapsed { get { return offset + (playing && !paused ? Time.realtimeSinceStartup - at : 0f); } }
		public bool isPlaying { get { return playing && !paused && clip != null && (loop || elapsed < clip.length); } }
		/// <summary>Set while stopped, it is where the next Play starts.</summary>
		public float time
		{
			get
			{
				if (clip == null) return 0f;
				return loop && clip.length > 0f ? Mathf.Repeat(elapsed, clip.length) : Mathf.Min(elapsed, clip.length);
			}
			set { offset = value; at = Time.realtimeSinceStartup; }
		}
		/// <summary>Resumes a paused sound, else starts from the set time (from the start if playing).</summary>
		public void Play() { if (playing && !paused) offset = 0f; playing = true; paused = false; at = Time.realtimeSinceStartup; }
		public void Stop() { playing = paused = false; offset = 0f; }
		public void Pause() { if (playing && !paused) { offset = elapsed; paused = true; } }
		public void PlayOneShot(AudioClip c) { oneShots.Add(c); }
		/// <summary>
		/// PlayOneShot only adds the clip to oneShots and ignores volumeScale, while Unity plays
		/// the clip at the source's volume scaled by that value.
		/// </summary>
		public void PlayOneShot(AudioClip c, float volumeScale) { oneShots.Add(c); }
	}

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public AnimationClip() { }
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AnimationState
	{
		internal Animation owner;
		internal float playedAt = -1f;
		public AnimationClip clip;
		public string name;
		public float speed = 1f;
		public float weight;
		public int layer;
		public bool enabled;
		public WrapMode wrapMode;
		float timeBase;
		public float length { get { return clip.length; } }
		public static implicit operator bool(AnimationState s) { return s != null; }
		/// <summary>Advances with the frame time while enabled.</summary>
		public float time
		{
			get { return enabled && playedAt >= 0f ? timeBase + (Time.time - playedAt) * speed : timeBase; }
			set { timeBase = value; playedAt = Time.time; }
		}
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
		internal bool Finished()
		{
			WrapMode mode = wrapMode == WrapMode.Default ? owner.wrapMode : wrapMode;
			return mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever && time >= length;
		}
	}

	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		AnimationState queued;
		float queuedAt;
		public AnimationState this[string name] { get { Settle(); return states.FirstOrDefault(s => s.name == name); } }
		public IEnumerator GetEnumerator() { return states.ToList().GetEnumerator(); }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }

		public void AddClip(AnimationClip c, string name)
		{
			states.RemoveAll(s => s.name == name);
			states.Add(new AnimationState { owner = this, clip = c, name = name, wrapMode = c.wrapMode });
			if (clip == null) clip = c;
		}
		public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }

		public bool isPlaying { get { Settle(); return states.Any(s => s.enabled && !s.Finished()); } }
		public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled && !s.Finished(); }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			queued = null;
			foreach (AnimationState other in states.Where(o => o != s && o.layer == s.layer)) { other.enabled = false; other.weight = 0f; }
			s.enabled = true;
			s.weight = 1f;
			s.time = 0f;
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		/// <summary>
		/// Both CrossFade overloads switch to the named animation at once through Play, and
		/// fadeLength is ignored; Unity fades the weights over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength) { Play(name); }
		/// <summary>Starts the animation once those playing now have finished.</summary>
		public AnimationState PlayQueued(string name)
		{
			AnimationState s = this[name];
			if (s == null) return null;
			queued = s;
			queuedAt = Time.time + states.Where(o => o.enabled && !o.Finished()).Select(o => o.length - o.time).DefaultIfEmpty(0f).Max();
			Settle();
			return s;
		}
		void Settle()
		{
			if (queued == null || Time.time < queuedAt) return;
			AnimationState s = queued;
			queued = null;
			Play(s.name);
			s.time = Time.time - queuedAt;
		}
		public void Stop() { queued = null; foreach (AnimationState s in states) Stop(s); }
		public void Stop(string name) { if (this[name] != null) Stop(this[name]); }
		static void Stop(AnimationState s) { s.enabled = false; s.weight = 0f; s.time = 0f; }
		/// <summary>
		/// Sample does nothing here, while Unity applies the current state of every enabled
		/// animation to the object.
		/// </summary>
		public void Sample() { }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minEmission, maxEmission;
		public void ClearParticles() { }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader, while Unity returns null when no shader by that name is
		/// found.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader;
		public Texture mainTexture;
		public Color color = Color.white;
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		public Material() { }
		/// <summary>
		/// The copy takes only shader, texture, colour and name, and not the values set with
		/// SetFloat, so GetFloat on it gives 0 for them; Unity copies every property.
		/// </summary>
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; name = source.name; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public float GetFloat(string property) { return floats.TryGetValue(property, out float v) ? v : 0f; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		/// <summary>
		/// isVisible stays true unless the host sets it, while in Unity it is read-only and tells
		/// whether any camera sees the renderer.
		/// </summary>
		public bool isVisible = true;
		Material shared;
		bool instanced;
		public Material sharedMaterial { get { return shared; } set { shared = value; instanced = false; } }
		/// <summary>Reading it makes this renderer's own copy of its material, once.</summary>
		public Material material
		{
			get
			{
				if (!instanced) { shared = shared == null ? new Material() : new Material(shared); instanced = true; }
				return shared;
			}
			set { shared = value; instanced = true; }
		}
	}

	public class MeshRenderer : Renderer { }

	public enum LightType { Spot, Directional, Point }

	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public LightRenderMode renderMode;
		public float intensity = 1f;
		public Color color = Color.white;
		public int cullingMask = -1;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public int cullingMask = -1;
		public float depth;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get { return GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
		}

		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }

		/// <summary>A ray from the camera through a screen point, for a perspective or an orthographic camera.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			float aspect = (float)Screen.width / Screen.height;
			if (orthographic)
			{
				Vector3 offset = transform.right * ((v.x * 2f - 1f) * orthographicSize * aspect) + transform.up * ((v.y * 2f - 1f) * orthographicSize);
				return new Ray(transform.position + offset, transform.forward);
			}
			float h = Mathf.Sin(fieldOfView * 0.5f * Mathf.Deg2Rad) / Mathf.Cos(fieldOfView * 0.5f * Mathf.Deg2Rad);
			Vector3 local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, 1f);
			// The ray starts at the camera position, while Unity starts a perspective camera's ray
			// on the near clip plane.
			return new Ray(transform.position, transform.TransformDirection(local));
		}
	}

	public static class StaticBatchingUtility
	{
		/// <summary>Marks every object below the root as batched (static).</summary>
		public static void Combine(GameObject root)
		{
			// Nothing is combined here: only the isStatic flag of the root and of every object
			// below it is set, while Unity merges the meshes under the root.
			root.isStatic = true;
			foreach (Transform child in root.transform) Combine(child.gameObject);
		}
	}
}
