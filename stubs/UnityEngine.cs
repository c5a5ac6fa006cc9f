// Stand-in for the Unity engine (UnityEngine and UnityEngine.UI), which can't be had here. It is not
// the engine: it holds only the members the game, the car-controller stand-in and the example host
// use, and a frame step (Engine.Step) that runs Start and Update, a small physics step (hinge towing,
// box triggers) and level loads.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum Space { World, Self }

	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z); }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2f * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}
		public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			double h = angle * Math.PI / 360;
			float s = (float)Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
		}
		// With Vector3.up as up: a turn about up, then a tilt about the right axis.
		public static Quaternion LookRotation(Vector3 f)
		{
			double yaw = Math.Atan2(f.x, f.z) * 180 / Math.PI;
			double pitch = -Math.Atan2(f.y, Math.Sqrt(f.x * f.x + f.z * f.z)) * 180 / Math.PI;
			return AngleAxis((float)yaw, Vector3.up) * AngleAxis((float)pitch, new Vector3(1, 0, 0));
		}
	}

	public static class Mathf
	{
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static float Clamp(float v, float min, float max) { return Math.Max(min, Math.Min(max, v)); }
	}

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1f;
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	// Kept in memory for the process; a key read as another type gives the default.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Unlike Unity, which stores prefs between runs, nothing here reaches disk, and there is
		/// no Save, HasKey or DeleteKey.
		/// </summary>
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static int GetInt(string key, int defaultValue = 0) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { object v; return prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public static class Application
	{
		public static string persistentDataPath = ".";
		public static void LoadLevel(int index) { Engine.LevelToLoad = index; }
	}

	public static class Input
	{
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		// Clones the whole tree; references the clones hold into the original tree point at the clones.
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			// Only a GameObject can be cloned here; passing a component throws
			// InvalidCastException. Unity instead copies the component's object and returns the
			// component's copy.
			GameObject clone = ((GameObject)original).CloneTree(map);
			clone.name = original.name + "(Clone)";
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			foreach (Object copy in map.Values)
			{
				if (copy is Component && !(copy is Transform))
				{
					foreach (FieldInfo f in Engine.FieldsOf(copy.GetType()))
					{
						object v = f.GetValue(copy);
						Object target;
						if (v is Object && map.TryGetValue((Object)v, out target))
						{
							f.SetValue(copy, target);
						}
						else if (v is Object[])
						{
							Object[] a = (Object[])((Object[])v).Clone();
							for (int i = 0; i < a.Length; i++)
								if (a[i] != null && map.TryGetValue(a[i], out target)) a[i] = target;
							f.SetValue(copy, a);
						}
					}
				}
			}
			return clone;
		}

		/// <summary>
		/// Takes effect at once, unlike Unity, which destroys objects after the current Update
		/// loop.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
				foreach (Component c in go.components) c.destroyed = true;
				go.transform.SetParent(null);
				go.destroyed = true;
				GameObject.all.Remove(go);
			}
			else if (obj is Component)
			{
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		/// <summary>
		/// Any string is accepted as a tag, unlike Unity, which throws for a tag not defined in the
		/// project. FindGameObjectsWithTag likewise returns an empty array here instead of
		/// throwing.
		/// </summary>
		public string tag = "Untagged";
		bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			all.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; }

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			Attach(c);
			return c;
		}

		void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform)
			{
				if (transform != null) components.Remove(transform);
				transform = (Transform)c;
				components.Insert(0, c);
				return;
			}
			components.Add(c);
			Engine.Register(c);
		}

		public T GetComponent<T>() where T : class
		{
			foreach (Component c in components)
				if (c is T) return c as T;
			return null;
		}

		public T GetComponentInParent<T>() where T : class
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}

		/// <summary>
		/// Matches the whole name only, unlike Unity, which also accepts a path with slashes.
		/// </summary>
		public static GameObject Find(string name) { return all.Find(g => g.name == name && g.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return all.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray(); }

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(name);
			go.tag = tag;
			go.active = active;
			map[this] = go;
			foreach (Component c in components)
			{
				Component copy = c.Copy();
				if (copy is Transform)
				{
					((Transform)copy).children = new List<Transform>();
					((Transform)copy).parent = null;
				}
				if (copy is MonoBehaviour) ((MonoBehaviour)copy).started = false;
				go.Attach(copy);
				map[c] = copy;
			}
			foreach (Transform child in transform.children)
			{
				GameObject cc = child.gameObject.CloneTree(map);
				cc.transform.parent = go.transform;
				go.transform.children.Add(cc.transform);
			}
			return go;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }
		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;
	}

	public class Transform : Component
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; internal set; }

		public Vector3 position
		{
			// Parent scale is left out here, unlike Unity, where the parent's scale also stretches
			// the child's offset.
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
		}
		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		// The world pose stays as it was.
		public void SetParent(Transform p)
		{
			Vector3 pos = position;
			Quaternion rot = rotation;
			if (parent != null) parent.children.Remove(this);
			parent = p;
			if (p != null) p.children.Add(this);
			position = pos;
			rotation = rot;
		}

		public void LookAt(Vector3 worldPosition) { rotation = Quaternion.LookRotation(worldPosition - position); }
		public void Translate(Vector3 translation, Space relativeTo) { position = position + (relativeTo == Space.World ? translation : rotation * translation); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
	}

	public class Rigidbody : Component
	{
		/// <summary>
		/// Only a flag here: nothing falls or collides, unlike Unity, which simulates non-kinematic
		/// bodies.
		/// </summary>
		public bool isKinematic;
	}

	public class HingeJoint : Component
	{
		public Rigidbody connectedBody;
		public bool autoConfigureConnectedAnchor;
	}

	// A box, axis-aligned, around the object's position.
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public bool isTrigger;
	}

	public class Renderer : Behaviour { }
	public class Canvas : Behaviour { }
	public class Sprite : Object { }

	// Flat: its height is its own.
	public class Terrain : Component
	{
		public float SampleHeight(Vector3 worldPosition) { return transform.position.y; }
	}

	public class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				// The enabled flag is not checked, unlike Unity, which returns the first enabled
				// camera with this tag.
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
					if (g.GetComponent<Camera>() != null) return g.GetComponent<Camera>();
				return null;
			}
		}
	}

	// The engine's part for the host: one frame at a time, and the end of a scene.
	public static class Engine
	{
		public static float FixedStep = 0.02f;
		public static Action<int> LevelLoader;
		internal static int LevelToLoad = -1;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Component> bodies = new List<Component>();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();
		static Dictionary<Type, List<FieldInfo>> fields = new Dictionary<Type, List<FieldInfo>>();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static readonly string[] Messages = { "Start", "Update", "OnTriggerEnter", "OnTriggerExit" };

		internal static List<FieldInfo> FieldsOf(Type type)
		{
			List<FieldInfo> list;
			if (!fields.TryGetValue(type, out list))
			{
				list = new List<FieldInfo>();
				for (Type t = type; t != typeof(Component); t = t.BaseType)
					list.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly));
				fields[type] = list;
			}
			return list;
		}

		static MethodInfo Method(Type type, string name)
		{
			MethodInfo m;
			string key = type.FullName + "." + name;
			if (!methods.TryGetValue(key, out m))
				methods[key] = m = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return m;
		}

		internal static void Register(Component c)
		{
			if (c is Collider || c is HingeJoint) bodies.Add(c);
			if (c is MonoBehaviour && Messages.Any(m => Method(c.GetType(), m) != null)) behaviours.Add((MonoBehaviour)c);
		}

		static bool Live(Component c) { return !c.destroyed && c.gameObject.activeInHierarchy; }
		static bool Runs(MonoBehaviour b) { return Live(b) && b.enabled; }

		static void Send(Component c, string message, params object[] args)
		{
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return;
			try { m.Invoke(c, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}

		public static void Step()
		{
			// Each step advances a fixed 0.02 s times timeScale, unlike Unity, whose deltaTime is
			// the measured frame time.
			Time.deltaTime = FixedStep * Time.timeScale;
			Time.time += Time.deltaTime;
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour b in behaviours.ToArray())
				{
					if (!b.started && Runs(b))
					{
						b.started = true;
						any = true;
						Send(b, "Start");
					}
				}
			}
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.started && Runs(b)) Send(b, "Update");
			// Trigger messages come after Update here, whereas in Unity the physics step and its
			// trigger messages run before Update.
			Physics();
			if (LevelToLoad >= 0)
			{
				int level = LevelToLoad;
				LevelToLoad = -1;
				Clear();
				if (LevelLoader != null) LevelLoader(level);
			}
		}

		// A body on a hinge follows the body it hangs on; box triggers send enter and exit messages.
		static void Physics()
		{
			bodies.RemoveAll(c => c.destroyed);
			foreach (HingeJoint h in bodies.OfType<HingeJoint>())
			{
				Rigidbody rb = h.GetComponent<Rigidbody>();
				if (Live(h) && h.connectedBody != null && rb != null && !rb.isKinematic)
				{
					// The hinged object snaps to the connected body's position and rotation,
					// unlike a Unity hinge, which swings about an anchor.
					h.transform.position = h.connectedBody.transform.position;
					h.transform.rotation = h.connectedBody.transform.rotation;
				}
			}
			List<Collider> cols = bodies.OfType<Collider>().Where(Live).ToList();
			HashSet<Tuple<Collider, Collider>> now = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
					if ((cols[i].isTrigger || cols[j].isTrigger) && (cols[i].GetComponentInParent<Rigidbody>() != null || cols[j].GetComponentInParent<Rigidbody>() != null) && Overlap(cols[i], cols[j]))
						now.Add(Tuple.Create(cols[i], cols[j]));
			foreach (Tuple<Collider, Collider> p in now.Where(p => !touching.Contains(p)).ToList()) Touch(p, "OnTriggerEnter");
			foreach (Tuple<Collider, Collider> p in touching.Where(p => !now.Contains(p) && Live(p.Item1) && Live(p.Item2)).ToList()) Touch(p, "OnTriggerExit");
			touching = now;
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 d = (a.transform.position + a.transform.rotation * a.center) - (b.transform.position + b.transform.rotation * b.center);
			return Math.Abs(d.x) * 2 <= a.size.x + b.size.x && Math.Abs(d.y) * 2 <= a.size.y + b.size.y && Math.Abs(d.z) * 2 <= a.size.z + b.size.z;
		}

		static void Touch(Tuple<Collider, Collider> p, string message)
		{
			foreach (Component c in p.Item1.gameObject.components.ToArray()) if (c is MonoBehaviour && Live(c)) Send(c, message, p.Item2);
			foreach (Component c in p.Item2.gameObject.components.ToArray()) if (c is MonoBehaviour && Live(c)) Send(c, message, p.Item1);
		}

		// Ends the scene: every object is destroyed.
		public static void Clear()
		{
			foreach (GameObject g in GameObject.all)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			GameObject.all.Clear();
			behaviours.Clear();
			bodies.Clear();
			touching.Clear();
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}
}
