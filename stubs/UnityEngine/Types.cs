// A stand-in for the Unity engine: values, time, input and the immediate-mode GUI that the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public void Normalize () {
			float m = magnitude;
			this = m > 0.00001f ? new Vector3(x / m, y / m, z / m) : new Vector3();
		}

		public void Scale (Vector3 scale) { this = Scale(this, scale); }

		public static Vector3 Scale (Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
	}

	public struct Quaternion {}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b) { this.r = r; this.g = g; this.b = b; a = 1.0f; }

		public static Color white => new Color(1.0f, 1.0f, 1.0f);
	}

	public struct Rect {
		/// <summary>
		/// The values are dropped in this stub, unlike Unity's Rect, which keeps position and size.
		/// </summary>
		public Rect (float x, float y, float width, float height) {}
	}

	public static class Mathf {
		public static float Min (float a, float b) => Math.Min(a, b);
	}

	public static class Time {
		public static float time;
		public static float timeScale = 1.0f;
	}

	public static class Random {
		public static System.Random source = new System.Random();
		public static float value => (float)source.NextDouble();
	}

	public static class Screen {
		public static int width, height;
	}

	public enum KeyCode { R, Alpha1, Alpha2, Alpha3, Alpha4, Escape, Mouse0 }

	// The host holds keys and buttons in held; a press shows for the first frame it is held.
	public static class Input {
		public static HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static HashSet<KeyCode> before = new HashSet<KeyCode>();
		public static Vector3 mousePosition;

		public static bool GetKey (KeyCode key) => held.Contains(key);
		public static bool GetKeyDown (KeyCode key) => held.Contains(key) && !before.Contains(key);
		/// <summary>
		/// Mouse0 is the last KeyCode here, so any other button number gives a value with no name,
		/// unlike Unity, where Mouse0 + 1 is Mouse1.
		/// </summary>
		public static bool GetMouseButton (int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown (int button) => GetKeyDown(KeyCode.Mouse0 + button);
	}

	public class GUIStyle {}

	public class Texture2D : Object {}

	public enum ScaleMode { StretchToFill }

	// Each call adds a line to this frame's screen, with GUI.color's alpha.
	public static class GUI {
		public static Color color = Color.white;

		public static void DrawTexture (Rect position, Texture2D image, ScaleMode scaleMode) { Draw(image.name); }

		public static void Label (Rect position, string text, GUIStyle style) { Draw(text); }

		static void Draw (string what) {
			Engine.drawn.Add(what + " [alpha " + Math.Clamp(color.a, 0.0f, 1.0f).ToString("0.0") + "]");
		}
	}
}
