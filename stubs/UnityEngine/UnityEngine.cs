// A plain stand-in for the Unity engine, which is not rebuilt here: only the members that the
// game's scripts in src/ call, and the frame (Engine) that example/ drives in the engine's place.
// What a person would see or hear is printed, a line each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

public struct Vector3 {
	public float x, y, z;
	public static readonly Vector3 up = new Vector3(0, 1, 0), right = new Vector3(1, 0, 0);
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
}

public struct Quaternion {
	public float x, y, z, w;
	public static Quaternion AngleAxis(float angle, Vector3 axis) {
		float s = (float)Math.Sin(angle * Math.PI / 360);
		return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)Math.Cos(angle * Math.PI / 360) };
	}
}

public static class Mathf {
	public static float Sin(float f) { return (float)Math.Sin(f); }
	public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
}

public class Object {
	string m_name;
	bool m_destroyed;
	public virtual string name { get { return m_name; } set { m_name = value; } }

	// A destroyed object reads as null, as the engine's objects do.
	public static implicit operator bool(Object o) { return !(o == null); }
	public static bool operator ==(Object a, Object b) {
		bool aNull = (object)a == null || a.m_destroyed, bNull = (object)b == null || b.m_destroyed;
		return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
	}
	public static bool operator !=(Object a, Object b) { return !(a == b); }

	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
		Console.WriteLine("Instantiate " + original.name + " " + position);
		// Unity clones the whole original, with all its components and children, and appends
		// "(Clone)" to the copy's name. This stub keeps the original's name and copies only the
		// one component given, as a shallow MemberwiseClone. For a Transform original it copies
		// nothing but the new position and rotation.
		GameObject go = new GameObject(original.name);
		go.transform.position = position;
		go.transform.rotation = rotation;
		if (original is Transform) {
			return go.transform;
		}
		return go.Add((Component)original.MemberwiseClone());
	}
	public static void Destroy(Object obj) {
		Console.WriteLine("Destroy " + obj.name);
		// Unity puts off destruction until the current frame's updates end, so the object still
		// reads as live until then. Here it reads as null as soon as Destroy returns.
		obj.Kill();
	}
	internal virtual void Kill() { m_destroyed = true; }
}

public sealed class GameObject : Object {
	public readonly Transform transform;
	public readonly AudioSource audio = new AudioSource();
	public readonly Animation animation = new Animation();
	public readonly List<Component> components = new List<Component>();

	// Prefabs are made with inScene false: they are not in the scene and get no calls.
	public GameObject(string name, bool inScene = true) {
		this.name = name;
		transform = Add(new Transform());
		if (inScene) {
			Engine.scene.Add(this);
		}
	}
	public T AddComponent<T>() where T : Component, new() { return Add(new T()); }
	internal T Add<T>(T c) where T : Component {
		c.gameObject = this;
		components.Add(c);
		return c;
	}
	internal override void Kill() {
		base.Kill();
		foreach (Component c in components) {
			c.Kill();
		}
	}
}

public class Component : Object {
	public GameObject gameObject { get; internal set; }
	public Transform transform { get { return gameObject.transform; } }
	public AudioSource audio { get { return gameObject.audio; } }
	public Animation animation { get { return gameObject.animation; } }
	public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
}

public class MonoBehaviour : Component {
	internal bool m_started;
}

public sealed class Transform : Component {
	public Vector3 position;
	public Quaternion rotation;
	public void Translate(Vector3 t) { position = new Vector3(position.x + t.x, position.y + t.y, position.z + t.z); }
}

public sealed class Camera : Component {
	public static readonly Camera main = new GameObject("Main Camera", false).AddComponent<Camera>();
}

public class Texture : Object { }
public class Texture2D : Texture { }
public sealed class AudioClip : Object { }

public sealed class AudioSource {
	public AudioClip clip;
	public void Play() {
		if (clip) {
			Console.WriteLine("Play " + clip.name);
		}
	}
}

public sealed class AnimationState {
	public float speed = 1f;
}

public sealed class Animation {
	readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
	public string playing;
	public AnimationState this[string name] {
		get {
			if (!m_states.ContainsKey(name)) {
				m_states[name] = new AnimationState();
			}
			return m_states[name];
		}
	}
	public void Play(string name) { playing = name; }
	public void Blend(string name) { playing = name; }
}

public static class Screen {
	public static int width = 1024, height = 768;
	public static bool showCursor = true;
}

public static class Time {
	/// <summary>
	/// This is fixed at 0.02 s for every frame, so 50 frames make one second; Unity measures the
	/// real time of each frame.
	/// </summary>
	public const float deltaTime = 0.02f;
}

public static class Debug {
	public static void Log(object message) { Console.WriteLine(message); }
}

public static class Random {
	static System.Random s_random = Environment.GetEnvironmentVariable("UNITY_SEED") is string s ? new System.Random(int.Parse(s)) : new System.Random();
	public static int seed { set { s_random = new System.Random(value); } }
	public static int Range(int min, int max) { return s_random.Next(min, max); }
}

// Kept in a file in the working directory, so that a later run can continue.
public static class PlayerPrefs {
	const string eFILE = "PlayerPrefs.txt";
	static Dictionary<string, int> Read() {
		Dictionary<string, int> prefs = new Dictionary<string, int>();
		foreach (string line in File.Exists(eFILE) ? File.ReadAllLines(eFILE) : new string[0]) {
			string[] kv = line.Split('=');
			prefs[kv[0]] = int.Parse(kv[1]);
		}
		return prefs;
	}
	public static int GetInt(string key, int defaultValue) {
		Dictionary<string, int> prefs = Read();
		return prefs.ContainsKey(key) ? prefs[key] : defaultValue;
	}
	public static void SetInt(string key, int value) {
		Dictionary<string, int> prefs = Read();
		prefs[key] = value;
		File.WriteAllLines(eFILE, prefs.Select(p => p.Key + "=" + p.Value));
	}
}

public static class Application {
	public static void LoadLevel(string name) { Engine.s_levelToLoad = name; }
	public static void Quit() {
		Console.WriteLine("Quit");
		Engine.quit = true;
	}
}

// The state that the example sets for the frame.
public static class Input {
	public static readonly Dictionary<string, float> buttons = new Dictionary<string, float>();
	public static readonly HashSet<string> keysDown = new HashSet<string>();
	public static Vector3 mousePosition;
	public static bool mouseButtonDown;
	public static bool GetKeyDown(string name) { return keysDown.Contains(name); }
	public static bool GetButton(string name) { return buttons.ContainsKey(name); }
	/// <summary>
	/// This returns the raw -1, 0 or 1 that the example sets, whereas Unity smooths keyboard axes
	/// toward their value over several frames.
	/// </summary>
	public static float GetAxis(string name) { return buttons.ContainsKey(name) ? buttons[name] : 0f; }
	public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
}

// Textures draw nothing; text labels are printed by the frame.
public static class GUI {
	public static Color color;
	public static void Label(Rect position, string text) { Engine.s_labels.Add(text); }
	public static void Label(Rect position, Texture image) { }
	public static void DrawTexture(Rect position, Texture image) { }
}

// The engine calls OnGUI once for each event: layout, then repaint.
public enum EventType { Layout, Repaint }
public class Event {
	public static readonly Event current = new Event();
	public EventType type;
}

// The engine's frame loop, which the example drives: not a class of the engine's own.
public static class Engine {
	public static readonly List<GameObject> scene = new List<GameObject>();
	public static bool quit;
	static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
	internal static string s_levelToLoad;
	internal static readonly List<string> s_labels = new List<string>();
	static string s_lastLabels = "";

	public static void AddScene(string name, Action build) { s_scenes[name] = build; }

	// The scene's objects are destroyed and the scene registered under that name is built.
	public static void Load(string name) {
		Console.WriteLine("LoadLevel " + name);
		foreach (GameObject go in scene) {
			go.Kill();
		}
		scene.Clear();
		s_scenes[name]();
	}

	public static void Frame() {
		List<MonoBehaviour> live = scene.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
		foreach (MonoBehaviour b in live.Where(b => !b.m_started)) {
			b.m_started = true;
			Call(b, "Start");
		}
		foreach (MonoBehaviour b in live) {
			Call(b, "Update");
		}
		foreach (EventType type in new[] { EventType.Layout, EventType.Repaint }) {
			Event.current.type = type;
			s_labels.Clear();
			foreach (MonoBehaviour b in live) {
				Call(b, "OnGUI");
			}
		}
		string labels = string.Join(" | ", s_labels);
		if (labels != s_lastLabels && labels != "") {
			Console.WriteLine("GUI: " + labels);
		}
		s_lastLabels = labels;
		scene.RemoveAll(go => !go);
		if (s_levelToLoad != null) {
			string name = s_levelToLoad;
			s_levelToLoad = null;
			Load(name);
		}
	}

	// As the engine does, a script's exception is logged and the frame goes on.
	static void Call(MonoBehaviour b, string method) {
		MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		try {
			if (b && m != null) {
				m.Invoke(b, null);
			}
		} catch (TargetInvocationException e) {
			Console.WriteLine(e.InnerException);
		}
	}
}

}
