// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// MonoBehaviour) and its player loop (Player, SceneManager): objects live in scenes that builders
// registered by the host make; Awake/OnEnable at creation, Start before the first Update, Update
// each frame, Destroy at the end of the frame, scene loads at the next frame. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string object_name = "";
		public virtual string name { get { return object_name; } set { object_name = value; } }

		static bool is_null(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !is_null(o); }
		public static bool operator ==(Object a, Object b) {
			if (is_null(a) || is_null(b)) return is_null(a) && is_null(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o) { Player.destroy_list.Add(o); }

		/// <summary>
		/// Only a GameObject original is handled here; Unity also accepts a component and returns
		/// its copy on the cloned object.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
			GameObject src = original as GameObject;
			GameObject copy = Player.clone(src, parent != null ? parent.gameObject.scene : Player.target_scene);
			copy.name = src.name + "(Clone)";
			Quaternion turn = rotation * Quaternion.Inverse(src.transform.rotation);
			foreach (GameObject g in copy.all_objects()) {
				g.transform.position = position + turn * (g.transform.position - src.transform.position);
				g.transform.rotation = turn * g.transform.rotation;
			}
			copy.transform.parent = parent;
			Player.awake(copy);
			return copy as T;
		}

		/// <summary>
		/// Searches inactive objects too, whereas Unity's FindObjectOfType skips components on
		/// inactive objects by default.
		/// </summary>
		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject g in Player.live_objects()) {
				T c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal Scene scene;
		bool active_self = true;
		public int layer;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			scene = Player.target_scene;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			scene.objects.Add(this);
		}

		public bool activeSelf { get { return active_self; } }
		public bool activeInHierarchy {
			get { return active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (active_self == value) return;
			bool before = activeInHierarchy;
			active_self = value;
			if (before == activeInHierarchy || !Player.is_live(this)) return;
			foreach (GameObject g in all_objects().Where(o => o.activeInHierarchy == value)) {
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) {
					if (value && !b.awoken) Player.awake(b);
					else if (b.enabled) Player.send(b, value ? "OnEnable" : "OnDisable");
				}
			}
		}

		internal IEnumerable<GameObject> all_objects() {
			yield return this;
			foreach (Transform t in transform.children.ToList())
				foreach (GameObject g in t.gameObject.all_objects()) yield return g;
		}

		public T GetComponent<T>() where T : class {
			return components.FirstOrDefault(c => c is T && !c.destroyed) as T;
		}

		public T GetComponentInChildren<T>() where T : class {
			return all_objects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			if (Player.is_live(this) && activeInHierarchy) Player.awake(c);
			return c;
		}

		public void SendMessage(string method, object value) {
			bool found = false;
			foreach (Component c in components.ToList()) {
				found |= Player.send(c, method, value);
			}
			// A missing receiver only logs a warning here, whereas Unity's default logs an error.
			if (!found) Debug.LogWarning("SendMessage " + method + " has no receiver!");
		}

		/// <summary>
		/// Compares the whole name only; Unity's GameObject.Find also accepts a path with "/".
		/// </summary>
		public static GameObject Find(string name) {
			return Player.live_objects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
	}

	public class Component : Object
	{
		internal bool awoken, started;
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		internal Component copy() {
			Component c = (Component)MemberwiseClone();
			c.awoken = c.started = false;
			return c;
		}
	}

	public class Behaviour : Component
	{
		bool enabled_flag = true;
		public bool enabled {
			get { return enabled_flag; }
			set {
				if (enabled_flag == value) return;
				enabled_flag = value;
				if (awoken && gameObject.activeInHierarchy && Player.is_live(gameObject)) {
					Player.send(this, value ? "OnEnable" : "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class Transform : Component, IEnumerable
	{
		Transform parent_transform;
		internal List<Transform> children = new List<Transform>();
		/// <summary>
		/// Position, rotation and scale are plain world values here: moving a parent does not move
		/// its children, and scale changes nothing, unlike Unity's local transforms.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent {
			get { return parent_transform; }
			set {
				if (parent_transform != null) parent_transform.children.Remove(this);
				parent_transform = value;
				if (value != null) value.children.Add(this);
			}
		}

		public int childCount { get { return children.Count; } }

		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public void DetachChildren() {
			foreach (Transform t in children.ToList()) t.parent = null;
		}

		public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position); }

		public void SetPositionAndRotation(Vector3 p, Quaternion q) { position = p; rotation = q; }
	}

	/// <summary>The player loop; the host builds prefabs and runs frames through it.</summary>
	public static class Player
	{
		internal static List<Scene> scenes = new List<Scene>();
		internal static Scene building;
		internal static List<Object> destroy_list = new List<Object>();
		internal static List<Action> scene_requests = new List<Action>();
		internal static Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static Scene prefabs = new Scene("(prefabs)");

		internal static Scene target_scene { get { return building ?? SceneManager.GetActiveScene() ?? prefabs; } }

		/// <summary>Forget every scene and request, as at the start of the program.</summary>
		public static void Reset() {
			scenes.Clear();
			destroy_list.Clear();
			scene_requests.Clear();
			builders.Clear();
			Exceptions.Clear();
			prefabs = new Scene("(prefabs)");
			Time.reset();
			Input.reset();
			AudioListener.volume = 1;
			Application.quit_requested = false;
		}

		/// <summary>Objects made in build are prefabs: outside every scene, never found nor updated.</summary>
		public static void BuildPrefabs(Action build) {
			building = prefabs;
			build();
			building = null;
		}

		public static void Frame() {
			destroy_pending();
			List<Action> requests = scene_requests.ToList();
			scene_requests.Clear();
			foreach (Action a in requests) a();

			float dt = Time.deltaTime;
			// Bodies only fall and move by their velocity once per frame, with a fixed gravity;
			// unlike Unity, there is no fixed physics step and no collision.
			foreach (Rigidbody rb in live_objects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null).ToList()) {
				if (rb.useGravity) rb.velocity += new Vector3(0, -9.81f, 0) * dt;
				rb.transform.position += rb.velocity * dt;
			}

			List<MonoBehaviour> list = live_objects().Where(g => g.activeInHierarchy)
				.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (MonoBehaviour b in list) {
				if (!b.started && b) { b.started = true; send(b, "Start"); }
			}
			foreach (MonoBehaviour b in list) {
				if (b && b.enabled && b.gameObject.activeInHierarchy) send(b, "Update");
			}
			Time.advance();
			Input.end_frame();
			destroy_pending();
		}

		static void destroy_pending() {
			List<Object> doomed = destroy_list.ToList();
			destroy_list.Clear();
			foreach (Object o in doomed) destroy_now(o);
		}

		internal static bool is_live(GameObject g) { return g.scene != null && scenes.Contains(g.scene) && g.scene != building; }

		internal static IEnumerable<GameObject> live_objects() {
			for (int i = scenes.Count - 1; i >= 0; i--) {
				if (scenes[i] == building) continue;
				foreach (GameObject g in scenes[i].objects.ToList()) {
					if (!g.destroyed) yield return g;
				}
			}
		}

		internal static GameObject clone(GameObject src, Scene scene) {
			Scene saved = building;
			building = scene;
			GameObject copy = new GameObject(src.name);
			building = saved;
			copy.layer = src.layer;
			copy.tag = src.tag;
			copy.SetActive(src.activeSelf);
			copy.transform.position = src.transform.position;
			copy.transform.rotation = src.transform.rotation;
			copy.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components.Skip(1)) {
				Component k = c.copy();
				k.gameObject = copy;
				copy.components.Add(k);
			}
			foreach (Transform t in src.transform.children) {
				clone(t.gameObject, scene).transform.parent = copy.transform;
			}
			return copy;
		}

		internal static void awake(GameObject root) {
			if (!is_live(root)) return;
			foreach (GameObject g in root.all_objects().Where(o => o.activeInHierarchy).ToList()) {
				foreach (Component c in g.components.ToList()) awake(c);
			}
		}

		internal static void awake(Component c) {
			if (c.awoken || !(c is MonoBehaviour)) return;
			c.awoken = true;
			send(c, "Awake");
			if (((Behaviour)c).enabled) send(c, "OnEnable");
		}

		internal static void destroy_now(Object o) {
			if (o.destroyed) return;
			GameObject g = o as GameObject;
			if (g == null) {
				Component c = o as Component;
				if (c == null) { o.destroyed = true; return; }
				if (c.awoken && c is Behaviour && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy) send(c, "OnDisable");
				if (c.awoken) send(c, "OnDestroy");
				c.gameObject.components.Remove(c);
				c.destroyed = true;
				return;
			}
			foreach (Transform t in g.transform.children.ToList()) destroy_now(t.gameObject);
			foreach (Component c in g.components.ToList()) destroy_now(c);
			g.transform.parent = null;
			g.scene.objects.Remove(g);
			g.destroyed = true;
		}

		internal static void unload(Scene s) {
			foreach (GameObject g in s.objects.Where(o => o.transform.parent == null).ToList()) destroy_now(g);
			scenes.Remove(s);
		}

		internal static void load(string name, LoadSceneMode mode) {
			if (mode == LoadSceneMode.Single) {
				foreach (Scene old in scenes.ToList()) unload(old);
				Time.timeSinceLevelLoad = 0;
			}
			Scene s = new Scene(name);
			scenes.Add(s);
			building = s;
			// A scene name with no registered builder throws here, whereas Unity logs an error and
			// loads nothing.
			builders[name]();
			building = null;
			foreach (GameObject g in s.objects.ToList()) {
				if (g.transform.parent == null) awake(g);
			}
		}

		static Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();

		/// <summary>Calls a message method (any visibility, also on base classes); false when there is none.</summary>
		internal static bool send(Component c, string method, object arg = null) {
			var key = Tuple.Create(c.GetType(), method);
			MethodInfo m;
			if (!methods.TryGetValue(key, out m)) {
				for (Type t = c.GetType(); t != null && m == null; t = t.BaseType) {
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
				}
				methods[key] = m;
			}
			if (m == null) return false;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e) {
				report(e.InnerException);
			}
			return true;
		}

		/// <summary>Exceptions that scripts threw; as in Unity, each is logged and the frame goes on.</summary>
		public static List<Exception> Exceptions = new List<Exception>();
		public static void report(Exception e) {
			Exceptions.Add(e);
			Debug.Log("Exception: " + e);
		}

		/// <summary>The host's view: names of the loaded scenes, oldest first.</summary>
		public static IEnumerable<string> SceneNames() { return scenes.Select(s => s.name).ToList(); }

		/// <summary>The host's view: every object of the loaded scenes, newest scene first.</summary>
		public static IEnumerable<GameObject> Objects() { return live_objects(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public class Scene
	{
		public string name { get; private set; }
		internal List<GameObject> objects = new List<GameObject>();
		internal Scene(string name) { this.name = name; }
	}

	public static class SceneManager
	{
		/// <summary>The host registers each scene's builder by name.</summary>
		public static void Register(string name, Action build) { Player.builders[name] = build; }

		public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
		public static void LoadScene(string name, LoadSceneMode mode) {
			Player.scene_requests.Add(() => Player.load(name, mode));
		}

		public static void UnloadSceneAsync(string name) {
			Player.scene_requests.Add(() => {
				Scene s = Player.scenes.FirstOrDefault(x => x.name == name);
				if (s != null) Player.unload(s);
			});
		}

		public static Scene GetActiveScene() { return Player.scenes.FirstOrDefault(); }
	}
}
