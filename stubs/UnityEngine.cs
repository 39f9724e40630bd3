// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Events, UnityEngine.SceneManagement):
// only the members the game's scripts call. It draws and plays nothing. Engine is its player loop: a scene
// is built by sceneBuilder (the scene's objects with their serialized fields), then every Awake runs before
// any Start, Start before the first Update; coroutines advance with the frames, WaitForSeconds with time.
// Awake and Start run for inactive objects too; Update only for active ones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Dead (Object _obj) { return (object)_obj == null || _obj.destroyed; }
		// A destroyed object compares equal to null, as in the engine.
		public static bool operator == (Object _a, Object _b) { return (object)_a == (object)_b || Dead (_a) && Dead (_b); }
		public static bool operator != (Object _a, Object _b) { return !(_a == _b); }
		public override bool Equals (object _obj) { return this == _obj as Object; }
		public override int GetHashCode () { return base.GetHashCode (); }

		/// <summary>
		/// Accepts only GameObjects here; Unity's Destroy also takes a component, which this cast
		/// rejects with InvalidCastException.
		/// </summary>
		public static void Destroy (Object _obj) { Engine.toDestroy.Add ((GameObject)_obj); }
		/// <summary>
		/// Same cast: Unity also accepts a component here and keeps its object.
		/// </summary>
		public static void DontDestroyOnLoad (Object _obj) { ((GameObject)_obj).keep = true; }

		// Builds a copy of a prefab that Resources.Load read.
		public static Object Instantiate (Object _original)
		{
			GameObject _root = new GameObject (_original.name + "(Clone)");
			foreach (string _line in ((Prefab)_original).lines) {
				string[] _words = _line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
				Transform _at = _root.transform;
				foreach (string _child in _words [0].Split ('/')) {
					Transform _found = _at.FindChild (_child);
					if ((object)_found == null) {
						_found = new GameObject (_child).transform;
						_found.SetParent (_at);
					}
					_at = _found;
				}
				foreach (string _type in _words.Skip (1)) {
					_at.gameObject.AddComponent (Type.GetType ("UnityEngine.UI." + _type) ?? Type.GetType ("UnityEngine." + _type));
				}
			}
			return _root;
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component> ();
		internal bool keep;
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy { get { return activeSelf && ((object)transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		// Every object gets a RectTransform, which is a Transform.
		public GameObject (string _name)
		{
			name = _name;
			transform = AddComponent<RectTransform> ();
			Engine.objects.Add (this);
		}

		public void SetActive (bool _value) { activeSelf = _value; }
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof (T)); }

		public Component AddComponent (Type _type)
		{
			Component _component = (Component)Activator.CreateInstance (_type);
			_component.gameObject = this;
			components.Add (_component);
			return _component;
		}

		public T GetComponent<T> () where T : class { return components.OfType<T> ().FirstOrDefault (); }
		public Component GetComponent (Type _type) { return components.FirstOrDefault (_type.IsInstanceOfType); }
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () where T : class { return gameObject.GetComponent<T> (); }
	}

	public class MonoBehaviour : Component
	{
		internal bool awake, started;

		/// <summary>
		/// Runs even on an inactive object, where Unity refuses to start a coroutine and logs an
		/// error; it returns nothing, unlike Unity's Coroutine handle.
		/// </summary>
		public void StartCoroutine (IEnumerator _routine)
		{
			Engine.Routine _entry = new Engine.Routine { owner = this, body = _routine };
			Engine.routines.Add (_entry);
			Engine.Step (_entry);
		}

		public void StopCoroutine (IEnumerator _routine) { Engine.routines.RemoveAll (_r => _r.body == _routine && _r.owner == this); }
	}

	public class Transform : Component
	{
		/// <summary>
		/// A plain field: moving a parent does not move its children, unlike Unity, where position
		/// is world space derived from the parent chain.
		/// </summary>
		public Vector3 position;
		public Vector3 localScale = new Vector3 (1f, 1f, 1f);
		public Vector3 forward = new Vector3 (0f, 0f, 1f);
		public Transform parent { get; private set; }
		internal List<Transform> children = new List<Transform> ();

		/// <summary>
		/// A null parent throws here, whereas Unity's SetParent(null) makes the object a root.
		/// </summary>
		public void SetParent (Transform _parent)
		{
			parent?.children.Remove (this);
			parent = _parent;
			_parent.children.Add (this);
		}

		public Transform FindChild (string _name) { return children.FirstOrDefault (_c => _c.gameObject.name == _name); }
		public void LookAt (Vector3 _target) { forward = (_target - position).normalized; }

		public void RotateAround (Vector3 _point, Vector3 _axis, float _angle)
		{
			Vector3 _unitAxis = _axis.normalized;
			position = _point + Rotate (position - _point, _unitAxis, _angle);
			forward = Rotate (forward, _unitAxis, _angle);
		}

		// Rodrigues' rotation of _v round the unit axis _k by _angle degrees.
		static Vector3 Rotate (Vector3 _v, Vector3 _k, float _angle)
		{
			float _rad = _angle * Mathf.Deg2Rad, _cos = MathF.Cos (_rad);
			return _v * _cos + Vector3.Cross (_k, _v) * MathF.Sin (_rad) + _k * (Vector3.Dot (_k, _v) * (1f - _cos));
		}
	}

	public class RectTransform : Transform { }
	public class ScriptableObject : Object { }
	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// isPlaying stays true until Stop, whereas Unity clears it when a clip ends.
		/// </summary>
		public void Play () { isPlaying = true; Debug.Log ("Audio: play " + clip.name); }
		public void Stop () { isPlaying = false; Debug.Log ("Audio: stop " + clip.name); }
		/// <summary>
		/// The volume is ignored in this stub.
		/// </summary>
		public void PlayOneShot (AudioClip _clip, float _volume) { Debug.Log ("Audio: one shot " + _clip.name); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float _x, float _y) { x = _x; y = _y; }
		public static Vector2 zero { get { return new Vector2 (); } }
		public static implicit operator Vector3 (Vector2 _v) { return new Vector3 (_v.x, _v.y, 0f); }
		public static implicit operator Vector2 (Vector3 _v) { return new Vector2 (_v.x, _v.y); }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float _x, float _y, float _z) { x = _x; y = _y; z = _z; }
		public static Vector3 up { get { return new Vector3 (0f, 1f, 0f); } }
		public float magnitude { get { return MathF.Sqrt (Dot (this, this)); } }
		/// <summary>
		/// A zero vector gives NaN components here; Unity returns the zero vector when the
		/// magnitude is very small.
		/// </summary>
		public Vector3 normalized { get { return this * (1f / magnitude); } }
		public static Vector3 operator + (Vector3 _a, Vector3 _b) { return new Vector3 (_a.x + _b.x, _a.y + _b.y, _a.z + _b.z); }
		public static Vector3 operator - (Vector3 _a, Vector3 _b) { return _a + _b * -1f; }
		public static Vector3 operator * (Vector3 _a, float _f) { return new Vector3 (_a.x * _f, _a.y * _f, _a.z * _f); }
		public static float Dot (Vector3 _a, Vector3 _b) { return _a.x * _b.x + _a.y * _b.y + _a.z * _b.z; }
		public static Vector3 Cross (Vector3 _a, Vector3 _b) { return new Vector3 (_a.y * _b.z - _a.z * _b.y, _a.z * _b.x - _a.x * _b.z, _a.x * _b.y - _a.y * _b.x); }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float _r, float _g, float _b, float _a) { r = _r; g = _g; b = _b; a = _a; }
	}

	public static class Mathf
	{
		public const float PI = MathF.PI, Deg2Rad = MathF.PI / 180f;
		public static float Sqrt (float _f) { return MathF.Sqrt (_f); }
		public static float PingPong (float _t, float _length) { return _length - MathF.Abs (_t % (2f * _length) - _length); }
	}

	public static class Random
	{
		static readonly System.Random generator = new System.Random ();
		// The integer overload excludes max.
		public static int Range (int _min, int _max) { return generator.Next (_min, _max); }
	}

	public static class Debug
	{
		public static void Log (object _message) { Console.WriteLine (_message); }
		public static void LogError (object _message) { Console.WriteLine ("Error: " + _message); }
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		internal static NetworkReachability? reachability;

		// This machine's network state, unless set (a test may set it to NotReachable).
		public static NetworkReachability internetReachability {
			get { return reachability ?? (NetworkInterface.GetIsNetworkAvailable () ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
			// Unity's internetReachability has no setter.
			set { reachability = value; }
		}

		public static void OpenURL (string _url) { Debug.Log ("OpenURL: " + _url); }
	}

	// The device's saved settings, kept in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string> ();
		public static string GetString (string _key) { return values.GetValueOrDefault (_key, ""); }
		public static void SetString (string _key, string _value) { values [_key] = _value; }
		public static void DeleteAll () { values.Clear (); }
	}

	// A prefab is a text file in Resources: a line a child, "path/of/child Component Component".
	class Prefab : Object
	{
		internal string[] lines;
	}

	public static class Resources
	{
		public static Object Load (string _path)
		{
			string _file = Path.Combine (AppContext.BaseDirectory, "Resources", _path + ".txt");
			return File.Exists (_file) ? new Prefab { name = _path, lines = File.ReadAllLines (_file) } : null;
		}
	}

	public class SerializeField : Attribute { }
	public class HideInInspector : Attribute { }

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds (float _seconds) { seconds = _seconds; }
	}

	// The player loop that the example and the tests drive.
	public static class Engine
	{
		internal class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
			public int frame;
		}

		public static Action<int> sceneBuilder;
		public static int scene = -1;
		public static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<GameObject> toDestroy = new List<GameObject> ();
		internal static readonly List<Routine> routines = new List<Routine> ();
		internal static int nextScene = -1, frameCount;

		static IEnumerable<MonoBehaviour> Behaviours () { return objects.ToArray ().SelectMany (_o => _o.components.OfType<MonoBehaviour> ()); }

		static void Send (MonoBehaviour _behaviour, string _message)
		{
			MethodInfo _method = _behaviour.GetType ().GetMethod (_message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			_method?.Invoke (_behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
		}

		internal static void Step (Routine _routine)
		{
			_routine.frame = frameCount;
			if (!_routine.body.MoveNext ()) {
				routines.Remove (_routine);
			} else {
				_routine.resumeAt = Time.time + ((_routine.body.Current as WaitForSeconds)?.seconds ?? 0f);
			}
		}

		public static void Frame (float _deltaTime)
		{
			frameCount++;
			Time.deltaTime = _deltaTime;
			Time.time += _deltaTime;
			foreach (MonoBehaviour _b in Behaviours ().Where (_b => !_b.awake)) {
				_b.awake = true;
				// Awake waits for the next Frame here; Unity calls it as soon as an active object
				// is created or gets the component.
				Send (_b, "Awake");
			}
			foreach (MonoBehaviour _b in Behaviours ().Where (_b => !_b.started)) {
				_b.started = true;
				Send (_b, "Start");
			}
			foreach (MonoBehaviour _b in Behaviours ().Where (_b => _b.gameObject.activeInHierarchy)) {
				Send (_b, "Update");
			}
			// Only destroyed owners lose their coroutines here; Unity also stops them when the
			// owner's object is deactivated.
			routines.RemoveAll (_r => _r.owner == null);
			foreach (Routine _r in routines.ToArray ().Where (_r => _r.frame < frameCount && Time.time >= _r.resumeAt)) {
				Step (_r);
			}
			DestroyNow (toDestroy.ToArray ());
			toDestroy.Clear ();
			if (nextScene >= 0) {
				scene = nextScene;
				nextScene = -1;
				DestroyNow (objects.Where (_o => !Root (_o).keep).ToArray ());
				sceneBuilder (scene);
			}
		}

		static GameObject Root (GameObject _obj) { return (object)_obj.transform.parent == null ? _obj : Root (_obj.transform.parent.gameObject); }

		static void DestroyNow (GameObject[] _list)
		{
			foreach (GameObject _obj in _list.Where (_o => !_o.destroyed)) {
				DestroyNow (_obj.transform.children.Select (_c => _c.gameObject).ToArray ());
				foreach (MonoBehaviour _b in _obj.components.OfType<MonoBehaviour> ()) {
					Send (_b, "OnDestroy");
				}
				_obj.components.ForEach (_c => _c.destroyed = true);
				_obj.destroyed = true;
				objects.Remove (_obj);
			}
		}

		// A new launch of the game: every object gone, saved settings and time cleared.
		public static void Reset ()
		{
			DestroyNow (objects.ToArray ());
			toDestroy.Clear ();
			routines.Clear ();
			PlayerPrefs.DeleteAll ();
			Application.reachability = null;
			Time.time = 0f;
			scene = nextScene = -1;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The scene loads at the end of the frame, by its build index.
		public static void LoadScene (int _buildIndex) { Engine.nextScene = _buildIndex; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public class UnityEvent
	{
		UnityAction listeners;
		public void AddListener (UnityAction _call) { listeners += _call; }
		public void Invoke () { listeners?.Invoke (); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}

	public class Image : Component
	{
		public Sprite sprite;
		public Color color = new Color (1f, 1f, 1f, 1f);
	}

	public class Button : Component
	{
		public Events.UnityEvent onClick = new Events.UnityEvent ();
	}
}
