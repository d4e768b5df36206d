// Stand-in for the Unity engine: only the members the game calls, with real arithmetic;
// no rendering and no asset files. Player is the engine's frame loop (Start, Update,
// coroutines), driven by the host program or a test instead of by the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Takes effect at once here: the object leaves the scene, or its GameObject's component list,
	/// before this returns, whereas Unity defers the destruction until after the current frame's
	/// update loop.
	/// </summary>
	public class Object
	{
		public string name;
		internal bool destroyed;

		public static void Destroy(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				Player.scene.Remove(go);
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			else if (component != null && component.gameObject != null)
			{
				component.gameObject.components.Remove(component);
			}
			obj.destroyed = true;
		}

		// Clones a GameObject into the scene; its components are started by the next frame's
		// start phase, never here.
		public static Object Instantiate(Object original)
		{
			// Only a GameObject can be cloned here, and it has no children to copy; Unity also
			// accepts a Component and returns the copy's matching component, and it runs Awake on
			// the clones at once, which never happens here.
			GameObject source = original as GameObject;
			if (source == null)
				throw new ArgumentException("Instantiate: the original is null or not a GameObject");
			GameObject clone = new GameObject(source.name + "(Clone)");
			clone.layer = source.layer;
			clone.transform.position = source.transform.position;
			clone.transform.localRotation = source.transform.localRotation;
			clone.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform)
					continue;
				// A shallow copy, so reference fields stay shared with the original unless
				// OnCloned replaces them; Unity's Instantiate deep-copies serialized fields such
				// as arrays.
				Component copy = (Component)c.MemberwiseClone();
				copy.gameObject = clone;
				copy.name = clone.name;
				copy.destroyed = false;
				copy.OnCloned();
				clone.components.Add(copy);
			}
			return clone;
		}

		/// <summary>
		/// Gives the same truth test as Unity for destroyed objects, but == and != are not
		/// overridden here, so a destroyed object still compares unequal to null, unlike Unity.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform
		{
			get { return gameObject == null ? null : gameObject.transform; }
		}

		public Component GetComponent(Type t)
		{
			return gameObject == null ? null : gameObject.GetComponent(t);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		// Lets a component copied by Instantiate stop sharing what it owns with the original.
		internal virtual void OnCloned()
		{
		}
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine);
		}

		internal override void OnCloned()
		{
			started = false;
		}
	}

	// Handle of a running coroutine; the frame loop keeps its state here.
	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal int yieldFrame;
		internal bool done;

		internal bool Ready
		{
			get
			{
				WWW www = waitFor as WWW;
				// Any yielded object other than an unfinished WWW resumes on the next frame, so a
				// WaitForSeconds is not honoured as Unity would honour it.
				return yieldFrame < Player.frameCount && (www == null || www.isDone);
			}
		}

		internal void Step()
		{
			try
			{
				if (routine.MoveNext())
				{
					waitFor = routine.Current;
					yieldFrame = Player.frameCount;
				}
				else
				{
					done = true;
				}
			}
			catch
			{
				// The routine's exception ends it and propagates to whoever stepped it, where
				// Unity logs the exception and stops only that coroutine.
				done = true;
				throw;
			}
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		public int layer;
		internal List<Component> components = new List<Component>();

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		// A GameObject outside the scene (a prefab) is never started or updated.
		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			transform.name = name;
			components.Add(transform);
			if (inScene)
				Player.scene.Add(this);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type t)
		{
			// Unity runs Awake and OnEnable inside AddComponent; here neither runs, and Start
			// waits for the next frame's start phase.
			Component c = (Component)Activator.CreateInstance(t, true);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			return c;
		}

		public Component GetComponent(Type t)
		{
			foreach (Component c in components)
			{
				if (t.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
	}

	public static class Resources
	{
		// No asset files: the name stands for a prefab holding the MonoBehaviour class of that
		// name, or of the longest class name that starts it ("DGPluginAmazon" -> DGPlugin).
		public static Object Load(string name)
		{
			Type exact = null;
			Type prefix = null;
			Assembly engine = typeof(MonoBehaviour).Assembly;
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (assembly != engine && !References(assembly, engine))
					continue;
				foreach (Type t in TypesOf(assembly))
				{
					if (t == null || t.IsAbstract || t.IsGenericTypeDefinition || !t.IsSubclassOf(typeof(MonoBehaviour)))
						continue;
					if (t.Name == name)
					{
						if (exact == null)
							exact = t;
					}
					else if (name.StartsWith(t.Name, StringComparison.Ordinal) && (prefix == null || t.Name.Length > prefix.Name.Length))
					{
						prefix = t;
					}
				}
			}
			Type found = exact != null ? exact : prefix;
			if (found == null)
				return null;
			GameObject prefab = new GameObject(name, false);
			prefab.AddComponent(found);
			return prefab;
		}

		private static bool References(Assembly assembly, Assembly engine)
		{
			string engineName = engine.GetName().Name;
			foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
			{
				if (reference.Name == engineName)
					return true;
			}
			return false;
		}

		private static Type[] TypesOf(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types;
			}
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Plain settable fields with a fixed default, where Unity's are read-only properties
		/// reporting the real display; the tests assign them to pick a resolution.
		/// </summary>
		public static int width = 1024, height = 768;
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		Android,
		LinuxPlayer
	}

	public static class Application
	{
		/// <summary>
		/// Fixed to Android and writable, where Unity's is read-only and reports the platform
		/// actually running.
		/// </summary>
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static string srcValue = "", absoluteURL = "";
		public static string persistentDataPath = Path.Combine(Path.GetTempPath(), "game-data");

		// A script that assigns a location takes the page away from the player, which stops it.
		public static void ExternalEval(string script)
		{
			// Only logged here; Unity runs the script in the hosting web page.
			Debug.Log("ExternalEval: " + script);
			if (script != null && script.Contains("location"))
				Quit();
		}

		public static void Quit()
		{
			// Sets the flag on every platform, web players included, although Unity ignores Quit
			// in the editor and the web player.
			Player.hasQuit = true;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		// The frame in which each key was last pressed.
		private static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();

		// True only in the frame in which the key went down.
		public static bool GetKeyDown(KeyCode key)
		{
			int frame;
			lock (keysDown)
				return pressedFrame.TryGetValue(key, out frame) && frame == Player.frameCount;
		}

		// How the host or a test presses (down = true) and releases a key; a press between
		// frames counts for the next frame.
		public static void SetKey(KeyCode key, bool down)
		{
			lock (keysDown)
			{
				if (!down)
					keysDown.Remove(key);
				else if (keysDown.Add(key))
					pressedFrame[key] = Player.frameCount + 1;
			}
		}

		internal static void ReleaseAll()
		{
			lock (keysDown)
			{
				keysDown.Clear();
				pressedFrame.Clear();
			}
		}
	}

	public class Event
	{
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0)
		{
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return a * d;
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", x, y, z);
		}
	}

	public struct Vector4
	{
		public float x, y, z, w;

		public Vector4(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
	}

	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		public static Matrix4x4 identity
		{
			get
			{
				Matrix4x4 m = new Matrix4x4();
				m.m00 = m.m11 = m.m22 = m.m33 = 1;
				return m;
			}
		}

		public float this[int row, int column]
		{
			get
			{
				switch (row + column * 4)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Matrix4x4 index out of range");
				}
			}
			set
			{
				switch (row + column * 4)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Matrix4x4 index out of range");
				}
			}
		}

		public Vector4 GetColumn(int i)
		{
			return new Vector4(this[0, i], this[1, i], this[2, i], this[3, i]);
		}

		public void SetColumn(int i, Vector4 v)
		{
			this[0, i] = v.x;
			this[1, i] = v.y;
			this[2, i] = v.z;
			this[3, i] = v.w;
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 result = new Matrix4x4();
			for (int row = 0; row < 4; row++)
			{
				for (int column = 0; column < 4; column++)
				{
					float sum = 0;
					for (int k = 0; k < 4; k++)
						sum += a[row, k] * b[k, column];
					result[row, column] = sum;
				}
			}
			return result;
		}

		// The rotation/scale part times p, plus the translation column.
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			return new Vector3(
				m00 * p.x + m01 * p.y + m02 * p.z + m03,
				m10 * p.x + m11 * p.y + m12 * p.z + m13,
				m20 * p.x + m21 * p.y + m22 * p.z + m23);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1)
		{
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color black { get { return new Color(0, 0, 0, 1); } }
		public static Color clear { get { return new Color(0, 0, 0, 0); } }

		public static Color operator *(Color c1, Color c2)
		{
			return new Color(c1.r * c2.r, c1.g * c2.g, c1.b * c2.b, c1.a * c2.a);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public class GUITexture : Behaviour
	{
		public Rect pixelInset;
	}

	public class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];

		// Copies in and out, as the engine does.
		public Vector3[] vertices
		{
			get { return (Vector3[])_vertices.Clone(); }
			set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}
	}

	public class MeshFilter : Component
	{
		private Mesh _mesh;

		public Mesh mesh
		{
			get
			{
				if (_mesh == null)
					_mesh = new Mesh();
				return _mesh;
			}
			set { _mesh = value; }
		}

		// An instantiated copy gets its own mesh instead of sharing the original's.
		internal override void OnCloned()
		{
			if (_mesh == null)
				return;
			Mesh copy = new Mesh();
			copy.name = _mesh.name;
			copy.vertices = _mesh.vertices;
			_mesh = copy;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
	}

	public class MeshRenderer : Renderer
	{
	}

	public class BoxCollider : Component
	{
		public Vector3 size, center;
	}

	// A real HTTP GET through HttpClient (the standard proxy setting applies).
	public class WWW : IDisposable
	{
		private volatile bool _done;
		private string _error;
		private string _text = "";

		public WWW(string url)
		{
			_ = Fetch(url);
		}

		private async Task Fetch(string url)
		{
			try
			{
				using (HttpClient client = new HttpClient())
				using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
				{
					string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode)
						_error = (int)response.StatusCode + " " + (response.ReasonPhrase ?? response.StatusCode.ToString());
					_text = body;
				}
			}
			catch (Exception e)
			{
				_error = e.Message;
			}
			_done = true;
		}

		public bool isDone { get { return _done; } }
		public string error { get { return _done ? _error : null; } }
		public string text { get { return _done ? _text : ""; } }

		// The request's client is released when it completes; nothing else is held.
		public void Dispose()
		{
		}
	}

	// The engine's frame loop (not a Unity API): the host program and tests drive it.
	public static class Player
	{
		public static int frameCount;
		public static bool hasQuit;
		internal static readonly List<GameObject> scene = new List<GameObject>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static int Run(int frames)
		{
			int run = 0;
			while (run < frames && !hasQuit)
			{
				Frame();
				run++;
			}
			return run;
		}

		public static void Frame()
		{
			frameCount++;
			StartPhase();
			UpdatePhase();
			CoroutinePhase();
		}

		public static void Reset()
		{
			foreach (GameObject go in scene.ToArray())
				Object.Destroy(go);
			scene.Clear();
			coroutines.Clear();
			Input.ReleaseAll();
			hasQuit = false;
			frameCount = 0;
		}

		// Runs the routine up to its first yield now; the frame loop resumes it afterwards.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				throw new ArgumentNullException("routine");
			Coroutine c = new Coroutine();
			c.owner = owner;
			c.routine = routine;
			coroutines.Add(c);
			c.Step();
			return c;
		}

		// Start runs once per behaviour; those added while starting start in the same phase.
		private static void StartPhase()
		{
			bool startedAny = true;
			while (startedAny)
			{
				startedAny = false;
				foreach (GameObject go in scene.ToArray())
				{
					foreach (Component c in go.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb == null || mb.started || mb.destroyed || !mb.enabled)
							continue;
						mb.started = true;
						startedAny = true;
						IEnumerator routine = Call(mb, "Start") as IEnumerator;
						if (routine != null)
							StartCoroutine(mb, routine);
					}
				}
			}
		}

		private static void UpdatePhase()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in scene)
			{
				foreach (Component c in go.components)
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null && mb.started)
						behaviours.Add(mb);
				}
			}
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.destroyed && mb.enabled)
					Call(mb, "Update");
			}
		}

		private static void CoroutinePhase()
		{
			try
			{
				foreach (Coroutine c in coroutines.ToArray())
				{
					if (c.done)
						continue;
					if (c.owner.destroyed)
						c.done = true;
					else if (c.Ready)
						c.Step();
				}
			}
			finally
			{
				coroutines.RemoveAll(c => c.done);
			}
		}

		// Calls the most derived parameterless method of that name; exceptions surface unwrapped.
		// Once the player has quit, no script runs.
		private static object Call(MonoBehaviour mb, string methodName)
		{
			MethodInfo method = Find(mb.GetType(), methodName);
			if (method == null || hasQuit)
				return null;
			try
			{
				return method.Invoke(mb, null);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		private static MethodInfo Find(Type type, string methodName)
		{
			string key = type.AssemblyQualifiedName + "::" + methodName;
			MethodInfo method;
			if (methods.TryGetValue(key, out method))
				return method;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				method = t.GetMethod(methodName, flags, null, Type.EmptyTypes, null);
			methods[key] = method;
			return method;
		}
	}
}
