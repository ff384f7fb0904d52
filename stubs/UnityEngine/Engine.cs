// Stand-in for the Unity engine's services and components that the scripts use: Time, Input,
// Screen, Application, PlayerPrefs, Resources, Debug, Camera (a perspective projection that draws
// nothing), Rigidbody (gravity only: no collisions), audio, mesh and line parts (kept, not drawn),
// and AndroidJavaClass/AndroidJavaObject (a class named like a C# type calls its static methods,
// anything else is logged).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode { Escape }
	public enum RuntimePlatform { Android }
	public enum TextureFormat { RGBA32, RGB24 }
	public enum RenderTextureFormat { ARGB32 }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public static class Time
	{
		public static float timeScale { get; set; }
		/// <summary>
		/// Always timeScale/60 here, as if every frame took 1/60 s, whereas Unity measures the real
		/// frame time.
		/// </summary>
		public static float deltaTime { get { return timeScale / 60f; } }
		public static float timeSinceLevelLoad { get; internal set; }
		public static float realtimeSinceStartup { get; private set; }
		internal static void reset() { timeScale = 1; timeSinceLevelLoad = 0; realtimeSinceStartup = 0; }
		internal static void advance() {
			timeSinceLevelLoad += deltaTime;
			realtimeSinceStartup += 1 / 60f;
		}
	}

	public static class Input
	{
		static bool held, was_held;
		static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition { get; private set; }
		public static bool GetMouseButtonDown(int button) { return held && !was_held; }
		public static bool GetMouseButtonUp(int button) { return !held && was_held; }
		public static bool GetMouseButton(int button) { return held; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }

		/// <summary>The host's mouse for the next frame.</summary>
		public static void SetMouse(bool down, Vector3 position) { held = down; mousePosition = position; }
		/// <summary>The host's key press for the next frame.</summary>
		public static void PressKey(KeyCode key) { keys.Add(key); }
		internal static void end_frame() { was_held = held; keys.Clear(); }
		internal static void reset() { held = was_held = false; keys.Clear(); mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720 in this stub, whereas Unity reports the actual screen size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Application
	{
		/// <summary>Set by Quit; the host ends on it.</summary>
		public static bool quit_requested;
		/// <summary>
		/// Always Android here, whereas Unity gives the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) {
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trial-and-Error-Coaster");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>
		/// Only logs and sets quit_requested, whereas Unity's Quit closes the player.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); quit_requested = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static string loaded_from;

		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> prefs() {
			if (values == null || loaded_from != file) {
				loaded_from = file;
				values = new Dictionary<string, string>();
				if (File.Exists(file)) {
					foreach (string line in File.ReadAllLines(file)) {
						string[] kv = line.Split('\t');
						values[kv[0]] = Uri.UnescapeDataString(kv[1]);
					}
				}
			}
			return values;
		}

		public static int GetInt(string key, int def) { string s; return prefs().TryGetValue(key, out s) ? int.Parse(s) : def; }
		public static string GetString(string key, string def) { string s; return prefs().TryGetValue(key, out s) ? s : def; }
		public static void SetInt(string key, int value) { SetString(key, value.ToString()); }
		public static void SetString(string key, string value) { prefs()[key] = value; }
		public static void Save() {
			// Saves to a text file with one tab-separated, escaped line per key, whereas Unity
			// uses each platform's own storage.
			File.WriteAllLines(file, prefs().Select(kv => kv.Key + "\t" + Uri.EscapeDataString(kv.Value)));
		}
	}

	public class TextAsset : Object
	{
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		public static Object Load(string path) {
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, path + ".*").FirstOrDefault() : null;
			return file == null ? null : new TextAsset(File.ReadAllText(file));
		}
	}

	public static class LayerMask
	{
		static string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "EDIT" };
		public static int NameToLayer(string name) { return Array.IndexOf(layers, name); }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public RenderTexture targetTexture;

		public void CopyFrom(Camera other) {
			fieldOfView = other.fieldOfView;
			transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
		}

		float tan_half { get { return Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 world) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (world - transform.position);
			float x = v.x / (v.z * tan_half * aspect);
			float y = v.y / (v.z * tan_half);
			return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 screen) {
			float x = (screen.x / Screen.width * 2 - 1) * screen.z * tan_half * aspect;
			float y = (screen.y / Screen.height * 2 - 1) * screen.z * tan_half;
			return transform.position + transform.rotation * new Vector3(x, y, screen.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 p) { return new Vector3(p.x * Screen.width, p.y * Screen.height, p.z); }

		/// <summary>
		/// Draws nothing, unlike Unity's Render.
		/// </summary>
		public void Render() { }
	}

	public class RenderTexture : Object
	{
		public static RenderTexture active;
		public static RenderTexture GetTemporary(int width, int height, int depth, RenderTextureFormat format) { return new RenderTexture(); }
		public static void ReleaseTemporary(RenderTexture texture) { }
	}

	public class Texture2D : Object
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) { }
		public void ReadPixels(Rect source, int x, int y) { }
		public void Apply() { }
		/// <summary>
		/// Returns empty arrays here, whereas Unity returns the encoded image.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
		public byte[] EncodeToJPG() { return new byte[0]; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1, pitch = 1;
		public void Play() { }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public class Material : Object { }

	public class Mesh : Object
	{
		public Vector3[] vertices;
		public int[] triangles;
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component { public Mesh mesh; }

	public class MeshRenderer : Component { public Material material; }

	public class LineRenderer : Component
	{
		Vector3[] points = new Vector3[0];
		public float startWidth, endWidth;
		public Color startColor, endColor;
		public Material material;
		public int positionCount {
			get { return points.Length; }
			set { Array.Resize(ref points, value); }
		}
		public void SetPosition(int index, Vector3 position) { points[index] = position; }
		public void SetPositions(Vector3[] positions) { positions.CopyTo(points, 0); }
	}

	public class AndroidJavaObject : IDisposable
	{
		protected string class_name;
		object[] args;

		public AndroidJavaObject(string className, params object[] args) { class_name = className; this.args = args; }

		public override string ToString() { return class_name + "(" + string.Join(", ", args ?? new object[0]) + ")"; }

		public void Call(string method, params object[] args) {
			// Only logs, and Call<T> gives default, whereas Unity calls into Java.
			Debug.Log("Android: " + this + "." + method + "(" + string.Join(", ", args) + ")");
		}

		public T Call<T>(string method, params object[] args) {
			Call(method, args);
			return default(T);
		}

		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }

		public T GetStatic<T>(string field) {
			// Returns a new object named after the field instead of reading a Java static field.
			object activity = new AndroidJavaObject(class_name + "." + field);
			return (T)activity;
		}

		public void CallStatic(string method, params object[] args) {
			// Invokes the public static method of a C# type with this name if one exists and
			// otherwise only logs, whereas Unity calls Java.
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(class_name)).FirstOrDefault(t => t != null);
			if (type == null) {
				Call(method, args);
				return;
			}
			type.GetMethod(method).Invoke(null, args);
		}
	}
}
