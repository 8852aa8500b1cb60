// Stand-in for the Unity engine, not the engine: the objects, components and calls that the game's
// scripts use, and a player loop that the example and the tests drive frame by frame. No drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static void Destroy(Object obj) { PlayerLoop.Destroy(obj); }
		/// <summary>
		/// Only a GameObject is accepted here: a component throws an invalid cast, whereas Unity
		/// keeps the component's game object.
		/// </summary>
		public static void DontDestroyOnLoad(Object obj) { ((GameObject)obj).kept = true; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			return ReferenceEquals(a, b) || (a is null || a.destroyed) && (b is null || b.destroyed);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool kept;

		public GameObject(string name)
		{
			this.name = name;
			PlayerLoop.objects.Add(this);
			AddComponent<Transform>();
		}
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this };
			components.Add(component);
			// Awake waits for the next Frame here, whereas Unity calls it as soon as the component
			// is added to an active object.
			if (component is MonoBehaviour) PlayerLoop.awaking.Add(component);
			return component;
		}
		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }
		public void SendMessage(string methodName)
		{
			// Only parameterless methods are called, and a message no component has passes
			// silently; Unity by default logs an error when a message has no receiver.
			foreach (Component component in components.ToArray()) component.Call(methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }

		internal object Call(string methodName)
		{
			MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			return method == null ? null : method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public void StartCoroutine(IEnumerator routine) { PlayerLoop.Step(new PlayerLoop.Routine { owner = this, body = routine }); }
		public void StartCoroutine(string methodName) { StartCoroutine((IEnumerator)Call(methodName)); }
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				// The local position is left as it was, whereas Unity's parent setter keeps the
				// world position and changes the local one.
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
			}
		}
		/// <summary>
		/// Euler angles are summed here; Unity composes the rotation, so turns about two axes can
		/// end differently.
		/// </summary>
		public void Rotate(Vector3 eulerAngles) { localEulerAngles = localEulerAngles + eulerAngles; }
		/// <summary>
		/// The offset is added to the local position as is; Unity's Translate by default moves
		/// along the object's own rotated axes.
		/// </summary>
		public void Translate(Vector3 translation) { localPosition = localPosition + translation; }
		/// <summary>
		/// Only a direct child's exact name matches here; Unity also accepts a path through several
		/// children.
		/// </summary>
		public Transform FindChild(string name) { return children.FirstOrDefault(child => child.gameObject.name == name); }
	}

	public class Rigidbody : Component
	{
		public RigidbodyConstraints constraints;
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

	public class Camera : Behaviour
	{
		public TransparencySortMode transparencySortMode;
	}

	public enum TransparencySortMode { Default, Perspective, Orthographic }

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public static Color white { get { return new Color { r = 1, g = 1, b = 1, a = 1 }; } }
	}

	public enum TextAnchor { UpperCenter }

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public enum TextureFormat { RGB24 }

	// There is no renderer, so a capture of the screen stays blank.
	public class Texture2D : Object
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }
	}

	public class Time
	{
		public static float timeScale = 1;
		public static float unscaledDeltaTime { get { return PlayerLoop.FrameTime; } }
		public static float deltaTime { get { return PlayerLoop.FrameTime * timeScale; } }
	}

	public enum KeyCode { Escape = 27 }

	// Fed by the host: PlayerLoop.Press for a key this frame, PlayerLoop.touching for a held touch.
	public class Input
	{
		public static bool GetKeyDown(KeyCode key) { return PlayerLoop.pressed.Contains(key); }
		public static bool GetMouseButton(int button) { return button == 0 && PlayerLoop.touching; }
	}

	public class Screen
	{
		public static int width = 1920, height = 1080, sleepTimeout;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			Debug.Log("Screen set to " + width + "x" + height);
		}
	}

	public class SleepTimeout
	{
		public const int NeverSleep = -1;
	}

	public class Application
	{
		public static string loadedLevelName { get; internal set; }
		public static string persistentDataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "persistent"); } }
		public static void LoadLevelAdditive(string name) { PlayerLoop.Load(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return PlayerLoop.loading = new AsyncOperation { level = name }; }
	}

	public class AsyncOperation
	{
		internal string level;
		public float progress;
		public bool allowSceneActivation = true;
		public bool isDone;
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	public class Random
	{
		static readonly System.Random random = new System.Random();
		public static int Range(int min, int max) { return random.Next(min, max); }
	}

	public class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>
	/// The engine's part: scenes are builders registered by name, and each frame runs Awake, Start,
	/// Update and the coroutines as the engine would. The example and the tests drive it.
	/// </summary>
	public static class PlayerLoop
	{
		public const float FrameTime = 1f / 30;
		public static bool touching;
		public static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
		internal static readonly List<Component> awaking = new List<Component>();
		static readonly List<Component> starting = new List<Component>();
		static readonly List<Routine> routines = new List<Routine>();
		static IDictionary<string, Action> scenes;
		internal static AsyncOperation loading;
		internal static float time, realTime;
		static int frame;

		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public object wait;
			public int frame;
			public float until;
		}

		/// <summary>A fresh world: no objects, time 0, the screen and input as new, these scenes.</summary>
		public static void NewWorld(IDictionary<string, Action> sceneBuilders)
		{
			foreach (GameObject obj in objects.ToArray()) Object.Destroy(obj);
			awaking.Clear();
			starting.Clear();
			routines.Clear();
			pressed.Clear();
			loading = null;
			touching = false;
			time = realTime = frame = 0;
			Time.timeScale = 1;
			Screen.width = 1920;
			Screen.height = 1080;
			Application.loadedLevelName = null;
			scenes = sceneBuilders;
		}

		/// <summary>Builds the scene; a load that is not additive first destroys what DontDestroyOnLoad does not keep.</summary>
		public static void Load(string name, bool additive)
		{
			if (!additive) {
				foreach (GameObject obj in objects.ToArray()) {
					if (obj.transform.parent == null && !obj.kept) Object.Destroy(obj);
				}
				Application.loadedLevelName = name;
			}
			Debug.Log("Level loaded: " + name);
			Action build;
			if (scenes.TryGetValue(name, out build)) build();
		}

		public static void Press(KeyCode key) { pressed.Add(key); }

		public static void Play(float seconds)
		{
			for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame();
		}

		public static void Frame()
		{
			frame++;
			time += Time.deltaTime;
			realTime += FrameTime;
			if (loading != null) {
				if (loading.progress < 0.9f) {
					loading.progress = 0.9f;
				} else if (loading.allowSceneActivation) {
					AsyncOperation done = loading;
					loading = null;
					Load(done.level, false);
					done.progress = 1;
					done.isDone = true;
				}
			}
			foreach (Component component in awaking.ToArray()) {
				awaking.Remove(component);
				if (component.destroyed) continue;
				component.Call("Awake");
				starting.Add(component);
			}
			foreach (MonoBehaviour behaviour in starting.ToArray()) {
				if (behaviour.destroyed) {
					starting.Remove(behaviour);
				} else if (behaviour.enabled && behaviour.gameObject.activeInHierarchy) {
					starting.Remove(behaviour);
					IEnumerator routine = behaviour.Call("Start") as IEnumerator;
					if (routine != null) behaviour.StartCoroutine(routine);
				}
			}
			foreach (GameObject obj in objects.ToArray()) {
				if (obj.destroyed || !obj.activeInHierarchy) continue;
				foreach (Component component in obj.components.ToArray()) {
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && behaviour.enabled && !awaking.Contains(behaviour) && !starting.Contains(behaviour)) behaviour.Call("Update");
				}
			}
			foreach (Routine routine in routines.ToArray()) {
				if (routine.owner.destroyed) {
					routines.Remove(routine);
				} else if (frame > routine.frame && (routine.wait is WaitForSeconds ? time >= routine.until : !(routine.wait is AsyncOperation) || ((AsyncOperation)routine.wait).isDone)) {
					routines.Remove(routine);
					Step(routine);
				}
			}
			pressed.Clear();
		}

		internal static void Step(Routine routine)
		{
			if (!routine.body.MoveNext()) return;
			routine.wait = routine.body.Current;
			routine.frame = frame;
			WaitForSeconds wait = routine.wait as WaitForSeconds;
			if (wait != null) routine.until = time + wait.seconds - 0.001f;
			routines.Add(routine);
		}

		internal static void Destroy(Object obj)
		{
			if (obj == null) return;
			GameObject gameObject = obj as GameObject;
			if (!(gameObject is null)) {
				foreach (Transform child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
				gameObject.transform.parent = null;
				foreach (Component component in gameObject.components) {
					component.Call("OnDestroy");
					component.destroyed = true;
				}
				objects.Remove(gameObject);
			}
			// Destruction is immediate here, whereas Unity finishes it after the current Update; a
			// component destroyed on its own is only marked, with no OnDestroy call and no removal
			// from its object.
			obj.destroyed = true;
		}
	}
}
