// A stand-in for the Unity engine: the objects and components the scripts call, and the host's frame loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	/// <summary>
	/// Each new GameObject joins Engine.scene unless it is a prefab, and each Engine.Frame starts
	/// new behaviours, advances Time.time by 0.02 times timeScale, moves rigid bodies by their
	/// velocity, sends trigger, Update and OnGUI messages by reflection, and keeps the drawn text
	/// as Engine.screen.
	/// </summary>
	public class Object {
		public string name;

		/// <summary>
		/// Only a GameObject can be copied here, since any other Object fails the cast, unlike
		/// Unity's Instantiate; its components are shallow copies, and each renderer gets its own
		/// copy of the material.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = (GameObject)original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component c in source.components.Where(c => !(c is Transform))) {
				Component k = (Component)c.MemberwiseClone();
				k.gameObject = copy;
				if (k is MeshRenderer r) r.material = (Material)r.material.MemberwiseClone();
				copy.components.Add(k);
			}
			return copy;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal int id = ++made;
		static int made;
		public Transform transform;

		// A prefab stays out of the running scene.
		public GameObject (string name, bool prefab = false) {
			this.name = name;
			transform = AddComponent<Transform>();
			if (!prefab) Engine.scene.Add(this);
		}

		public T AddComponent<T> () where T : Component, new() {
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T> () where T : Component => (T)components.Find(c => c is T);

		public Component GetComponent (string type) => components.Find(c => c.GetType().Name == type);
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public Camera camera => GetComponent<Camera>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T>();
		public Component GetComponent (string type) => gameObject.GetComponent(type);
	}

	public class MonoBehaviour : Component {
		internal bool started;
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation;
	}

	public class Rigidbody : Component {
		public Vector3 velocity;

		// Mass 1: the force acts for one physics step.
		public void AddForce (Vector3 force) {
			velocity += Vector3.Scale(force, new Vector3(Engine.step, Engine.step, Engine.step));
		}
	}

	// A sphere of radius 0.5 that sends OnTriggerEnter.
	public class Collider : Component {}

	public class Camera : Component {
		public Color backgroundColor;
	}

	public class AudioSource : Component {
		public bool isPlaying;
		/// <summary>
		/// Sets isPlaying at once and ignores the time, where Unity starts the clip at that time on
		/// the audio clock.
		/// </summary>
		public void PlayScheduled (double time) { isPlaying = true; }
	}

	public class ParticleSystem : Component {
		public bool isPlaying;
		public void Play () { isPlaying = true; }
		public void Stop () { isPlaying = false; }
	}

	public class TrailRenderer : Component {
		public float time;
	}

	public class MeshRenderer : Component {
		public Material material = new Material();
	}

	public class Material : Object {
		public Color color;
		public void SetColor (string name, Color value) { if (name == "_Color") color = value; }
	}

	public static class Application {
		public static void Quit () { Engine.quit = true; }
		/// <summary>
		/// Saves the frame's text screen, not an image as Unity does.
		/// </summary>
		public static void CaptureScreenshot (string filename) { Engine.shot = filename; }
	}

	/// <summary>
	/// The host's part: the running scene and the frame loop that sends Start, the trigger
	/// messages, Update and OnGUI, moves rigid bodies and shows the screen.
	/// </summary>
	public static class Engine {
		public static List<GameObject> scene = new List<GameObject>();
		public static bool quit;
		public static string screen = "";
		internal static float step;
		internal static string shot;
		internal static List<string> drawn = new List<string>();
		static HashSet<(GameObject, GameObject)> touching = new HashSet<(GameObject, GameObject)>();
		static Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		public static void Reset () {
			scene.Clear();
			touching.Clear();
			Time.time = 0.0f;
			Time.timeScale = 1.0f;
			Random.source = new System.Random();
			Input.held.Clear();
			Input.before.Clear();
			quit = false;
			screen = "";
		}

		// Runs seconds / 0.02 frames, or fewer if the game quits.
		public static void Run (float seconds) {
			for (int i = 0; i < Math.Round(seconds / 0.02f) && !quit; i++) Frame();
		}

		public static void Frame () {
			GameObject[] objects = scene.ToArray();
			MonoBehaviour[] behaviours = objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToArray();
			foreach (MonoBehaviour b in behaviours.Where(b => !b.started)) {
				b.started = true;
				Send(b, "Start");
			}
			step = 0.02f * Time.timeScale;
			Time.time += step;
			foreach (Rigidbody r in objects.Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null)) {
				r.transform.position += Vector3.Scale(r.velocity, new Vector3(step, step, step));
			}
			Collide(objects.Where(o => o.GetComponent<Collider>() != null).OrderBy(o => o.transform.position.x).ToArray());
			foreach (MonoBehaviour b in behaviours) Send(b, "Update");
			drawn.Clear();
			foreach (MonoBehaviour b in behaviours) Send(b, "OnGUI");
			string now = string.Join("\n", drawn);
			if (now != screen) Console.WriteLine("[screen at " + Time.time.ToString("0.00") + " s]\n" + now);
			screen = now;
			// A screenshot is written at the end of its frame, which a game that quit in that frame does not reach.
			if (shot != null && !quit) File.WriteAllText(shot, screen);
			shot = null;
			Input.before = new HashSet<KeyCode>(Input.held);
		}

		// Sweeps the bodies, sorted by x, for pairs that begin to overlap.
		static void Collide (GameObject[] bodies) {
			HashSet<(GameObject, GameObject)> now = new HashSet<(GameObject, GameObject)>();
			for (int i = 0; i < bodies.Length; i++) {
				Vector3 a = bodies[i].transform.position;
				for (int j = i + 1; j < bodies.Length && bodies[j].transform.position.x - a.x < 1.0f; j++) {
					Vector3 b = bodies[j].transform.position;
					if ((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z) < 1.0f) {
						now.Add(bodies[i].id < bodies[j].id ? (bodies[i], bodies[j]) : (bodies[j], bodies[i]));
					}
				}
			}
			foreach ((GameObject a, GameObject b) in now.Where(p => !touching.Contains(p))) {
				foreach (MonoBehaviour m in a.components.OfType<MonoBehaviour>()) Send(m, "OnTriggerEnter", b.GetComponent<Collider>());
				foreach (MonoBehaviour m in b.components.OfType<MonoBehaviour>()) Send(m, "OnTriggerEnter", a.GetComponent<Collider>());
			}
			touching = now;
		}

		// Calls the behaviour's method of that name, private or not, as Unity sends its messages.
		static void Send (MonoBehaviour b, string message, params object[] args) {
			if (!messages.TryGetValue((b.GetType(), message), out MethodInfo m)) {
				m = messages[(b.GetType(), message)] = b.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			m?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}
