// A stand-in for the Unity engine: objects, components and the frame loop that the host runs.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		/// <summary>
		/// Clones a GameObject with its components. The clone is named as Unity names it.
		/// </summary>
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = (GameObject) original;
			GameObject copy = new GameObject(source.name + "(Clone)");
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (Component component in source.components.Where(c => !(c is Transform)))
			{
				// Components are shallow copies. A cloned MonoBehaviour wakes and starts only at
				// the next RunFrame, unlike Unity, which calls Awake inside Instantiate.
				copy.add((Component) component.MemberwiseClone());
			}
			return copy;
		}

		public static void Destroy (Object obj, float t = 0)
		{
			// This stub takes only a GameObject, unlike Unity, which can also destroy a single
			// component. Removal waits until runDue reaches the time, and the object's children
			// are not removed.
			Engine.schedule(t, null, null, (GameObject) obj);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();

		public GameObject (string name)
		{
			this.name = name;
			add(new Transform());
			Engine.objects.Add(this);
		}

		public Transform transform { get { return GetComponent<Transform>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T AddComponent<T> () where T : Component, new()
		{
			T component = new T();
			add(component);
			return component;
		}

		internal void add (Component component)
		{
			component.gameObject = this;
			components.Add(component);
			if (component is MonoBehaviour)
			{
				Engine.added.Add((MonoBehaviour) component);
			}
		}

		public T GetComponent<T> () where T : Component
		{
			return (T) components.Find(c => c is T);
		}

		public static GameObject Find (string name)
		{
			return Engine.objects.Find(o => o.name == name);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T> () where T : Component
		{
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;

		public Vector3 position
		{
			// This adds only the parent's position and ignores its rotation and scale, unlike
			// Unity. Rotation is likewise kept per transform rather than combined with the
			// parent's.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value + parent.position * -1f; }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
	}

	public class MonoBehaviour : Component
	{
		public void Invoke (string methodName, float time)
		{
			Engine.schedule(time, this, methodName, null);
		}

		public void CancelInvoke (string methodName)
		{
			Engine.scheduled.RemoveAll(s => s.behaviour == this && s.methodName == methodName);
		}
	}

	/// <summary>
	/// The host's side of the engine: it runs frames, and builds the scene that a LoadLevel names.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// An Invoke call when methodName is set, else a Destroy of target.
		/// </summary>
		internal class Scheduled
		{
			public float time;
			public MonoBehaviour behaviour;
			public string methodName;
			public GameObject target;
		}

		public static System.Action<string> onLoadLevel;

		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<MonoBehaviour> added = new List<MonoBehaviour>();
		internal static List<Scheduled> scheduled = new List<Scheduled>();
		internal static string levelToLoad;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static int frameCount;

		internal static void schedule (float delay, MonoBehaviour behaviour, string methodName, GameObject target)
		{
			scheduled.Add(new Scheduled { time = Time.time + delay, behaviour = behaviour, methodName = methodName, target = target });
		}

		public static void RunFrame ()
		{
			MonoBehaviour[] starting = added.ToArray();
			added.Clear();
			callAll(starting, "Awake");
			callAll(starting, "Start");
			behaviours.AddRange(starting);
			callAll(behaviours.ToArray(), "Update");
			runDue();
			GUI.labels.Clear();
			GUI.textureNames.Clear();
			callAll(behaviours.ToArray(), "OnGUI");
			Input.endFrame();
			Time.time = ++frameCount * Time.deltaTime;
			if (levelToLoad != null)
			{
				string levelName = levelToLoad;
				Clear();
				onLoadLevel(levelName);
			}
		}

		/// <summary>
		/// Destroys every object and drops what is scheduled, as loading a level does.
		/// </summary>
		public static void Clear ()
		{
			objects.Clear();
			added.Clear();
			behaviours.Clear();
			scheduled.Clear();
			levelToLoad = null;
		}

		/// <summary>
		/// Runs what is due by now, earliest first; half a frame of slack absorbs float rounding.
		/// </summary>
		static void runDue ()
		{
			Scheduled next;
			while ((next = scheduled.Where(s => s.time <= Time.time + Time.deltaTime / 2).OrderBy(s => s.time).FirstOrDefault()) != null)
			{
				scheduled.Remove(next);
				if (next.methodName != null)
				{
					callAll(new[] { next.behaviour }, next.methodName);
				}
				else
				{
					objects.Remove(next.target);
					behaviours.RemoveAll(b => b.gameObject == next.target);
				}
			}
		}

		static void callAll (MonoBehaviour[] targets, string methodName)
		{
			foreach (MonoBehaviour behaviour in targets)
			{
				MethodInfo method = behaviour.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if (method != null)
				{
					method.Invoke(behaviour, null);
				}
			}
		}
	}
}
